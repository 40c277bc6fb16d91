/*
 * Plays the animation type and variation named by an AIPetFidgetComponent. Playback and completion
 * come from the PlayAnimationState base. An optional TimerParams is advanced on each time slice.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class PetFidgetState : PlayAnimationState
    {
        private TimerParams m_idleTimer;
        AIPetFidgetComponent m_petFidgetComponent;

        public PetFidgetState () : base ()
        {

        }

        public override void Reset ()
        {
            base.Reset ();
            m_idleTimer = null;
            m_petFidgetComponent = null;
        }

        protected override AnimationType GetAnimationType ()
        {
            // This reads the fidget component cached in OnFirstUpdate, so it is valid only once
            // that step has run.
            return m_petFidgetComponent.AnimationType;
        }

        protected override int GetVariation ()
        {
            return m_petFidgetComponent.Variation;
        }

        public override void OnFirstUpdate ()
        {
            // Both fields are set before base.OnFirstUpdate on purpose. The base calls
            // GetAnimationType and GetVariation there, and the overrides read
            // m_petFidgetComponent, so the reverse order would dereference null.
            m_idleTimer = m_params as TimerParams;
            m_petFidgetComponent = m_aiStateData.Component as AIPetFidgetComponent;

            base.OnFirstUpdate ();
        }

        public override void OnTimeElapsed (float deltaTime)
        {
            base.OnTimeElapsed (deltaTime);

            if (m_idleTimer != null)
                m_idleTimer.UpdateTimer (deltaTime);
        }
    }
}
