/*
 * Moves its character towards its destination each frame. A destination is turned into a route
 * of nav mesh corners (PathToDestination, or FollowPath for a forced path); each Update the
 * character walks or runs along the route at its desired speed, turning towards the next corner,
 * and stops when it comes within the arrival distance of the goal. Speeds and radius come from the
 * mover data; slog zones, frozen effects and speed overrides change the speed. All movers that are
 * enabled sit in Movers, which the steering code and the range queries search.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
    /// <summary>
    /// Keeps a route of corners and an index of the next one: SetRoute fills them, OnyxUpdate
    /// consumes them frame by frame, and Stop clears them. UpdateCachedIsMoving folds the goal,
    /// frozen and speed state into start and stop events, raised only when the moving state flips.
    /// Frozen and slog effects are counters, so each add needs a matching remove. Speed overrides
    /// and the phantom radius use a negative value for unset, falling back to the mover data and
    /// then to fixed defaults. The static Movers list is shared by every instance; OnEnable and
    /// OnDisable keep it current and hand it to the range manager.
    /// </summary>
    public class Mover : OnyxBehavior
    {
        public enum TurnDirection { Undecided, Left, Right, None }

        /// <summary>
        /// Only one block reason is held at a time. SetBlockFlag replaces it, and RemoveBlockFlag
        /// clears it only when the given flag matches.
        /// </summary>
        public enum BlockFlag { None, Destination, Cluster }

        /// <summary>A group of obstacles standing close enough together to be steered around as one.</summary>
        public class ObstacleCluster
        {
            public List<Mover> Obstacles = new List<Mover>();
        }

        /// <summary>
        /// Shared by every mover. OnEnable checks before adding, so each enabled mover appears
        /// once.
        /// </summary>
        public static List<Mover> Movers = new List<Mover>();

        public MoverGameDataReference MoverData = new MoverGameDataReference();

        /// <summary>
        /// Each SetRoute overwrites this. OnyxUpdate arrives once the remaining path distance is at
        /// or below it.
        /// </summary>
        public float ArrivalDistance = 0.1f;
        public bool BiasToAvoidDetectedTraps;
        public bool BiasToUseStreet;
        public bool Blocked;
        public Door BlockedByDoor;
        public ObstacleCluster Cluster;
        public bool ForceCombatPathing;
        public bool IsJumping;
        public bool IsPhantom;
        /// <summary>
        /// ArriveAtGoal sets it and SetRoute clears it. While it is true, UpdateCachedIsMoving
        /// reports not moving.
        /// </summary>
        public bool ReachedGoal;
        public bool SnapToFinalDestination = true;
        /// <summary>
        /// Scales only the next frame's step, because OnyxUpdate resets it to 1 after use; a caller
        /// wanting a lasting change must set it every frame.
        /// </summary>
        public float SteeringSpeedModifier = 1f;
        public GameObject TargetWaypoint;
        /// <summary>
        /// When false, ArriveAtGoal keeps the goal and route, so every later frame within reach
        /// arrives again until a new route or Stop.
        /// </summary>
        public bool WillStopAtGoal = true;
        public bool WillPlayEffectInSlog = true;
        /// <summary>The player asked this character to walk rather than run.</summary>
        public bool UserActivatedForceWalk;
        /// <summary>
        /// Area mask passed to NavMesh.CalculatePath for every path this mover requests.
        /// </summary>
        public int NavMeshAreaMask = NavMesh.AllAreas;
        public int NavMeshLayerMask = -1;

        public event Action<GameObject, bool> OnFrozenChanged;
        public event EventHandler OnMovementBlocked;
        public OnyxEvent<Vector3, Vector3> OnJump = new OnyxEvent<Vector3, Vector3>();
        public OnyxEvent<Mover> OnMovementStarted = new OnyxEvent<Mover>();
        public OnyxEvent<Mover> OnMovementStopped = new OnyxEvent<Mover>();

        /// <summary>
        /// Corners of the current route. For a nav mesh path the first one is the starting point.
        /// </summary>
        private readonly List<Vector3> m_route = new List<Vector3>();
        private readonly NavMeshPathInfo m_path = new NavMeshPathInfo();
        private BumpSteering m_bumpSteering;
        private SoftSteering m_softSteering;
        private ClusterSteering m_clusterSteering;
        private AIController m_aiController;
        /// <summary>
        /// Index into m_route of the corner being walked to. At or past the end, NextCorner falls
        /// back to m_goal.
        /// </summary>
        private int m_nextCorner;
        private Vector3 m_goal;
        private bool m_hasGoal;
        /// <summary>
        /// True when the nav mesh could only reach part of the way. Arrival then skips snapping,
        /// and GoalUnreachable reports it.
        /// </summary>
        private bool m_partialPath;
        private bool m_useRun = true;
        /// <summary>
        /// A negative value means no override, and the speed properties read the mover data
        /// instead.
        /// </summary>
        private float m_overrideWalk = -1f, m_overrideRun = -1f;
        private float m_phantomRadius = -1f;
        /// <summary>
        /// Number of frozen effects currently applied. Frozen is true while it is above zero.
        /// </summary>
        private int m_frozenCount;
        private int m_slogCount;
        /// <summary>
        /// The strongest slow among the slog zones entered. It is kept until the slog count returns
        /// to zero.
        /// </summary>
        private float m_slogValue;
        private bool m_slogForceWalk;
        private bool m_isMoving;
        private BlockFlag m_blockFlag;
        private Vector3 m_lastSafePosition;
        private Vector2 m_movementDirection = Vector2.up;

        public AIController AIController
        {
            get
            {
                // Looked up once and cached. It stays null when the object has no AIController.
                if (m_aiController == null) m_aiController = GetComponent<AIController>();
                return m_aiController;
            }
        }

        public WorldMapAIController WorldMapAIController { get { return AIController as WorldMapAIController; } }
        /// <summary>
        /// The steering helpers are created on first access. Stop only stops those that already
        /// exist.
        /// </summary>
        public BumpSteering BumpSteering { get { if (m_bumpSteering == null) { m_bumpSteering = new BumpSteering(); m_bumpSteering.Initialize(this); } return m_bumpSteering; } }
        public SoftSteering SoftSteering { get { if (m_softSteering == null) { m_softSteering = new SoftSteering(); m_softSteering.Initialize(this); } return m_softSteering; } }
        private ClusterSteering ClusterSteering { get { if (m_clusterSteering == null) { m_clusterSteering = new ClusterSteering(); m_clusterSteering.Initialize(this); } return m_clusterSteering; } }

        /// <summary>
        /// Order of precedence: phantom radius, then mover data, then 0.5 when no data is assigned.
        /// The speeds below follow the same pattern with 4 and 2.
        /// </summary>
        public float Radius { get { return m_phantomRadius >= 0f ? m_phantomRadius : (MoverData.Data != null ? MoverData.Data.Radius : 0.5f); } }
        public float RunSpeed { get { return m_overrideRun >= 0f ? m_overrideRun : (MoverData.Data != null ? MoverData.Data.RunSpeed : 4f); } }
        public float WalkSpeed { get { return m_overrideWalk >= 0f ? m_overrideWalk : (MoverData.Data != null ? MoverData.Data.WalkSpeed : 2f); } }
        public float DesiredSpeed { get; private set; }
        public float Speed { get; private set; }
        /// <summary>
        /// Worked example: a slog value of 0.4 gives 1 - 0.2 = 0.8 of full speed. A value of 2 or
        /// more clamps to 0.
        /// </summary>
        public float SpeedModifier { get { return m_slogCount > 0 ? Mathf.Clamp01(1f - m_slogValue * 0.5f) : 1f; } }
        public Vector2 DesiredHeading { get; private set; }
        public Vector2 MovementDirection { get { return m_movementDirection; } }
        public Vector3 Goal { get { return m_goal; } }
        public bool HasGoal { get { return m_hasGoal; } }
        public bool GoalUnreachable { get { return m_hasGoal && m_partialPath; } }
        public bool Frozen { get { return m_frozenCount > 0; } }
        /// <summary>
        /// With no mover data only freezing counts. Data whose walk and run speeds are both zero or
        /// less can never move.
        /// </summary>
        public bool CannotMove { get { return Frozen || (MoverData.Data != null && MoverData.Data.RunSpeed <= 0f && MoverData.Data.WalkSpeed <= 0f); } }
        public bool IsMoving { get { return m_isMoving; } }
        public bool IsWalking { get { return m_isMoving && !UsingRunSpeed; } }
        public bool Slogging { get { return m_slogCount > 0; } }
        public bool NavigationBlocked { get { return m_blockFlag != BlockFlag.None; } }
        public Vector3 LastSafePosition { get { return m_lastSafePosition; } }
        public List<Vector3> Route { get { return m_route; } }
        public NavMeshPathInfo Path { get { return m_path; } }
        public int NextCornerIndex { get { return m_nextCorner; } }
        /// <summary>
        /// Past the last corner this aims at the goal itself.
        /// </summary>
        public Vector3 NextCorner { get { return m_nextCorner < m_route.Count ? m_route[m_nextCorner] : m_goal; } }
        public Vector3 FinalCorner { get { return m_route.Count > 0 ? m_route[m_route.Count - 1] : m_goal; } }
        public float PathDistance { get { return m_path.PathDistance; } }
        /// <summary>
        /// Runs only when run speed is chosen, the player has not forced walking, and no slog zone
        /// forces walking.
        /// </summary>
        private bool UsingRunSpeed { get { return m_useRun && !UserActivatedForceWalk && !(m_slogCount > 0 && m_slogForceWalk); } }

        // Public so that the phantom mover pool can switch a pooled mover on and off.
        public new void OnEnable()
        {
            base.OnEnable();
            // The guard keeps the shared list free of duplicates when a pooled mover is enabled
            // again.
            if (!Movers.Contains(this)) Movers.Add(this);
            if (RangeManager.Instance != null) RangeManager.Instance.SetMovers(Movers);
            m_lastSafePosition = transform.position;
            // Speed is computed at once, so DesiredSpeed is valid before the first Update.
            CalculateDesiredSpeed();
        }

        public new void OnDisable()
        {
            base.OnDisable();
            Movers.Remove(this);
            if (RangeManager.Instance != null) RangeManager.Instance.SetMovers(Movers);
            // Stopping here means a re-enabled mover does not resume an old route.
            Stop();
        }

        protected override void OnyxUpdate()
        {
            float dt = Time.deltaTime;
            // With no goal, frozen, mid-jump or with zero frame time, the speed drops to zero.
            // Updating the cached state then raises the stop event if the mover had been moving.
            if (!m_hasGoal || Frozen || IsJumping || dt <= 0f)
            {
                Speed = 0f;
                UpdateCachedIsMoving();
                return;
            }

            // Recomputed every frame, so walk, run and slog changes take effect at once.
            CalculateDesiredSpeed();
            Vector3 pos = transform.position;
            // Skip the corners already reached.
            while (m_nextCorner < m_route.Count - 1 && Onyx.Math.Distance2DSquared(pos, m_route[m_nextCorner]) < 0.0001f) m_nextCorner++;

            Vector3 target = NextCorner;
            Vector3 delta = target - pos;
            // Height is dropped, so steps and headings are measured on the ground plane only.
            delta.y = 0f;
            float remaining = GetRemainingPathDistance();
            // The && binds first. Arrival happens when the remaining length is within
            // ArrivalDistance, or when on the last corner and practically on top of it. Example:
            // with ArrivalDistance 0.1 and 0.08 left, the mover arrives.
            if (remaining <= ArrivalDistance || delta.sqrMagnitude < 0.000001f && m_nextCorner >= m_route.Count - 1)
            {
                ArriveAtGoal();
                return;
            }

            DesiredHeading = new Vector2(delta.x, delta.z).normalized;
            // Example: run speed 4, slog modifier 0.8, steering modifier 1 and dt 0.02 give a step
            // of 0.064 units.
            float step = DesiredSpeed * SpeedModifier * SteeringSpeedModifier * dt;
            SteeringSpeedModifier = 1f;
            // Speed is the effective speed after every modifier, not DesiredSpeed.
            Speed = step / dt;
            // A step that reaches the corner lands exactly on it and moves on to the next. The
            // leftover distance of that step is not carried over.
            if (step >= delta.magnitude)
            {
                pos = new Vector3(target.x, target.y, target.z);
                m_nextCorner++;
            }
            else
            {
                pos += delta.normalized * step;
            }

            m_movementDirection = DesiredHeading;
            transform.position = pos;
            transform.rotation = Quaternion.LookRotation(new Vector3(DesiredHeading.x, 0f, DesiredHeading.y));
            // Updated only on frames where the character actually moved.
            m_lastSafePosition = pos;
            UpdateCachedIsMoving();
        }

        private void ArriveAtGoal()
        {
            ReachedGoal = true;
            // A partial path does not snap, since its last corner is not the requested
            // destination.
            if (SnapToFinalDestination && !m_partialPath) transform.position = FinalCorner;
            if (WillStopAtGoal) Stop();
            UpdateCachedIsMoving();
        }

        public void UpdateCachedIsMoving()
        {
            bool moving = m_hasGoal && !ReachedGoal && !Frozen && Speed > 0f;
            // Events fire only when the state flips. BroadcastUpdateEvent is the way to
            // re-announce an unchanged state.
            if (moving == m_isMoving) return;
            m_isMoving = moving;
            if (moving) OnMovementStarted.Trigger(this);
            else OnMovementStopped.Trigger(this);
        }

        public void BroadcastUpdateEvent()
        {
            if (m_isMoving) OnMovementStarted.Trigger(this);
            else OnMovementStopped.Trigger(this);
        }

        public void CalculateDesiredSpeed()
        {
            DesiredSpeed = UsingRunSpeed ? RunSpeed : WalkSpeed;
        }

        public float GetRunSpeed() { return RunSpeed; }
        public float GetWalkSpeed() { return WalkSpeed; }
        public void UseRunSpeed() { m_useRun = true; CalculateDesiredSpeed(); }
        public void UseWalkSpeed() { m_useRun = false; CalculateDesiredSpeed(); }
        public void OverrideRunSpeed(float speed) { m_overrideRun = speed; CalculateDesiredSpeed(); }
        public void OverrideWalkSpeed(float speed) { m_overrideWalk = speed; CalculateDesiredSpeed(); }
        public void ClearOverrideRunSpeed() { m_overrideRun = -1f; CalculateDesiredSpeed(); }
        public void ClearOverrideWalkSpeed() { m_overrideWalk = -1f; CalculateDesiredSpeed(); }
        public void SetPhantomRadius(float radius) { m_phantomRadius = radius; IsPhantom = true; }

        public void AddFrozenEffect()
        {
            // The post-increment makes the event fire only on the first freeze, going from 0 to 1.
            if (m_frozenCount++ == 0) RaiseFrozenChanged();
        }

        public void RemoveFrozenEffect()
        {
            // The guard keeps the count from going below zero. The event fires only when the last
            // freeze is removed.
            if (m_frozenCount > 0 && --m_frozenCount == 0) RaiseFrozenChanged();
        }

        private void RaiseFrozenChanged()
        {
            // Refreshing the moving state here lets a freeze raise the stop event straight away.
            if (OnFrozenChanged != null) OnFrozenChanged(gameObject, Frozen);
            UpdateCachedIsMoving();
        }

        public void IncrementSlogCount(float slogValue, bool forceWalk)
        {
            m_slogCount++;
            // Example: entering zones of 0.3 and then 0.6 keeps 0.6. Leaving one of them still
            // keeps 0.6 until both have been left.
            m_slogValue = Mathf.Max(m_slogValue, slogValue);
            m_slogForceWalk |= forceWalk;
        }

        public void DecrementSlogCount(bool forceWalk)
        {
            if (m_slogCount > 0 && --m_slogCount == 0)
            {
                m_slogValue = 0f;
                m_slogForceWalk = false;
            }
        }

        /// <summary>Refreshes the walking pace of a character standing in a slog zone.</summary>
        public static void ApplySlogStatusEffects(Mover mover, bool forceWalk)
        {
            // Does nothing for a mover that is in no slog zone.
            if (mover == null || mover.m_slogCount == 0) return;
            mover.m_slogForceWalk |= forceWalk;
            mover.CalculateDesiredSpeed();
        }

        public void SetBlockFlag(BlockFlag flag) { m_blockFlag = flag; }
        public void RemoveBlockFlag(BlockFlag flag) { if (m_blockFlag == flag) m_blockFlag = BlockFlag.None; }
        public bool IsBlockedBy(BlockFlag flag) { return m_blockFlag == flag; }

        public bool IsPartialPath() { return m_partialPath; }

        /// <summary>
        /// A mover counts as an obstacle only while it is active and enabled.
        /// </summary>
        public bool IsPathingObstacle() { return isActiveAndEnabled; }

        public bool IsOnScreen(bool includeBuffer)
        {
            Camera cam = Camera.main;
            // With no main camera the mover is treated as on screen.
            if (cam == null) return true;
            Vector3 vp = cam.WorldToViewportPoint(transform.position);
            float b = includeBuffer ? 0.1f : 0f;
            // z > 0 excludes points behind the camera. The buffer widens the accepted viewport by
            // 0.1 on each side.
            return vp.z > 0f && vp.x >= -b && vp.x <= 1f + b && vp.y >= -b && vp.y <= 1f + b;
        }

        public bool NavMeshCalculatePath(Vector3 start, Vector3 end, NavMeshPath path)
        {
            return NavMesh.CalculatePath(start, end, NavMeshAreaMask, path);
        }

        public bool PathToDestination(Vector3 destination, float arrivalDistance, bool allowPartial)
        {
            NavMeshPath navPath = new NavMeshPath();
            // On failure, OnMovementBlocked is raised and the existing route is left as it was.
            if (!NavMeshCalculatePath(transform.position, destination, navPath) || navPath.status == NavMeshPathStatus.PathInvalid)
            {
                if (OnMovementBlocked != null) OnMovementBlocked(this, EventArgs.Empty);
                return false;
            }
            SetRoute(navPath.corners, destination, arrivalDistance, navPath.status);
            return true;
        }

        public bool FollowPath(Vector3[] path, Vector3 destination, float arrivalDistance)
        {
            // An empty or null forced path falls back to ordinary nav mesh pathing.
            if (path == null || path.Length == 0) return PathToDestination(destination, arrivalDistance, false);
            // A forced path is always treated as complete, so it snaps at the end.
            SetRoute(path, destination, arrivalDistance, NavMeshPathStatus.PathComplete);
            return true;
        }

        private void SetRoute(IList<Vector3> corners, Vector3 destination, float arrivalDistance, NavMeshPathStatus status)
        {
            m_route.Clear();
            m_route.AddRange(corners);
            // With no corners, the destination becomes the only corner.
            if (m_route.Count == 0) m_route.Add(destination);
            m_path.SetOverrideCorners(m_route, status);
            // Skips corner 0, the starting point. A one-corner route aims straight at that corner.
            m_nextCorner = m_route.Count > 1 ? 1 : 0;
            m_goal = destination;
            m_hasGoal = true;
            m_partialPath = status == NavMeshPathStatus.PathPartial;
            ArrivalDistance = arrivalDistance;
            ReachedGoal = false;
            Blocked = false;
            CalculateDesiredSpeed();
        }

        public void RecalculatePath(bool allowPartial)
        {
            // Re-paths to the same goal, keeping the current ArrivalDistance.
            if (m_hasGoal) PathToDestination(m_goal, ArrivalDistance, allowPartial);
        }

        public NavigationPath UpdatePathState(Vector3 goal, bool allowPartial = true, bool broadcast = false)
        {
            PathToDestination(goal, ArrivalDistance, allowPartial);
            NavigationPath result = new NavigationPath();
            List<NavMeshInfo.OffMeshLinkInfo> links = new List<NavMeshInfo.OffMeshLinkInfo>();
            // The route carries no off-mesh link data, so each corner gets a null link entry.
            for (int i = 0; i < m_route.Count; i++) links.Add(null);
            result.InitializeNavMeshPath(m_route, links, m_path.Status);
            result.InitializeNavigationPathClear();
            if (broadcast) BroadcastUpdateEvent();
            return result;
        }

        public float GetDistanceToNextCorner()
        {
            return Onyx.Math.Distance2D(transform.position, NextCorner);
        }

        public float GetRemainingPathDistance()
        {
            if (!m_hasGoal) return 0f;
            float dist = GetDistanceToNextCorner();
            // Example: 1 unit to the next corner, followed by segments of 2 and 3, gives a
            // remaining distance of 6.
            for (int i = m_nextCorner; i < m_route.Count - 1; i++) dist += Onyx.Math.Distance2D(m_route[i], m_route[i + 1]);
            return dist;
        }

        public void Stop()
        {
            m_hasGoal = false;
            m_route.Clear();
            m_nextCorner = 0;
            Speed = 0f;
            // Stopping also clears any block reason and the target waypoint.
            m_blockFlag = BlockFlag.None;
            TargetWaypoint = null;
            if (m_bumpSteering != null) m_bumpSteering.Stop();
            if (m_softSteering != null) m_softSteering.Stop();
            if (m_clusterSteering != null) m_clusterSteering.Stop();
            UpdateCachedIsMoving();
        }

        public void ClearForcedTurnDirection() { ClusterSteering.ClearForcedTurnDirection(); }

        public void ResetSteeringTimers() { SoftSteering.ResetCooldownTimers(); }

        /// <summary>Turns the current heading towards the desired one by at most the rotation rate for this frame.</summary>
        public Vector2 SteerTowardsHeading(Vector2 desiredHeading, bool stationary, float deltaTime)
        {
            MoverGameData data = MoverData.Data;
            // Without overriding data the rate is 720 degrees per second. Otherwise it is picked
            // by stationary or moving state and, when stationary, by whether combat is on.
            float rate = data != null && data.OverrideDefaultRotationRates
                ? (stationary ? (GameState.InCombat ? data.StationaryInCombatRotationRate : data.StationaryOutOfCombatRotationRate) : data.MovingRotationRate)
                : 720f;
            Vector2 current = Onyx.Math.ToVector2(transform.forward);
            // With no usable forward direction, the heading snaps straight to the desired one.
            if (current.sqrMagnitude < float.Epsilon) return desiredHeading;
            float angle = Vector2.SignedAngle(current, desiredHeading);
            // Example: at 720 degrees per second and dt 0.02, one call turns at most 14.4 degrees.
            float step = Mathf.Clamp(angle, -rate * deltaTime, rate * deltaTime);
            float rad = step * Mathf.Deg2Rad;
            float c = Mathf.Cos(rad), s = Mathf.Sin(rad);
            // Rotates the current heading by the clamped angle with a 2D rotation.
            return new Vector2(current.x * c - current.y * s, current.x * s + current.y * c).normalized;
        }

        public void MoveToGround()
        {
            Vector3 ground;
            // The position is left unchanged when no nav mesh point is found.
            if (NavMeshUtility.GetPositionOnNavMesh(transform.position, this, out ground)) transform.position = ground;
        }

        public void OnTimeJump(GameTimeInterval interval)
        {
            // Time passed without frames: the character is where it was going.
            if (m_hasGoal)
            {
                // The character is placed on the final corner before arriving, so the snap and
                // stop rules still apply.
                transform.position = FinalCorner;
                ArriveAtGoal();
            }
        }

        /// <summary>Pushes (or pulls) the character along a direction by playing its pushed-back behaviour.</summary>
        public void Push(GameObject target, Vector3 direction, float distance, float speed, bool lockOrientation = true, bool orientBackwards = true)
        {
            AIController ai = AIController;
            // Characters without an AIController cannot be pushed.
            if (ai == null) return;
            ai.BehaviorStack.PushBehavior(AIBehaviorManager.AllocatePushedBackBehavior(target.transform.position, direction, distance, speed, lockOrientation, orientBackwards));
        }

        /// <summary>Makes the character wait for the obstacles blocking its path to clear.</summary>
        public void PushPathBlockedState(List<Mover> obstacles, float maxWait, string reason)
        {
            // Blocked stays true until the next SetRoute clears it.
            Blocked = true;
            if (OnMovementBlocked != null) OnMovementBlocked(this, EventArgs.Empty);
        }

        public bool PositionOverlaps(Vector3 position, Mover ignore, bool includeStationaryOnly)
        {
            for (int i = 0; i < Movers.Count; i++)
            {
                Mover other = Movers[i];
                // Skips this mover, the ignored one, and moving movers when only stationary ones
                // are wanted.
                if (other == this || other == ignore || (includeStationaryOnly && other.IsMoving)) continue;
                float r = Radius + other.Radius;
                // Overlap means the centres are closer than the sum of both radii, compared
                // squared to avoid a square root.
                if (Onyx.Math.Distance2DSquared(position, other.transform.position) < r * r) return true;
            }
            return false;
        }

        public static void GetMoversInRange(List<Mover> result, Vector3 center, float radius, float maxDistance, Mover ignore)
        {
            result.Clear();
            for (int i = 0; i < Movers.Count; i++)
            {
                Mover other = Movers[i];
                if (other == ignore) continue;
                float r = maxDistance + other.Radius;
                // The reach is maxDistance plus the other mover's radius, and a mover exactly at
                // the edge is included.
                if (Onyx.Math.Distance2DSquared(center, other.transform.position) <= r * r) result.Add(other);
            }
        }

        public static Mover AreaOccupiedBy(Vector3 position, Mover ignore, float radius, out float distance)
        {
            distance = float.MaxValue;
            Mover closest = null;
            for (int i = 0; i < Movers.Count; i++)
            {
                Mover other = Movers[i];
                if (other == ignore) continue;
                float d = Onyx.Math.Distance2D(position, other.transform.position);
                // Returns the nearest mover whose own radius plus the given radius exceeds its
                // distance. When none qualifies, distance stays at float.MaxValue and null is
                // returned.
                if (d < radius + other.Radius && d < distance)
                {
                    distance = d;
                    closest = other;
                }
            }
            return closest;
        }
    }
}
