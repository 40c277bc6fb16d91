/*
 * Acts as a shop basket that stacks without limit. It caps each addition at what the player's own
 * inventory could still accept, minus what the basket already holds of that item. AddItem uses
 * that cap to split an incoming stack and returns whatever did not fit.
 */
using UnityEngine;

using Onyx;

namespace Game
{
    /// <summary>
    /// Used as the inventory when shopping, so we can buy more than we could previously hold
    /// </summary>
    public class StorePendingBuyInventory : BaseInventory
    {
        public StorePendingBuyInventory() { }

        public override bool InfiniteStacking { get { return true; } }
        
        public override OnyxInt CanAddItem(Item item, bool isSwap=false)
        {
            // A null item imposes no limit.
            if (item == null) return OnyxInt.PositiveInfinity;
            
            //! Adjust CanAddItem to consider how many already in this loot pool plus the shopkeepers inventory capacity plus weight

            //! We only give first come first served, not looking ahead to find best loot, so no effort at caching CanAddItem is made

            OnyxInt fromPlayer = GameState.PlayerCharacter.Inventory.CanAddItem(item, false);

            // Units already in the basket count against the player's room. For example, if the
            // player can take 10 and the basket holds 4, only 6 more are allowed. The Max keeps
            // the result from going negative.
            OnyxInt heldItems = GetItemCount(item.ItemData);
            fromPlayer = OnyxInt.Max(0, fromPlayer - heldItems);

            return OnyxInt.Min(base.CanAddItem(item, isSwap), fromPlayer);
        }

        public override Item AddItem(Item newItem, int forceSlot, StackBehavior stackBehavior)
        {
            if (newItem == null) return null;
            
            Item leftover = null;
            OnyxInt limit = CanAddItem(newItem);
            
            // With no room, the whole stack is handed back unchanged.
            if (limit <= 0)
            {
                return newItem;
            }
            
            // Excess beyond the limit is split off first. A stack of 9 with a limit of 6 leaves 3
            // as the leftover and adds 6.
            if (limit < newItem.StackSize)
            {
                leftover = newItem.SplitStack(newItem.StackSize - limit);
            }
            
            // Anything the base inventory also rejects is merged into the same leftover, so the
            // caller gets back one stack of everything that was not added.
            if (!Item.MergeStacks(ref leftover, base.AddItem(newItem, forceSlot, stackBehavior)))
            {
                Debug.LogError("Losing items when adding to StorePendingBuyInventory: failed to stack leftovers.");
            }

            // Null means the whole stack was added.
            return leftover;
        }
    }
} //end namespace Game
