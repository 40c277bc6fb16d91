/*
 * Ship status window for ship duels with three modes; each mode shows its own content objects and
 * can label an accept button. While open, it tracks the player's chosen ammunition type and a list
 * of cannon slots switched off, which cannon widgets read and write. Any toggle recomputes whether
 * firing is possible and updates the ammo-use label. Showing pushes the ship's crew layout and
 * hiding pops it. Callers must open it with ShowWindow(ShipStatusMode), and OnAccept listeners
 * last only until the next hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIShipStatusManager : UISingletonHudWindow<UIShipStatusManager>
    {
        public enum ShipStatusMode
        {
            ReportCrew,
            ViewStatus,
            FireCannons
        }

        /// <summary>
        /// Fired when accept is clicked and cleared on every hide, so each listener serves a single
        /// opening.
        /// </summary>
        public readonly OnyxEvent OnAccept = new OnyxEvent();

        [Serializable]
        public struct ModeData
        {
            /// <summary>
            /// Indexed by the integer value of ShipStatusMode, so m_modes must follow the enum
            /// order: ReportCrew, ViewStatus, FireCannons.
            /// </summary>
            public GameObject[] ContentParents;
            public GUIDatabaseString ButtonLabel;
        }

        [SerializeField]
        private UIMultiSpriteImageButton m_acceptButton;

        [SerializeField]
        private TMP_Text m_ammoUseLabel;

        [SerializeField]
        private ModeData[] m_modes;

        public readonly OnyxEvent<ShipDuelAmmoTypeGameData> OnAmmoTypeChanged = new OnyxEvent<ShipDuelAmmoTypeGameData>();

        private ShipDuelAmmoTypeGameData m_selectedAmmoType;
        /// <summary>
        /// Slots are stored as disabled, so any cannon not in this list counts as enabled.
        /// </summary>
        private List<ShipUpgradeSlotKey> m_disabledCannons = new List<ShipUpgradeSlotKey>();
        /// <summary>
        /// True only between an accept click and the hide that follows it.
        /// </summary>
        private bool m_isResultAccept;
        public UIShipStatusManager.ShipStatusMode CurrentMode { get; private set; }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_acceptButton.onClick += OnAcceptClick;
            // Starts with the first standard ammo type, or null if there are none.
            m_selectedAmmoType = ShipDuelManager.StandardAmmoTypes.FirstOrDefault();
        }

        private void OnAcceptClick(GameObject sender)
        {
            // Set before HideWindow, because Hide reads this flag when popping the crew layout.
            m_isResultAccept = true;
            OnAccept.Trigger();
            HideWindow(false);
        }

        public new void ShowWindow()
        {
            // Hides the base overload so a mode is always chosen; the mode overload calls
            // base.ShowWindow itself.
            throw new InvalidOperationException("Use ShowWindow(ShipStatusMode) instead.");
        }

        public void ShowWindow(ShipStatusMode statusMode)
        {
            CurrentMode = statusMode;
            // The accept button is hidden first and shown only if the matching mode has a valid
            // label.
            m_acceptButton.gameObject.SetActive(false);
            for (int i = 0; i < m_modes.Length; ++i)
            {
                ModeData mode = m_modes[i];
                // For example, FireCannons is 2, so only the content of m_modes[2] is activated
                // and all other modes' content is deactivated.
                bool matching = i == (int)statusMode;
                foreach (GameObject go in mode.ContentParents)
                {
                    go.SetActive(matching);
                }
                
                if (matching && mode.ButtonLabel.IsValidString)
                {
                    m_acceptButton.gameObject.SetActive(true);
                    m_acceptButton.TextLabel.GetComponent<DatabaseStringLabel>().SetString(mode.ButtonLabel, Gender.Neuter);
                }
            }
            base.ShowWindow();
        }

        protected override void Show()
        {
            base.Show();
            // The crew layout is pushed on every show and popped in Hide, so the two calls stay
            // paired.
            ShipManager.Instance.GetActivePlayerShip().PushCrewLayout();
            m_isResultAccept = false;
        }

        protected override bool Hide(bool forced)
        {
            // Any hide that did not follow an accept click, including a forced one, passes true
            // here.
            ShipManager.Instance.GetActivePlayerShip().PopCrewLayout(!m_isResultAccept);
            OnAccept.Clear();
            m_isResultAccept = false;
            return base.Hide(forced);
        }

        private void UpdateCanFire()
        {
            // Only cannons that are ready this turn and not switched off count. Their
            // AmmoConsumption values add up, so two such cannons using 2 and 3 give 5.
            int totalAmmoUsage = 0;
            bool anyLoaded = false;
            bool anyEnabled = false;
            var config = ShipDuelManager.Instance.GetShipConfiguration(ShipDuelParticipant.Player);
            foreach (ShipUpgradeItem item in config.GetUpgradesOfType(ShipUpgradeType.Cannons))
            {
                ShipUpgradeSlotKey slot = config.GetSlotForUpgrade(item);
                if (ShipDuelManager.Instance.CurrentState.IsCannonReady(ShipDuelParticipant.Player, slot))
                {
                    anyLoaded = true;
                    if (!m_disabledCannons.Contains(slot))
                    {
                        anyEnabled = true;
                        var cannonData = item.ItemData.GetComponent<ShipUpgradeCannonComponent>();
                        if (cannonData != null)
                        {
                            totalAmmoUsage += cannonData.AmmoConsumption;
                        }
                    }
                }
            }

            // The accept button is enabled only when at least one ready cannon is also enabled.
            if (!anyLoaded)
            {
                m_acceptButton.SetEnabled(false);
            }
            else if (!anyEnabled)
            {
                m_acceptButton.SetEnabled(false);
            }
            else
            {
                m_acceptButton.SetEnabled(true);
            }

            if (m_ammoUseLabel)
            {
                // The label shows planned ammunition usage next to the current ammunition supply;
                // a missing label is skipped.
                m_ammoUseLabel.text = TextTagging.CreateSpriteTag("icon_ship_ammunition") + GuiStringTable.Format(451, totalAmmoUsage.ToStringObfuscate(), ShipManager.Instance.GetCurrentSupplyCount(ShipSupplyType.Ammunition).ToStringObfuscate());
            }
        }

        public void SetAmmoType(ShipDuelAmmoTypeGameData ammoType)
        {
            m_selectedAmmoType = ammoType;
            // Notifies the cannon toggles so each one refreshes its ammunition icon.
            OnAmmoTypeChanged.Trigger(m_selectedAmmoType);
        }

        public ShipDuelAmmoTypeGameData GetAmmoType()
        {
            return m_selectedAmmoType;
        }

        public void SetCannonEnabled(ShipUpgradeSlotKey key, bool state)
        {
            if (state)
            {
                // Remove on an absent key does nothing, and the Contains check keeps duplicates
                // out, so each slot appears in the list at most once.
                m_disabledCannons.Remove(key);
            }
            else if (!m_disabledCannons.Contains(key))
            {
                m_disabledCannons.Add(key);
            }
            UpdateCanFire();
        }

        public bool GetCannonEnabled(ShipUpgradeSlotKey key)
        {
            // Reflects only the player's toggle; readiness this turn is checked separately by
            // CanFireCannon.
            return !m_disabledCannons.Contains(key);
        }

        public bool CanFireCannon(ShipUpgradeSlotKey key)
        {
            return ShipDuelManager.Instance.CurrentState.IsCannonReady(ShipDuelParticipant.Player, key);
        }
    }
}
