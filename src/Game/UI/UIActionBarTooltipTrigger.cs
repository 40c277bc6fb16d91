/*
 * Hover handler that shows the action-bar tooltip for its widget. It uses either a free-text
 * override or a string-table entry, and the override wins while it is non-null.
 */
using Onyx;
using UnityEngine;
using UnityEngine.Serialization;

namespace Game.UI
{
    public class UIActionBarTooltipTrigger : OnyxBehavior
    {
        [FormerlySerializedAs("Widget")]
        [SerializeField]
        private UIWidget m_widget;

        /// <summary>
        /// Null means no override, and GetText falls back to m_text.
        /// </summary>
        private string m_overrideText;

        [FormerlySerializedAs("Text")]
        [SerializeField]
        private DatabaseString m_text = new DatabaseString(StringTableType.Gui);

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (m_widget == null)
            {
                // Falls back to a UIWidget on the same object when none is assigned in the
                // inspector, so the tooltip has something to anchor to.
                m_widget = GetComponent<UIWidget>();
            }
        }

        private void OnTooltip(bool over)
        {
            // Inactive or disabled triggers ignore hover, so a hidden button neither shows nor
            // hides tooltips.
            if (this.isActiveAndEnabled)
            {
                if (over)
                {
                    UIActionBarTooltip.GlobalShow(m_widget, this.GetText());
                }
                else
                {
                    // The hide is global and closes every tooltip type, not only the action-bar
                    // one.
                    UIBaseTooltip.GlobalHide();
                }
            }
        }

        public string GetText()
        {
            if (m_overrideText != null)
            {
                return m_overrideText;
            }
            return m_text.GetText();
        }

        public void SetText(string text)
        {
            // Passing null clears the override and brings back the string-table text.
            m_overrideText = text;
        }

        public void SetText(StringTableType stringTable, int stringId)
        {
            // The override is cleared first; otherwise it would keep hiding the new table entry.
            m_overrideText = null;
            m_text.StringTable = stringTable;
            m_text.StringID = stringId;
        }

        public void SetText(DatabaseString databaseString)
        {
            m_overrideText = null;
            m_text.StringTable = databaseString.GetStringTable();
            m_text.StringID = databaseString.StringID;
        }
    }
}
