using Game.GameData;
using UnityEngine;
using Onyx;

namespace Game.AI
{
    /// <summary>
    /// Represents the moving state for an AI unit in a combat state.
    /// Utilizes different fields from MoveState to properly move an AI unit
    /// during combat.
    /// </summary>
    public class CombatMoveState : MoveState
    {
        private AIController m_targetAIController;
        private AICombatMoveComponent m_combatMoveComponent;
        private PreparingToActParams m_combatParams;
        private bool m_shouldUpdateSearchTether;
        private bool m_shouldReevaluateActionIntermittently;
        private bool m_shouldShoutToAlliesIntermittently;
        
        /// <summary>
        /// The turn is passed automatically when out of movement, unless retreating.
        /// </summary>
        protected override bool AutoPassTurnWhenOutOfMovement { get { return !m_combatMoveComponent.Retreating; } }

        /// <summary>
        /// Combat movement always runs.
        /// </summary>
        protected override MovementType GetMovementType()
        {
            return MovementType.Run;
        }

        /// <summary>
        /// See if the line of sight should be used in the pathfinding or not.
        /// </summary>
        protected override bool GetRequiresLOS()
        {
            if (m_combatMoveComponent.Retreating)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Decide whether or not the state will show the destination circle for the
        /// point this AI is moving to before it leaves a tactical turn.  This
        /// will always be false for combat states.
        /// </summary>
        protected override bool GetShowDestinationCircle()
        {
            return false;
        }

        /// <summary>
        /// Resets all references to their default values.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            m_combatMoveComponent = null;
            m_combatParams = null;
            m_targetAIController = null;
            m_shouldUpdateSearchTether = false;
            m_shouldReevaluateActionIntermittently = false;
            m_shouldShoutToAlliesIntermittently = false;
        }

        /// <summary>
        /// When the state is entered, the state will grab all necessary references and
        /// then check if we have to do enable timers for shouting as well as retreating.
        /// </summary>
        public override void OnEnter()
        {
            m_combatMoveComponent = (m_aiStateData.Component as AICombatMoveComponent);
            m_combatParams = (m_params as PreparingToActParams);

            if (m_combatMoveComponent.Retreating)
            {
                m_shouldUpdateSearchTether = false;
                m_shouldReevaluateActionIntermittently = true;

                Vector3 position = m_combatParams.GetPosition();
                float distance = Math.Distance2DSquared(Owner.transform.position, position);
                if (distance <= GlobalGameSettingsGameData.Instance.AISettingsComponent.RetreatMinimumDistanceSq)
                {
                    m_isStateFinished = true;
                }
            }
            else
            {
                m_targetAIController = ComponentUtils.GetComponent<AIController>(OwnerAI.CurrentTarget);
                if (m_targetAIController == null)
                {
                    m_targetAIController = ComponentUtils.GetComponent<AIController>(m_combatParams.RequestHelpOrigin);
                }
                
                if (m_targetAIController != null)
                {
                    // Check to see if we are hostile to our target.
                    // If we are, then do extra calculations for decision reevaluation
                    // and also for search tethers.
                    bool isHostile = OwnerAI.Faction.IsHostile(m_targetAIController.Faction);
                    if (isHostile)
                    {
                        bool isTargetAsFast = ((m_targetAIController.Mover.GetRunSpeed() >= OwnerAI.Mover.GetRunSpeed()) || OwnerAI.Mover.Frozen);
                        if (m_combatParams.IsSearchTetherActive)
                        {
                            m_shouldUpdateSearchTether = true;
                        }

                        // Only change combat decisions if our target is at least as fast as us or we cannot move.
                        if (isTargetAsFast)
                        {
                            m_shouldReevaluateActionIntermittently = true;
                        }
                    }

                    // Check to see if we should get allies in combat.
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
                }
            }

            base.OnEnter();
        }

        /// <summary>
        /// Calls the base AIState and executes movement code.
        /// </summary>
        /// <param name="deltaTime">Delta time.</param>
        public override void OnTimeElapsed(float deltaTime)
        {
            if (!HasMovementAvailable)
            {
                OutOfMovement();
                return;
            }

            base.OnTimeElapsed(deltaTime);

            if (m_shouldUpdateSearchTether)
            {
                if (!GameUtilities.LineofSight(Owner.transform.position, m_targetAIController.transform.position)
                    || OwnerAI.Mover.CannotMove)
                {
                    m_combatParams.UpdateSearchTetherTimer(deltaTime);
                    if (m_combatParams.IsTimeToGiveUpOnSearch)
                    {
                        m_isStateFinished = true;
                    }
                }
            }

            if (m_combatMoveComponent.Retreating)
            {
                m_combatParams.UpdateRetreatTimer(deltaTime);
            }
        }

        /// <summary>
        /// Updates called every frame.
        /// </summary>
        public override void Update()
        {
            if (!HasMovementAvailable)
            {
                OutOfMovement();
                return;
            }

            base.Update();

            if (m_targetAIController != null)
            {
                float matchDistance = m_combatParams.GetRadius() + GlobalGameSettingsGameData.Instance.CombatMoveSpeedMatchDistance;
                float targetRunSpeed = m_targetAIController.Mover.RunSpeed;

                if (m_targetAIController.Mover.IsMoving &&
                    !m_targetAIController.Mover.CannotMove &&
                    targetRunSpeed < OwnerAI.Mover.RunSpeed &&
                    Math.Distance2DSquared(Owner.transform.position, m_combatParams.GetPosition()) <= matchDistance * matchDistance)
                {
                    m_mover.OverrideRunSpeed(targetRunSpeed);
                }
                else
                {
                    m_mover.ClearOverrideRunSpeed();
                }
            }

            if (m_shouldReevaluateActionIntermittently && SubBehavior == null && !SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(Owner))
            {
                m_combatParams.UpdateActionReevaluationTimer();
                if (m_combatParams.IsTimeToReevaluateAction)
                {
                    m_isStateFinished = true;
                }
            }

            if (m_shouldShoutToAlliesIntermittently)
            {
                m_combatParams.UpdateShoutToAlliesTimer();
                if (m_combatParams.IsTimeToShoutToAllies)
                {
                    m_combatParams.ResetShoutToAlliesTimer();
                    OwnerAI.ShoutToAllies(m_targetAIController.gameObject, OwnerAI.ShoutRange, false, false, m_targetAIController.transform.position);
                }
            }
        }

        /// <summary>
        /// Upon exiting, set the request for help origin to null as we no longer need it.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            m_combatParams.RequestHelpOrigin = null;
        }
    }
}
