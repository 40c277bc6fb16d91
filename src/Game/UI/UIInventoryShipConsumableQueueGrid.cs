/*
 * Loads either the ship food queue or the ship drink queue of the player's inventory into the item
 * grid on the same object, chosen by a serialized enum. The grid is fetched in awake and filled
 * again on every enable, so the shown queue is reloaded each time the object becomes active.
 */
using UnityEngine;
using Onyx;
using System;

namespace Game.UI
{
    [RequireComponent(typeof(UIInventoryItemGrid))]
    public class UIInventoryShipConsumableQueueGrid : OnyxBehavior
    {
        public enum ConsumableGridType
        {
            Food,
            Drink
        }

        [Tooltip("Which consumable queue to load into this grid.")]
        [SerializeField]
        private ConsumableGridType m_type;

        private UIInventoryItemGrid m_itemGrid;

        protected override void OnyxAwake()
        {
            // The required UIInventoryItemGrid is fetched once here; LoadInventory relies on it
            // being set before enable.
            m_itemGrid = GetComponent<UIInventoryItemGrid>();
            base.OnyxAwake();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            LoadInventory();

        }

        private void LoadInventory()
        {
            switch (m_type)
            {
                case ConsumableGridType.Food:
                    m_itemGrid.LoadInventory(GameState.PlayerCharacter.Inventory.ShipFoodInventory);
                    break;
                case ConsumableGridType.Drink:
                    m_itemGrid.LoadInventory(GameState.PlayerCharacter.Inventory.ShipDrinkInventory);
                    break;
                default:
                    // Any enum value other than Food or Drink, such as a stray serialized number,
                    // throws here.
                    throw new NotImplementedException();
            }
        }
    }
}
