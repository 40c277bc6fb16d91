/*
 * Loads the player character's stash into an item grid and decides, item by item, whether each one
 * shows. The checks are search text, the store window's state and page, the created flag, an
 * equipment slot and a category flag mask. The grid calls back into ItemInclusionFilter during
 * LoadInventory. Reload installs that callback again and reloads whenever the filter, the sort or
 * the search changes, and on enable. The category filter is always clamped to m_allFilter, and an
 * item put into the grid widens a narrowed filter so that the item stays visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIInventoryStashGrid : OnyxBehavior
    {
        [Tooltip("The grid to load the stash into.")]
        public UIInventoryItemGrid ItemGrid;
        [SerializeField] private UISearchBox SearchBox;

        [Tooltip("Restrict items that can go here based on their equip type.")]
        [SerializeField] private Game.GameData.PermittedEquipmentSlot EquipmentFilter;

        private static readonly Guid NemnokGuid = new Guid("a90704b9-5cb5-4eb0-81fc-5809965f1c2c");
        private static readonly Guid ConcelhautGuid = new Guid("e06206c8-2fdc-4c81-ac5d-866576fa7537");

        private Game.GameData.ItemFilter m_currentFilter;
        public Game.GameData.ItemFilter CurrentFilter
        {
            get => m_currentFilter;
            set
            {
                // Masking with m_allFilter keeps the filter inside this grid's widest set. The
                // event and the reload run on every assignment, even when the value does not
                // change.
                m_currentFilter = value & m_allFilter;
                OnFilterChanged.Trigger();
                Reload();
            }
        }
        public readonly OnyxEvent OnFilterChanged = new OnyxEvent();


        [Tooltip("The widest filter available for this grid.")]
        [SerializeField, EnumFlags] private Game.GameData.ItemFilter m_allFilter = 
            global::Game.GameData.ItemFilter.Weapons | global::Game.GameData.ItemFilter.Armor | global::Game.GameData.ItemFilter.Clothing |
            global::Game.GameData.ItemFilter.Consumables | global::Game.GameData.ItemFilter.Ingredients |
            global::Game.GameData.ItemFilter.Quest | global::Game.GameData.ItemFilter.Misc | global::Game.GameData.ItemFilter.ShipCrew |
            global::Game.GameData.ItemFilter.FoodOrDrink | global::Game.GameData.ItemFilter.ShipSails | global::Game.GameData.ItemFilter.ShipHulls | 
            global::Game.GameData.ItemFilter.ShipFlags | global::Game.GameData.ItemFilter.ShipCannons |
            global::Game.GameData.ItemFilter.ShipUpgrades | global::Game.GameData.ItemFilter.ShipPermanentUpgrades | global::Game.GameData.ItemFilter.Artifact;


        [Tooltip("Include items that were created by the player")]
        [SerializeField] private bool IncludeCreated = true;


        /// <summary>
        /// The item-added and search subscriptions made here are removed in OnyxDestroy. ItemGrid
        /// must be assigned by now, because only the destroy path checks it for null.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            ItemGrid.OnItemAdded += OnItemPut;
            if (SearchBox)
            {
                SearchBox.OnSearch.Subscribe(OnSearch);
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Reloading on every enable rebuilds the grid from the current stash each time the
            // screen is shown.
            Reload();
        }		

        protected override void OnyxDestroy()
        {
            if (ItemGrid)
            {
                ItemGrid.OnItemAdded -= OnItemPut;
            }
            if (SearchBox)
            {
                SearchBox.OnSearch.Unsubscribe(OnSearch);
            }

            base.OnyxDestroy();
        }

        private void OnSearch()
        {
            Reload();
        }

        public void SetSortFunction(Comparison<Item> func)
        {
            ItemGrid.SortComparison = func;
            Reload();
        }

        /// <summary>
        /// Fires when an item is added to the grid, with the item and its quantity.
        /// </summary>
        void OnItemPut(Item baseItem, OnyxInt quantity)
        {
            // Only a narrowed filter is widened. For example, with filter Weapons, putting an
            // Armor item gives Weapons|Armor, which goes through the setter and reloads. A filter
            // equal to m_allFilter or All already shows every allowed category and is left alone.
            if (CurrentFilter != m_allFilter && CurrentFilter != global::Game.GameData.ItemFilter.All)
            {
                CurrentFilter |= baseItem.ItemData.FilterType;
            }
        }

        protected void Reload()
        {
            ItemGrid.InclusionFilter = ItemInclusionFilter;
            ItemGrid.LoadInventory(GameState.PlayerCharacter ? GameState.PlayerCharacter.Inventory.StashInventory : null);
        }

        /// <summary>
        /// Returns true on the first match among the item's name, its type block, the equippable's
        /// preferred slot name, and the name of any attached mod. SearchText is read without a null
        /// check, so this must only be called when SearchBox exists, as ItemInclusionFilter
        /// ensures.
        /// </summary>
        private bool IsItemValid(Item item)
        {
            if (TextUtils.FilterMatches(SearchBox.SearchText, item.GetName()))
            {
                return true;
            }
            if (TextUtils.FilterMatches(SearchBox.SearchText, item.GetTypeBlock()))
            {
                return true;
            }
            var equippable = item as Equippable;
            if (equippable != null)
            {
                if (TextUtils.FilterMatches(SearchBox.SearchText, equippable.GetPreferredSlot().ToString()))
                {
                    return true;
                }
                if (equippable.AttachedItemMods.Count > 0)
                {
                    IEnumerable<ItemMod> filteredMods = from p in equippable.AttachedItemMods
                                                        where TextUtils.FilterMatches(SearchBox.SearchText, p.GetName())
                                                        select p;
                    if (filteredMods.Any())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks run in order and any failed check rejects the item at once. The category test at
        /// the end runs only after every other rule passes.
        /// </summary>
        bool ItemInclusionFilter(Item item)
        {
            if (SearchBox != null && SearchBox.UseFilter && !IsItemValid(item))
            {
                return false;
            }
            // Quest items are hidden on every store page while the store window is active.
            if (UISingletonHudWindow<UIStoreManager>.Instance && UISingletonHudWindow<UIStoreManager>.Instance.WindowActive() && item.ItemData.IsQuestItem)
            {
                return false;
            }
            //Hide the Nemnok and Concelhaut quest item pets on the pet sacrifice page so the player won't see them.
            if (UISingletonHudWindow<UIStoreManager>.Instance && UISingletonHudWindow<UIStoreManager>.Instance.WindowActive() && UISingletonHudWindow<UIStoreManager>.Instance.Page == UIStorePageType.PetSacrifice)
            {
                if (item.ItemData.ID == NemnokGuid || item.ItemData.ID == ConcelhautGuid)
                {
                    return false;
                }
            }
            if (!IncludeCreated && item.Created)
            {
                return false;
            }
            // When a slot filter is set, items that are not equippable are rejected, and an
            // equippable's slot must equal the filter exactly.
            if (EquipmentFilter != Game.GameData.PermittedEquipmentSlot.None)
            {
                Equippable equippable = item as Equippable;
                if (equippable == null)
                {
                    return false;
                }
                if (equippable.EquippableGameData.EquipmentSlot != EquipmentFilter)
                {
                    return false;
                }
            }
            var filter = item.ItemData.FilterType;

            // An item flagged as a quest item counts as Quest even when its data category lacks
            // that flag, so a Quest filter still finds it.
            if ((filter & global::Game.GameData.ItemFilter.Quest) == 0 && item.ItemData.IsQuestItem)
            {
                filter |= global::Game.GameData.ItemFilter.Quest;
            }

            // All is resolved against m_allFilter rather than matched as a flag. For example, an
            // item in Consumables passes under All only if m_allFilter includes Consumables; under
            // a CurrentFilter of Weapons|Armor it is hidden.
            if (CurrentFilter == global::Game.GameData.ItemFilter.All)
            {
                return (filter & m_allFilter) != 0;
            }
            return (filter & CurrentFilter) != 0;
        }
    }
}
