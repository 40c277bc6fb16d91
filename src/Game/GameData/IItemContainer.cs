/*
 * Something that holds items: an inventory, an equipment set, a ship.
 */
using Game;
using UnityEngine;

namespace Game.GameData
{
    public interface IItemContainer
    {
        GameObject GetGameObject();
        
        void DestroyItem(Item item);
        
        Item ReplaceItem(Item currentItem, Item newItem);
    }
}
