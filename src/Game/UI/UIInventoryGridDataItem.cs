/*
 * A single-item inventory slot that is filled by a drag or by SetDataItem and emptied by clicking.
 * SetDataItem first unsets the old item and then stores the new one. Replacing one item with
 * another therefore fires removed, changed, added, changed in that order. The ItemData setter
 * refreshes the icon and triggers the item reload only when the value actually changes.
 */
namespace Game.UI
{
	using Game.GameData;
	using Onyx;
	using UnityEngine;

	public class UIInventoryGridDataItem : UIInventoryBaseGridItem
	{
		public readonly OnyxEvent OnDataItemChanged = new OnyxEvent();
		public readonly OnyxEvent<UIInventoryGridDataItem,ItemGameData> OnDataItemAdded = new OnyxEvent<UIInventoryGridDataItem,ItemGameData>();
		public readonly OnyxEvent<UIInventoryGridDataItem,ItemGameData> OnDataItemRemoved = new OnyxEvent<UIInventoryGridDataItem,ItemGameData>();
		[SerializeField]
		bool m_cancelDragAfterDrop = false;

		public ItemGameData ItemData
		{
			get { return m_itemData; }
			set
			{
				if (m_itemData != value)
				{
					m_itemData = value;
					RefreshIcon();
					OnItemReload.Trigger(this);
				}
			}
		}
		
		public override ItemGameData GetItemData()
		{
			return m_itemData;
		}
		
		public override IInspectable InspectableContent
		{
			get
			{
				return m_itemData;
			}
		}
		
		protected override bool FilterMatches
		{
			get
			{
				// This never gets filtered out.
				return true;
			}
		}
		
		public override bool IsEmpty
		{
			get
			{
				return DataObject.IsNullOrEmpty(m_itemData);
			}
		}
		
		protected override OnyxInt StackSize
		{
			// The slot holds at most one item, so the stack is 1 when filled and 0 when empty.
			get { return IsEmpty ? 0 : 1; }
		}

		public override float IconBaseAlpha
		{
			get { return 0.78431374f; }
		}
		
		protected override void DoClick()
		{
			// A click empties the slot, firing removed for a held item and then changed.
			UnsetDataItem();
		}
		
		protected override void ShowTooltip(bool noRecurse = false)
		{
			// Only show if we aren't empty.
			if (!IsEmpty)
			{
				UIAbilityTooltip.GlobalShow(this.Icon, new IAbilityTooltipContent[] { this.ItemData });
			}
			else 
			{
				UIBaseTooltip.GlobalHide();
			}
		}
		
		protected override void TryDropItemImpl(bool splitStack)
		{
			SetDataItem(SingletonBehavior<UIGlobalInventory>.Instance.GetDraggedItemData());
			// When set, the drag is cancelled once the dropped item is stored.
			if (m_cancelDragAfterDrop)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.CancelDrag();
			}
		}

		public void SetDataItem(ItemGameData itemData)
		{
			// Dropping the item the slot already holds cancels the drag and fires no events.
			if (ItemData == itemData)
			{
				SingletonBehavior<UIGlobalInventory>.Instance.CancelDrag();
				return;
			}

			UnsetDataItem(); // clean up old item data

			ItemData = itemData;

			if (!DataObject.IsNullOrEmpty(ItemData))
			{
				OnDataItemAdded.Trigger(this, ItemData);
			}

			OnDataItemChanged.Trigger();
		}

		public void UnsetDataItem()
		{
			if (!DataObject.IsNullOrEmpty(ItemData))
			{
				OnDataItemRemoved.Trigger(this, ItemData);
			}

			ItemData = null;
			OnDataItemChanged.Trigger();
		}
		
		Game.GameData.ItemGameData m_itemData;
	}
}
