/*
 * Builds the grid of legacy-history rows from a list using UIPopulator clones, and toggles the row
 * that matches the current selection.
 */
namespace Game.UI
{
    using System.Collections.Generic;

    public class UILegacyHistoriesItemGrid : UIPopulator
    {
        private List<LegacyGameHistory> m_histories;

        /// <summary>
        /// Matching is by reference. Every row is toggled, and only the row holding the same object
        /// is turned on, so null turns all rows off.
        /// </summary>
        public void SelectHistory(LegacyGameHistory history)
        {
            for (int i = 0; i < base.m_clones.Count; i++)
            {
                UILegacyHistoriesGridItem gridItem = base.m_clones[i].GetComponent<UILegacyHistoriesGridItem>();
                gridItem.Button.SetToggleState(gridItem.History == history);
            }
        }

        /// <summary>
        /// Populate(0) resets the clones before they are refilled. In main-menu mode only editable
        /// histories get rows; in game every history does. shownCount counts only shown rows: with three
        /// histories where the first is not editable, the main menu shows two rows numbered 1 and
        /// 2.
        /// </summary>
        public void SetHistories(List<LegacyGameHistory> histories)
        {
            this.m_histories = histories;
            base.Populate(0);
            if (this.m_histories != null)
            {
                int shownCount = 0;
                for (int i = 0; i < this.m_histories.Count; i++)
                {
                    if ((UISingletonHudWindow<UILegacyHistoryManager>.Instance.Mode != UILegacyHistoryManager.UIMode.MainMenu) || histories[i].CanEdit)
                    {
                        UILegacyHistoriesGridItem gridItem = base.ActivateClone<UILegacyHistoriesGridItem>();
                        gridItem.SetHistory(shownCount, this.m_histories[i]);
                        shownCount++;
                    }
                }
            }
        }
    }
}
