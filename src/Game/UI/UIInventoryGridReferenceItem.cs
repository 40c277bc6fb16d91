/*
 * A grid slot that holds a reference to an item rather than a stack. Dropping a dragged item
 * stores the reference, and clicking clears it. Each change of ItemReference refreshes the icon
 * and fires the slot reload event that dependent widgets listen to. PutItem and RemoveItem also
 * raise added and removed events, while SetItem and UnsetItem change the reference silently.
 */
using Onyx;

namespace Game.UI
{
	public class UIInventoryGridReferenceItem : UIInventoryBaseGridItem
	{
		private Item m_itemReference;

		public readonly OnyxEvent<UIInventoryGridReferenceItem, Item> OnReferenceItemAdded = new OnyxEvent<UIInventoryGridReferenceItem, Item>();

		public readonly OnyxEvent<UIInventoryGridReferenceItem, Item> OnReferenceItemRemoved = new OnyxEvent<UIInventoryGridReferenceItem, Item>();

		public Item ItemReference
		{
			get
			{
				return m_itemReference;
			}
			set
			{
				// Assigning the same reference does nothing, so no icon refresh or reload fires.
				if (m_itemReference != value)
				{
					m_itemReference = value;
					RefreshIcon();
					OnItemReload.Trigger(this);
				}
			}
		}

		public override Game.GameData.ItemGameData GetItemData()
		{
			return m_itemReference?.ItemData;
		}

		public override IInspectable InspectableContent => m_itemReference;

		protected override bool FilterMatches
		{
			get
			{
				if (m_itemReference != null)
				{
					return UIInventoryFilterManager.Accepts(m_itemReference);
				}
				// An empty slot never matches the filter.
				return false;
			}
		}

		public override bool IsEmpty => m_itemReference == null;

		protected override OnyxInt StackSize
		{
			get
			{
				// Stack size is always 0 or 1, since the slot holds at most one reference.
				if (IsEmpty)
				{
					return 0;
				}
				return 1;
			}
		}

		public override float IconBaseAlpha => 1f;

		protected override void DoClick()
		{
			RemoveItem();
		}

		protected override void ShowTooltip(bool noRecurse = false)
		{
			if (!IsEmpty)
			{
				if (ItemReference is ShipCrewMember shipCrewMember)
				{
					UIShipCrewMemberTooltip.GlobalShow(m_HoveredSprite, shipCrewMember);
				}
				else
				{
					UIAbilityTooltip.GlobalShow(Icon, ItemReference);
				}
			}
			else
			{
				UIBaseTooltip.GlobalHide();
			}
		}

		protected override void TryDropItemImpl(bool splitStack)
		{
			PutItem(SingletonBehavior<UIGlobalInventory>.Instance.DraggedItem);
			// The drag is cancelled after the reference is stored.
			SingletonBehavior<UIGlobalInventory>.Instance.CancelDrag();
		}

		public void PutItem(Item item)
		{
			if (ItemReference != item)
			{
				// Replacing A with B fires, in order: a reload with the slot empty, then
				// removed(A), then a reload with B, then added(B).
				RemoveItem();
				ItemReference = item;
				if (ItemReference != null)
				{
					OnReferenceItemAdded.Trigger(this, ItemReference);
				}
			}
		}

		public void RemoveItem()
		{
			Item item = ItemReference;
			ItemReference = null;
			if (item != null)
			{
				OnReferenceItemRemoved.Trigger(this, item);
			}
		}

		public void SetItem(Item item)
		{
			if (ItemReference != item)
			{
				ItemReference = item;
			}
		}

		public void UnsetItem()
		{
			ItemReference = null;
		}
	}
}
