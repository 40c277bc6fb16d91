/*
 * Holds an AI in place while something blocks its path and finishes once the way looks clear or a
 * maximum wait has passed. OnFirstUpdate copies the blocker, door, obstacle list, distances and
 * timings from WaitForClearPathParams and stops the mover. Update checks exactly one case in
 * priority order, a blocking mover, a blocking door, or a list of obstacles whose start positions
 * were recorded, and passes the turn for NPCs while still waiting. OnExit removes the Destination
 * and Cluster block flags from the mover.
 */
using UnityEngine;
using Onyx;
using System.Collections.Generic;
using Game.GameData;

namespace Game.AI
{
    public class WaitForClearPathState : AIState
    {
        private AIController m_aiController = null;
        private AnimationController m_animController = null;
        private Mover m_mover = null;
        private Mover m_blocker = null;
        private Door m_blockingDoor = null;

        private float m_timer = 0.0f;
        private float m_waitToCheckDuration = 0.0f;
        private float m_waitToCheckAngleDuration = 0.0f;
        private float m_maxWaitDuration = 0.0f;

        /// <summary>
        /// Extra clearance added to the radii when testing whether the blocker is out of the way;
        /// for obstacle lists it is also how far an obstacle must move to count as gone.
        /// </summary>
        private float m_blockDistance = kDefaultBlockDistance;

        private const float kDefaultBlockDistance = 0.5f;

        private List<Mover> m_obstacles = new List<Mover>();

        /// <summary>
        /// Start positions kept index by index with m_obstacles, filled only after nulls are pruned
        /// so the two lists line up.
        /// </summary>
        private List<Vector3> m_obstaclePrevPositions = new List<Vector3>(20);

        public WaitForClearPathState()
        {

        }

        public override void Reset()
        {
            base.Reset();
            m_aiController = null;
            m_animController = null;
            m_blocker = null;
            m_blockDistance = kDefaultBlockDistance;
            m_obstacles = null;

            m_obstaclePrevPositions.Clear();

            m_timer = 0.0f;
            m_waitToCheckDuration = 0.0f;
            m_waitToCheckAngleDuration = 0.35f;
        }

        public override void OnFirstUpdate()
        {
            m_aiController = Owner.GetComponent<AIController>();
            m_animController = Owner.GetComponent<AnimationController>();
            m_mover = m_aiController.Mover;
            // The params must be WaitForClearPathParams; every setting below is read from them.
            WaitForClearPathParams AIParams = m_params as WaitForClearPathParams;
            m_blocker = AIParams.Blocker;
            m_blockingDoor = AIParams.BlockingDoor;
            m_blockDistance = AIParams.BlockerDistance;
            m_obstacles = AIParams.Obstacles;
            m_waitToCheckDuration = AIParams.WaitToCheckDuration;
            m_waitToCheckAngleDuration = AIParams.WaitToCheckAngleDuration;
            m_maxWaitDuration = AIParams.MaxWaitDuration;
            m_obstaclePrevPositions.Clear();
            m_timer = 0.0f;
            m_mover.Stop();

            if (m_animController != null)
            {
                m_animController.ClearCurrentAnimation();
            }

            if (m_blocker == null && m_blockingDoor == null)
            {
                if (m_obstacles != null)
                {
                    // Walks backwards so RemoveAt does not shift entries that have not been
                    // checked yet.
                    for (int i = m_obstacles.Count - 1; i >= 0; --i)
                    {
                        if (m_obstacles[i] == null)
                        {
                            m_obstacles.RemoveAt(i);
                        }
                    }

                    // Nothing left to wait on once destroyed obstacles are removed.
                    if (m_obstacles.Count <= 0)
                    {
                        m_isStateFinished = true;
                        return;
                    }

                    //store position
                    for (int i = 0; i < m_obstacles.Count; ++i)
                    {
                        Mover mover = m_obstacles[i];
                        m_obstaclePrevPositions.Add(mover.transform.position);
                    }
                }
                else
                {
                    // Neither a blocker, a door nor an obstacle list was given, so there is
                    // nothing to wait for.
                    m_isStateFinished = true;
                    return;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Clears the block flags set on the mover so the next movement starts without them.
            m_mover.RemoveBlockFlag(Mover.BlockFlag.Destination);
            m_mover.RemoveBlockFlag(Mover.BlockFlag.Cluster);
        }

        public override void Update()
        {
            m_timer += Time.deltaTime;

            // Clear-path checks start only after m_waitToCheckDuration; before that only the
            // maximum-wait test and turn passing run.
            if (m_timer > m_waitToCheckDuration)
            {
                bool blockerBlockedMover = m_mover.IsBlockedBy(Mover.BlockFlag.Destination);
                if (m_blocker != null)
                {
                    // The state finishes if the blocker no longer blocks pathing, or if it stands
                    // still and the mover carries no Destination block flag.
                    if (!m_blocker.IsPathingObstacle() || (!m_blocker.IsMoving && !blockerBlockedMover))
                    {
                        //not a pathing obstacle, or the blocker hasn't moved & didn't block us.
                        m_isStateFinished = true;
                        return;
                    }
                    else
                    {
                        // The flag is kept only if the blocker is near this mover's final corner,
                        // e.g. blocker radius 0.5 and block distance 0.5 need it within 1.0,
                        // compared squared.
                        if (blockerBlockedMover)
                        {
                            //movers have same flag, we can't discern from who specifically
                            //so we use distance as another check
                            Vector2 otherPosition = m_blocker.transform.position.ToVector2();
                            Vector2 myCornerPos = m_mover.FinalCorner.ToVector2();
                            float distanceSqr = (otherPosition - myCornerPos).sqrMagnitude;
                            float blockedDistance = m_blocker.Radius + m_blockDistance;
                            if (distanceSqr >= blockedDistance * blockedDistance)
                            {
                                blockerBlockedMover = false;
                            }
                        }

                        float distance = Math.Distance2DSquared(Owner.transform.position, m_blocker.transform.position);
                        float clearDistance = (m_mover.Radius + m_blocker.Radius + m_blockDistance);
                        // The way is clear when the 2D centre distance reaches both radii plus the
                        // block distance, e.g. radii 0.5 and 0.4 with 0.5 give 1.4, compared
                        // squared as 1.96, and no confirmed flag remains.
                        if (distance >= (clearDistance * clearDistance) && !blockerBlockedMover)
                        {
                            //blocker is out of the way
                            m_isStateFinished = true;
                            return;
                        }
                        else if (m_timer > m_waitToCheckAngleDuration)
                        {
                            // After m_waitToCheckAngleDuration the wait ends once the blocker is
                            // more than 45 degrees off the movement direction.
                            Vector2 blockerDirection = Math.Subtract2D(m_blocker.transform.position, Owner.transform.position);
                            float angle = Vector2.Angle(blockerDirection, m_mover.MovementDirection);
                            if (angle > 45)
                            {
                                //blocker is no longer in our movement direction
                                m_isStateFinished = true;
                                return;
                            }
                        }
                    }
                }
                else if (m_blockingDoor != null)
                {
                    // An open door ends the wait only once it has finished opening; a door still
                    // opening keeps the wait going.
                    if (m_blockingDoor.CurrentState == OCLState.Open)
                    {
                        if (m_blockingDoor.IsFinishedOpening())
                        {
                            m_isStateFinished = true;
                            return;
                        }
                    }
                    else //it's closing, or was reset to closed, move on
                    {
                        m_isStateFinished = true;
                        return;
                    }
                }
                else if (m_obstacles != null)
                {
                    //face fighters we might be waiting on
                    m_aiController.FaceTarget(AIController.GetPrimaryAttack(Owner));

                    // The wait ends when any obstacle is destroyed, inactive, or has moved more
                    // than the block distance from its start, e.g. with 0.5 a move of 0.6 ends it.
                    float blockerMoveDistanceSqr = m_blockDistance * m_blockDistance;
                    bool isFinished = false;

                    for (int i = 0; i < m_obstacles.Count; ++i)
                    {
                        Mover mover = m_obstacles[i];
                        if (mover == null)
                        {
                            isFinished = true;
                            break;
                        }
                        else if (!mover.gameObject.activeInHierarchy
                            || Vector3.SqrMagnitude(mover.transform.position - m_obstaclePrevPositions[i]) > blockerMoveDistanceSqr)
                        {
                            isFinished = true;
                            break;
                        }
                    }

                    if (isFinished || m_obstacles.Count <= 0)
                    {
                        m_isStateFinished = true;
                        return;
                    }
                }
                else
                {
                    // nothing here to wait on, just close out
                    m_isStateFinished = true;
                    return;
                }
            }

            // The maximum wait is checked every frame, even before the first clear-path check.
            if (m_timer > m_maxWaitDuration)
            {
                m_isStateFinished = true;
                return;
            }

            if (!m_isStateFinished)
            {
                // Passes the turn only while still waiting.
                m_aiController.PassTurnIfNPC();
            }
        }
    }
}
