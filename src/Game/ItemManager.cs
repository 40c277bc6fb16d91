/*
 * Creates item objects from their game data and keeps a static list of weak references to
 * consumables, which it updates and notifies of game events. Allocate and AllocateEquippable
 * choose the concrete item class and initialize it, and Allocate registers consumables through
 * TrackConsumable. On awake the component subscribes to rest, combat end and reset. Rest and
 * combat end are forwarded to each live consumable, and reset empties the list. OnyxUpdate prunes
 * collected entries, updates the rest every frame and runs a low-frequency pass every ten minutes
 * of game time.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game
{
    public class ItemManager : OnyxBehavior
    {
        /// <summary>
        /// Game-time spacing between low-frequency passes in OnyxUpdate.
        /// </summary>
        private static readonly GameTimeInterval LowFrequencyUpdateRate = GameTimeInterval.FromMinutes(10.0f);


        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            GameState.OnResting.Subscribe(OnGameStateRest);
            GameState.OnCombatEnd.Subscribe(OnGameStateCombatEnd);
            GameState.OnReset.Subscribe(OnGameStateReset);
        }


        protected override void OnyxDestroy()
        {
            OnyxEventUtility.UnsubscribeSafe(GameState.OnResting, OnGameStateRest);
            OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, OnGameStateCombatEnd);
            OnyxEventUtility.UnsubscribeSafe(GameState.OnReset, OnGameStateReset);
            base.OnyxDestroy();
        }

        /// <summary>
        /// Null or empty data is logged and yields null. Weapon data is tested before equippable
        /// data and the first matching test wins; any other data becomes a plain Item. A consumable
        /// is tracked as soon as it is created, before its data is set and before first-time
        /// initialization.
        /// </summary>
        public static Item Allocate(ItemGameData itemGameData, bool mirrored = false)
        {
            if (DataObject.IsNullOrEmpty(itemGameData))
            {
                Debug.LogError("Attempting to allocate an item with a null or empty game data object.");
                return null;
            }

            Item item = null;

            if (itemGameData is WeaponGameData)
            {
                item = new Weapon();
            }
            else if (itemGameData is EquippableGameData)
            {
                item = new Equippable();
            }
            else if (itemGameData is ConsumableGameData)
            {
                item = new Consumable();
                TrackConsumable(item);
            }
            else if (itemGameData is ShipUpgradeGameData)
            {
                item = new ShipUpgradeItem();
            }
            else if (itemGameData is ShipCrewMemberData)
            {
                item = new ShipCrewMember();
            }
            else
            {
                item = new Item();
            }

            item.ItemData = itemGameData;
            item.FirstTimeInitialize(mirrored);

            return item;
        }

        /// <summary>
        /// Only null data is rejected here, not empty data. With noDrop, the never-drop flag and
        /// the alternative loot data are applied before FirstTimeInitialize, which always receives
        /// false for mirrored. The result is never tracked.
        /// </summary>
        public static Equippable AllocateEquippable(EquippableGameData equippableData, bool noDrop, EquippableGameData alternativeEquippableData)
        {
            if (equippableData == null)
            {
                Debug.LogError("Attempting to allocate an item with a null game data object.");
                return null;
            }

            Equippable equippable = null;

            if (equippableData is WeaponGameData)
            {
                equippable = new Weapon();
            }
            else
            {
                equippable = new Equippable();
            }

            equippable.ItemData = equippableData;

            if (noDrop)
            {
                equippable.SetToNeverDropAsLoot();
                equippable.SetLootDropAlternativeData(alternativeEquippableData);
            }

            equippable.FirstTimeInitialize(false);

            return equippable;
        }


        /// <summary>
        /// Collected entries are skipped rather than removed; OnyxUpdate prunes them.
        /// </summary>
        private static void OnGameStateRest()
        {
            for (int iItem = s_consumableItems.Count - 1; iItem >= 0; --iItem)
            {
                Consumable item = s_consumableItems[iItem].Target as Consumable;
                if (item != null)
                {
                    item.NotifyRest();
                }
            }
        }


        public static void OnGameStateCombatEnd()
        {
            for (int iItem = s_consumableItems.Count - 1; iItem >= 0; --iItem)
            {
                Consumable item = s_consumableItems[iItem].Target as Consumable;
                if (item != null)
                {
                    item.NotifyCombatEnd();
                }
            }
        }

        /// <summary>
        /// Every tracked consumable is forgotten whatever the reset style; consumables allocated
        /// afterwards are tracked again by Allocate.
        /// </summary>
        private static void OnGameStateReset(GameState.ResetStyle style)
        {
            s_consumableItems.Clear();
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift the entries still to be visited.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            for (int i = s_consumableItems.Count - 1; i >= 0; --i)
            {
                if (!s_consumableItems[i].IsAlive)
                {
                    s_consumableItems.RemoveAt(i);
                }
                else
                {
                    Item consumable = s_consumableItems[i].Target as Item;

                    if (consumable != null)
                    {
                        // An exception from one item is reported on screen and the loop continues
                        // with the next, so one failing consumable does not stop the others from
                        // updating.
                        try
                        {
                            consumable.Update();
                        }
                        catch (System.Exception e)
                        {
                            UIDebug.LogOnScreenWarning("Exception in Update for item '" + consumable.GetDebugName() + "'. See the following message.", UIDebug.Department.Programming, 10.0f);
                            UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                        }
                    }
                    else
                    {
                        s_consumableItems.RemoveAt(i);
                    }
                }
            }

            // Runs only when a WorldTime exists and the scheduled time has been reached; otherwise
            // the schedule is left unchanged. Example: a pass at 08:00 game time sets the next one
            // to 08:10, and every frame before 08:10 skips this block.
            if (WorldTime.Instance != null && m_nextLowFrequencyUpdate <= WorldTime.Instance.CurrentTime)
            {

                for (int i = s_consumableItems.Count - 1; i >= 0; --i)
                {

                    Item consumable = s_consumableItems[i].Target as Item;

                    if (consumable != null)
                    {
                        try
                        {
                            consumable.UpdateLowFrequency();
                        }
                        catch (System.Exception e)
                        {
                            UIDebug.LogOnScreenWarning("Exception in UpdateLowFrequency for item '" + consumable.GetDebugName() + "'. See the following message.", UIDebug.Department.Programming, 10.0f);
                            UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                        }
                    }
                }


                // The next pass is scheduled from the current time, not from the previous
                // schedule, so a late pass does not cause catch-up runs.
                m_nextLowFrequencyUpdate = WorldTime.Instance.CurrentTime + LowFrequencyUpdateRate;
            }

        }

        /// <summary>
        /// No duplicate check: tracking an item twice makes it update and receive notifications
        /// twice.
        /// </summary>
        public static void TrackConsumable(Item item)
        {
            s_consumableItems.Add(new System.WeakReference(item));
        }

        /// <summary>
        /// Removes every entry pointing at the item, including duplicates, and prunes collected
        /// entries in the same pass.
        /// </summary>
        public static void StopTrackingConsumable(Item item)
        {
            for (int iItem = s_consumableItems.Count - 1; iItem >= 0; --iItem)
            {
                if (!s_consumableItems[iItem].IsAlive || s_consumableItems[iItem].Target == item)
                {
                    s_consumableItems.RemoveAt(iItem);
                }
            }
        }

        /// <summary>
        /// Per instance, unlike the static consumable list.
        /// </summary>
        private GameDateTime m_nextLowFrequencyUpdate;

        private static List<System.WeakReference> s_consumableItems = new List<System.WeakReference>();
    }
}
