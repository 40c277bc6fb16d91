/*
 * Supplies a page with an empty display name whose only child is the biographies entry; the type
 * is marked obsolete.
 */
using System;

namespace Game.UI
{
	/// <summary>
    /// A tree list page that holds the single <c>JournalTreeListBiographies</c> entry.
    /// </summary>
    [Obsolete("The biography system has been removed.")]
    public class JournalTreeListBiographyPage : ITreeListContentWithChildren
    {
        /// <summary>
        /// One static instance is shared by every page, so each load adds the same object.
        /// </summary>
        private static JournalTreeListBiographies s_Content = new JournalTreeListBiographies();

        public string GetTreeListDisplayName()
        {
            return string.Empty;
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            intoItem.AddChild(s_Content);
        }
    }
}
