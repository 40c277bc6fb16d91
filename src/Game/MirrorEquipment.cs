/*
 * Keeps this object's Equipment matching a source Equipment: Init stores the source and subscribes
 * to its change event, the handler looks up the changed slot in both sets, MirrorItem copies or
 * clears that slot, and the NPC look is rebuilt only if something changed. OnyxDestroy
 * unsubscribes so the source stops calling a destroyed object.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game {
    //This component listens to changes on its parent's equipment component, and reacts
    //by changing its own equipment component
    public class MirrorEquipment : OnyxBehavior {

        private Equipment m_parentEquipment;
        private Equipment m_equipmentComponent;

        /// <summary>
        /// Must run before mirroring starts; with a null source nothing is subscribed and the
        /// component stays idle.
        /// </summary>
        public void Init(Equipment equipment) {
            m_equipmentComponent = GetComponent<Equipment>();
            m_parentEquipment = equipment;

            if (m_parentEquipment != null) {
                m_parentEquipment.OnEquipmentChanged += HandleOnSourceEquipmentChanged;
            }
        }

        protected override void OnyxDestroy() {
            base.OnyxDestroy();

            if (m_parentEquipment != null) {
                m_parentEquipment.OnEquipmentChanged -= HandleOnSourceEquipmentChanged;
            }
        }

        private void HandleOnSourceEquipmentChanged( GameObject sender, EquipmentChangedEventArgs e ) {
            // EquipAppearance already handles this
            if (e.IsChangeFormEquip) {
                return;
            }

            // GetComponent in Init may have found no Equipment on this object, so both sides are
            // checked on every event.
            if(m_equipmentComponent == null || m_parentEquipment == null) {
                return;
            }

            //Changing the pet from mirror is currently not possible
            if (e.Slot == EquipmentSlot.Pet) {
                return;
            }

            EquipmentSet parentSet = m_parentEquipment.CurrentItems;
            EquipmentSet mySet = m_equipmentComponent.CurrentItems;

            Equippable fromEquipment = parentSet.GetItemInSlot(e.Slot);
            Equippable toEquipment = mySet.GetItemInSlot(e.Slot);

            // The weapon set index comes from this object's own set, so a weapon lands in its
            // currently selected set.
            bool changed = MirrorItem(fromEquipment, toEquipment, e.Slot, mySet.SelectedWeaponSet);
            if (changed) {
                NPCAppearance npcApp = GetComponent<NPCAppearance>();
                if ( npcApp ) {
                    npcApp.Regenerate();
                }
            }        
        }

        private bool MirrorItem(Equippable srcEq, Equippable destEq, EquipmentSlot slot, int weaponSetNumber) {
            //Nothing to do if source and destination are equal
            if (srcEq == null && destEq == null) { return false; }
            // Reference equality: skips when both slots hold the very same instance.
            if (srcEq == destEq) { return false; }

            //If parent doesn't have an equipment item, then this game object needs to discard too
            if (srcEq == null) {
                m_equipmentComponent.EquipDiscard(null, slot, weaponSetNumber, EquipFlags.None);
                return true;
            }

            //If parent's item is different, must change own item
            if (destEq == null || srcEq.ItemData != destEq.ItemData) {
                // A fresh item is allocated from the source's data, so the two objects never share
                // one instance.
                Equippable eqClone = ItemManager.Allocate(srcEq.ItemData, false) as Equippable;
                m_equipmentComponent.EquipDiscard(eqClone, slot, weaponSetNumber, EquipFlags.None);
                return true;
            }
            return false;
        }
    }
}
