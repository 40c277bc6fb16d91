using Game.GameData;

namespace Game.AI
{
    public class FleeState : MoveState
    {
        protected Townie m_townie = null;

        protected FleeParams m_fleeParams = null;

        public FleeState()
        {
        }

        protected override MovementType GetMovementType()
        {
            return MovementType.Run; // fast this time
        }

        protected override bool GetRequiresLOS()
        {
            return false;    // don't require line of sight, runner should still be able to see the provoker(s) after he has finished fleeing and stopped moving.
        }

        protected override bool GetShowDestinationCircle()
        {
            return false;
        }

        public override void Reset()
        {
            base.Reset();
            m_fleeParams = null;
            m_townie = null;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Setup flee params:
            m_fleeParams = m_params as FleeParams;

            // Reserve the target waypoint given to us:
            if (m_fleeParams != null && m_fleeParams.Waypoint != null)
            {
                m_fleeParams.Waypoint.Reserve();
            }

            // Setup townie params:
            if (OwnerAI.IsTownie)
            {
                m_townie = Owner.GetComponent<Townie>();
                if (m_townie)
                {
                    m_townie.IsReacting = true;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            // Free the target waypoint we previously reserved:
            if (m_fleeParams != null && m_fleeParams.Waypoint != null)
            {
                m_fleeParams.Waypoint.ClearReservation();
            }      

            // Reset townie state
            if (m_townie)
            {
                m_townie.IsReacting = false;
            }
        }

        public override void OnFirstUpdate()
        {
            base.OnFirstUpdate();

            // Do initial shout for help if one is requested:
            if (m_fleeParams.PerformRequestHelpImmediately)
            {
                RequestHelp();
                m_fleeParams.PerformRequestHelpImmediately = false;
            }

            // Start barks:
            ChatterManager.Instance.StartNPCReactiveBarkChatter(ChatterEventType.Flee, Owner);
        }

        public override void OnTimeElapsed(float deltaTime)
        {
            base.OnTimeElapsed(deltaTime);

            // If our flee ai state is suppose to repeatedly request help along the way,
            // then do this:

            // Update timer:
            if (m_fleeParams.PerformRequestHelpIntermittently)
            {
                m_fleeParams.UpdateRequestHelpTimer(deltaTime);
                if (m_fleeParams.IsTimeToRequestHelp())
                {
                    RequestHelp();
                    m_fleeParams.ResetRequestHelpTimer();
                }
            }
        }

        public override void Update()
        {
            // Do regular update:
            base.Update();

            // Do a request for help on reaching destination if so desired:
            if (m_isStateFinished && m_fleeParams.PerformRequestHelpOnArrival)
            {
                RequestHelp();
            }
        }

        private void RequestHelp()
        {
            if (OwnerAI != null)
            {
                OwnerAI.ShoutToAllies(m_fleeParams.Enemy, 
                                      OwnerAI.ShoutRange, 
                                      true, 
                                      false, 
                                      m_fleeParams.LastSeenEnemyPosition);
            }
        }

    }
}
