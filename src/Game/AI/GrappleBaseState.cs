/*
 * Attack state for grapple actions. OnEnter takes the current GrappleAction from the parent's
 * ActionParams, stores its attack, and subscribes handlers to the animation controller's hit,
 * attach, detach, grapple-hit and VFX events. OnExit removes the same handlers. A hit event calls
 * HitFrame, a grapple hit fires the grapple's damage attack on its target, and VFX events pass
 * their index to the attack. Update only waits for CheckReturnedToIdle.
 */
using UnityEngine;
using Game.GameData;

namespace Game.AI
{
    public class GrappleBaseState : AttackBaseState
    {
        public GrappleBaseState()
        {
        }

        public override void OnEnter()
        {
            m_animationController = Owner.GetComponent<AnimationController>();
            m_actionParams = ParentBehavior.AIParams as ActionParams;

            GrappleAction action = m_actionParams.CurrentAction as GrappleAction;
            if (action == null)
            {
                // A non-grapple action ends the state before any handler is subscribed. Removing
                // unsubscribed handlers in OnExit is then a no-op for C# events.
                m_isStateFinished = true;
                return;
            }

            m_attack = action.Attack;

            // register events
            if (m_animationController != null)
            {
                // Each subscription here is paired with a removal in OnExit. Without that pairing,
                // the controller would keep calling into this state after it exits.
                m_animationController.OnEventHit += OnEventHit;
                m_animationController.OnEventAttachTarget += OnEventAttachTarget;
                m_animationController.OnEventDetachTarget += OnEventDetachTarget;
                m_animationController.OnEventGrappleHit += OnEventGrappleHit;
                m_animationController.OnEventVFX += OnEventVFX;
                m_animationController.OnEventClearVFX += OnEventClearVFX;
            }
        }

        public override void OnExit()
        {
            // unregister events
            if (m_animationController != null)
            {
                m_animationController.OnEventHit -= OnEventHit;
                m_animationController.OnEventAttachTarget -= OnEventAttachTarget;
                m_animationController.OnEventDetachTarget -= OnEventDetachTarget;
                m_animationController.OnEventGrappleHit -= OnEventGrappleHit;
                m_animationController.OnEventVFX -= OnEventVFX;
                m_animationController.OnEventClearVFX -= OnEventClearVFX;
            }
        }

        public override void OnFirstUpdate()
        {
        }

        public override void Update()
        {
            CheckReturnedToIdle();
        }

        protected virtual void OnEventHit(GameObject sender)
        {
            if (m_attack != null)
            {
                m_attack.HitFrame();
            }
        }

        /// <summary>
        /// Empty virtual hooks that subclasses can fill for attach and detach animation events.
        /// </summary>
        protected virtual void OnEventAttachTarget(GameObject sender)
        {
        }

        protected virtual void OnEventDetachTarget(GameObject sender)
        {
        }

        protected virtual void OnEventGrappleHit(GameObject sender)
        {
            // Only grapple attacks carry a separate damage attack; any other attack type ignores
            // this event.
            AttackGrapple attack = m_attack as AttackGrapple;
            if (attack != null)
            {
                AttackBase damageAttack = attack.DamageAttack;
                if (damageAttack != null)
                {
                    // The damage attack is first entered on the grapple's target, then fired, so
                    // the hit lands on the grabbed object.
                    damageAttack.Enter(attack.TargetObject);
                    damageAttack.HitFrame();
                }
            }
        }

        private void OnEventVFX(GameObject sender, int index)
        {
            if (m_attack != null)
            {
                m_attack.TriggerAnimEventVFX(index);
            }
        }

        private void OnEventClearVFX(GameObject sender, int index)
        {
            if (m_attack != null)
            {
                m_attack.ClearAnimEventVFX(index);
            }
        }

        public void OnInterrupt()
        {
            AIController targetAI = m_attack.TargetObject.GetComponent<AIController>();
            // The target's params are only touched while it is actually in the Grabbed behavior,
            // which makes the GrabbedParams cast below hold.
            if (targetAI && targetAI.GetCurrentBehaviorType() == AIBehaviorType.Grabbed)
            {
                GrabbedParams grabbedParams = (GrabbedParams)targetAI.BehaviorStack.CurrentBehavior.AIParams;
                // GrabbedState.OnExit reads this flag and sets Duration to 1.
                grabbedParams.Interrupted = true;
            }
        }
    }
}
