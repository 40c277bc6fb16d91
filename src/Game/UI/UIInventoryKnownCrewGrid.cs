/*
 * Loads the player's crew inventory into a grid and keeps it filtered and sorted by the shared
 * crew job filter. On enable it installs the filter and sort delegates and loads the inventory.
 * Whenever UIInventoryShipCrewFilter's static filter changes, the grid reloads, and both delegates
 * read the new value.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIInventoryKnownCrewGrid : OnyxBehavior
    {
        [Tooltip("The grid to load the stash into.")]
        public UIInventoryItemGrid ItemGrid;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UIInventoryShipCrewFilter.OnCurrentFilterChanged.Subscribe(OnShipCrewFilterChanged);
            ItemGrid.InclusionFilter = ItemFilter;
            ItemGrid.SortComparison = ItemSort;
            ItemGrid.LoadInventory(GameState.PlayerCharacter.Inventory.CrewInventory);
        }

        private void OnShipCrewFilterChanged(ShipCrewJobType jobType)
        {
            ItemGrid.Reload();
        }

        private bool ItemFilter(Item item)
        {
            // With no job filter, every item passes, including items that are not crew members.
            if (UIInventoryShipCrewFilter.CurrentFilter == ShipCrewJobType.None)
            {
                return true;
            }

            ShipCrewMember crewMember = item as ShipCrewMember;
            if (crewMember != null)
            {
                // A crew member passes only with a rank above zero in the filtered job; non-crew
                // items are dropped.
                return crewMember.GetJobLevel(UIInventoryShipCrewFilter.CurrentFilter).Rank > 0;
            }
            return false;
        }

        private int ItemSort(Item x, Item y)
        {
            // Without a filter, items are sorted by name with String.Compare. With a filter, crew
            // are sorted by rank descending, so ranks 3, 1, 2 come out as 3, 2, 1.
            if (UIInventoryShipCrewFilter.CurrentFilter == ShipCrewJobType.None)
            {
                return System.String.Compare(x.GetName(), y.GetName());
            }
            ShipCrewMember memberX = x as ShipCrewMember;
            ShipCrewMember memberY = y as ShipCrewMember;
            if (memberX != null)
            {
                if (memberY != null)
                {
                    //descending
                    return memberY.GetJobLevel(UIInventoryShipCrewFilter.CurrentFilter).Rank.CompareTo(memberX.GetJobLevel(UIInventoryShipCrewFilter.CurrentFilter).Rank);
                }
                else
                {
                    // Crew members sort before non-crew items, and two non-crew items compare
                    // equal.
                    return -1;
                }
            }
            else if (memberY != null)
            {
                return 1;
            }

            return 0;
        }
    }
}
