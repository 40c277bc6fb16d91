/*
 * Fills the journal's bestiary node with every visible top-level bestiary entry, sorted by display
 * name. The entry currently chosen in the journal manager is traced up to its top-level ancestor,
 * and that ancestor gets the true flag when children are added. A placeholder child is added when
 * no entry qualifies.
 */
using System;
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
	/// <summary>
    /// A tree list entry called "Bestiary." It's a number of <c>BestiaryEntryGameData</c> children,
    /// one for each visible top-level entry in the <c>BestiaryManager</c>. The selection's the top-level
    /// entry of the current <c>BestiaryEntryGameData</c>.
    /// </summary>
    public class JournalTreeListBestiary : ITreeListContentWithChildren
    {
        public string GetTreeListDisplayName()
        {
            return GuiStringTable.GetText(302);
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            List<ITreeListContent> content = new List<ITreeListContent>();
            foreach (BestiaryEntryGameData entry in BestiaryManager.GetAllEntries())
            {
                // Nested entries are left out here; they appear only below their top-level parent.
                if (entry.IsTopLevel && entry.IsVisible())
                {
                    content.Add(entry);
                }
            }
            ITreeListContent selected = null;
            if (UISingletonHudWindow<UIJournalManager>.Instance.CyclopediaCurrentBestiary != null)
            {
                BestiaryEntryGameData target = UISingletonHudWindow<UIJournalManager>.Instance.CyclopediaCurrentBestiary;
                // Climbs ParentObject until it reaches a top-level entry, so choosing a nested
                // creature still marks its root in this list.
                while (!target.IsTopLevel)
                {
                    target = target.ParentObject;
                }
                selected = target;
            }
            if (content.Count > 0)
            {
                // Sorts case-insensitively in the current culture, so "bat" and "Bear" order by
                // letters rather than by case.
                content.Sort((x, y) => string.Compare(x.GetTreeListDisplayName(), y.GetTreeListDisplayName(), StringComparison.CurrentCultureIgnoreCase));
                foreach (ITreeListContent data in content)
                {
                    // Uses a reference comparison, so only the exact top-level ancestor object
                    // gets true.
                    intoItem.AddChild(data, selected == data);
                }
            }
            else
            {
                // Shown when nothing is visible yet, so the node never expands to an empty list.
                intoItem.AddChild(UITreeList.NoChildrenDefaultString.GetText(), true);
            }
        }
    }
}
