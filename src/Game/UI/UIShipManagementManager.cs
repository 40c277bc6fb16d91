/*
 * Ship management window that holds the currently selected ship configuration and lets callers
 * find grid items by upgrade type across its equipment panels. Show selects the active player
 * ship. Setting the selection fires OnSelectedObjectChanged, and ReloadStats fires the same event
 * without a change so listeners refresh. The equipment panels are gathered once in awake, and
 * hiding marks ship-related stash items as seen.
 */
using Game.GameData;
using Game.UI;
using UnityEngine;

namespace Game.UI
{
    public class UIShipManagementManager : UISingletonHudWindow<UIShipManagementManager>, ISelectAnObjectMutable<ShipConfiguration>
    {
        private ShipConfiguration m_selectedObject;
        /// <summary>
        /// All UIInventoryShipEquipment children, including inactive ones, gathered in OnyxAwake;
        /// GetUniqueGridItemForType needs this array to be set first.
        /// </summary>
        private UIInventoryShipEquipment[] m_equipment;

        public ShipConfiguration SelectedObject
        {
            get
            {
                return m_selectedObject;
            }
            set
            {
                // Only a real change notifies listeners; ReloadStats covers refreshes without a
                // change.
                if (m_selectedObject != value)
                {
                    m_selectedObject = value;
                    OnSelectedObjectChanged.Trigger();
                }
            }
        }

        private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();
        public Onyx.OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        /// <summary>
        /// Returns the Grid Item for the given type when exactly one is present. If there are zero or multiple, returns null.
        /// </summary>
        /// <param name="upgradeType">The type to search for.</param>
        /// <returns>When exactly one Grid Item present of the given type, it is returned. Otherwise null.</returns>
        public UIInventoryBaseGridItem GetUniqueGridItemForType(ShipUpgradeType upgradeType)
        {
            UIInventoryBaseGridItem result = null;
            // Each panel reports its own match or null. Panels returning null, A, null give A, but
            // panels returning A and B give null because there are two matches.
            for (int i = 0; i < m_equipment.Length; i++)
            {
                var item = m_equipment[i].GetUniqueGridItemForType(upgradeType);
                if (item != null)
                {
                    if (result != null)
                    {
                        return null;
                    }
                    result = item;
                }
            }

            return result;
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_equipment = GetComponentsInChildren<UIInventoryShipEquipment>(true);
        }

        public void ReloadStats()
        {
            // Raises the selection event with the selection unchanged, so every subscriber
            // recomputes from the same ship.
            OnSelectedObjectChanged.Trigger();
        }

        public override bool CanShow()
        {
            // When a quest manager exists, only ship ownership decides, and base.CanShow is not
            // consulted.
            if (QuestManager.Instance != null)
            {
                return QuestManager.Instance.HasObtainedShip();
            }
            else
            {
                return GameUtilities.InstanceExists && base.CanShow();
            }
        }

        protected override void Show()
        {
            base.Show();
            // Going through the property notifies listeners only if the active ship differs from
            // the one already selected.
            SelectedObject = ShipManager.Instance.GetActivePlayerShip();
        }

        protected override bool Hide(bool forced)
        {
            // Runs on every hide, forced or not, before the base hide.
            MarkItemsAsSeen();
            return base.Hide(forced);
        }

        private void MarkItemsAsSeen()
        {
            // Each link is checked before use. The ship item categories are then combined into one
            // flag mask, so a single call covers them all.
            if (GameState.PlayerCharacter != null &&
                GameState.PlayerCharacter.Inventory != null &&
                GameState.PlayerCharacter.Inventory.StashInventory != null)
            {
                GameState.PlayerCharacter.Inventory.StashInventory.MarkItemsAsSeen(
                    ItemFilter.ShipCrew |
                    ItemFilter.ShipSails |
                    ItemFilter.ShipHulls |
                    ItemFilter.ShipFlags |
                    ItemFilter.ShipCannons |
                    ItemFilter.ShipUpgrades |
                    ItemFilter.ShipPermanentUpgrades
                );
            }
        }
    }
}
