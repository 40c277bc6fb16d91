/*
 * Stops the owner's mover on entry and then each frame clears any desired animation and turns
 * toward the params' target object, or the params' position when there is none. Facing also runs
 * while the game is paused.
 */
using UnityEngine;
using Onyx;
using Game;

namespace Game.AI
{
    public class WaitState : AIState
    {
        private AnimationController m_animController = null;
        private AIController m_aiController = null;

        public WaitState() { }

        public override void Reset()
        {
            base.Reset();

            m_animController = null;
            m_aiController = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            m_animController = Owner.GetComponent<AnimationController>();
            m_aiController = Owner.GetComponent<AIController>();

            Mover mover = Owner.GetComponent<Mover>();
            if (mover != null)
            {
                mover.Stop();
            }
        }

        public override void Update()
        {
            // Any animation other than None is cleared every frame, holding the character in its
            // default animation.
            if (m_animController != null && m_animController.DesiredAnimationType != Game.GameData.AnimationType.None)
            {
                m_animController.ClearCurrentAnimation();
            }

            FaceTarget();
        }

        public override void UpdateWhenPaused()
        {
            FaceTarget();
        }

        private void FaceTarget()
        {
            if (m_params.GetTargetObject() != null)
            {
                m_aiController.FaceTarget(m_params.GetTargetObject());
            }
            else
            {
                Vector3 aiFacing = m_params.GetPosition();
                // A zero position counts as no facing target, so the character keeps its current
                // facing.
                if (aiFacing.sqrMagnitude > float.Epsilon)
                {
                    m_aiController.FaceTarget(aiFacing);
                }
            }
        }
    }
}
