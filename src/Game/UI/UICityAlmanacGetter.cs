/*
 * Writes one almanac field of the selected city into the attached TextMeshPro, with an optional
 * GUI prefix in front. It refreshes on parent selection changes, on awake, and in the editor
 * outside play mode whenever values are validated, which together with ExecuteInEditMode keeps the
 * label current while editing. With a valid prefix, the prefix and the value are combined through
 * a GUI format string; otherwise the raw data string is shown.
 */
namespace Game.UI
{
    using UnityEngine;
    using TMPro;
    using Game.GameData;
    using Onyx;

    [RequireComponent(typeof(TextMeshPro)), ExecuteInEditMode]
    public class UICityAlmanacGetter : UIParentSelectorListener<CityGameData>
    {
        public CityAlmanacDataGameData.DataType DataType;
        public DatabaseString Prefix = new DatabaseString(StringTableType.Gui);

        private TextMeshPro m_label;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            if (ParentSelector != null)
            {
                NotifySelectionChanged(ParentSelector.SelectedObject);
            }
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
            if (!Application.isPlaying && ParentSelector != null)
            {
                NotifySelectionChanged(ParentSelector.SelectedObject);
            }
        }

        protected override void NotifySelectionChanged(CityGameData selection)
        {
            base.NotifySelectionChanged(selection);
            // Sanity check.
            if (m_label == null)
            {
                // The label is fetched here on first use only; RequireComponent guarantees it
                // exists.
                m_label = GetComponent<TextMeshPro>();
            }
    
            // A null or empty city, or a city with no almanac data, clears the label.
            if (DataObject.IsNullOrEmpty(selection) || selection.AlmanacData == null)
            {
                m_label.text = string.Empty;
                return;
            }

            if (Prefix.IsValidString)
            {
                // The prefix gender is neuter except for the Ruler field, where it follows the
                // ruler's gender.
                Gender gender = Gender.Neuter;
                if (DataType == CityAlmanacDataGameData.DataType.Ruler)
                {
                    gender = selection.AlmanacData.GetRulerGender();
                }
                // The value is wrapped as </b><i>value</i><b> so it reads italic and not bold
                // inside the outer bold span, which the final </b> closes.
                m_label.text = "<b>" + GuiStringTable.Format(2586, Prefix.GetText(gender), "</b><i>" + selection.AlmanacData.GetDataString(DataType) + "</i><b>") + "</b>";
            }
            else
            {
                m_label.text = selection.AlmanacData.GetDataString(DataType);
            }
        }
    }
}
