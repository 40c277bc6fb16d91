/*
 * Inventory item zone whose Reload does nothing; any attempt to add an item, check whether one can
 * be added, or remove one through it throws InvalidOperationException.
 */
using System;
using Game.GameData;
using JetBrains.Annotations;
using Onyx;

namespace Game.UI
{
    [Serializable]
    [UsedImplicitly]
    public class UIShipDuelEventsItemZone : UIInventoryItemZone
    {
        public override void Reload() { }

        protected override Item AddItemImpl(Item item, UIInventoryGridItem where)
        {
            throw new InvalidOperationException();
        }

        protected override OnyxInt CanAddItemImpl(Item item, UIInventoryGridItem where)
        {
            throw new InvalidOperationException();
        }

        protected override Item RemoveItemImpl(Item item, UIInventoryBaseGridItem where)
        {
            throw new InvalidOperationException();
        }
    }
}
