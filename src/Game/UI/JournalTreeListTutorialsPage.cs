/*
 * Builds the tutorials page as one child per category that has tutorials. Each load rebuilds the
 * static category map from every tutorial the resource manager returns. TryAdd is then called once
 * per category, so the order of those calls is the order on the page. Each category child gets its
 * own filtered list, which it sorts by title when it is expanded.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
	public class JournalTreeListTutorialsPage : ITreeListContentWithChildren
    {
        private static Dictionary<TutorialCategoryEnum, List<TutorialGameData>> s_categorizedTutorials =
            new Dictionary<TutorialCategoryEnum, List<TutorialGameData>>();

        public string GetTreeListDisplayName()
        {
            return string.Empty;
        }

        public void LoadTreeListChildren(UITreeListItem intoItem)
        {
            // Replaced on every load, so lists from an earlier load never add to this load's
            // counts.
            s_categorizedTutorials = new Dictionary<TutorialCategoryEnum, List<TutorialGameData>>();
            List<TutorialGameData> allTutorials = new List<TutorialGameData>();
            ResourceManager.GetGameDataObjects(allTutorials);
            // Call order fixes display order; uncategorized tutorials come last.
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.Basic);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.Combat);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.GameSystems);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.ShipManagement);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.ShipCombat);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.UI);
            TryAdd(intoItem, allTutorials, TutorialCategoryEnum.None);
        }

        /// <summary>
        /// Filters the tutorials that match one category, records them in the static map, and adds
        /// a child only when that category has any. Example: two Combat tutorials give one Combat
        /// child holding those two; zero give no child.
        /// </summary>
        private void TryAdd(UITreeListItem intoItem, List<TutorialGameData> allTutorials, TutorialCategoryEnum category)
        {
            List<TutorialGameData> categoryTutorials = new List<TutorialGameData>();
            for (int t = 0; t < allTutorials.Count; t++)
            {
                if (allTutorials[t].Category == category)
                {
                    categoryTutorials.Add(allTutorials[t]);
                }
            }
            // Since the map is fresh each load, the key is missing on the first call for a
            // category and the list starts empty.
            if (!s_categorizedTutorials.ContainsKey(category))
            {
                s_categorizedTutorials.Add(category, new List<TutorialGameData>());
            }
            for (int c = 0; c < categoryTutorials.Count; c++)
            {
                s_categorizedTutorials[category].Add(categoryTutorials[c]);
            }

            if (s_categorizedTutorials[category].Count > 0)
            {
                // The child gets the local filtered list, not the map's list, though both hold the
                // same tutorials.
                intoItem.AddChild(new JournalTreeListTutorial()
                {
                    Category = category,
                    Tutorials = categoryTutorials
                }, false);
            }
        }
    }
}
