/*
 * Tracks which equipment slots the animation's events hide, so that any slot still hidden when the
 * state exits is shown again through the owner's Equipment. A hide event adds a slot once, and a
 * show event removes it. OnExit replays a show for each remaining slot and then empties the list.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;
using Game.GameData;

namespace Game.AI
{
    public abstract class PlayAnimationHideState : PlayAnimationState
    {
        private List <EquipmentSlot> m_hiddenSlots = new List <EquipmentSlot> ();

        protected PlayAnimationHideState () : base ()
        {
        }

        public override void Reset ()
        {
            base.Reset ();
            m_hiddenSlots.Clear ();
        }

        public override void OnFirstUpdate ()
        {
            // The base runs first because it assigns m_animController, which the subscriptions
            // below need.
            base.OnFirstUpdate ();
            
            m_animController.OnEventShowSlot += anim_OnShowSlot;
            m_animController.OnEventHideSlot += anim_OnHideSlot;
        }

        public override void OnExit ()
        {
            // m_animController is null if the state exits before OnFirstUpdate ran, so the
            // unsubscription is skipped then.
            if (m_animController != null)
            {
                m_animController.OnEventShowSlot -= anim_OnShowSlot;
                m_animController.OnEventHideSlot -= anim_OnHideSlot;
            }

            if (m_hiddenSlots.Count > 0)
            {
                Equipment equipment = Owner.GetComponent <Equipment> ();
                if (equipment != null)
                {
                    foreach (EquipmentSlot slot in m_hiddenSlots)
                    {
                        // The show is replayed with a null sender, as if the animation had issued
                        // the event.
                        equipment.HandleAnimShowSlot (null, slot);
                    }
                }

                m_hiddenSlots.Clear ();
            }

            base.OnExit ();
        }

        private void anim_OnHideSlot (GameObject sender, EquipmentSlot slot)
        {
            // The Contains check keeps duplicates out, so one show event fully restores a slot
            // that was hidden twice.
            if (!m_hiddenSlots.Contains (slot))
                m_hiddenSlots.Add (slot);
        }

        private void anim_OnShowSlot (GameObject sender, EquipmentSlot slot)
        {
            if (m_hiddenSlots.Contains (slot))
                m_hiddenSlots.Remove (slot);
        }
    }
}
