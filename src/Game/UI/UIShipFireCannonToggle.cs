/*
 * Binds a grid item's cannon slot to the ship status window through two controls: a toggle that
 * switches that cannon on or off for firing, and an icon showing which ammunition it would use.
 * Toggle changes go to UIShipStatusManager.SetCannonEnabled, and enable and reload copy the
 * window's state back onto the button. The ammunition icon refreshes on reload, when the window's
 * ammo choice changes, and when the nearest parent ship selector picks another ship. Each refresh
 * takes the window's chosen type and passes it through the slot's upgrade.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIShipFireCannonToggle : UIInventoryGridItemDependentBehavior
    {
        [SerializeField]
        private UIMultiSpriteImageButton m_button;

        [SerializeField]
        private UISprite m_ammoTypeIcon;
        private UITooltipContentTrigger m_tooltipTrigger;

        /// <summary>
        /// Nearest ancestor that selects a ShipConfiguration; it is set in FindParent and used to
        /// find the upgrade in this slot.
        /// </summary>
        private ISelectAnObject<ShipConfiguration> m_parentSelector;

        protected override void OnyxAwake()
        {
            m_button.OnToggleStateChanged.Subscribe(OnToggleStateChanged);
            // The tooltip goes on the ammo icon's object rather than this one, so hovering the
            // icon shows the ammunition details.
            m_tooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(m_ammoTypeIcon.gameObject);
            base.OnyxAwake();
        }

        public override void FindParent()
        {
            // The old selector is unsubscribed before a new one is looked up, so repeated
            // FindParent calls never leave a handler on a selector that is no longer the parent.
            if (m_parentSelector != null)
            {
                m_parentSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedObjectChanged);
            }

            m_parentSelector = UIWindowManager.FindParentISelectAnObject<ShipConfiguration>(transform);
            if (m_parentSelector != null)
            {
                m_parentSelector.OnSelectedObjectChanged.Subscribe(OnSelectedObjectChanged);
            }
            base.FindParent();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            UpdateState();
        }
        protected override void OnyxStart()
        {
            base.OnyxStart();
            // This subscription to the window's ammo changes is removed again in OnyxDestroy.
            UISingletonHudWindow<UIShipStatusManager>.Instance.OnAmmoTypeChanged.Subscribe(OnAmmoTypeChanged);
            UpdateAmmoType();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            // The singleton may already be destroyed during teardown, so it is checked before
            // unsubscribing.
            if (UISingletonHudWindow<UIShipStatusManager>.Instance)
            {
                UISingletonHudWindow<UIShipStatusManager>.Instance.OnAmmoTypeChanged.UnsubscribeSafe(OnAmmoTypeChanged);
            }

            if (m_parentSelector != null)
            {
                m_parentSelector.OnSelectedObjectChanged.Unsubscribe(OnSelectedObjectChanged);
            }
        }

        protected override void Reload(UIInventoryBaseGridItem gridItem)
        {
            base.Reload(gridItem);

            UpdateState();
            UpdateAmmoType();
        }

        /// <summary>
        /// The toggle writes straight into the status window's disabled list, and the window then
        /// recomputes whether the fire button is usable.
        /// </summary>
        private void OnToggleStateChanged(UIMultiSpriteImageButton sender, bool state)
        {
            UISingletonHudWindow<UIShipStatusManager>.Instance.SetCannonEnabled(ParentGridItem.GetShipUpgradeSlotKey(), state);
        }

        private void OnAmmoTypeChanged(ShipDuelAmmoTypeGameData ammoType)
        {
            UpdateAmmoType();
        }

        private void OnSelectedObjectChanged()
        {
            UpdateAmmoType();
        }

        private void UpdateState()
        {
            var slot = ParentGridItem.GetShipUpgradeSlotKey();
            // When the cannon is not ready this turn, the button's whole parent object is hidden,
            // not only the button.
            m_button.transform.parent.gameObject.SetActive(UISingletonHudWindow<UIShipStatusManager>.Instance.CanFireCannon(slot));
            // The toggle is set from the window's record, so it shows a choice made earlier while
            // the window was open.
            m_button.SetToggleState(UISingletonHudWindow<UIShipStatusManager>.Instance.GetCannonEnabled(slot));
        }    

        /// <summary>
        /// The icon shows only when a ship is selected and that ship has an upgrade in this slot;
        /// in every other case it is hidden.
        /// </summary>
        public void UpdateAmmoType()
        {
            if (m_parentSelector != null && m_parentSelector.SelectedObject != null)
            {
                var upgradeItem = m_parentSelector.SelectedObject.GetUpgradeInSlot(ParentGridItem.GetShipUpgradeSlotKey());
                if (upgradeItem != null)
                {
                    var ammoType = UISingletonHudWindow<UIShipStatusManager>.Instance.GetAmmoType();
                    // The slot's upgrade receives the window's choice, and the icon and tooltip
                    // use whatever ValidateAmmoType returns, so different cannons can show
                    // different ammunition.
                    ammoType = upgradeItem.ValidateAmmoType(ammoType);
                    ammoType.GetSpriteIcon().CopyDataToSprite(m_ammoTypeIcon);
                    m_tooltipTrigger.SetTooltipContent(ammoType);
                    m_ammoTypeIcon.gameObject.SetActive(true);
                }
                else
                {
                    m_ammoTypeIcon.gameObject.SetActive(false);
                }
            }
            else
            {
                m_ammoTypeIcon.gameObject.SetActive(false);
            }
        }
    }
}
