/*
 * Extension that walks an item container in enumeration order and returns the first non-null item
 * that is an instance of the given item data, or null when none is.
 */
using System.Collections.Generic;
using Game.GameData;
using Onyx;

namespace Game
{
    public static class IItemContainerUtility
    {
        public static Item FindFirstItemOfType(this IItemContainer container, ItemGameData dataType)
        {
            // The explicit cast requires the container's concrete type to also implement
            // IEnumerable<Item>; otherwise it throws.
            foreach (Item item in (IEnumerable<Item>)container)
            {
                if (item != null && GameDataUtility.IsInstanceOf(item, dataType))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
