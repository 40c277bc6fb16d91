/*
 * When shown, points the stash grid at the ShowOnTab filter and opens the inventory window if it
 * is closed. When hidden, resets the tab to Weapons before the base hide.
 */
using Game.GameData;
using System;

namespace Game.UI
{
	[Obsolete("This window needs to be reskinned and fixed if it's going to be used.")]
	public class UIStashManager : UISingletonHudWindow<UIStashManager>
	{
		public UIInventoryStashGrid StashGrid;

		public ItemFilter ShowOnTab = ItemFilter.Weapons;

		protected override void Show()
		{
			StashGrid.CurrentFilter = ShowOnTab;
			if (!UISingletonHudWindow<UIInventoryManager>.Instance.WindowActive())
			{
				UISingletonHudWindow<UIInventoryManager>.Instance.ShowWindow();
			}
		}

		protected override bool Hide(bool forced)
		{
			ShowOnTab = ItemFilter.Weapons;
			// An item still being dragged out of the stash grid is put back into that grid, and
			// the drag is finished.
			if (Onyx.SingletonBehavior<UIGlobalInventory>.Instance.DraggedSource && Onyx.SingletonBehavior<UIGlobalInventory>.Instance.DraggedSource.Owner == StashGrid.ItemGrid)
			{
				StashGrid.ItemGrid.AddItem(Onyx.SingletonBehavior<UIGlobalInventory>.Instance.DraggedItem);
				Onyx.SingletonBehavior<UIGlobalInventory>.Instance.FinishDrag();
			}
			return base.Hide(forced);
		}
	}
}
