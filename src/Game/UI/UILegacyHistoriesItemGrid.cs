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
                UILegacyHistoriesGridItem component = base.m_clones[i].GetComponent<UILegacyHistoriesGridItem>();
                component.Button.SetToggleState(component.History == history);
            }
        }

        /// <summary>
        /// Populate(0) resets the clones before they are refilled. In main-menu mode only editable
        /// histories get rows; in game every history does. num counts only shown rows: with three
        /// histories where the first is not editable, the main menu shows two rows numbered 1 and
        /// 2.
        /// </summary>
        public void SetHistories(List<LegacyGameHistory> histories)
        {
            this.m_histories = histories;
            base.Populate(0);
            if (this.m_histories != null)
            {
                int num = 0;
                for (int i = 0; i < this.m_histories.Count; i++)
                {
                    if ((UISingletonHudWindow<UILegacyHistoryManager>.Instance.Mode != UILegacyHistoryManager.UIMode.MainMenu) || histories[i].CanEdit)
                    {
                        UILegacyHistoriesGridItem item = base.ActivateClone<UILegacyHistoriesGridItem>();
                        item.SetHistory(num, this.m_histories[i]);
                        num++;
                    }
                }
            }
        }
    }
}
