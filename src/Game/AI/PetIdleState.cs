/*
 * Idle state for pets. On enter it sets the supplied TimerParams to a random duration between the
 * two wait constants. On the first update it stops and disables the Mover and clears all pending
 * animation work. Each time slice advances the timer.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class PetIdleState : IdleState
    {
        private TimerParams m_idleTimer;
        const float m_minWaitTime = 2.0f;
        const float m_maxWaitTime = 10.0f;

        public PetIdleState () : base ()
        {

        }

        public override void Reset ()
        {
            base.Reset ();
            m_idleTimer = null;
        }

        public override void OnEnter ()
        {
            base.OnEnter ();

            m_idleTimer = m_params as TimerParams;
            // OnEnter requires m_params to be a TimerParams, because the cast result is used
            // without a null check.
            m_idleTimer.Duration = OEIRandom.Range (m_minWaitTime, m_maxWaitTime);
        }

        public override void OnFirstUpdate ()
        {
            base.OnFirstUpdate ();

            Mover mover = Owner.GetComponent<Mover> ();
            if (mover != null)
            {
                // The Mover is stopped and then disabled so the pet stays put. The follow and
                // investigate states re-enable it when they start a path.
                mover.Stop ();
                mover.enabled = false;
            }

            AnimationController animController = Owner.GetComponent<AnimationController> ();
            if (animController != null)
            {
                // Reactions, queued animation types and the current animation are all cleared, so
                // the idle starts from an empty animation state.
                animController.ClearReactions ();
                animController.ClearAnimationTypes ();
                animController.ClearCurrentAnimation ();
            }
        }

        public override void OnTimeElapsed (float deltaTime)
        {
            base.OnTimeElapsed (deltaTime);

            if (m_idleTimer != null)
                m_idleTimer.UpdateTimer (deltaTime);
        }
    }
}
