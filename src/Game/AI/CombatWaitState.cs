using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// Represents the state for waiting while in combat.
    /// </summary>
    public class CombatWaitState : WaitState
    {
        private PreparingToActParams m_combatParams;
        private AIController m_aiController;
        private AIController m_targetAIController;
        private bool m_waitForDuration;
        private float m_timer;
        private float m_duration;
        private bool m_shouldShoutToAlliesIntermittently;

        public CombatWaitState() { }

        public override void Reset()
        {
            m_combatParams = null;
            m_aiController = null;
            m_targetAIController = null;
            m_waitForDuration = false;
            m_timer = 0.0f;
            m_duration = 0.0f;
            m_shouldShoutToAlliesIntermittently = false;
            base.Reset();
        }

        public override void OnEnter()
        {
            m_combatParams = (m_params as PreparingToActParams);
            m_aiController = Owner.GetComponent<AIController>();
            m_targetAIController = ComponentUtils.GetComponent<AIController>(m_aiController.CurrentTarget);

            // Check to see if we should get allies in combat from the current action.
            if (m_combatParams.CurrentAction != null)
            {
                m_shouldShoutToAlliesIntermittently = m_combatParams.CurrentAction.GetShouldShoutToAlliesIntermittently();
                if (m_shouldShoutToAlliesIntermittently && m_combatParams.IsTimeToShoutToAllies)
                {
                    // Reset it right away so the AI does not spam shout for
                    // waypoints before it leaves.
                    m_combatParams.ResetShoutToAlliesTimer();
                }
            }

            AICombatWaitComponent waitComponent = (m_aiStateData.Component as AICombatWaitComponent);
            m_waitForDuration = waitComponent.WaitForDuration;
            m_duration = waitComponent.WaitDuration;
            m_timer = m_duration;

            base.OnEnter();
        }

        /// <summary>
        /// Upon each tick of game time, check to see if we can decrement the
        /// m_timer field.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public override void OnTimeElapsed(float deltaTime)
        {
            base.OnTimeElapsed(deltaTime);

            if (m_waitForDuration)
            {
                m_timer = GenericAbility.DeductDuration(m_timer, deltaTime);
                if (m_timer <= 0.0f)
                {
                    m_isStateFinished = true;
                }
            }
        }

        /// <summary>
        /// When updating, drop any remaining movement of units that are not controllable
        /// party members, and shout to allies intermittently.
        /// </summary>
        public override void Update()
        {
            if(!PartyManager.IsControllablePartyMember(m_aiController.PartyMember))
            {
                // Units the player does not control spend no movement while waiting.
                m_aiController.AvailableMovement = 0;
            }

            if (m_shouldShoutToAlliesIntermittently && m_targetAIController != null)
            {
                m_combatParams.UpdateShoutToAlliesTimer();
                if (m_combatParams.IsTimeToShoutToAllies)
                {
                    m_combatParams.ResetShoutToAlliesTimer();
                    m_aiController.ShoutToAllies(m_targetAIController.gameObject, m_aiController.ShoutRange, false, false, m_targetAIController.transform.position);
                }
            }

            base.Update();
        }

    }
}
