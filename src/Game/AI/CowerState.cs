using UnityEngine;
using System;
using Game.GameData;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// A cower animation state where the AI scans for nearby party members and
    /// cowers until it is able to flee, at which point it begins a combat reaction.
    /// </summary>
    public class CowerState : AudioAIState
    {
        private AIController m_aiController;
        private AnimationController m_animationController;
        private const float ScanInterval = 0.2f;
        private float m_scanWaitDuration;

        private Townie m_townie;
        private Transform m_transform;
        private CowerParams m_cowerParams;
        private Waypoint m_occupiedWaypoint;
        private PartyMember m_nearbyPartyMember;

        public CowerState() { }

        /// <summary>
        /// This overrides the audio event type from the base AIState to play an animation audio event.
        /// </summary>
        protected override AnimationAIAudioEventType GetAudioEventType()
        {
            return AnimationAIAudioEventType.Cower;
        }

        /// <summary>
        /// Resets all references to their default values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_aiController = null;
            m_animationController = null;
            m_townie = null;
            m_transform = null;
            m_cowerParams = null;
            m_occupiedWaypoint = null;
            m_nearbyPartyMember = null;
            m_scanWaitDuration = 0.0f;
        }

        /// <summary>
        /// When entering the state, grab the target waypoint and occupy it.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            m_aiController = Owner.GetComponent<AIController>();
            m_animationController = Owner.GetComponent<AnimationController>();
            m_cowerParams = m_params as CowerParams;

            m_cowerParams.ResetInCombatTimer();

            GameObject targetObject = m_cowerParams.GetTargetObject();
            if (targetObject != null)
            {
                m_occupiedWaypoint = targetObject.GetComponent<Waypoint>();
                if (m_occupiedWaypoint != null)
                {
                    m_occupiedWaypoint.Occupy();
                }
            }
        }

        /// <summary>
        /// When updating for the first time, get any necessary components, clear the current animation via
        /// the animation controller, and prepare to scan for nearby party members.
        /// </summary>
        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();

            m_animationController.ClearCurrentAnimation();
            m_animationController.SetStatusEffect(StatusEffectAnimType.Fear);
            m_townie = Owner.GetComponent<Townie>();
            m_transform = m_aiController.transform;
            m_nearbyPartyMember = null;
            m_scanWaitDuration = ScanInterval;

            if (m_cowerParams != null)
            {
                m_cowerParams.Duration = Townie.MinCowerTime;
            }

            if (m_townie)
            {
                m_townie.IsReacting = true;
            }

            SingletonBehavior<ChatterManager>.Instance.StartNPCReactiveBarkChatter(ChatterEventType.Cower, Owner);
        }

        public override void OnTimeElapsed (float deltaTime)
        {
            base.OnTimeElapsed (deltaTime);

            m_cowerParams.UpdateInCombatTimer(deltaTime);

            // Cower until we are allowed to flee.
            if (m_nearbyPartyMember != null)
            {
                m_cowerParams.UpdateTimer(deltaTime);
                if (m_cowerParams.IsTime() && IsAbleToFlee())
                {
                    m_townie.BeginCombatReaction(m_nearbyPartyMember.gameObject, m_nearbyPartyMember.transform.position);

                    m_cowerParams.Timer = m_cowerParams.Duration - ScanInterval;
                }
            }

            m_scanWaitDuration = GenericAbility.DeductDuration(m_scanWaitDuration, deltaTime);
            if (m_scanWaitDuration > 0.0f)
            {
                return;
            }

            m_scanWaitDuration += ScanInterval;
            m_nearbyPartyMember = m_townie.FindNearestPartyMemberWithinCowerDistance();
        }

        public override void OnExit()
        {
            m_animationController.SetStatusEffect(StatusEffectAnimType.None);
            if (m_occupiedWaypoint != null)
            {
                m_occupiedWaypoint.ClearOccupied();
            }

            if (m_townie)
            {
                m_townie.IsReacting = false;
            }

            base.OnExit();
        }

        private bool IsAbleToFlee()
        {
            if (m_nearbyPartyMember == null)
            {
                return false;
            }

            Vector3 direction = m_transform.position - m_nearbyPartyMember.transform.position;
            direction.y = 0.0f;

            float dirLengthSqr = direction.sqrMagnitude;
            float cowerDotProductSqr = Townie.MinCowerDistanceToBeAbleToFlee * Townie.MinCowerDistanceToBeAbleToFlee;

            if (dirLengthSqr > cowerDotProductSqr)
            {
                return true;
            }

            direction.Normalize();
            float dot = Vector3.Dot(m_nearbyPartyMember.transform.forward, direction);

            return dot < ScanInterval;
        }
    }
}
