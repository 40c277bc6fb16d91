/*
 * Binds a journal note to a text input field. SetNote copies the note's text into the field, and
 * the field's value-changed listener, registered in OnyxAwake, writes every edit back to the note.
 * Renaming sets the note's title and refreshes the journal list. While no note is set, edits and
 * renames are not stored.
 */
using Onyx;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.GameData;

namespace Game.UI
{
    public class UIJournalNoteContentText : UIJournalContentText
    {
        /// <summary>
        /// Null when no note is shown, and every write-back and rename checks it first.
        /// </summary>
        private NoteEntry m_entry;
        [SerializeField]
        private TMP_InputField m_textInput;

        public override bool CanBeRenamed
        {
            get
            {
                return m_entry != null;
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_textInput.onValueChanged.AddListener(OnNoteTyping);
        }

        public void SetNote(NoteEntry note)
        {
            m_entry = note;
            if (m_entry != null)
            {
                m_textInput.text = m_entry.Text;
                m_textInput.ForceLabelUpdate();
            }
            else
            {
                m_textInput.text = string.Empty;
            }
        }

        public override void NotifyNameChanged(string newName)
        {
            base.NotifyNameChanged(newName);
            if (m_entry != null)
            {
                m_entry.Title = newName;
                UIJournalManager.Instance.RefreshItems();
            }
        }

        public void ActivateInputField()
        {
            m_textInput.textComponent.Reposition();
            m_textInput.ActivateInputField();
            m_textInput.MoveTextEnd(false);
        }

        public static string GetTimestampString()
        {
            return GetTimestampString(WorldTime.Instance.CurrentTime);
        }

        /// <summary>
        /// Joins the time formatted with string 264 and the date formatted with string 1731.
        /// </summary>
        public static string GetTimestampString(GameDateTime ts)
        {
            return ts.Format(GuiStringTable.GetText(264)) + GuiStringTable.Format(1731, ts.GetDate());
        }

        private void OnNoteTyping(string text)
        {
            // On three newlines in a row, the last newline is replaced by the timestamp and a
            // newline, so "abc\n\n\n" becomes "abc\n\n" + stamp + "\n".
            if (text.EndsWith("\n\n\n", System.StringComparison.CurrentCultureIgnoreCase))
            {
                string stampedText = text.Substring(0, text.Length - 1) + GetTimestampString() + "\n";
                m_textInput.text = stampedText;
                // Reassigned so the note stores the stamped text rather than the typed text.
                text = stampedText;
                m_textInput.textComponent.Reposition();
                // Puts the caret after the inserted stamp so typing continues from there.
                m_textInput.MoveTextEnd(false);
            }
            if (m_entry != null)
            {
                m_entry.Text = text;
            }
        }
    }
}
