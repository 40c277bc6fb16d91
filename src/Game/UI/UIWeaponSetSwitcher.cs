/*
 * Shows the weapon sets of the character chosen by the parent selector. There is one numbered
 * toggle button per weapon-set slot, and a panel shows the set whose button is on. Choosing a
 * character moves the equipment-changed subscription to that character's Equipment, rebuilds the
 * buttons and reloads the panel. After that, any equipment change or button toggle reloads the
 * panel from the current items.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class UIWeaponSetSwitcher : UIParentSelectorListenerPopulator<CharacterStats>
    {
        [SerializeField]
        private UIInventoryWeaponSet m_weaponSet;

        [SerializeField]
        private UIRadioButtonGroup m_radioGroup;

        private Equipment m_selectedEquipment;

        private int m_selectedIndex;

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            UnsubscribeSelectedEquipment();
        }

        void UnsubscribeSelectedEquipment()
        {
            if (m_selectedEquipment != null)
            {
                m_selectedEquipment.OnEquipmentChanged -= OnEquipmentChanged;
            }
        }

        /// <summary>
        /// The old subscription is dropped before the field is replaced, so the previous
        /// character's equipment stops triggering reloads. The selection must have an Equipment
        /// component. m_selectedIndex carries over from the previous character.
        /// </summary>
        protected override void NotifySelectionChanged(CharacterStats selection)
        {
            UnsubscribeSelectedEquipment();
            m_selectedEquipment = ComponentUtils.GetComponent<Equipment>(selection);
            m_selectedEquipment.OnEquipmentChanged += OnEquipmentChanged;
            ReloadIndexButtons();
            m_weaponSet.Load(selection.GetGameObject());
            ReloadInventory();
        }

        void OnEquipmentChanged(GameObject Character, EquipmentChangedEventArgs Equipment)
        {
            ReloadInventory();
        }

        void ReloadIndexButtons()
        {
            CharacterStats selected = m_selectedEquipment.GetComponent<CharacterStats>();
            int maxWeaponSets = selected.MaxWeaponSets;
            // Buttons are labelled with Roman numerals starting at one. For example, MaxWeaponSets
            // 3 gives I, II and III. The radio group is reinitialised after the clones change.
            for (int i = 0; i < maxWeaponSets; i++)
            {
                var uiButton = ActivateClone<UIMultiSpriteImageButton>(i);
                uiButton.TextLabel.text = RomanNumeral.Convert(i + 1);
            }
            Populate(maxWeaponSets);

            m_radioGroup.Reinit();
        }

        protected override void InitClone(GameObject clone)
        {
            base.InitClone(clone);

            var button = clone.GetComponent<UIMultiSpriteImageButton>();
            // Every clone gets the toggle handler once, when the clone is set up.
            button.OnToggleStateChanged.Subscribe(OnIndexButtonToggle);
        }

        void OnIndexButtonToggle(UIMultiSpriteImageButton sender, bool state)
        {
            // Only the switch-on event acts, so the previous button's switch-off does not cause a
            // second reload.
            if (state)
            {
                m_selectedIndex = GetCloneIndex(sender.gameObject);
                ReloadInventory();
            }
        }

        public void ReloadInventory()
        {
            // An index past the character's weapon-set array loads -1 and null, which clears the
            // panel. For example, index 2 with only two sets is cleared.
            if (m_selectedIndex < m_selectedEquipment.CurrentItems.WeaponSets.Length)
            {
                m_weaponSet.LoadWeaponSet(m_selectedIndex, m_selectedEquipment.CurrentItems.WeaponSets[m_selectedIndex]);
            }
            else
            {
                m_weaponSet.LoadWeaponSet(-1, null);
            }
        }
    }
}
