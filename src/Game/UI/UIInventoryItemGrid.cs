/*
 * An inventory shown as a grid of slots: every item of the loaded inventory that passes
 * InclusionFilter, ordered by SortComparison, fills one slot (more slots are cloned from the first
 * as needed). Items dropped on the grid go into the inventory (what didn't fit comes back to the
 * drag), items taken leave it; a read-only grid shows a list of items and takes nothing. LootAll
 * moves everything into another inventory. The grid reloads whenever its inventory changes.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIInventoryItemGrid : UIInventoryItemZone
	{
		[Tooltip("Slots that come and go with reloads keep their widgets instead of building them again.")]
		public bool RecycleWidgets = true;
		[Tooltip("Cloned when the inventory holds more items than there are slots; defaults to the first slot.")]
		public UIInventoryGridItem SlotPrefab;

		public Func<Item, bool> InclusionFilter;
		public Comparison<Item> SortComparison;

		private BaseInventory m_inventory;
		private IList<Item> m_readOnlyItems;

		public BaseInventory Inventory { get { return m_inventory; } }

		public bool IsReadOnly { get { return m_readOnlyItems != null; } }

		public void LoadInventory(BaseInventory inventory)
		{
			if (m_inventory != null)
			{
				m_inventory.OnAdded.UnsubscribeSafe(OnInventoryAdded);
				m_inventory.OnRemoved.UnsubscribeSafe(OnInventoryRemoved);
			}
			m_inventory = inventory;
			m_readOnlyItems = null;
			OwnerObject = inventory;
			if (inventory != null)
			{
				OwnerGameObject = inventory.gameObject;
				inventory.OnAdded.Subscribe(OnInventoryAdded);
				inventory.OnRemoved.Subscribe(OnInventoryRemoved);
			}
			Reload();
		}

		/// Shows the items without letting any be taken or put.
		public void LoadReadOnlyInventory(IList<Item> items)
		{
			LoadInventory(null);
			m_readOnlyItems = items;
			Reload();
		}

		protected override void OnyxDestroy()
		{
			if (m_inventory != null)
			{
				m_inventory.OnAdded.UnsubscribeSafe(OnInventoryAdded);
				m_inventory.OnRemoved.UnsubscribeSafe(OnInventoryRemoved);
			}
			base.OnyxDestroy();
		}

		private void OnInventoryAdded(BaseInventory sender, Item item)
		{
			Reload();
		}

		private void OnInventoryRemoved(BaseInventory sender, Item item, bool original)
		{
			Reload();
		}

		public override void Reload()
		{
			List<Item> items = new List<Item>();
			IEnumerable<Item> source = m_readOnlyItems ?? (IEnumerable<Item>)m_inventory;
			if (source != null)
			{
				foreach (Item item in source)
				{
					if (item != null && (InclusionFilter == null || InclusionFilter(item)))
						items.Add(item);
				}
			}
			if (SortComparison != null)
				items.Sort(SortComparison);

			List<UIInventoryGridItem> slots = new List<UIInventoryGridItem>();
			foreach (UIInventoryBaseGridItem child in m_children)
			{
				UIInventoryGridItem slot = child as UIInventoryGridItem;
				if (slot)
					slots.Add(slot);
			}
			UIInventoryGridItem prefab = SlotPrefab ? SlotPrefab : (slots.Count > 0 ? slots[0] : null);
			while (prefab != null && slots.Count < items.Count)
			{
				UIInventoryGridItem clone = Instantiate(prefab, prefab.transform.parent ? prefab.transform.parent : transform);
				RegisterChild(clone);
				slots.Add(clone);
			}
			for (int i = 0; i < slots.Count; ++i)
				slots[i].SetItem(i < items.Count ? items[i] : null);
		}

		/// Puts the item into the inventory; returns what didn't fit.
		public Item AddItem(Item item)
		{
			return AddItem(item, null);
		}

		/// Moves every item into the target inventory; what doesn't fit stays here.
		public void LootAll(BaseInventory target)
		{
			if (m_inventory == null || target == null)
				return;
			foreach (Item item in new List<Item>(m_inventory))
			{
				Item taken = RemoveItem(item, null);
				if (taken == null)
					continue;
				Item leftover = target.AddItem(taken);
				if (leftover != null)
					m_inventory.AddItem(leftover);
			}
			Reload();
		}

		protected override Item RemoveItemImpl(Item item, UIInventoryBaseGridItem where)
		{
			return IsReadOnly || m_inventory == null ? null : m_inventory.RemoveItem(item);
		}

		protected override OnyxInt CanAddItemImpl(Item item, UIInventoryGridItem where)
		{
			return IsReadOnly || m_inventory == null ? (OnyxInt)0 : m_inventory.CanAddItem(item);
		}

		protected override Item AddItemImpl(Item item, UIInventoryGridItem where)
		{
			return IsReadOnly || m_inventory == null ? item : m_inventory.AddItem(item);
		}
	}
}
