/*
 * Binds the attached UIInventoryItemGrid to the selected character's QuickbarInventory on every
 * parent selection change, caching the grid component the first time it is needed.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Fills the attached UIInventoryItemGrid's inventory with the quickbar inventory of the 
    /// selected character.
    /// </summary>
    [RequireComponent(typeof(UIInventoryItemGrid))]
    public class UICharacterQuickbarInventoryGetter : UIParentSelectorListener<CharacterStats>
    {
        #region Fields
        /// <summary>
        /// Component coupling the UIInventoryItemGrid with an inventory.
        /// </summary>
        private UIInventoryItemGrid m_itemGrid;
        #endregion

        
        #region UIParentSelectorListener
        /// <summary>
        /// Links the UIInventoryItemGrid with the selected character's inventory.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            base.NotifySelectionChanged(selection);
            if (m_itemGrid == null)
            {
                m_itemGrid = GetComponent<UIInventoryItemGrid>();
            }
            // The QuickbarInventory is fetched from the selection on every change, so the grid
            // always reflects the current character.
            m_itemGrid.LoadInventory(ComponentUtils.GetComponent<QuickbarInventory>(selection));
        }
        #endregion
    }
}
