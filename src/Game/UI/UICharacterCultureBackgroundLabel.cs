/*
 * Fills the attached TextMeshPro label with the selected character's culture, background or both.
 * Inspector flags and the values found decide which of three text layouts is used. ReloadCharacter
 * comes through the parent character selector listener base. It caches the label on first use,
 * reads culture and background from the first parent selector that has a selection, and formats
 * the text with CharacterFormatProvider.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Component that fills the attached label with the character's culture and/or background names.
    /// </summary>
    [RequireComponent(typeof(TextMeshPro))]
    [ClassTooltip("Component that fills the attached label with the character's culture and/or background names.")]
    public class UICharacterCultureBackgroundLabel : UIParentCharacterSelectorListener
    {
        #region Fields
        /// <summary>
        /// The label attached to the current GameObject.
        /// </summary>
        private TextMeshPro m_label;
        #endregion


        #region Exposed Service Parameters
        /// <summary>
        /// If set, the label will include the name of the selected character's Culture.
        /// </summary>
        [Tooltip("If set, the label will include the name of the selected character's Culture.")]
        [SerializeField]
        private bool m_includeCulture = true;

        /// <summary>
        /// If set, the label will include the name of the selected character's Background.
        /// </summary>
        [Tooltip("If set, the label will include the name of the selected character's Background.")]
        [SerializeField]
        private bool m_includeBackground = true;
        #endregion
        

        /// <summary>
        /// Sets the current label's content to the culture and/or background of the selected character.
        /// </summary>
        protected override void ReloadCharacter()
        {
            base.ReloadCharacter();
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }
            // Both values start as Empty, so when no selector has a selection both IsNullOrEmpty
            // checks below fail and the label ends up cleared.
            CultureGameData culture = CultureGameData.Empty;
            BackgroundGameData background = BackgroundGameData.Empty;
            // Selectors are checked in a fixed order: instance, then creation, then data. The
            // first with a selected object supplies both values, even if a later selector also has
            // a selection.
            if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
            {
                culture = ParentInstanceSelector.SelectedObject.Culture;
                background = ParentInstanceSelector.SelectedObject.Background;
            }
            else if (ParentCreationSelector != null && ParentCreationSelector.SelectedObject != null)
            {
                culture = ParentCreationSelector.SelectedObject.Culture;
                background = ParentCreationSelector.SelectedObject.Background;
            }
            else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
            {
                culture = ParentDataSelector.SelectedObject.Culture;
                background = ParentDataSelector.SelectedObject.Background;
            }


            // Both parts are shown only when both flags are set and both values are non-empty. For
            // example, a culture with an empty background falls through to the culture-only
            // branch.
            if (m_includeCulture && !culture.IsNullOrEmpty() && m_includeBackground && !background.IsNullOrEmpty())
            {
                m_label.text = StringUtility.Format(CharacterFormatProvider.Instance, "{0:Culture:Icon} {0:Culture} – {0:Background}", CharacterObject);
            }
            else if (m_includeCulture && !culture.IsNullOrEmpty())
            {
                m_label.text = StringUtility.Format(CharacterFormatProvider.Instance, "{0:Culture:Icon} {0:Culture}", CharacterObject);
            }
            else if (m_includeBackground && !background.IsNullOrEmpty())
            {
                // Background alone is written with FormatBackground directly, without the culture
                // icon or separator.
                m_label.text = CharacterFormatProvider.Instance.FormatBackground(CharacterObject);
            }
            else
            {
                // Reached when both flags are off or none of the enabled parts has a value.
                m_label.text = string.Empty;
            }
        }
    }
}
