/*
 * The item the player is dragging between inventory slots, whatever window they belong to. A real
 * drag takes the item out of its zone (its location becomes Dragged) until it is dropped on a slot,
 * which finishes the drag, or the drag is cancelled, which puts it back where it came from. A ghost
 * drag carries a copy of an item that stays where it is; a data drag carries an item's data only.
 * Items picked together are dropped together (FinishMultidragAt). Errors of a refused drop are
 * posted as a message until hidden.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIGlobalInventory : SingletonBehavior<UIGlobalInventory>
	{
		public TMP_Text MessageLabel;

		public event Action<bool> OnDraggingChanged;

		private readonly List<Item> m_multiDragged = new List<Item>();

		public Item DraggedItem { get; private set; }
		public ItemGameData DraggedItemData { get; private set; }
		public UIInventoryBaseGridItem DraggedSource { get; private set; }
		public bool RealDrag { get; private set; }
		public bool IsDraggingGhostItem { get; private set; }
		public string Message { get; private set; }

		public bool IsDraggingDataItem { get { return DraggedItem == null && DraggedItemData != null; } }
		public bool IsDraggingItem { get { return DraggedItem != null || DraggedItemData != null || MultiDrag; } }
		public bool MultiDrag { get { return m_multiDragged.Count > 0; } }

		public ItemGameData GetDraggedItemData()
		{
			return DraggedItem != null ? DraggedItem.ItemData : DraggedItemData;
		}

		/// Picks up what the slot holds; a real drag takes the item out of the slot's zone.
		public void BeginDrag(UIInventoryBaseGridItem source, bool realDrag)
		{
			UIInventoryGridItem gridItem = source as UIInventoryGridItem;
			if (gridItem != null && gridItem.Item != null)
			{
				Item item = gridItem.Item;
				if (realDrag && source.Owner != null)
					item = source.Owner.RemoveItem(item, source) ?? item;
				SetDrag(item, null, source, realDrag, false);
			}
			else if (!source.IsEmpty)
			{
				SetDrag(null, source.GetItemData(), source, false, false);
			}
		}

		/// Picks up an item that is already out of any inventory, coming from the given slot.
		public void BeginDrag(Item item, UIInventoryBaseGridItem source)
		{
			SetDrag(item, null, source, true, false);
		}

		public void BeginDragGhost(UIInventoryBaseGridItem source, bool realDrag)
		{
			UIInventoryGridItem gridItem = source as UIInventoryGridItem;
			if (gridItem != null && gridItem.Item != null)
				SetDrag(gridItem.Item, null, source, realDrag, true);
		}

		private void SetDrag(Item item, ItemGameData data, UIInventoryBaseGridItem source, bool realDrag, bool ghost)
		{
			DraggedItem = item;
			DraggedItemData = data;
			DraggedSource = source;
			RealDrag = realDrag;
			IsDraggingGhostItem = ghost;
			if (item != null && realDrag)
				item.Location = Item.ItemLocation.Dragged;
			if (OnDraggingChanged != null)
				OnDraggingChanged(IsDraggingItem);
		}

		/// The dragged item was placed somewhere: the drag ends without putting anything back.
		public void FinishDrag()
		{
			bool was = IsDraggingItem;
			DraggedItem = null;
			DraggedItemData = null;
			DraggedSource = null;
			RealDrag = false;
			IsDraggingGhostItem = false;
			m_multiDragged.Clear();
			if (was && OnDraggingChanged != null)
				OnDraggingChanged(false);
		}

		/// Ends the drag, putting a really dragged item back into the zone it came from.
		public void CancelDrag()
		{
			Item item = DraggedItem;
			UIInventoryBaseGridItem source = DraggedSource;
			bool real = RealDrag && !IsDraggingGhostItem;
			List<Item> multi = new List<Item>(m_multiDragged);
			FinishDrag();
			if (real && item != null && source != null && source.Owner != null)
				source.Owner.AddItem(item, source as UIInventoryGridItem);
			foreach (Item other in multi)
			{
				if (source != null && source.Owner != null && other != item)
					source.Owner.AddItem(other, null);
			}
		}

		/// Drops every item picked together into the zone.
		public void FinishMultidragAt(UIInventoryItemZone zone)
		{
			List<Item> items = new List<Item>(m_multiDragged);
			FinishDrag();
			foreach (Item item in items)
				zone.AddItem(item, null);
		}

		/// A drop arriving on a slot counts when something is being dragged.
		public bool TryDragDrop()
		{
			return IsDraggingItem;
		}

		/// False (and the drag ends) when the dragged item was destroyed meanwhile.
		public bool ValidateDrag()
		{
			if (DraggedItem != null && DraggedItem.Location == Item.ItemLocation.Destroyed)
			{
				FinishDrag();
				return false;
			}
			return IsDraggingItem;
		}

		/// The item still sits in the slot it is dragged from (nothing was taken out).
		public bool DragOwnerIsSame()
		{
			return DraggedSource != null && (!RealDrag || IsDraggingGhostItem);
		}

		public void UnselectAll()
		{
			m_multiDragged.Clear();
		}

		public void PostMessage(string message, UISprite icon)
		{
			Message = message;
			if (MessageLabel)
			{
				MessageLabel.text = message;
				MessageLabel.gameObject.SetActive(!string.IsNullOrEmpty(message));
			}
		}

		public void HideMessage()
		{
			PostMessage(string.Empty, null);
		}

		/// Destroys the whole dragged item.
		public void DestroyItem()
		{
			Item item = DraggedItem;
			FinishDrag();
			if (item != null)
				item.Destroy();
		}

		/// Destroys some of the dragged stack; the drag ends when none is left.
		public void DestroyItem(Item item, int count)
		{
			if (item == null)
				return;
			if (item.StackSize > count)
			{
				item.StackSize -= count;
				return;
			}
			if (item == DraggedItem)
				FinishDrag();
			item.Destroy();
		}
	}
}
