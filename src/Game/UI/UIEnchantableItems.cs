/*
 * Fills the item grid on the same object with the party's enchantable items as a read-only
 * inventory. The list is rebuilt on enable and whenever the parent crafting window reports a
 * crafted recipe, since a craft can change which items still have an enchant available. Items are
 * kept sorted as they are inserted, using a binary search with a comparer that puts items with an
 * available enchant first and then orders by display name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
    public class UIEnchantableItems : OnyxBehavior
    {
        private UIInventoryItemGrid m_grid;
        private ICraftingWindow m_parentWindow;

        /// <summary>
        /// Both lists are reused across rebuilds; GetEnchantableItems returns the same
        /// m_enchantableItems instance each time, refilled.
        /// </summary>
        private List<Item> m_enchantableItems = new List<Item>();
        private List<SortableItem> m_sortableEnchantableItems = new List<SortableItem>();
        
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_grid = GetComponent<UIInventoryItemGrid>();
            m_parentWindow = GetComponentInParent<ICraftingWindow>();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            m_parentWindow.OnRecipeCrafted.Subscribe(OnRecipeCrafted);
            Reload();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            if(m_parentWindow != null)
                m_parentWindow.OnRecipeCrafted.Unsubscribe(OnRecipeCrafted);
        }

        /// <summary>
        /// When recipe has been created, target item may now have different outcomes
        /// </summary>
        private void OnRecipeCrafted()
        {
            m_grid.LoadReadOnlyInventory(GetEnchantableItems());
        }

        public void Reload()
        {
            m_grid.LoadReadOnlyInventory(GetEnchantableItems());
        }

        /// <summary>
        /// Retrieve list of <typeparamref name="Item"/> that has any <typeparamref name="EnchantingData"/> entries avaiable.
        /// </summary>
        private IList<Item> GetEnchantableItems()
        {
            m_sortableEnchantableItems.Clear();

            foreach (var item in PartyManager.Instance.GetAllPartyItems(true))
            {
                if (IsPlayerEnchantableItem(item))
                {
                    SortableItem sortItem = new SortableItem(item);
                    // BinarySearch returns the bitwise complement of the insertion point when no
                    // equal entry exists. Example: inserting B into [A, C] returns -2, and ~(-2) =
                    // 1 places B between them.
                    int insetIndex = m_sortableEnchantableItems.BinarySearch(sortItem, EnchantableItemComparer.Instance);

                    // A result of zero from the comparer, meaning the same enchant flag and the
                    // same display name, still inserts the item beside the equal entry.
                    if (insetIndex < 0)
                    {
                        insetIndex = ~insetIndex;
                    }
                    m_sortableEnchantableItems.Insert(insetIndex, sortItem);
                }
            }

            m_enchantableItems.Clear();
            foreach (var i in m_sortableEnchantableItems)
            {
                m_enchantableItems.Add(i.Item);
            }

            return m_enchantableItems;
        }

        private Item GetEnchantableItemSortKey(Item item)
        {
            return item;
        }

        private bool IsPlayerEnchantableItem(Item item)
        {
            return item != null &&
                   item.IsPlayerEnchantableItem();
        }

        /// <summary>
        /// Caches the display name and enchant flag once per item so comparisons during the search
        /// do not recompute them; equality compares only the wrapped item.
        /// </summary>
        private struct SortableItem : IEquatable<SortableItem>
        {
            public readonly Item Item;
            public string DisplayName;
            public readonly bool HasEnchantAvailable;

            public SortableItem(Item item)
            {
                Item = item;
                DisplayName = IDisplayNameUtilities.GetName(item);
                HasEnchantAvailable = item.HasEnchantAvailable();
            }

            public override bool Equals (object obj)
            {
                if (!(obj is SortableItem)) return false;
                return Equals((SortableItem)obj);
            }

            public override int GetHashCode ()
            {
                return Item.GetHashCode();
            }

            public bool Equals(SortableItem other)
            {
                return other.Item == Item;
            }
        }

        private class EnchantableItemComparer : IComparer<SortableItem>
        {
            public static EnchantableItemComparer Instance = new EnchantableItemComparer();

            public int Compare (SortableItem x, SortableItem y)
            {
                // Example: if x has an enchant available and y does not, -1 puts x first.
                if (x.HasEnchantAvailable != y.HasEnchantAvailable)
                {
                    return x.HasEnchantAvailable ? -1 : 1;
                }
                // Within the same flag group, names use string.Compare, which is culture-sensitive
                // and orders null before any text.
                return string.Compare(x.DisplayName, y.DisplayName);
            }
        }
    }
}
