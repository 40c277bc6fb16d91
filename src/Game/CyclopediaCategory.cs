/*
 * A ScriptableObject category that labels itself in a tree list with its localized name. When
 * expanded, it adds its non-null visible entries as child items.
 */
using Game.UI;
using UnityEngine;

namespace Game
{
	public class CyclopediaCategory : ScriptableObject, ITreeListContentWithChildren, ITreeListContent
	{
		public DatabaseString Name = new DatabaseString(StringTableType.Cyclopedia);

		public CyclopediaEntry[] Entries = new CyclopediaEntry[0];

        public string GetTreeListDisplayName()
        {
            return Name.GetText();
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            if (Entries.Length > 0)
            {
                foreach (CyclopediaEntry entry in Entries)
                {
                    if (entry != null && entry.IsVisible())
                    {
                        intoItem.AddChild(entry);
                    }
                }
            }
            else
            {
                // Only an empty array gets this placeholder child. A non-empty array whose entries
                // are all null or hidden adds no children at all.
                intoItem.AddChild(UITreeList.NoChildrenDefaultString.GetText(), true);
            }
        }
    }
}
