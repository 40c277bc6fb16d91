/*
 * Builds the notes node: a create-note button, a blank spacer child, then one child per existing
 * note. Clicking the button calls the journal manager's handler, which is expected to add the note
 * that later loads list.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
	/// <summary>
    /// A tree list entry called "Notes." It contains a button that creates a new note, followed by
    /// one entry for each existing <c>NoteEntry</c>.
    /// </summary>
    public class JournalTreeListNotes : ITreeListContentWithChildren
    {
        public string GetTreeListDisplayName()
        {
            return GuiStringTable.GetText(61);
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            UITreeListItem createNewNoteButton = intoItem.AddChild(GuiStringTable.GetText(1835), false);
            // The handler is attached to the newly added child, so each load wires only its own
            // button.
            createNewNoteButton.OnClick += UISingletonHudWindow<UIJournalManager>.Instance.OnCreateNewNote;
            // The blank child separates the button from the notes list below it.
            intoItem.AddChild(string.Empty, true);

            // Notes keep NotesManager's order; nothing here sorts them.
            foreach (NoteEntry note in NotesManager.Instance.Notes)
            {
                intoItem.AddChild(note);
            }
        }
    }
}
