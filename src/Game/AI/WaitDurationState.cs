/*
 * Waits for a set time and then finishes, on top of WaitState's stopping and facing. The time is
 * read in OnFirstUpdate and counted down in OnTimeElapsed.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
    public class WaitDurationState : WaitState
    {
        private float m_timer = 0;
        private float m_duration = 0;

        public WaitDurationState() { }

        public override void Reset()
        {
            base.Reset();

            m_timer = 0;
            m_duration = 0;
        }

        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();

            AIWaitDurationComponent durationData = m_aiStateData.Component as AIWaitDurationComponent;
            if (durationData != null)
            {
                // Default duration from the state's data component.
                m_duration = durationData.Duration;
            }

            WaitDurationParams durationParams = m_params as WaitDurationParams;
            if (durationParams != null)
            {
                // Read second, so WaitDurationParams override the component's duration.
                m_duration = durationParams.WaitDuration;
            }

            m_timer = m_duration;
        }

         public override void OnTimeElapsed(float deltaTime)
        {
            base.OnTimeElapsed(deltaTime);

            // A duration of 0 finishes the state on the first elapsed tick.
            m_timer = GenericAbility.DeductDuration(m_timer, deltaTime);
            if (m_timer <= 0)
            {
                m_isStateFinished = true;
                return;
            }
        }
    }
}
