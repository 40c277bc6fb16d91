/*
 * Something that holds items: an inventory, an equipment set, a ship; enumerating it gives its items.
 */
using Game;
using UnityEngine;

namespace Game.GameData
{
    public interface IItemContainer : System.Collections.IEnumerable
    {
        GameObject GetGameObject();
        
        void DestroyItem(Item item);
        
        Item ReplaceItem(Item currentItem, Item newItem);
    }
}
