/*
 * Binds the attached UIInventoryItemGrid to the selected character's Inventory component each time
 * the parent selection changes, caching the grid on first use.
 */
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Fills the attached UIInventoryItemGrid's inventory with the backpack inventory of the 
    /// selected character.
    /// </summary>
    [RequireComponent(typeof(UIInventoryItemGrid))]
    public class UICharacterInventoryGetter : UIParentSelectorListener<CharacterStats>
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
            // The Inventory is fetched from the selection on every change, so the grid always
            // reflects the current character.
            m_itemGrid.LoadInventory(ComponentUtils.GetComponent<Inventory>(selection));
        }
        #endregion
    }
}
