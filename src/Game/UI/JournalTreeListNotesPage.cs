/*
 * Supplies a page with an empty display name whose only child is one static notes entry shared by
 * every load.
 */
namespace Game.UI
{
	public class JournalTreeListNotesPage : ITreeListContentWithChildren
    {
        private static JournalTreeListNotes s_Notes = new JournalTreeListNotes();

        public string GetTreeListDisplayName()
        {
            return string.Empty;
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            intoItem.AddChild(s_Notes);
        }
    }
}
