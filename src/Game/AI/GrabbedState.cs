/*
 * Holds a grabbed owner on a grappling attacker. OnEnter takes the AttackGrapple from the parent
 * behavior's GrabbedParams, marks the AI busy, hides its UI info and disables its mover. It then
 * pins the visual skeleton so the attack's hit point on the owner sits on the attacker's launch
 * transform. Update repeats that pinning each frame, and OnExit restores the mover, the UI and the
 * skeleton's local transform. PrepareForExit ends the state.
 */
using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    public class GrabbedState : AIState
    {
        private AnimationController m_animationController = null;
        private AIController m_aiController = null;
        private Faction m_faction = null;
        private Mover m_mover = null;
        private Transform m_skeleton = null;
        private Transform m_attachTransform = null;
        private Transform m_parentTransform = null;
        private AttackGrapple m_attack = null;


        public GrabbedState()
        {
        }

        public override void Reset()
        {
            m_animationController = null;
            m_aiController = null;
            m_faction = null;
            m_mover = null;
            m_skeleton = null;
            m_attachTransform = null;
            m_parentTransform = null;
            m_attack = null;
            base.Reset();
        }

        public override void OnEnter()
        {
            GrabbedParams grabbedParams = ParentBehavior.AIParams as GrabbedParams;
            m_attack = grabbedParams.Attack;

            m_animationController = Owner.GetComponent<AnimationController>();
            m_aiController = Owner.GetComponent<AIController>();
            m_faction = Owner.GetComponent<Faction>();
            m_mover = Owner.GetComponent<Mover>();
            m_aiController.IsBusy = true;
            m_faction.HideUIInfo = true;
            // The mover is off so that it does not fight the skeleton placement done in
            // UpdateAttachment.
            m_mover.enabled = false;

            // The launch transform belongs to the attacker; the owner's visuals are carried along
            // with it.
            m_parentTransform = m_attack.GetLaunchTransform();

            m_skeleton = Owner.transform.Find("ModelVisuals");
            if (m_skeleton == null)
            {
                m_skeleton = GameUtilities.FindSkeletonTransform(Owner);
            }
            // The hit transform is the point on the owner that must line up with the launch
            // transform.
            m_attachTransform = m_attack.GetHitTransform(Owner);
            UpdateAttachment();

            // Trigger reaction animations.
            if (m_animationController)
            {
                m_animationController.PlayReaction(ReactionType.PickedUp);
                m_animationController.Loop = true;
            }

            base.OnEnter();
        }

        public override void OnExit()
        {
            m_aiController.IsBusy = false;
            m_faction.HideUIInfo = false;
            m_mover.enabled = true;
            if (m_animationController)
            {
                m_animationController.Loop = false;
            }
            if (m_skeleton != null)
            {
                m_skeleton.localPosition = Vector3.zero;
                m_skeleton.localRotation = Quaternion.identity;
                m_skeleton.localScale = Vector3.one;
            }

            GrabbedParams grabbedParams = ParentBehavior.AIParams as GrabbedParams;
            if (grabbedParams.Interrupted)
            {
                // GrappleBaseState.OnInterrupt sets this flag on an interrupted grab. The shared
                // params then keep a Duration of 1 for whatever reads them after this state.
                grabbedParams.Duration = 1f;
            }

            base.OnExit();
        }

        public override void Update()
        {
            base.Update();
            UpdateAttachment();
        }

        public void UpdateAttachment()
        {
            if (m_skeleton != null)
            {
                // Example: skeleton at (0,1,0) and hit point at (0,1.5,0) give an offset of
                // (0,-0.5,0). With the launch transform at (2,3,0), the skeleton moves to
                // (2,2.5,0), so the hit point lands on the launch point.
                Vector3 offset = m_skeleton.position - m_attachTransform.position;
                m_skeleton.transform.position = m_parentTransform.position + offset;
                // Rotation is copied after positioning, so the skeleton faces the same way as the
                // attacker's launch transform.
                m_skeleton.rotation = m_parentTransform.rotation;
            }
        }

        public override void PrepareForExit()
        {
            // The only exit condition set in this class; it lets the behavior end the grab
            // whenever it chooses.
            m_isStateFinished = true;
        }

    }
}
