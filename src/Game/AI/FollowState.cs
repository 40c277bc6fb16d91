/*
 * Keeps a follower moving after the object returned by its AIController's GetFollowObject, the
 * summoner. OnFirstUpdate caches the movers, reads the arrival, walk and run distances from the
 * AIFollowComponent in the state data, and starts a PathingController toward the summoner's goal.
 * Each Update picks one of three cases. If the follower lags, it keeps pathing and tunes its
 * speed. If the summoner's goal has moved, it re-paths. Otherwise it stops in place. The state
 * ends when the pathing controller reports arrival.
 */
using Game.GameData;
using Onyx;

namespace Game.AI
{
    public class FollowState : AIState
    {
        private AIController m_aiController = null;
        private Mover m_mover = null;
        private Mover m_summonerMover = null;
        private AIController m_summonerAIController = null;
        private AnimationController m_animationController = null;
        private AIFollowComponent m_followComponent = null;

        // movement params
        private UnityEngine.Vector3 m_targetPosition = UnityEngine.Vector3.zero;
        /// <summary>
        /// Allocated once per state object and cleared in Reset, so OnFirstUpdate and Update reuse
        /// them through Init.
        /// </summary>
        private PathingParams m_pathingParams = new PathingParams();
        private PathingController m_pathingController = new PathingController();

        public FollowState()
        {
        }

        public override void Reset()
        {
            base.Reset();

            m_aiController = null;
            m_animationController = null;
            m_mover = null;
            m_summonerMover = null;
            m_summonerAIController = null;
            m_followComponent = null;

            m_targetPosition = UnityEngine.Vector3.zero;
            m_pathingParams.Reset();

            m_pathingController.Reset();
        }

        public override void OnFirstUpdate()
        {
            m_aiController = Owner.GetComponent<AIController>();
            UnityEngine.GameObject followObject = m_aiController.GetFollowObject();
            if (followObject == null)
            {
                // no one to follow
                m_isStateFinished = true;
                return;
            }

            m_animationController = Owner.GetComponent<AnimationController>();

            // mover
            m_mover = Owner.GetComponent<Mover>();
            // Clears leftover mover state from a previous behavior before pathing starts.
            m_mover.ClearForcedTurnDirection();
            m_mover.ReachedGoal = false;
            m_mover.enabled = true;

            // summoner mover
            m_summonerMover = followObject.GetComponent<Mover>();
            m_summonerAIController = followObject.GetComponent<AIController>();

            m_followComponent = m_aiStateData.Component as AIFollowComponent;

            // setup pathing params
            m_pathingParams.Destination = m_summonerMover.Goal.sqrMagnitude > float.Epsilon ? m_summonerMover.Goal : m_summonerMover.transform.position;
            m_pathingParams.ArrivalDistance = m_followComponent.ArrivalDistance;
            m_pathingParams.MovementType = MovementType.Walk;

            m_targetPosition = m_pathingParams.Destination;
            m_pathingController.Init(Owner, m_pathingParams, true);
        }

        public override void Update()
        {
            // update retreat position
            m_aiController.RecordRetreatPosition(m_summonerAIController.RetreatPosition);

            // make sure we havent reacheds our destination, if we have, then exit
            if (m_pathingController.ReachedDestination())
            {
                m_isStateFinished = true;
                return;
            }


            float remainingDistanceToSummoner = m_summonerMover.GetRemainingPathDistance();
            float remainingDistance = m_mover.GetRemainingPathDistance();
            // NOTE: if the summoner mover has reached the goal, the remaining path distance will be zero
            // make sure we havent run into an error resulting in no remaining path distance for us

            if (remainingDistance < float.Epsilon)
            {
                // A zero remaining distance for the follower is treated as a lost path: one
                // recalculation is made before the values are compared.
                m_mover.RecalculatePath(false);
                remainingDistance = m_mover.GetRemainingPathDistance();
            }

            // Example with arrival 2: if the summoner has 6 left and the follower 9, then 9 > 8
            // and the follower keeps pathing. A summoner with 0 left, whether arrived or stopped,
            // also keeps the follower pathing until ReachedDestination ends the state.
            if (remainingDistanceToSummoner < float.Epsilon || remainingDistance > remainingDistanceToSummoner + m_followComponent.ArrivalDistance)
            {
                if (m_mover.enabled == false)
                {
                    // Re-enables a mover that the in-range branch turned off.
                    m_mover.enabled = true;
                }
                // just update the pathing based on the parameters, we have missed our destination
                m_pathingController.Update();

                float distFromSummonerSq = Math.Distance2DSquared(m_mover.transform.position, m_summonerMover.transform.position);
                // Squared distances avoid a square root. Between the walk and run thresholds the
                // current speed is kept, which prevents flicker between walking and running.
                if (distFromSummonerSq > m_followComponent.RunDistanceSq)
                {
                    m_mover.UseRunSpeed();
                }
                else if (distFromSummonerSq < m_followComponent.WalkDistanceSq)
                {
                    m_mover.UseWalkSpeed();
                }
            }
            else if (Math.Distance2DSquared(m_targetPosition, m_summonerMover.Goal) > float.Epsilon)
            {
                // Reached when the follower is within range of the summoner's path but the
                // summoner's goal differs from the last target. Pathing restarts toward the new
                // goal, or toward the summoner's position if the goal is zero.
                if (m_summonerMover.Goal.sqrMagnitude > float.Epsilon)
                {
                    m_pathingParams.Destination = m_summonerMover.Goal;
                }
                else
                {
                    m_pathingParams.Destination = m_summonerMover.transform.position;
                }
                m_targetPosition = m_pathingParams.Destination;
                m_pathingController.Init(Owner, m_pathingParams, true);
            }
            else
            {
                // we are in range, so stop the mover
                m_mover.Stop();
                // Disabling the mover keeps the follower still. The lagging branch turns it back
                // on.
                m_mover.enabled = false;
                m_animationController.ClearAnimationTypes();
            }
        }
    }
}
