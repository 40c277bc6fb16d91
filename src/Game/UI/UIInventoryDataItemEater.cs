/*
 * Discards data items dropped here: when the global inventory is dragging one and accepts the
 * drop, the dragged item is destroyed.
 */
namespace Game.UI
{
	using Game.GameData;
	using Onyx;

	using UnityEngine;

	public class UIInventoryDataItemEater : OnyxBehavior
	{
		void OnDrop(GameObject source)
		{
			if (SingletonBehavior<UIGlobalInventory>.Instance.IsDraggingDataItem)
			{
				if (SingletonBehavior<UIGlobalInventory>.Instance.TryDragDrop())
				{
					// After dropping we update the global inventory to remove the drag item.
					SingletonBehavior<UIGlobalInventory>.Instance.DestroyItem();
				}
			}

		}
	}
}
