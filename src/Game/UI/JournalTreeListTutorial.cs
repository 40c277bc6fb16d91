/*
 * Represents one tutorial category in the journal tree. It names itself from the string table by
 * category and, when expanded, adds its tutorials sorted by title.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
	public class JournalTreeListTutorial : ITreeListContentWithChildren
    {
        public List<TutorialGameData> Tutorials = new List<TutorialGameData>();
        public TutorialCategoryEnum Category;

        public string GetTreeListDisplayName()
        {
            // Each known category maps to a fixed string-table text; None and any other value fall
            // through to the error text.
            switch (Category)
            {
                case TutorialCategoryEnum.Basic:
                    {
                        return GuiStringTable.GetText(4613);
                    }
                case TutorialCategoryEnum.Combat:
                    {
                        return GuiStringTable.GetText(4614);
                    }
                case TutorialCategoryEnum.GameSystems:
                    {
                        return GuiStringTable.GetText(4615);
                    }
                case TutorialCategoryEnum.ShipManagement:
                    {
                        return GuiStringTable.GetText(3235);
                    }
                case TutorialCategoryEnum.ShipCombat:
                    {
                        return GuiStringTable.GetText(3583);
                    }
                case TutorialCategoryEnum.UI:
                    {
                        return GuiStringTable.GetText(4616);
                    }
                default:
                    return "*error* Uncategorized *error*";
            }
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            // Sorts the list in place on every expansion, so the order doesn't depend on how the
            // list was filled.
            SortTutorials();
            foreach (TutorialGameData data in Tutorials)
            {
                intoItem.AddChild(data);
            }
        }

        public void SortTutorials()
        {
            // Uses the two-argument string.Compare, which is culture-sensitive and case-sensitive,
            // unlike the case-insensitive bestiary sort.
            Tutorials.Sort((a, b) => { return string.Compare(a.GetTitle(), b.GetTitle()); });
        }
    }
}
