using Game.GameData;
using Onyx;
using System;
using UnityEngine;

namespace Game.AI
{
    public class FollowScheduleState : AIState
    {
        // Settings passed in from FollowScheduleParams:
        private FollowScheduleParams m_followScheduleParams = null;
        private AIController m_aiController = null;

        private AISchedule m_aiSchedule = null;
        private GameObject m_currentDestinationObject = null;
        private Guid m_currentDestinationObjectGuid = Guid.Empty;
        private GameObject m_finalDestinationObject = null;
        private Guid m_finalDestinationObjectGuid = Guid.Empty;

        private IWaypoint m_weatherReactionIWaypoint = null;
        private Waypoint m_weatherReactionWaypoint = null;

        // The current and single plug-in state that this state uses:
        private AIBehavior m_aiSubBehavior = null;

        public FollowScheduleState()
        {
        }

        public override bool IsMoving
        {
            get
            {
                if (m_aiSubBehavior != null && m_aiSubBehavior.CurrentState != null)
                {
                    return m_aiSubBehavior.CurrentState.IsMoving;
                }
                return false;
            }
        }

        public bool IsReactingToWeather
        {
            get
            {
                return m_weatherReactionWaypoint != null;
            }
        }


        /////////////////////////////
        /// REGULAR AISTATE ROUTINES
        /////////////////////////////
        // Call the base class reset and initialize basic stuff:
        public override void Reset()
        {
            base.Reset();    // this will Reset the plug-in state too

            m_followScheduleParams = null;
            m_aiController = null;
            m_aiSchedule = null;
            m_currentDestinationObject = null;
            m_currentDestinationObjectGuid = Guid.Empty;
            m_finalDestinationObject = null;
            m_finalDestinationObjectGuid = Guid.Empty;
            m_weatherReactionIWaypoint = null;
            m_weatherReactionWaypoint = null;
            m_aiSubBehavior = null;
        }

        public override AIBehavior SubBehavior
        {
            get
            {
                return m_aiSubBehavior;
            }
        }

        public override void OnEnter()
        {
            // Setup followSchedule params:
            m_followScheduleParams = m_params as FollowScheduleParams;
            m_aiController = Owner.GetComponent<AIController>();

            if (m_aiController != null)
            {
                m_aiSchedule = m_aiController.AISchedule;
                m_aiController.Mover.BiasToUseStreet = true;
            }

            base.OnEnter();
        }

        public override void OnFirstUpdate()
        {
            // Make sure schedule exists and a valid GO was retrieved:
            if (m_aiSchedule != null && m_aiSchedule.DesiredDestinationObjectGuid != Guid.Empty)
            {
                InitializeDestination();
                CreateSubBehavior();
                if (m_aiSubBehavior != null)
                {
                    m_aiSubBehavior.OnEnter();
                }
            }
            else
            {
                m_isStateFinished = true;
            }
        }

        public override void OnTurnStart()
        {
            base.OnTurnStart();
            
            if (m_aiSubBehavior != null)
            {
                m_aiSubBehavior.OnTurnStart();
            }
        }

        public override void Update()
        {
            base.Update();

            // Check for new followSchedule destination:
            if (m_aiSchedule != null && m_aiSchedule.DesiredDestinationObjectGuid != m_finalDestinationObjectGuid)
            {
                if (m_aiSubBehavior != null && !m_aiSubBehavior.IsReadyToExit())
                {
                    m_aiSubBehavior.PrepareStateForExit();
                }
                else
                {
                    m_isStateFinished = true;
                    return;
                }
            }

            if (m_aiSubBehavior != null)
            {
                m_aiSubBehavior.Update(false);
            }
        }

        public override void UpdateWhenPaused()
        {
            base.UpdateWhenPaused();

            if (m_aiSubBehavior != null)
            {
                m_aiSubBehavior.Update(true);
            }
        }

        public override void OnExit()
        {
            if (m_aiSubBehavior != null)
            {
                // Remember state before destroying inner behavior (needed for associated schedule changing state).
                PatrolParams patrolParams = m_aiSubBehavior.AIParams as PatrolParams;
                if (patrolParams != null)
                {
                    m_followScheduleParams.MidPatrolWaypoint = patrolParams.CurrentWaypoint;
                }

                // Exit sub-behavior and return to pool.
                m_aiSubBehavior.OnExit();
                ResourceManager.AIManager.FreeAIBehavior(m_aiSubBehavior);
                m_aiSubBehavior = null;
            }

            if (m_aiController != null)
            {
                m_aiController.Mover.BiasToUseStreet = false;
            }

            base.OnExit();
        }

        public override float GetDesiredAlpha()
        {
            if (m_aiSubBehavior != null && m_aiSubBehavior.CurrentState != null)
            {
                return m_aiSubBehavior.CurrentState.GetDesiredAlpha();
            }
            return base.GetDesiredAlpha();
        }

        public override Waypoint GetCurrentWaypoint()
        {
            if (m_aiSubBehavior != null && m_aiSubBehavior.CurrentState != null)
            {
                return m_aiSubBehavior.CurrentState.GetCurrentWaypoint();
            }
            return base.GetCurrentWaypoint();
        }

        public override string GetDebugText()
        {
            string debugText = base.GetDebugText();
            if (m_aiSubBehavior != null)
            {
                debugText += m_aiSubBehavior.GetDebugText();
            }
            return debugText;
        }

        // NOTE: This used to be in the OnFirstUpdate, but prevability ranker spams the update
        // and we need it on initialization.
        private void InitializeDestination()
        {
            m_currentDestinationObject = m_aiSchedule.CurrentDestinationObject;
            m_currentDestinationObjectGuid = m_aiSchedule.CurrentDestinationObjectGuid;
            m_finalDestinationObject = m_aiSchedule.DesiredDestinationObject;
            m_finalDestinationObjectGuid = m_aiSchedule.DesiredDestinationObjectGuid;

            if (m_aiSchedule.CanReactToWeather
                && m_aiSchedule.WeatherReactionType == AIController.WeatherReactionType.SeekCover
                && WeatherManager.Instance.IsCurrentConditionTreacherous)
            {
                // NOTE: This is very important.  We cant use the aiSchedule current or destination
                // Waypoint.  Those are tied to item locks on the schedule.  They will destroy a hall node.  And we
                // have no way of unlocking it.  We need to use a totally vanilla node found on the map.
                m_weatherReactionIWaypoint = Waypoint.GetWeatherCoverWaypoint(m_aiController.transform.position);
                if (m_weatherReactionIWaypoint != null)
                {
                    m_weatherReactionWaypoint = m_weatherReactionIWaypoint.GetWaypoint();
                }

                // If we didnt find a specific place to seek cover, the AI will just go back to a normal bias.
            }

        }

        private void CreateSubBehavior()
        {
            // Determine if we need to patrol or go directly to the destination and then create our sub-behavior:
            if (m_weatherReactionWaypoint != null)
            {
                m_aiSubBehavior = AIBehaviorManager.AllocatePatrolBehavior(m_weatherReactionWaypoint, false);
            }
            else
            {
                Waypoint targetToPatrol = null;
                // Note: Several criteria that need to be met in order for a patrol behavior to be chosen:
                // 1. m_currentDestinationObject MUST be null when the schedule's currentdestination has not been assigned a GameObject yet.
                // 2. The current destination of the schedule must NOT be the same thing as its final destination.
                if (m_currentDestinationObject == null || m_currentDestinationObjectGuid == m_finalDestinationObjectGuid)
                {
                    if (m_finalDestinationObject != null)
                    {
                        IWaypoint aiWaypoint = m_finalDestinationObject.GetComponent(typeof(IWaypoint)) as IWaypoint;
                        if (aiWaypoint != null)
                        {
                            targetToPatrol = aiWaypoint.GetWaypoint();
                        }
                    }
                }

                if (targetToPatrol != null)
                {
                    Waypoint startAtWaypoint;

                    // Use this if we're forced to go to a specific waypoint:
                    if (m_aiSchedule.QueuedPatrolPoint != null)
                    {
                        startAtWaypoint = m_aiSchedule.QueuedPatrolPoint;
                        m_aiSchedule.ClearQueuedPatrolPoint();
                    }
                    else
                    {
                        startAtWaypoint = targetToPatrol;
                    }

                    // Resume mid-patrol from where we left off.
                    if (m_followScheduleParams.MidPatrolWaypoint != null && !m_aiSchedule.IsOnDestination)
                    {
                        if (startAtWaypoint.DoesPatrolContain(m_followScheduleParams.MidPatrolWaypoint))
                        {
                            startAtWaypoint = m_followScheduleParams.MidPatrolWaypoint;
                        }
                    }

                    m_aiSubBehavior = AIBehaviorManager.AllocatePatrolBehavior(startAtWaypoint, m_aiSchedule.IsOnDestination);
                }
                else
                {
                    m_aiSubBehavior = AIBehaviorManager.AllocateMoveBehavior(m_currentDestinationObject, 0.0f, MovementType.Walk, false);
                }
            }

            // Init sub-behavior
            m_aiSubBehavior.Init(Owner);
            m_aiSchedule.ClearIsOnDestination();
        }
    }
}
