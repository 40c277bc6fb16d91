/*
 * Plays one animation on the owner. Unless the animation loops, the state finishes after the
 * animation ends and the controller is back at idle. OnFirstUpdate starts the type and variation
 * returned by the overridable getters and applies the component's Loop flag. Update completes in
 * two steps: first it notices that the animation is no longer playing and clears it, and on a
 * later check it waits for idle before calling OnComplete. Hit events are forwarded to OnHit.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
    public class PlayAnimationState : AIState
    {
        protected AnimationController m_animController;
        private AIPlayAnimationComponent m_playAnimationComponent;
        /// <summary>
        /// Set once the animation has ended, so completion waits for the controller to return to
        /// idle.
        /// </summary>
        bool m_shouldReturnToIdle = false;

        public PlayAnimationState () : base ()
        {

        }

        public override void Reset ()
        {
            base.Reset ();
            m_animController = null;
            m_playAnimationComponent = null;
            m_shouldReturnToIdle = false;
        }

        protected virtual AnimationType GetAnimationType ()
        {
            return m_playAnimationComponent.AnimationType;
        }

        protected virtual int GetVariation ()
        {
            return m_playAnimationComponent.Variation;
        }

        public override void OnFirstUpdate ()
        {
            m_animController = Owner.GetComponent<AnimationController> ();
            m_playAnimationComponent = m_aiStateData.Component as AIPlayAnimationComponent;

            int variation = GetVariation ();
            m_animController.PlayAnimation (GetAnimationType (), variation);
            if (m_playAnimationComponent != null)
            {
                m_animController.Loop = m_playAnimationComponent.Loop;
            }

            m_animController.OnEventHit += anim_OnEventHit;
        }

        public override void Update ()
        {
            base.Update ();

            // A looping component never finishes the state here. A null component, for example
            // when a subclass supplies its own data, counts as non-looping.
            if (!m_isStateFinished && (m_playAnimationComponent == null || !m_playAnimationComponent.Loop))
            {
                if (m_shouldReturnToIdle && m_animController.IsPlayingIdle)
                {
                    OnComplete ();
                    m_isStateFinished = true;
                }
                else if (m_animController.CurrentAnimationType != AnimationType.None)
                {
                    // The pending check keeps a queued animation that has not started yet from
                    // being mistaken for one that has ended.
                    if (!m_animController.IsAnimationPending () && !(m_animController.IsPlayingAnimation (GetAnimationType (), GetVariation ())))
                    {
                        m_animController.ClearCurrentAnimation ();
                        m_shouldReturnToIdle = true;
                    }
                }
            }
        }

        public override void OnExit ()
        {
            if (m_animController != null)
            {
                m_animController.OnEventHit -= anim_OnEventHit;
                // A looping animation has its Loop flag cleared and is interrupted so it does not
                // keep repeating after the state ends.
                if (m_playAnimationComponent != null && m_playAnimationComponent.Loop)
                {
                    m_animController.Loop = false;
                    m_animController.Interrupt ();
                }
                m_animController.ClearCurrentAnimation ();
            }

            // Leaving before completion also interrupts whatever is still playing.
            if (!m_isStateFinished && m_animController != null)
                m_animController.Interrupt ();

            base.OnExit ();
        }

        protected virtual void OnHit ()
        {
        }

        protected virtual void OnComplete ()
        {
        }

        private void anim_OnEventHit (GameObject sender)
        {
            OnHit ();
        }
    }
}
