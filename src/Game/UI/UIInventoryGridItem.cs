/*
 * An inventory slot holding one Item (a stack) of its zone's inventory. Dropping the dragged item
 * here puts it into the zone at this slot; an item already here is swapped into the drag. A ghosted
 * item (shown in a second weapon set) is drawn faded. An unseen item carries an overlay until
 * hovered. WeaponSetBuddy is the other hand's slot of the same weapon set.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryGridItem : UIInventoryBaseGridItem
	{
		[Tooltip("The slot of the other hand in the same weapon set.")]
		public UIInventoryGridItem WeaponSetBuddy;
		[Tooltip("Shown while the item hasn't been seen.")]
		public GameObject UnseenOverlay;

		private Item m_item;

		public Item Item { get { return m_item; } }

		public bool IsItemGhosted { get { return Owner != null && Owner.IsItemGhosted(this); } }

		public void SetItem(Item item)
		{
			if (m_item == item)
				return;
			m_item = item;
			RefreshIcon();
			RefreshUnseenItemOverlay();
			OnItemReload.Trigger(this);
		}

		public void RefreshUnseenItemOverlay()
		{
			if (UnseenOverlay)
				UnseenOverlay.SetActive(m_item != null && !m_item.HasSeen);
		}

		public override ItemGameData GetItemData()
		{
			return m_item != null ? m_item.ItemData : null;
		}

		public override IInspectable InspectableContent { get { return m_item; } }

		protected override bool FilterMatches { get { return m_item == null || UIInventoryFilterManager.Accepts(m_item); } }

		public override bool IsEmpty { get { return m_item == null; } }

		protected override OnyxInt StackSize { get { return m_item != null ? m_item.StackSize : (OnyxInt)0; } }

		public override float IconBaseAlpha { get { return IsItemGhosted ? 0.5f : 1f; } }

		protected override void ShowTooltip(bool noRecurse = false)
		{
			if (m_item != null)
				UIAbilityTooltip.GlobalShow(Icon, new IAbilityTooltipContent[] { m_item });
			else
				UIBaseTooltip.GlobalHide();
		}

		/// Takes the dragged item into the zone at this slot; what the slot gives back becomes the drag.
		protected override void TryDropItemImpl(bool splitStack)
		{
			UIGlobalInventory drag = SingletonBehavior<UIGlobalInventory>.Instance;
			Item dragged = drag.DraggedItem;
			if (dragged == null || Owner == null)
			{
				drag.CancelDrag();
				return;
			}
			drag.FinishDrag();
			Item swapped = Owner.AddItem(dragged, this);
			if (swapped != null)
				drag.BeginDrag(swapped, this);
		}
	}
}
