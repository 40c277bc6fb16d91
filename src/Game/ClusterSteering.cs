/*
 * Computes a per-update steering heading that takes a Mover around groups of nearby movers
 * standing in its way, and falls back to the desired heading when nothing blocks it. UpdateHeading
 * drives each update. It gathers nearby pathing obstacles and groups those too close together for
 * the mover to pass between into clusters. It then finds the nearest clustered obstacle on the
 * movement line, picks a turn side, and aims at a point beside the cluster, or straight at the
 * next path corner when that line is clear. Turn side, primary obstacle and cast obstacle carry
 * over between updates to keep the choice stable, and two static lists serve as scratch space for
 * every instance. When a heading would leave the nav mesh the path is recalculated and the turn
 * side flipped; after repeated flips the mover is reported blocked, and a short slowdown is
 * applied through UpdateTimers.
 */
namespace Game
{
    using System.Collections.Generic;
    using Onyx;
    using UnityEngine;
    
    public class ClusterSteering
    {
        /// <summary>
        /// Radius of the neighbourhood searched for obstacles; used both for the range query and
        /// for the squared-distance cut in GetObstaclesToAvoid.
        /// </summary>
        private const float AvoidanceCastDistance = 9.0f;
        private const float AvoidanceCastDistanceSq = AvoidanceCastDistance * AvoidanceCastDistance;
        /// <summary>
        /// After a failed steer, UpdateTimers caps the mover's steering speed modifier at 0.3 at
        /// first and raises the cap linearly back to 1 as 0.7 units of the dt passed in elapse.
        /// </summary>
        private const float FailSpeedModifierMin = 0.3f;
        private const float FailSpeedModifyTime = 0.7f;
        private const float StickyRadiusBuffer = 0.2f;

        // - Obstacle Tracking
        private Mover.TurnDirection m_turnDirection;
        /// <summary>
        /// Set to the opposite of the last turn by ReverseClusterSteering when a steer led off the
        /// nav mesh; while set it overrides the side chosen each update, until
        /// ClearForcedTurnDirection resets it.
        /// </summary>
        private Mover.TurnDirection m_forcedTurnDirection;
        /// <summary>
        /// Turn side from the previous update, reused by CalculateTurnDirection while the primary
        /// obstacle's cluster stays the same.
        /// </summary>
        private Mover.TurnDirection m_prevTurnDirection;

        /// <summary>
        /// Obstacle steered around in the last update; kept as a candidate even beyond the cast
        /// distance, and forgotten once it drops out of the range query. SpreadOut and
        /// IsSteeringOffNavMesh read it.
        /// </summary>
        private Mover m_primaryObstacle;
        private Mover m_blockingObstacle;
        /// <summary>
        /// Last obstacle reached by the hop chain in SteerAroundCluster; GetPathBlockingObstacle
        /// skips the in-front test for it, so it can still block once it is beside the mover.
        /// </summary>
        private Mover m_castObstacle;
        
        // - States
        private bool m_steeredOffPath;
        /// <summary>
        /// Counts reversals since the forced direction was last cleared; at two or more, the next
        /// off-mesh steer reports the mover as surrounded instead of reversing again.
        /// </summary>
        private int m_reverseCount;
        private Mover m_mover;
        private bool m_clearPathToGoal;
        /// <summary>
        /// Remaining time of the post-failure slowdown; reset to FailSpeedModifyTime on each
        /// off-mesh steer in SteerAroundCluster.
        /// </summary>
        private float m_failSpeedTimer;

        /// <summary>
        /// m_steerEnd is the point the mover aims at, and m_steerIntersection is where the movement
        /// line first touches the inflated primary obstacle; SteerAroundObstacles writes both with
        /// the mover's height.
        /// </summary>
        private Vector3 m_steerEnd = Vector3.zero;
        private Vector3 m_steerIntersection = Vector3.zero;
        private Vector2 m_desiredHeading = Vector2.zero;

        /// <summary>
        /// Static scratch lists shared by every instance; their contents hold only until the next
        /// steering call of any instance, so the list GetObstaclesToAvoid returns must not be kept
        /// across updates.
        /// </summary>
        private static List<Mover> s_clusterList = new List<Mover>(20);
        private static List<Mover> s_potentialObstacles = new List<Mover>(20);

        //------------------------------------------------------
        public ClusterSteering()
        {
            // No Operation
        }

        //------------------------------------------------------
        public void Initialize(Mover mover)
        {
            // Every other method dereferences m_mover, so this must run before any of them.
            m_mover = mover;
        }
        
        //------------------------------------------------------
        public void DrawDebug()
        {
        }

        //------------------------------------------------------
        public Vector2 UpdateHeading(float dt, Vector2 desiredHeading)
        {
            // Stored so SteerAroundCluster can overwrite it; paths that don't steer return the
            // argument unchanged.
            m_desiredHeading = desiredHeading;

            Vector2 heading = m_mover.MovementDirection;
            // The turn side is recomputed every update; the previous value is kept so
            // CalculateTurnDirection can stay on the same side for the same cluster.
            m_prevTurnDirection = m_turnDirection;
            m_turnDirection = Mover.TurnDirection.Undecided;

            // Runs before steering so that a slowdown begun on an earlier update still caps speed
            // in this one.
            UpdateTimers(dt);

            List<Mover> obstacles = GetObstaclesToAvoid();
            // With nothing nearby, all remembered steering state is dropped, including the reverse
            // count, so a later cluster starts fresh.
            if(obstacles.Count == 0)
            {
                UpdateNavMeshClear(desiredHeading);
                ClearAllTurnDirections();
                return desiredHeading;
            }

            // Must run before SteerAroundObstacles, which skips any obstacle whose Cluster is
            // null.
            int clusterCount = CreateObstacleClusters(obstacles);

            if(m_forcedTurnDirection != Mover.TurnDirection.Undecided)
            {
                m_turnDirection = m_forcedTurnDirection;
            }

            Vector2 currentPos = m_mover.transform.position.ToVector2();
            // The initial cast runs along the actual movement direction, not the desired heading;
            // null means no clustered obstacle lies on that line.
            Mover primaryObstacle = SteerAroundObstacles(obstacles, currentPos, heading, true);
            if(primaryObstacle == null)
            {
                // Checks the current movement direction against the nav mesh, since an earlier
                // steer may have taken the mover off its path.
                UpdateNavMeshClear(heading);
                return desiredHeading;
            }

            // When navigation is still blocked after a re-path, UpdatePathingClear has already
            // pushed a blocked state, so the desired heading is returned untouched.
            if(!UpdatePathingClear(primaryObstacle))
            {
                return desiredHeading;
            }

            // Only maintain forced direction when pushed by something
            bool isRepathing = m_forcedTurnDirection != Mover.TurnDirection.Undecided;
            SteerAroundCluster(primaryObstacle, isRepathing);
            return m_desiredHeading;
        }

        //------------------------------------------------------
        public void Stop()
        {
            // Clearing m_steeredOffPath keeps UpdateNavMeshClear from requesting a re-path on the
            // next update.
            ClearAllTurnDirections();
            m_steeredOffPath = false;
        }
        
        //------------------------------------------------------
        public void ClearForcedTurnDirection()
        {
            // Also resets the reversal count, so the surrounded check in SteerAroundCluster starts
            // over.
            m_forcedTurnDirection = Mover.TurnDirection.Undecided;
            m_reverseCount = 0;
            m_blockingObstacle = null;
        }

        /// <summary>
        /// Resets every piece of per-cluster steering state, then the forced direction and reverse
        /// count through ClearForcedTurnDirection.
        /// </summary>
        public void ClearAllTurnDirections()
        {
            m_steerEnd = Vector3.zero;
            m_steerIntersection = Vector3.zero;
            m_turnDirection = Mover.TurnDirection.Undecided;
            m_prevTurnDirection = Mover.TurnDirection.Undecided;
            m_primaryObstacle = null;
            m_castObstacle = null;
            ClearForcedTurnDirection();
        }

        //------------------------------------------------------
        private List<Mover> GetObstaclesToAvoid()
        {
            Vector3 pos = m_mover.transform.position;
            s_potentialObstacles.Clear();
            RangeManager rangeMgr = SingletonBehavior<RangeManager>.Instance;
            // Candidates come from the index span [m_start, m_end) that RangeManager returns for
            // this x coordinate and the cast distance; the squared-distance test below narrows
            // them to a circle.
            RangeManager.Data moverRange = rangeMgr.GetMoverRange(pos.x, AvoidanceCastDistance);
            for(int i = moverRange.m_start; i < moverRange.m_end; ++i)
            {
                Mover obstacle = rangeMgr.GetMover(i);
                if(obstacle == null || obstacle == m_mover)
                {
                    continue;
                }

                if (!obstacle.IsPathingObstacle())
                {
                    continue;
                }

                Vector2 posToObstacle = (obstacle.transform.position - pos).ToVector2();
                float distToObstacleSq = posToObstacle.sqrMagnitude;
                // The current primary obstacle is exempt from the distance cut, so a mover already
                // being steered around is not dropped as soon as its centre passes 9 units away.
                if (distToObstacleSq > AvoidanceCastDistanceSq && obstacle != m_primaryObstacle)
                {
                    continue;
                }

                // The AI's current target is never avoided, so the mover can still close in on it.
                if (obstacle.gameObject == m_mover.AIController.CurrentTarget)
                {
                    continue;
                }

                // Cluster membership is rebuilt on every update; clearing it here lets
                // CreateObstacleClusters treat every candidate as unassigned.
                obstacle.Cluster = null;
                s_potentialObstacles.Add(obstacle);
            }

            // Remembered obstacles that are no longer candidates are forgotten, so later steps
            // never steer around a mover that has left range or stopped being an obstacle.
            if(m_primaryObstacle != null && !s_potentialObstacles.Contains(m_primaryObstacle))
            {
                m_primaryObstacle = null;
            }

            if (m_blockingObstacle != null && !s_potentialObstacles.Contains(m_blockingObstacle))
            {
                m_blockingObstacle = null;
            }

            if (m_castObstacle != null && !s_potentialObstacles.Contains(m_castObstacle))
            {
                m_castObstacle = null;
            }
            return s_potentialObstacles;
        }

        //------------------------------------------------------
        private int CreateObstacleClusters(List<Mover> obstacles)
        {
            int clusterCount = 0;
            // Clusters come from a pool held by PathFindingManager and are reused in order; each
            // new group takes the next slot and has its old members cleared.
            Mover.ObstacleCluster[] clusters = PathFindingManager.ObstacleClusters;
            for (int i = 0, imax = obstacles.Count; i < imax; ++i)
            {
                Mover obstacle = obstacles[i];
                if(obstacle.Cluster != null)
                {
                    continue;
                }

                // Obstacles the mover can bump past or that are in stealth mode stay without a
                // cluster, so steering ignores them.
                if (!CanSteerAround(obstacle))
                {
                    continue;
                }

                Mover.ObstacleCluster cluster = clusters[clusterCount];
                cluster.Obstacles.Clear();
                ++clusterCount;
                // The flood fill assigns every connected steerable obstacle, so later iterations
                // skip those through the Cluster check above.
                AddObstacleToCluster(obstacles, obstacle, cluster);
            }
            return clusterCount;
        }

        //------------------------------------------------------
        private void AddObstacleToCluster(List<Mover> obstacles, Mover obstacle, Mover.ObstacleCluster cluster)
        {
            Vector3 pos = obstacle.transform.position;
            cluster.Obstacles.Add(obstacle);
            obstacle.Cluster = cluster;

            // Two obstacles join when their centres are closer than the sum of their radii plus
            // the mover's diameter plus 0.1, so the gap between them is too narrow for the mover.
            // Example: mover radius 0.5, both obstacles radius 1, limit 0.5+0.5+1+0.1+1 = 3.1, so
            // centres 3 apart join and 3.2 apart do not.
            float maxDist = (m_mover.Radius + m_mover.Radius + obstacle.Radius + 0.1f);
            for (int i = 0, imax = obstacles.Count; i < imax; ++i)
            {
                Mover otherObstacle = obstacles[i];
                if(otherObstacle.Cluster != null)
                {
                    continue;
                }

                float distToOtherObstacle = maxDist + otherObstacle.Radius;
                distToOtherObstacle *= distToOtherObstacle;
                // Distance is measured from the obstacle just added, so a chain of close obstacles
                // forms one cluster even when its ends are far apart.
                if(Math.Distance2DSquared(pos, otherObstacle.transform.position) > distToOtherObstacle)
                {
                    continue;
                }

                if (!CanSteerAround(otherObstacle))
                {
                    continue;
                }
                // Each obstacle is visited once because it gets its Cluster before the recursion
                // reaches it; recursion depth grows with the cluster size.
                AddObstacleToCluster(obstacles, otherObstacle, cluster);
            }
        }

        //------------------------------------------------------
        private Mover GetPathBlockingObstacle(List<Mover> potentialObstacles, Mover ignoreMover, Vector2 startPos, Vector2 endPos)
        {
            // Returns the nearest obstacle whose centre lies within contact distance of the line
            // from startPos toward endPos, ahead of startPos and no farther away than the goal
            // plus its radius; null when none qualifies.
            Mover pathBlocker = null;
            float closestSqDist = float.MaxValue;

            Vector2 currentToGoal = endPos - startPos;
            float distToGoal = currentToGoal.magnitude;
            currentToGoal.Normalize();

            for (int i = 0, imax = potentialObstacles.Count; i < imax; ++i)
            {
                Mover obstacle = potentialObstacles[i];
                if(obstacle == ignoreMover)
                {
                    continue;
                }
                
                bool isCastObstacle = obstacle == m_castObstacle;

                Vector2 obstaclePos = obstacle.transform.position.ToVector2();
                Vector2 vectorToObstacle = obstaclePos - startPos;
                float sqDistToObstacle = vectorToObstacle.sqrMagnitude;
                
                // Check Radius
                float maxRadius = distToGoal + obstacle.Radius + 0.05f;
                maxRadius *= maxRadius;
                // Also rejects anything farther away than the best blocker so far, so only a
                // closer obstacle can replace it.
                if (sqDistToObstacle > maxRadius || sqDistToObstacle > closestSqDist)
                {
                    continue;
                }

                // Check In Front
                Vector2 obstacleForward = vectorToObstacle;
                obstacleForward.Normalize();
                // The cast obstacle is exempt so it keeps blocking the line even when it lies
                // beside or behind startPos.
                if(!isCastObstacle && Vector2.Dot(obstacleForward, currentToGoal) < 0.0f)
                {
                    continue;
                }

                // Check Line Interesect
                float castDot = Vector2.Dot(currentToGoal, vectorToObstacle);
                // intersection is the foot of the perpendicular from the obstacle's centre onto
                // the line, so vectorToIntersection is the centre's sideways offset from that
                // line.
                Vector2 intersection = startPos + (currentToGoal * castDot);
                Vector2 vectorToIntersection = obstaclePos - intersection;
                float avoidanceRadius = m_mover.Radius + obstacle.Radius + 0.05f;
                avoidanceRadius *= avoidanceRadius;
                // Blocks only when that offset is below the sum of radii plus 0.05; the 0.001
                // margin counts a just-touching obstacle as clear.
                if (vectorToIntersection.sqrMagnitude > avoidanceRadius - 0.001f)
                {
                    continue;
                }
                
                pathBlocker = obstacle;
                closestSqDist = sqDistToObstacle;
            }
            return pathBlocker;
        }

        //------------------------------------------------------
        private Mover SteerAroundObstacles(List<Mover> potentialObstacles, Vector2 patherPos, Vector2 heading, bool isInitialCast)
        {
            // From: http://www.opensteer.org/tutorials/steering.html#obstacle

            Transform moverTransform = m_mover.transform;

            // Finds the nearest clustered obstacle on the cast line, picks a turn side on the
            // initial cast, and writes m_steerIntersection and m_steerEnd for it; returns that
            // obstacle, or null when none qualifies or no side is set.
            Mover primaryObstacle = null;
            float closestSqDist = float.MaxValue;
            Vector2 primaryObstacleDir = Vector2.zero;
            Vector2 intersect = Vector2.zero;

            // Calculate values for next corner
            Vector2 nextCorner = m_mover.NextCorner.ToVector2();
            Vector2 toNextCorner = nextCorner - patherPos;
            float distToNextCorner = toNextCorner.magnitude;
            
            for (int i = potentialObstacles.Count, j = 0; j < i; ++j)
            {
                Mover obstacle = potentialObstacles[j];
                
                // Skip if not part of a cluster, those shoudln't count with collision resoloution
                if (obstacle.Cluster == null)
                {
                    continue;
                }

                Transform obstacleTransform = obstacle.transform;
                Vector2 obstaclePos = obstacleTransform.position.ToVector2();
                Vector2 patherToObstacle = obstaclePos - patherPos;
                Vector2 obstacleDir = patherToObstacle.normalized;
                float sqDistToObstacle = patherToObstacle.sqrMagnitude;
                if (sqDistToObstacle > closestSqDist)
                {
                    continue;
                }

                // The initial cast only considers obstacles within reach of the next path corner,
                // measured from the mover.
                float maxDist = distToNextCorner + obstacle.Radius + 0.05f;
                if (isInitialCast && sqDistToObstacle > maxDist * maxDist)
                {
                    continue;
                }

                // Skip obstacles within its goal and moving towards it
                if(Math.Distance2DSquared(obstacleTransform.position, m_mover.Goal) < (obstacle.Radius * obstacle.Radius))
                {
                    continue;
                }

                // Project Line to Obstacle off of heading
                if (isInitialCast && Vector2.Dot(obstacleDir, heading) < 0.0f)
                {
                    continue;
                }

                float castDot = Vector2.Dot(heading, patherToObstacle);
                Vector2 castIntersection = patherPos + (heading * castDot);
                Vector2 vectorToIntersection = obstaclePos - castIntersection;
                float avoidanceDist = m_mover.Radius + obstacle.Radius + 0.05f;
                avoidanceDist *= avoidanceDist;
                // On a follow-up cast these filters are off, so the nearest clustered obstacle in
                // the list is taken even when it is off the line.
                if (isInitialCast && vectorToIntersection.sqrMagnitude > avoidanceDist - 0.001f)
                {
                    continue;
                }

                // Calculate Steer Intersect Position
                float sqDistIntersection = vectorToIntersection.sqrMagnitude;
                // Steps back along the heading from the foot of the perpendicular to where the
                // line enters the circle of radius avoidanceDist around the obstacle. Example:
                // mover at (0,0) heading (1,0), obstacle at (5,1), radii 0.5 and 1: castDot 5,
                // offset 1, squared radius 1.55² = 2.4025, step back √1.4025 ≈ 1.18, so intersect
                // ≈ (3.82, 0).
                float distIntersection = Mathf.Sqrt(avoidanceDist - sqDistIntersection);
                float steerIntersectCalc = castDot - distIntersection;
                intersect = patherPos + (heading * steerIntersectCalc);

                primaryObstacle = obstacle;
                closestSqDist = sqDistToObstacle;
                primaryObstacleDir = obstacleDir;
            }

            if (primaryObstacle == null)
            {
                return null;
            }

            if (isInitialCast)
            {
                // Only the initial cast chooses a side; follow-up casts reuse m_turnDirection as
                // it stands.
                m_turnDirection = CalculateTurnDirection(primaryObstacle, patherPos, heading);
            }
            
            if(m_turnDirection == Mover.TurnDirection.Undecided)
            {
                return null;
            }

            Vector2 projDir = Vector2.zero;
            if(m_turnDirection == Mover.TurnDirection.Left)
            {
                // Left turns rotate the direction to the obstacle 90 degrees counterclockwise, and
                // right turns rotate it clockwise.
                projDir = new Vector2(-primaryObstacleDir.y, primaryObstacleDir.x);
            }
            else
            {
                projDir = new Vector2(primaryObstacleDir.y, -primaryObstacleDir.x);
            }
            projDir.Normalize();

            float obstacleRadius = m_mover.Radius;
            // The steer point sits one mover radius sideways from the intersection, on the turn
            // side. Continuing the example: obstacle direction ≈ (0.98, 0.20), turning right gives
            // (0.20, -0.98), so steerEnd ≈ (3.91, -0.49).
            Vector2 steerEnd = intersect + (projDir * obstacleRadius);

            m_steerEnd = steerEnd.ToVector3();
            m_steerEnd.y = moverTransform.position.y;
            m_steerIntersection = intersect.ToVector3();
            m_steerIntersection.y = moverTransform.position.y;

            return primaryObstacle;
        }

        //------------------------------------------------------
        private void SteerAroundCluster(Mover primaryObstacle, bool isRepathing)
        {
            // Sets m_desiredHeading toward a point past the cluster: straight to the next corner
            // when that line is clear, otherwise beside the farthest cluster member reachable by
            // hopping along the turn side. It then stops the mover at its goal, or reverses or
            // reports blocking when the heading would leave the nav mesh.
            Vector2 currentPos = m_mover.transform.position.ToVector2();
            Vector2 steerDir = m_steerIntersection.ToVector2();
            Vector2 nextCorner = m_mover.NextCorner.ToVector2();
            Vector2 currentToGoalDir = nextCorner - steerDir;
            currentToGoalDir.Normalize();

            m_clearPathToGoal = false;

            // If currently headed near our next corner and corner is clear, just use that
            if (Vector2.Dot(m_mover.MovementDirection, currentToGoalDir) >= 0.0f)
            {
                // The shortcut is tested from the steer intersection rather than from the mover,
                // and only against the primary's cluster.
                Mover pathBlocker = GetPathBlockingObstacle(primaryObstacle.Cluster.Obstacles, null, steerDir, nextCorner);
                if (pathBlocker == null)
                {
                    m_steerEnd = m_mover.NextCorner;
                    m_clearPathToGoal = true;
                }
            }

            if (!m_clearPathToGoal)
            {
                s_clusterList.Clear();
                s_clusterList.AddRange(primaryObstacle.Cluster.Obstacles);
                // The primary is removed so the hop chain never comes back to it.
                s_clusterList.Remove(primaryObstacle);

                // Try to steer behind as many obstacles as possible
                Mover pathBlocker = null;
                Mover previousBlocker = primaryObstacle;
                do
                {
                    // Each hop casts from the mover to a point beside the latest blocker on the
                    // turn side and looks for another cluster member across that line; each
                    // blocker found is removed, so the loop runs at most once per member.
                    Vector2 castPos = GenerateCastPosition(previousBlocker, currentPos, m_turnDirection);
                    pathBlocker = GetPathBlockingObstacle(s_clusterList, previousBlocker, currentPos, castPos);
                    if (pathBlocker != null)
                    {
                        s_clusterList.Remove(pathBlocker);
                        previousBlocker = pathBlocker;
                    }
                }
                while (pathBlocker != null && s_clusterList.Count > 0);

                m_castObstacle = null;
                // After at least one hop, the steer point is recomputed around the final blocker;
                // otherwise m_steerEnd from the initial cast stands.
                if (previousBlocker != primaryObstacle)
                {
                    m_castObstacle = previousBlocker;
                    SteerAroundLastObstacle(previousBlocker);
                }
            }


            Vector2 steerPos = m_steerEnd.ToVector2();
            m_desiredHeading = steerPos - currentPos;
            m_desiredHeading.Normalize();

            m_primaryObstacle = primaryObstacle;

            m_steeredOffPath = true;
            // At the last corner and within arrival distance, the mover is stopped as arrived
            // instead of being steered further.
            if (m_mover.NextCornerIndex == m_mover.Path.Corners.Count - 1 && m_mover.GetDistanceToNextCorner() <= m_mover.ArrivalDistance)
            {
                m_mover.ReachedGoal = true;
                m_mover.SnapToFinalDestination = false;
                m_mover.Stop();
            }
            else if (IsSteeringOffNavMesh(m_desiredHeading))
            {
                // After two reversals with no ClearForcedTurnDirection in between, the mover is
                // treated as surrounded and the primary's cluster is reported as blocking.
                if (m_reverseCount >= 2)
                {
                    m_mover.SetBlockFlag(Mover.BlockFlag.Cluster);
                    m_mover.PushPathBlockedState(m_primaryObstacle.Cluster.Obstacles, 3.0f, "Turn Surrounded");
                    m_reverseCount = 0;
                }
                else
                {
                    // Otherwise a new path is requested and the next update is forced to the
                    // opposite side; m_steeredOffPath is cleared because the path was just
                    // recalculated.
                    m_mover.RecalculatePath(false);
                    ReverseClusterSteering(primaryObstacle);
                    m_steeredOffPath = false;
                }
                // Both branches start the slowdown, so speed stays capped for a while after a
                // failed steer.
                m_failSpeedTimer = FailSpeedModifyTime;
            }
        }

        //------------------------------------------------------
        private void SteerAroundLastObstacle(Mover lastObstacle)
        {
            // Reuses s_clusterList, which the hop loop no longer needs, to cast straight at the
            // given obstacle along the line from the mover to it, so SteerAroundObstacles rewrites
            // the steer points around that obstacle with the current turn side.
            s_clusterList.Clear();
            s_clusterList.Add(lastObstacle);

            Transform transform = m_mover.transform;
            Vector2 dirToBlocker = lastObstacle.transform.position.Subtract2D(transform.position);
            dirToBlocker.Normalize();

            Vector2 patherPos = transform.position.ToVector2();
            SteerAroundObstacles(s_clusterList, patherPos, dirToBlocker, false);
        }

        //------------------------------------------------------
        private void ReverseClusterSteering(Mover primaryObstacle)
        {
            // Any side other than Left, including Undecided, becomes a forced Left.
            ++m_reverseCount;
            m_blockingObstacle = primaryObstacle;

            if (m_turnDirection == Mover.TurnDirection.Left)
            {
                m_forcedTurnDirection = Mover.TurnDirection.Right;
            }
            else
            {
                m_forcedTurnDirection = Mover.TurnDirection.Left;
            }
        }

        //------------------------------------------------------
        private bool IsSteeringOffNavMesh(Vector2 heading)
        {
            // Probes one mover radius ahead along the heading and reports true when that point is
            // not on the nav mesh for the mover's area mask.
            Transform transform = m_mover.transform;
            Vector2 currentPos = transform.position.ToVector2();
            float lookAheadBuffer = m_mover.Radius;
            Vector2 forwardPos = currentPos + (heading * lookAheadBuffer);
            Vector2 nextCorner = m_mover.NextCorner.ToVector2();
            Vector2 dirToForwardPos = (forwardPos - currentPos);
            Vector2 dirToNextCorner = (nextCorner - currentPos);
            Vector2 checkDirection = dirToForwardPos.normalized;

            float forwardMag = dirToForwardPos.magnitude;
            // When the corner is nearer than one radius and lies ahead (positive dot), the probe
            // stops at the corner instead of passing it. Example: radius 0.5 and a corner 0.3
            // ahead put the probe at 0.3.
            if (forwardMag * forwardMag > dirToNextCorner.sqrMagnitude)
            {
                dirToNextCorner = (nextCorner - currentPos);
                float distToNextCorner = dirToNextCorner.magnitude;
                dirToNextCorner.Normalize();
                if (Vector2.Dot(checkDirection, dirToNextCorner) > 0.0f)
                {
                    forwardMag = distToNextCorner;
                }
            }


            Vector3 checkDir = checkDirection.ToVector3();
            Vector3 currentPoint = currentPos.ToVector3();
            Vector3 forwardPoint = (currentPoint + checkDir * forwardMag);
            Vector3 currPos = transform.position;
            currentPoint.y = currPos.y;
            forwardPoint.y = currentPoint.y;
            // The height tolerance is the height difference between the mover and the primary
            // obstacle plus 0.001, capped at 0.1; with no primary it is 0.001. Example: an
            // obstacle 0.05 higher gives 0.051, one 0.5 higher gives 0.1.
            Vector3 obstaclePos = ((m_primaryObstacle != null) ? m_primaryObstacle.transform.position : transform.position);
            float heightDif = Mathf.Abs(forwardPoint.y - obstaclePos.y);
            float maxHeightDif = 0.001f + heightDif;
            maxHeightDif = Mathf.Min(maxHeightDif, 0.1f);
            if (!forwardPoint.IsPositionOnNavMesh(m_mover.NavMeshAreaMask, maxHeightDif))
            {
                return true;
            }

            return false;
        }

        //------------------------------------------------------
        private bool IsRight(Vector2 forward, Vector2 offset)
        {
            // Get forward's right angle
            // Dot products forward's right angle with the offset
            // if the dot product is positive, the offset is to the right

            // Ex forward is x : 0, y : 1
            // (-1 * offset.y) + (0 * offset.x) > 0
            return -forward.x * offset.y + forward.y * offset.x > 0.0f;
        }

        //------------------------------------------------------
        private bool UpdatePathingClear(Mover obstacle)
        {
            // If I hit the primary obstacle, re-assess my pathing
            // This way the player at short range cannot stop me from pathing forever
            if (m_mover.NavigationBlocked && obstacle != null)
            {
                // Requests a fresh path state toward the goal and then checks the flag again, so
                // only a re-path that is still blocked reports the cluster.
                m_mover.UpdatePathState(m_mover.Goal, true, false);
                if (m_mover.NavigationBlocked)
                {
                    m_mover.SetBlockFlag(Mover.BlockFlag.Cluster);
                    // After this false return, UpdateHeading returns the desired heading
                    // unchanged.
                    m_mover.PushPathBlockedState(obstacle.Cluster.Obstacles, 3.0f, "A* Blocked");
                    return false;
                }
            }
            return true;
        }


        //------------------------------------------------------
        private void UpdateTimers(float dt)
        {
            if(m_failSpeedTimer > 0.0f)
            {
                // t runs from 0 when the timer is full to 1 when it has run out. Example: timer
                // 0.7 gives 0.3, timer 0.35 gives 0.65. Mathf.Min below means this only ever
                // lowers the modifier, and the timer is decreased after use, so the first update
                // applies the full 0.3.
                float t = (FailSpeedModifyTime - m_failSpeedTimer) / FailSpeedModifyTime;
                t = Mathf.Min(t, 1.0f);
                float modifier = Mathf.Lerp(FailSpeedModifierMin, 1.0f, t);
                m_mover.SteeringSpeedModifier = Mathf.Min(modifier, m_mover.SteeringSpeedModifier);
                m_failSpeedTimer -= dt;
            }
        }

        //------------------------------------------------------
        private bool UpdateNavMeshClear(Vector2 heading)
        {
            // When we steer off the navmesh without an obstacle, simply update path and stop cluster steering
            if (m_steeredOffPath)
            {
                // Only checked after a steer has taken the mover off its path; the re-path clears
                // the flag, so this fires once per such steer.
                if (IsSteeringOffNavMesh(heading))
                {
                    m_mover.RecalculatePath(false);
                    m_steeredOffPath = false;
                    return false;
                }
            }

            return true;
        }


        //------------------------------------------------------
        private Mover.TurnDirection CalculateTurnDirection(Mover obstacle, Vector2 patherPos, Vector2 heading)
        {
            // Check if the primary obstacle has changed
            Mover.ObstacleCluster cluster = obstacle.Cluster;
            // Clusters are rebuilt each update and m_primaryObstacle is kept only while it is
            // still a candidate, so this compares clusters from the current update.
            bool hasNewPrimary = m_primaryObstacle == null || cluster != m_primaryObstacle.Cluster;
            Vector2 desiredHeading = m_mover.DesiredHeading;

            // If we don't have a turn direction and we have a previous one and do not have a new primary clusters
            if ((m_turnDirection == Mover.TurnDirection.Undecided) && (m_prevTurnDirection != Mover.TurnDirection.Undecided) && !hasNewPrimary)
            {
                // Use previous
                m_turnDirection = m_prevTurnDirection;
            }

            // If we still dont have a turn direction, calculate one based off of left/right weight of the cluster
            if (m_turnDirection == Mover.TurnDirection.Undecided)
            {
                // Each cluster member adds its radius to the side opposite to where it sits
                // relative to the mover's desired heading, and the mover turns toward the larger
                // total, away from the heavier side. Example: heading (0,1), two radius-1
                // obstacles on the right and one radius-0.5 on the left give leftWeight 2 and
                // rightWeight 0.5, so the turn is Left.
                float rightWeight = 0.0f;
                float leftWeight = 0.0f;
                List<Mover> clusterObstacles = cluster.Obstacles;
                for(int i = 0, imax = clusterObstacles.Count; i < imax; ++i)
                {
                    Mover blockingObstacle = clusterObstacles[i];
                    Vector2 patherToBlocker = (blockingObstacle.transform.position.ToVector2() - patherPos);
                    patherToBlocker.Normalize();

                    // IsRight tests the sign of the 2D cross product, so an obstacle dead ahead
                    // (zero) counts as not right and adds to rightWeight.
                    if (IsRight(desiredHeading, patherToBlocker))
                    {
                        leftWeight += blockingObstacle.Radius;
                    }
                    else
                    {
                        rightWeight += blockingObstacle.Radius;
                    }
                }

                
                // Calculate turn direction based soley off of the cluster
                if ((rightWeight > 0.0f) || (leftWeight > 0.0f))
                {
                    // Equal weights pick Left.
                    if (rightWeight > leftWeight)
                    {
                        m_turnDirection = Mover.TurnDirection.Right;
                    }
                    else
                    {
                        m_turnDirection = Mover.TurnDirection.Left;
                    }
                }
            }


            // No Good Turn Direction, Default to left
            if(m_turnDirection == Mover.TurnDirection.Undecided)
            {
                m_turnDirection = Mover.TurnDirection.Left;
            }
            
            return m_turnDirection;
        }

        //------------------------------------------------------
        public Vector3 SpreadOut(Vector3 targetPos)
        {
            // Moves a target that lies inside the primary obstacle's contact circle out to that
            // circle, along the line from the obstacle's centre to the target, unless the mover
            // can bump that obstacle.
            if(m_primaryObstacle != null)
            {
                Vector2 targetPos2d = targetPos.ToVector2();
                Vector2 primaryPos = m_primaryObstacle.transform.position.ToVector2();
                Vector2 targetToPrimary = primaryPos - targetPos2d;
                float sqDist = targetToPrimary.sqrMagnitude;
                // Holds the contact distance before squaring, the same sum of radii plus 0.05 used
                // for blocking tests.
                float minSqDist = m_mover.Radius + m_primaryObstacle.Radius+ 0.05f;
                minSqDist *= minSqDist;
                if (sqDist < minSqDist && !m_mover.BumpSteering.CanBumpObstacle(m_primaryObstacle))
                {
                    Vector2 obstacleForward = targetPos2d - primaryPos;
                    obstacleForward.Normalize();
                    float dist = m_mover.Radius + m_primaryObstacle.Radius + 0.05f;
                    // Example: mover radius 0.5, primary radius 1 at (0,0), target (1,0): contact
                    // distance 1.55, so the target moves to (1.55, 0) and keeps its original y.
                    Vector2 spreadPos = primaryPos + (obstacleForward * dist);
                    Vector3 newTargetPos = spreadPos.ToVector3();
                    newTargetPos.y = targetPos.y;
                    return newTargetPos;
                }
            }
            return targetPos;
        }

        //------------------------------------------------------
        private Vector2 GenerateCastPosition(Mover obstacle, Vector2 startPos, Mover.TurnDirection turnDirection)
        {
            // The side comes from m_turnDirection, with the same rotations as in
            // SteerAroundObstacles.
            Vector2 projDir = Vector2.zero;
            Vector2 currentPos = obstacle.transform.position.ToVector2();
            Vector2 currentToObstacle = currentPos - startPos;
            currentToObstacle.Normalize();
            if (m_turnDirection == Mover.TurnDirection.Left)
            {
                projDir = new Vector2(-currentToObstacle.y, currentToObstacle.x);
            }
            else
            {
                projDir = new Vector2(currentToObstacle.y, -currentToObstacle.x);
            }
            projDir.Normalize();

            // The base cast point is the obstacle's centre moved sideways by the sum of radii,
            // where the mover would just touch the obstacle beside it.
            float distFromObstacle = m_mover.Radius + obstacle.Radius;
            Vector2 castPos = currentPos + (projDir * distFromObstacle);
            // For an obstacle larger than the mover, when GameUtilities.LineCircleIntersection
            // reports the start-to-cast line meeting the obstacle's circle, the cast point is
            // rebuilt from the first intersection: moved out one mover radius from the obstacle,
            // then one more mover radius along the perpendicular (clockwise for Left,
            // counterclockwise for Right).
            if (obstacle.Radius > m_mover.Radius)
            {
                Vector2 intersect = Vector2.zero;
                Vector2 otherIntersect = Vector2.zero;
                int numIntersections = GameUtilities.LineCircleIntersection(currentPos, obstacle.Radius, startPos, castPos, out intersect, out otherIntersect);
                if (numIntersections > 0)
                {
                    projDir = intersect - currentPos;
                    projDir.Normalize();
                    Vector2 closestTangentPerimiter = intersect + (projDir * m_mover.Radius);

                    if (m_turnDirection == Mover.TurnDirection.Left)
                    {
                        projDir = new Vector2(projDir.y, -projDir.x);
                    }
                    else
                    {
                        projDir = new Vector2(-projDir.y, projDir.x);
                    }

                    castPos = closestTangentPerimiter + (projDir * m_mover.Radius);
                }
            }
            return castPos;
        }

        //------------------------------------------------------
        private bool CanSteerAround(Mover obstacle)
        {
            // Movers this one can bump past and movers in stealth mode return false; such
            // obstacles never join a cluster, so they are never steered around.
            if(m_mover.BumpSteering.CanBumpObstacle(obstacle))
            {
                return false;
            }

            if (Stealth.IsInStealthMode(obstacle.gameObject, false))
            {
                return false;
            }

            return true;
        }
    }
}
