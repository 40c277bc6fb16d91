/*
 * Pushes and swaps overlapping movers so a pathing mover can step into the position it wants.
 * Update gathers nearby pathing obstacles into a static list and prunes stale blockers.
 * HandleBumping and BumpObstacle then recurse through each overlap, recording push or swap events
 * as pooled ChainNodes. If the chain succeeds, its nodes are committed newest first; if it fails,
 * the mover spreads out from the blamed mover and may ask for a new path. The chain, the obstacle
 * list and the node pool are static and reset at the start of each Update, so one call's results
 * must be used before another instance updates. SimulateUpdate runs the same search without moving
 * anyone.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Game
{
// BumpSteering: obstacle avoidance with bump chain algorithm.
// Handles collision response between movers including:
// - Bump chain: multi-mover passive swap/push cascades
// - Targeting bump: active hostile engagement geometry
// - Geometric navmesh adjustment: perpendicular displacement along travel axis
// - Stationary swap: lateral displacement for stationary obstacles
// - Blocking obstacle tracking for alternative path exploration
public class BumpSteering
{
    // Constants
    private const float AvoidanceCastDistance = 9.0f;
    /// <summary>
    /// Squared form of the cast distance (81). It is compared against squared 2D distances, so no
    /// square root is needed.
    /// </summary>
    private const float AvoidanceCastDistanceSq = AvoidanceCastDistance * AvoidanceCastDistance;
    /// <summary>
    /// Written to a bumped mover's TetherCooldown every time a bump on it is committed.
    /// </summary>
    private const float BumpTetherCooldown = 1.0f;
    private const float BumpSettleTime = 1.0f; // stop pathing for N sec after last move.
    /// <summary>
    /// Extra gap added by AdjustOverlap so a pushed mover ends just outside touching range. For
    /// example, radii 0.5 and 0.5 give a separation of 1.005 instead of 1.0.
    /// </summary>
    private const float TinyBuffer = 0.005f;
    /// <summary>
    /// Steering speed factor right after a failed bump toward the blocker. Update lerps it back up
    /// to 1 over FailSpeedModifyTime.
    /// </summary>
    private const float FailSpeedModifierMin = 0.4f;
    private const float FailSpeedModifyTime = 1.0f;
    /// <summary>
    /// Size of the shared node pool. Once this many events are recorded in one Update, BumpObstacle
    /// refuses further bumps and the chain fails.
    /// </summary>
    private const int MaxChainNodes = 50;

    // Public
    public bool Simulating { get { return m_simulate; } set { m_simulate = value; } }
    /// <summary>
    /// Set by CommitBump to the mover that pushed or swapped this one. GenerateSwapHeading reads it
    /// to keep reusing the saved swap heading against that same mover.
    /// </summary>
    public Mover LastBumpedBy { get { return m_lastBumpedBy; } set { m_lastBumpedBy = value; } }
    /// <summary>
    /// Written by RecordEvent on the mover displaced by a swap. A zero vector means no heading is
    /// saved.
    /// </summary>
    public Vector2 LastSwapHeading { get { return m_lastSwapHeading; } set { m_lastSwapHeading = value; } }
    public Vector3 TetherOrigin { get { return m_tetherOrigin; } set { m_tetherOrigin = value; } }
    /// <summary>
    /// Set by CommitBump when a standing mover with no target is pushed, so it can be returned
    /// toward TetherOrigin.
    /// </summary>
    public bool NeedsTether { get { return m_needsTether; } set { m_needsTether = value; } }
    public float TetherCooldown { get { return m_tetherCooldown; } set { m_tetherCooldown = value; } }
    /// <summary>
    /// Last rejected bump position for this mover. RecordEvent resets it to zero whenever a bump on
    /// this mover succeeds.
    /// </summary>
    public Vector2 FailedPosition { get { return m_failedPosition; } set { m_failedPosition = value; } }
    public BumpSteering() {}

    // Bump chain data (static for pool reuse)
    public class ChainNode
    {
        /// <summary>
        /// One recorded bump event. m_bumpingMover caused it, and m_bumpedObstacle is the mover
        /// displaced to m_bumpPos; for swaps the roles are reversed, so the pathing mover is the
        /// one displaced. m_tetherPos keeps the displaced mover's position at recording time.
        /// m_success false marks the event that ended the chain.
        /// </summary>
        public Mover m_bumpingMover = null;
        public Mover m_bumpedObstacle = null;
        public Mover m_obstacleTarget = null;
        public bool m_success = false;
        public bool m_swap = false;
        public Vector3 m_bumpPos = Vector3.zero;
        public Vector3 m_tetherPos = Vector3.zero;
    }
    /// <summary>
    /// Nodes are stored in recording order. Index 0 is the first bump of the chain, which
    /// HandleBumpFailure and SimulateUpdate read.
    /// </summary>
    static private List<ChainNode> m_bumpChain = new List<ChainNode>(MaxChainNodes);

    // Instance data
    private bool m_simulate = false;
    /// <summary>
    /// Set by RecordEvent once any swap is recorded in the current chain. After that,
    /// TryStationarySwap and the fallback swap in BumpObstacle are skipped, so a chain swaps at
    /// most once.
    /// </summary>
    private bool m_chainSwapped = false;
    /// <summary>
    /// Counts down while the mover stands still; while it is positive, IsSettling reports true.
    /// </summary>
    private float m_settleTimer = 0f;
    /// <summary>
    /// Filled by CommitBump, including from other movers' chains. It is cleared in this mover's
    /// Update right after its own chain is built; SkipBump and IsBumping read it.
    /// </summary>
    private List<Mover> m_bumpedObstacles = new List<Mover>(20); // Bumped by this mover
    /// <summary>
    /// Movers that took part in a failed chain. CanBumpObstacle refuses them until
    /// UpdateBlockingObstacles drops them.
    /// </summary>
    private List<Mover> m_blockingObstacles = new List<Mover>(20);
    private Mover m_mover = null;
    private Mover m_lastBumpedBy = null;
    private Vector2 m_lastSwapHeading = Vector2.zero;
    private Vector3 m_tetherOrigin = Vector3.zero;
    private bool m_needsTether = false;
    private float m_tetherCooldown = 0f;
    /// <summary>
    /// Seconds left of the slowdown applied after a failed bump.
    /// </summary>
    private float m_failSpeedTimer = 0f;
    private Vector2 m_failedPosition = Vector2.zero;

    // Static data; reused every frame
    static private List<Mover> m_obstacles = new List<Mover>(20); // Movers to collide with.

    // Single-use list for processing committed bumps.
    static private List<Mover> m_committedObstacles = new List<Mover>(20);

    // Node pool index
    private static int m_nodePoolIndex = 0;
    /// <summary>
    /// Allocated once by the first Initialize and shared by every instance. m_nodePoolIndex is the
    /// next free slot and is reset to 0 by each Update, so each chain overwrites the nodes of the
    /// previous one. m_obstacles above is likewise rebuilt by each Update, and every overlap and
    /// validity test in a chain reads only that list.
    /// </summary>
    private static ChainNode[] m_nodePool;

    /// <summary>
    /// Must run before Update, because Update and CanBump use m_mover without a null check.
    /// Starting the timer at BumpSettleTime makes a new mover report settling until one second of
    /// still updates has passed.
    /// </summary>
    public void Initialize(Mover mover)
    {
        m_mover = mover;
        m_settleTimer = BumpSettleTime;

        // Initialize node pool
        if (m_nodePool == null)
        {
            m_nodePool = new ChainNode[MaxChainNodes];
            for (int i = 0; i < m_nodePool.Length; ++i)
            {
                m_nodePool[i] = new ChainNode();
            }
        }
    }

    public void Stop()
    {
        ClearTether();
    }

    /// <summary>
    /// Update calls this when the mover has no AI controller or is jumping, dropping all of its
    /// bump bookkeeping.
    /// </summary>
    public void ClearAll()
    {
        m_bumpedObstacles.Clear();
        m_blockingObstacles.Clear();
        ClearBeingBumped();
        ClearTether();
    }

    public void ClearTether()
    {
        m_needsTether = false;
    }

    public void ClearBeingBumped()
    {
        m_lastBumpedBy = null;
        m_lastSwapHeading = Vector2.zero;
    }

    public void DrawDebug()
    {
    }

    public bool IsBeingBumped()
    {
        return (m_lastBumpedBy != null);
    }

    public bool IsBumping()
    {
        return (m_bumpedObstacles.Count > 0);
    }

    public bool IsBumping(Mover obstacle)
    {
        return m_bumpedObstacles.Contains(obstacle);
    }

    // During settle, BumpSteering _blocks_ all other pathing.
    public bool IsSettling()
    {
        // A positive timer means the mover moved within the last BumpSettleTime seconds of
        // updates. A mover in a cast intro also counts as settling.
        if (m_settleTimer > 0f) { return true; }

        if (m_mover != null)
        {
            AIController ai = m_mover.AIController;
            if (ai && ai.InCastIntro)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Bumping happens only in combat, or when the mover forces combat pathing, and never for
    /// phantom movers.
    /// </summary>
    public bool CanBump()
    {
        if (!GameState.InCombat && !m_mover.ForceCombatPathing)
        {
            return false;
        }
        if (m_mover.IsPhantom)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Every check must pass: both movers have AI, the obstacle's radius is at most 1.5 times this
    /// mover's (0.5 allows up to 0.75), and the obstacle is not in a cast intro. The obstacle must
    /// also be on the same bump team, have at most one unique engagement, be neither frozen nor
    /// path-blocked, and not be a listed blocker.
    /// </summary>
    public bool CanBumpObstacle(Mover obstacle)
    {
        if (!CanBump()) { return false; }

        AIController ai1 = m_mover.AIController;
        AIController ai2 = obstacle.AIController;
        if (ai1 == null || ai2 == null) { return false; }

        if (obstacle.Radius > m_mover.Radius * 1.5f) { return false; }
        if (ai2.InCastIntro) { return false; }
        if (!IsSameBumpTeam(m_mover, obstacle)) { return false; }
        if (ai2.GetUniqueEngagementsCount() > 1) { return false; }
        if (obstacle.Frozen || ai2.IsPathBlockedByObstacles()) { return false; }
        if (m_blockingObstacles.Contains(obstacle)) { return false; }

        return true;
    }

    /// <summary>
    /// Ignores this mover itself and duplicates, so each blocker appears once.
    /// </summary>
    public void AddBlockingObstacle(Mover obstacle)
    {
        if (obstacle != m_mover && !m_blockingObstacles.Contains(obstacle))
        {
            m_blockingObstacles.Add(obstacle);
        }
    }

    public void AddBumpedObstacle(Mover obstacle)
    {
        if (!m_bumpedObstacles.Contains(obstacle))
        {
            m_bumpedObstacles.Add(obstacle);
        }
    }

    /// <summary>
    /// Runs a full Update with m_simulate set, so IsMoving treats this mover as moving and Update
    /// does not commit positions or run failure handling. Timers and the shared chain still change.
    /// When any node failed, it returns false and reports through failedObstacle the mover from the
    /// first chain node, picked by its swap flag as in HandleBumpFailure.
    /// </summary>
    public bool SimulateUpdate(float dt, Vector2 targetPos, Vector2 heading, out Mover failedObstacle)
    {
        m_simulate = true;
        failedObstacle = null;
        Update(dt, targetPos, heading);
        m_simulate = false;

        Mover failed = GetFailedBumpObstacle();
        if (failed != null)
        {
            failedObstacle = (!m_bumpChain[0].m_swap) ? m_bumpChain[0].m_bumpedObstacle : m_bumpChain[0].m_bumpingMover;
            return false;
        }

        return true;
    }

    /// <summary>
    /// Resets the shared per-chain state, applies any slowdown, gathers obstacles and prunes
    /// blockers. It then builds the chain for the mover standing at targetPos with heading, commits
    /// or recovers, and finally updates the settle timer.
    /// </summary>
    public void Update(float dt, Vector2 targetPos, Vector2 heading)
    {
        // Resetting the pool index here lets this chain reuse the nodes of whichever mover updated
        // last.
        m_bumpChain.Clear();
        m_obstacles.Clear();
        m_nodePoolIndex = 0;
        m_chainSwapped = false;

        if (m_failSpeedTimer > 0f)
        {
            // The slowdown eases out linearly. With the timer at 0.75, t is 0.25 and the factor is
            // 0.4 + 0.6 × 0.25 = 0.55; right after a failure (timer 1.0) it is 0.4. Min keeps any
            // lower modifier already set.
            float t = 1f - (m_failSpeedTimer / FailSpeedModifyTime);
            t = Mathf.Min(t, 1f);
            float speedMod = Mathf.Lerp(FailSpeedModifierMin, 1f, t);
            m_mover.SteeringSpeedModifier = Mathf.Min(speedMod, m_mover.SteeringSpeedModifier);
            m_failSpeedTimer -= dt;
        }

        // Jumping movers and movers without AI take no part in bumping and lose any leftover bump
        // state.
        if (m_mover.AIController == null || m_mover.IsJumping)
        {
            ClearAll();
            return;
        }

        // Get mover data
        Vector3 moverPos = m_mover.transform.position;

        // Get obstacles from current map data
        RangeManager moverManager = RangeManager.Instance;
        // The range query yields a span of candidate indices around the mover's x coordinate. The
        // squared 2D test below trims it to a 9-unit circle. The mover itself can land in the
        // list: HandleBumping skips it by identity at the first step, and deeper in the chain
        // BumpObstacle handles meeting it.
        RangeManager.Data connectedMovers = moverManager.GetMoverRange(moverPos.x, AvoidanceCastDistance);
        for (int i = connectedMovers.m_start; i < connectedMovers.m_end; ++i)
        {
            Mover obstacle = moverManager.GetMover(i);
            if (obstacle == null) { continue; }
            if (!obstacle.IsPathingObstacle()) { continue; }
            float distSq = Onyx.Math.Distance2DSquared(obstacle.transform.position, moverPos);
            if (distSq > AvoidanceCastDistanceSq) { continue; }
            AIController ai = obstacle.AIController;
            if (ai == null || obstacle.IsJumping) { continue; }
            m_obstacles.Add(obstacle);
        }

        // Update obstacles that are blocking this mover's path
        UpdateBlockingObstacles();

        // Perform bumping to avoid obstacles
        bool success = HandleBumping(m_mover, null, targetPos, heading, true);
        // Cleared only after the chain search, because SkipBump reads this list during it.
        // CommitBump may refill it in HandleBumpSuccess below.
        m_bumpedObstacles.Clear();

        // If we bumped, adjust this mover's pos
        if (m_bumpChain.Count > 0 && !m_simulate)
        {
            // Results apply only when the chain recorded at least one node and this is not a
            // simulation.
            if (success)
            {
                HandleBumpSuccess();
            }
            else
            {
                HandleBumpFailure();
            }
        }

        // Any movement restarts the full settle period; the countdown runs only on frames where
        // the mover is still.
        if (IsMoving(m_mover))
        {
            // Let the mover finish his current step before stopping
            m_settleTimer = BumpSettleTime;
        }
        else if (m_settleTimer > 0f)
        {
            m_settleTimer -= dt;
        }
    }

    /// <summary>
    /// A blocker stays listed while it remains among nearby obstacles. A moving blocker is also
    /// dropped once it is farther than twice this mover's radius plus its own; with both radii 0.5,
    /// that means beyond 1.5 units. Stationary blockers stay until they leave the obstacle list.
    /// The loop runs backwards so RemoveAt does not skip entries.
    /// </summary>
    private void UpdateBlockingObstacles()
    {
        Vector2 position = Onyx.Math.ToVector2(m_mover.transform.position);

        for (int i = m_blockingObstacles.Count - 1; i >= 0; --i)
        {
            Mover obstacle = m_blockingObstacles[i];

            if (!m_obstacles.Contains(obstacle))
            {
                m_blockingObstacles.RemoveAt(i);
                continue;
            }

            if (!IsMoving(obstacle)) { continue; }

            Vector2 obstaclePos = Onyx.Math.ToVector2(obstacle.transform.position);
            Vector2 offset = obstaclePos - position;
            float distSq = offset.sqrMagnitude;
            float radius = m_mover.Radius * 2f + obstacle.Radius;
            radius *= radius;

            if (distSq > radius)
            {
                m_blockingObstacles.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Tests pathingMover at targetPos against every obstacle, using each obstacle's latest chain
    /// position. Each overlap goes to BumpObstacle, which recurses back here for the displaced
    /// mover; ignoreMover excludes the mover that caused this step. The first unresolved bump stops
    /// the loop, and its false result propagates up the whole recursion. No overlaps means true.
    /// </summary>
    private bool HandleBumping(Mover pathingMover, Mover ignoreMover, Vector2 targetPos, Vector2 heading, bool initialBump)
    {
        bool success = true;

        // Check all nearby obstacles against this mover
        int count = m_obstacles.Count;
        for (int i = 0; i < count; ++i)
        {
            Mover obstacle = m_obstacles[i];

            // Skip self and ignored mover
            if (obstacle == pathingMover || obstacle == ignoreMover) { continue; }

            // Check overlap with potential new position
            Vector2 obstaclePos = Onyx.Math.ToVector2(GetBumpChainPosition(obstacle));
            Vector2 offset = obstaclePos - targetPos;
            float distSq = offset.sqrMagnitude;
            float combinedRadius = pathingMover.Radius + obstacle.Radius;
            combinedRadius *= combinedRadius;
            // The test uses > so exactly touching counts as overlap. Radii 0.5 and 0.5 give a
            // squared limit of 1, so a distance of 0.8 (0.64 squared) is a bump.
            if (distSq > combinedRadius)
            {
                continue;
            }

            // Resolve bump
            if (SkipBump(pathingMover, obstacle, initialBump)) { continue; }

            if (!BumpObstacle(pathingMover, obstacle, targetPos, obstaclePos, heading))
            {
                success = false;
                break;
            }
        }

        return success;
    }

    /// <summary>
    /// Walks the chain newest first, so the latest successful position for each mover is the one
    /// committed. Older nodes for a mover already committed are skipped.
    /// </summary>
    private void HandleBumpSuccess()
    {
        m_committedObstacles.Clear();

        // Apply bump chain data to adjust this mover's pos
        int nodeCount = m_bumpChain.Count;
        for (int nodeIndex = nodeCount - 1; nodeIndex >= 0; --nodeIndex)
        {
            ChainNode node = m_bumpChain[nodeIndex];
            if (!node.m_success) { continue; }

            // Only move a mover once.
            if (m_committedObstacles.Contains(node.m_bumpedObstacle)) { continue; }
            CommitBump(node);
            m_committedObstacles.Add(node.m_bumpedObstacle);
        }
    }

    /// <summary>
    /// Blames the mover of the first chain node: the bumped obstacle for a push, or the bumping
    /// mover for a swap. The mover first tries to step clear of it from its current position, then
    /// from its last safe position. If neither spot is valid, it stays put.
    /// </summary>
    private void HandleBumpFailure()
    {
        Mover failedMover = (!m_bumpChain[0].m_swap) ? m_bumpChain[0].m_bumpedObstacle : m_bumpChain[0].m_bumpingMover;
        if (failedMover != null)
        {
            // Try to spread out from failed mover's position
            Vector3 pos = SpreadOut(failedMover, m_mover.transform.position);
            if (IsValidBumpPosition(m_mover, failedMover, Onyx.Math.ToVector2(pos), true, false))
            {
                CommitPosition(m_mover, pos);
            }
            // Try to spread out from last safe position
            else
            {
                pos = SpreadOut(failedMover, m_mover.LastSafePosition);
                if (IsValidBumpPosition(m_mover, failedMover, Onyx.Math.ToVector2(pos), true, false))
                {
                    CommitPosition(m_mover, pos); // Snap mover back to last safe pos.
                }
            }

            // If we are bumped out of path, explore alternatives.
            if (IsMoving(m_mover))
            {
                // Add blockers and trigger alternative pathing.
                for (int i = 0; i < m_bumpChain.Count; ++i)
                {
                    // Every mover in the chain, both bumping and bumped, becomes a blocker;
                    // AddBlockingObstacle drops this mover itself. CanBumpObstacle then refuses
                    // them until UpdateBlockingObstacles prunes them.
                    ChainNode node = m_bumpChain[i];
                    AddBlockingObstacle(node.m_bumpedObstacle);
                    AddBlockingObstacle(node.m_bumpingMover);
                }

                Vector2 diff = Onyx.Math.Subtract2D(failedMover.transform.position, m_mover.transform.position);
                diff.Normalize();
                // A positive dot means the desired heading points toward the blocker. For example,
                // heading (1,0) with the blocker straight ahead gives 1, which starts the full
                // one-second slowdown.
                float dot = Vector2.Dot(m_mover.DesiredHeading, diff);
                // If we are moving towards the failed mover, slow down for a while.
                if (dot > 0f)
                {
                    m_failSpeedTimer = FailSpeedModifyTime;
                }

                // Requests a path update to the same goal now that the chain's movers are listed
                // as blockers.
                m_mover.UpdatePathState(m_mover.Goal, true, false);
            }
        }
    }

    // Should we skip bumping?
    private bool SkipBump(Mover pathingMover, Mover obstacle, bool initialBump)
    {
        // Only the first step of a chain, the mover's own target position, can be skipped. Both
        // cases require the same bump team and that this mover is not already bumping the
        // obstacle. Case one: this mover stands while the obstacle moves. Case two: both move and
        // the obstacle is already bumping this mover.
        if (initialBump)
        {
            // If obstacle is moving, and we are not, steer around it.
            if (!IsMoving(pathingMover) && IsMoving(obstacle) &&
                !pathingMover.BumpSteering.IsBumping(obstacle) &&
                IsSameBumpTeam(pathingMover, obstacle))
            {
                return true;
            }
            // If both are moving, and obstacle is already bumping this mover but not the other way round, steer around it.
            else if (IsMoving(pathingMover) && IsMoving(obstacle) &&
                obstacle.BumpSteering.IsBumping(pathingMover) &&
                !pathingMover.BumpSteering.IsBumping(obstacle) &&
                IsSameBumpTeam(pathingMover, obstacle))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tries these in order: a bump around the obstacle's sole engagement, a stationary swap,
    /// pushing the obstacle (targeting, moving or stationary geometry), and a fallback swap. The
    /// first recorded event recurses into HandleBumping. Swaps move pathingMover and re-check it
    /// with the obstacle ignored. Pushes move the obstacle and re-check it with pathingMover
    /// ignored and bumpDir as its heading. Failure records a failed node and returns false.
    /// </summary>
    private bool BumpObstacle(Mover pathingMover, Mover obstacle, Vector2 targetPos, Vector2 obstaclePos, Vector2 heading)
    {
        // With the pool full nothing can be recorded, so the bump fails at once.
        if (m_nodePoolIndex >= MaxChainNodes)
        {
            return false;
        }

        bool recorded = false;
        Vector2 bumpPos = Vector2.zero;
        Vector2 bumpDir = Vector2.zero;

        // If obstacle has single engagement, bump to that target
        if (obstacle.AIController != null && obstacle.AIController.GetUniqueEngagementsCount() == 1)
        {
            // Prefers a mover engaging the obstacle, falling back to one the obstacle is engaging.
            AIController ai = obstacle.AIController.EngagedBy.FirstOrDefault();
            if (ai == null) { ai = obstacle.AIController.EngagedEnemies.FirstOrDefault(); }
            if (ai != null)
            {
                return BumpObstacleEngaged(pathingMover, obstacle, ai.Mover, targetPos, obstaclePos, heading);
            }
        }

        // Try to do a stationary swap before bumping
        bool validStationarySwap = TryStationarySwap(pathingMover, obstacle, targetPos, obstaclePos, heading);
        if (validStationarySwap)
        {
            // For the swap, arguments are passed with obstacle first, so pathingMover is the one
            // displaced and its own current target decides whether a targeting swap is used.
            Mover targetMover = GetTargetMover(pathingMover, AvoidanceCastDistanceSq);
            Vector2 swapHeading = heading;

            if (TryTargetingBump(obstacle, pathingMover, targetMover))
            {
                recorded = CalculateTargetingBump(obstacle, pathingMover, targetMover, obstaclePos, targetPos, out bumpPos, out bumpDir);
            }
            else
            {
                swapHeading = GenerateSwapHeading(pathingMover, obstacle, targetPos, obstaclePos, heading);
                recorded = CalculateMovingBump(obstacle, pathingMover, obstaclePos, targetPos, swapHeading, out bumpPos, out bumpDir);
            }
            if (recorded)
            {
                RecordEvent(obstacle, pathingMover, targetMover, bumpPos, swapHeading, true, true);
                return HandleBumping(pathingMover, obstacle, bumpPos, heading, false);
            }
        }

        // Attempt to bump obstacle
        Mover moverTarget = GetTargetMover(obstacle, AvoidanceCastDistanceSq);
        if (TryTargetingBump(pathingMover, obstacle, moverTarget))
        {
            recorded = CalculateTargetingBump(pathingMover, obstacle, moverTarget, targetPos, obstaclePos, out bumpPos, out bumpDir);
        }
        else if (IsMoving(obstacle))
        {
            // This mover can't be bumped by the chain.
            if (obstacle == m_mover)
            {
                // The mover that started this Update cannot be pushed by its own chain. Meeting it
                // while it moves ends the chain with a failure.
                RecordEvent(pathingMover, obstacle, moverTarget, Vector2.zero, Vector2.zero, false, false);
                return false;
            }
            recorded = CalculateMovingBump(pathingMover, obstacle, targetPos, obstaclePos, heading, out bumpPos, out bumpDir);
        }
        else
        {
            recorded = CalculateStationaryBump(pathingMover, obstacle, targetPos, obstaclePos, heading, out bumpPos, out bumpDir);
        }
        if (recorded)
        {
            RecordEvent(pathingMover, obstacle, moverTarget, bumpPos, heading, false, true);
            return HandleBumping(obstacle, pathingMover, bumpPos, bumpDir, false);
        }

        // If we have not resolved bump by moving the obstacle, try swapping instead.
        if (!m_chainSwapped)
        {
            // Skipped once a swap is recorded in this chain. A standing pathingMover uses
            // stationary geometry, which tries more fallback directions than the moving case.
            Mover swapTarget = GetTargetMover(pathingMover, AvoidanceCastDistanceSq);
            Vector2 swapHeading = heading;

            if (TryTargetingBump(obstacle, pathingMover, swapTarget))
            {
                recorded = CalculateTargetingBump(obstacle, pathingMover, swapTarget, obstaclePos, targetPos, out bumpPos, out bumpDir);
            }
            else
            {
                swapHeading = GenerateSwapHeading(pathingMover, obstacle, targetPos, obstaclePos, heading);
                if (IsMoving(pathingMover))
                {
                    recorded = CalculateMovingBump(obstacle, pathingMover, obstaclePos, targetPos, swapHeading, out bumpPos, out bumpDir);
                }
                else
                {
                    recorded = CalculateStationaryBump(obstacle, pathingMover, obstaclePos, targetPos, swapHeading, out bumpPos, out bumpDir);
                }
            }
            if (recorded)
            {
                RecordEvent(obstacle, pathingMover, swapTarget, bumpPos, swapHeading, true, true);
                return HandleBumping(pathingMover, obstacle, bumpPos, heading, false);
            }
        }

        // Unresolved bump - return false, terminate chain
        RecordEvent(pathingMover, obstacle, moverTarget, Vector2.zero, Vector2.zero, false, false);

        return false;
    }

    /// <summary>
    /// Same flow as BumpObstacle for an obstacle engaged with obstacleTarget. A stationary swap is
    /// still tried first. The push itself uses only CalculateTargetingBump around that target, with
    /// no moving or stationary push and no fallback swap.
    /// </summary>
    private bool BumpObstacleEngaged(Mover pathingMover, Mover obstacle, Mover obstacleTarget, Vector2 targetPos, Vector2 obstaclePos, Vector2 heading)
    {
        bool recorded = false;
        Vector2 bumpPos = Vector2.zero;
        Vector2 bumpDir = Vector2.zero;

        // Try to do a stationary swap before bumping
        bool validStationarySwap = TryStationarySwap(pathingMover, obstacle, targetPos, obstaclePos, heading);
        if (validStationarySwap)
        {
            Mover targetMover = GetTargetMover(pathingMover, AvoidanceCastDistanceSq);
            Vector2 swapHeading = heading;

            if (TryTargetingBump(obstacle, pathingMover, targetMover))
            {
                recorded = CalculateTargetingBump(obstacle, pathingMover, targetMover, obstaclePos, targetPos, out bumpPos, out bumpDir);
            }
            else
            {
                swapHeading = GenerateSwapHeading(pathingMover, obstacle, targetPos, obstaclePos, heading);
                recorded = CalculateMovingBump(obstacle, pathingMover, obstaclePos, targetPos, swapHeading, out bumpPos, out bumpDir);
            }
            if (recorded)
            {
                RecordEvent(obstacle, pathingMover, targetMover, bumpPos, swapHeading, true, true);
                return HandleBumping(pathingMover, obstacle, bumpPos, heading, false);
            }
        }

        // Calculate bump pos
        recorded = CalculateTargetingBump(pathingMover, obstacle, obstacleTarget, targetPos, obstaclePos, out bumpPos, out bumpDir);
        if (recorded)
        {
            RecordEvent(pathingMover, obstacle, obstacleTarget, bumpPos, heading, false, true);
            return HandleBumping(obstacle, pathingMover, bumpPos, bumpDir, false);
        }

        // Unresolved bump - return false, terminate chain
        RecordEvent(pathingMover, obstacle, obstacleTarget, Vector2.zero, Vector2.zero, false, false);


        return false;
    }

    /// <summary>
    /// Pushes the obstacle by the overlap depth, trying up to five directions and returning the
    /// first valid position, with bumpDir set to that direction. Each candidate goes through
    /// AdjustOverlap so it ends at least the combined radii plus TinyBuffer from moverPos. Example:
    /// radii 0.5 each at distance 0.6 give an overlap of 0.4. A sideways push moves the obstacle
    /// 0.4 along the perpendicular, and AdjustOverlap then moves it out to 1.005 from moverPos if
    /// it is still too close.
    /// </summary>
    private bool CalculateStationaryBump(Mover pathingMover, Mover obstacle, Vector2 moverPos, Vector2 obstaclePos, Vector2 heading, out Vector2 bumpPos, out Vector2 bumpDir)
    {
        bumpPos = Vector2.zero;
        bumpDir = Vector2.zero;

        // Is this mover in a combat state which allows bumping obstacles?
        if (!pathingMover.BumpSteering.CanBumpObstacle(obstacle)) { return false; }

        // Nudge the obstacle if both share the same position.
        if (obstaclePos.Equals(moverPos))
        {
            // Equal positions would give a zero offset with no direction. The small x shift gives
            // a defined direction and a nonzero distance.
            obstaclePos.x += 0.05f;
        }

        // Attempt bump in 5 different directions:
        // 1) Side of heading
        // 2) Away from mover
        // 3) Forward
        // 4) Mover's facing
        // 5) Diagonally forward.
        Vector2 offset = obstaclePos - moverPos;
        Vector2 adjustDir = Vector2.zero;
        float dist = offset.magnitude;
        float overlap = pathingMover.Radius + obstacle.Radius - dist;
        bool headingLeft = false;
        offset.Normalize();

        // With heading (0,1) and the obstacle at offset (1,0), IsRight is true and adjustDir
        // becomes (1,0), pushing the obstacle further to its own side.
        if (IsRight(heading, offset))
        {
            adjustDir = new Vector2(heading.y, -heading.x);
            headingLeft = true;
        }
        else
        {
            adjustDir = new Vector2(-heading.y, heading.x);
        }
        adjustDir.Normalize();

        Vector2 newPos = obstaclePos + (adjustDir * overlap);
        newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
        if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
        {
            adjustDir = offset;
            newPos = obstaclePos + (adjustDir * overlap);
            newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
            if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
            {
                // If this obstacle is in front, just go forward
                float dot = Vector2.Dot(offset, heading);
                // The forward, facing and diagonal fallbacks are tried only when the obstacle lies
                // ahead of the heading.
                if (dot > 0)
                {
                    adjustDir = heading;
                    newPos = obstaclePos + (adjustDir * overlap);
                    newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
                    if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
                    {
                        // Try peel off straight ahead.
                        adjustDir = Onyx.Math.ToVector2(pathingMover.transform.forward);
                        newPos = obstaclePos + (adjustDir * overlap);
                        newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
                        if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
                        {
                            if (headingLeft)
                            {
                                adjustDir = Rotate(heading, 45f);
                            }
                            else
                            {
                                adjustDir = Rotate(heading, -45f);
                            }
                            // The last attempt uses overlap plus 0.1. It passes ignoreBumping
                            // false, so movers the obstacle could itself bump also count as
                            // blockers.
                            overlap += 0.1f; // Try a larger offset as a backup
                            newPos = obstaclePos + (adjustDir * overlap);
                            newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
                            if (!IsValidBumpPosition(obstacle, pathingMover, newPos, false, true))
                            {
                                obstacle.BumpSteering.FailedPosition = newPos; // Record failure for steering debug.
                                return false;
                            }
                        }
                    }
                }
            }
        }

        bumpPos = newPos;
        bumpDir = adjustDir;
        return true;
    }

    /// <summary>
    /// Picks a single direction from how the pathing heading lines up with the obstacle's desired
    /// heading, and fails if the resulting position is invalid. Example: both headings (0,1) with
    /// the obstacle ahead pushes it forward along (0,1) by the overlap depth.
    /// </summary>
    private bool CalculateMovingBump(Mover pathingMover, Mover obstacle, Vector2 moverPos, Vector2 obstaclePos, Vector2 heading, out Vector2 bumpPos, out Vector2 bumpDir)
    {
        bumpPos = Vector2.zero;
        bumpDir = Vector2.zero;

        // Is this mover in a combat state which allows bumping obstacles?
        if (!pathingMover.BumpSteering.CanBumpObstacle(obstacle)) { return false; }

        Vector2 offset = obstaclePos - moverPos;
        Vector2 desiredHeading = obstacle.DesiredHeading;
        Vector2 adjustDir = Vector2.zero;
        float dist = offset.magnitude;
        float overlap = pathingMover.Radius + obstacle.Radius - dist;

        offset.Normalize();

        // Pick the bump direction from how the headings line up.
        float dot = Vector2.Dot(heading, desiredHeading);
        // A dot above 0.7 (headings within roughly 45 degrees) pushes along or against the
        // obstacle's own heading, depending on whether it is ahead. A dot between 0 and 0.7 pushes
        // straight away from the pusher. Opposing or zero headings push sideways.
        if (dot > 0.7f)
        {
            dot = Vector2.Dot(offset, heading);
            if (dot > 0f)
            {
                adjustDir = desiredHeading;
            }
            else
            {
                adjustDir = -desiredHeading;
            }
        }
        else if (dot > 0f)
        {
            dot = Vector2.Dot(offset, heading);
            if (dot > 0f)
            {
                adjustDir = offset;
            }
            else
            {
                adjustDir = offset;
            }
        }
        else if (IsRight(heading, offset))
        {
            adjustDir = new Vector2(heading.y, -heading.x);
        }
        else
        {
            adjustDir = new Vector2(-heading.y, heading.x);
        }

        // Get adjustment and clamp to nav mesh.
        adjustDir.Normalize();
        Vector2 newPos = obstaclePos + (adjustDir * overlap);
        newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
        if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
        {
            obstacle.BumpSteering.FailedPosition = newPos; // History of invalid attempted bump/swap
            return false;
        }

        bumpPos = newPos;
        bumpDir = adjustDir;
        return true;
    }

    /// <summary>
    /// Slides the obstacle around its target on a circle of radius goalDist, keeping its distance
    /// to the target, by an arc of about overlap + 0.05. Example: overlap 0.35 and goalDist 2 give
    /// 0.2 radians, about 11.46 degrees. The rotation sign comes from which side of the
    /// pusher-to-target line the obstacle is on.
    /// </summary>
    private bool CalculateTargetingBump(Mover pathingMover, Mover obstacle, Mover obstacleTarget, Vector2 moverPos, Vector2 obstaclePos, out Vector2 bumpPos, out Vector2 bumpDir)
    {
        bumpPos = Vector2.zero;
        bumpDir = Vector2.zero;

        // Is this mover in a combat state which allows bumping obstacles?
        if (!pathingMover.BumpSteering.CanBumpObstacle(obstacle)) { return false; }

        // Attempt bump in 2 different directions:
        // 1) Left of target
        // 2) Right of target
        Vector2 offset = obstaclePos - moverPos;
        float dist = offset.magnitude;
        float overlap = pathingMover.Radius + obstacle.Radius - dist;
        offset.Normalize();

        // Get dist to obstacle's target.
        Vector2 obstacleTargetPos = Onyx.Math.ToVector2(obstacleTarget.transform.position);
        Vector2 goalOffset = obstaclePos - obstacleTargetPos;
        float goalDist = goalOffset.magnitude;
        goalOffset.Normalize();

        // Calculate the angle between the obstacle's target and our radius adjustments
        float ratio = (overlap + 0.05f) / goalDist;
        // 57.2957795 converts radians to degrees, since Rotate takes degrees.
        float ratioDeg = ratio * 57.2957795f;

        // Rotate goalOffset
        Vector2 adjustDir = Vector2.zero;
        Vector2 moverOffset = obstacleTargetPos - moverPos;
        moverOffset.Normalize();

        // A moving obstacle fails the targeting bump in three cases. It lies more than 120 degrees
        // from the target direction (dot below -0.5). Its heading points against the
        // pusher-to-target direction. Or both movers travel in roughly opposite directions.
        if (IsMoving(obstacle))
        {
            // Prevent forward bump collisions from affecting our targeting vector.
            // If mover is pointed away from us, we will turn around to avoid him.
            if (Vector2.Dot(moverOffset, offset) < -0.5f) { return false; }

            // Also handle scenario where moving enemy is trying to go around us.
            // If enemy is pointed away from us then fail out.
            if (Vector2.Dot(moverOffset, obstacle.DesiredHeading) < 0f) { return false; }

            // Cleanly avoid movers traveling opposite directions.
            if (IsMoving(pathingMover) && Vector2.Dot(pathingMover.DesiredHeading, obstacle.DesiredHeading) < -0.5f) { return false; }
        }

        if (IsRight(moverOffset, offset))
        {
            adjustDir = Rotate(goalOffset, ratioDeg);
        }
        else
        {
            adjustDir = Rotate(goalOffset, -ratioDeg);
        }
        adjustDir.Normalize();

        // The result is measured from the target: obstacleTargetPos plus the rotated unit vector
        // times goalDist.
        Vector2 newPos = obstacleTargetPos + (adjustDir * goalDist);
        newPos = AdjustOverlap(pathingMover, obstacle, moverPos, newPos);
        if (!IsValidBumpPosition(obstacle, pathingMover, newPos, true, true))
        {
            obstacle.BumpSteering.FailedPosition = newPos;
            return false;
        }

        bumpPos = newPos;
        bumpDir = adjustDir;
        return true;
    }

    // Special conditions for backing out a stationary swap/bump
    private bool TryStationarySwap(Mover pathingMover, Mover obstacle, Vector2 moverPos, Vector2 obstaclePos, Vector2 heading)
    {
        // Optimization; prevent chain swapping
        if (m_chainSwapped)
        {
            return false;
        }

        // A stationary swap is possible only while pathingMover moves, the obstacle stands, and no
        // swap has happened in this chain. An obstacle level with or behind the heading (dot ≤ 0)
        // passes with no further checks.
        if (IsMoving(obstacle) || !IsMoving(pathingMover))
        {
            return false;
        }

        // Only frontal bumps are checked
        Vector2 offset = obstaclePos - moverPos;
        offset.Normalize();
        float dot = Vector2.Dot(offset, heading);
        // For an obstacle ahead, two spots at the combined radii plus 0.05 from it must be free
        // and on the navmesh. Example: with heading (0,1) and the obstacle to the right, the first
        // spot is at dir (-1,0), and rotating by +45 degrees gives about (-0.707,-0.707) for the
        // second.
        if (dot > 0f)
        {
            Vector2 dir = Vector2.zero;
            bool headingLeft = false;
            if (IsRight(heading, offset))
            {
                dir = new Vector2(-heading.y, heading.x);
                headingLeft = true;
            }
            else
            {
                dir = new Vector2(heading.y, -heading.x);
            }

            float dist = pathingMover.Radius + obstacle.Radius + 0.05f;
            Vector2 pos = obstaclePos + (dir * dist);
            if (!IsValidBumpPosition(pathingMover, obstacle, pos, false, true))
            {
                return false;
            }

            if (headingLeft)
            {
                dir = Rotate(dir, 45f);
            }
            else
            {
                dir = Rotate(dir, -45f);
            }
            pos = obstaclePos + (dir * dist);
            if (!IsValidBumpPosition(pathingMover, obstacle, pos, false, true))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Applies only when targetMover is pathingMover's current target. A moving target whose
    /// heading points away from the obstacle (positive dot with the obstacle-to-target direction)
    /// disqualifies it.
    /// </summary>
    private bool TryTargetingBump(Mover pathingMover, Mover obstacle, Mover targetMover)
    {
        // Only bump towards the pathing mover's current target
        if (targetMover == null || pathingMover.AIController.CurrentTarget != targetMover.gameObject)
        {
            return false;
        }

        // Skip if the target is moving away from the obstacle.
        if (IsMoving(targetMover))
        {
            Vector2 dir = Onyx.Math.Subtract2D(targetMover.transform.position, obstacle.transform.position);
            dir.Normalize();
            float dot = Vector2.Dot(dir, targetMover.DesiredHeading);
            if (dot > 0)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// A position is valid when no listed obstacle overlaps it and it grounds onto pathingMover's
    /// navmesh area. ignoreBumping skips obstacles pathingMover could itself bump. bumpingActive
    /// measures against chain positions instead of current transforms.
    /// </summary>
    private bool IsValidBumpPosition(Mover pathingMover, Mover ignoreMover, Vector2 position, bool ignoreBumping, bool bumpingActive)
    {
        BumpSteering bs = pathingMover.BumpSteering;
        float moverRadius = pathingMover.Radius;

        // check if bump position overlaps with other movers
        Mover badObstacle = null;
        int count = m_obstacles.Count;
        for (int i = 0; i < count; ++i)
        {
            Mover obstacle = m_obstacles[i];

            // skip self, ignored mover, and bump-ignored normal mover
            if (obstacle == pathingMover || obstacle == ignoreMover) { continue; }
            if (ignoreBumping && bs.CanBumpObstacle(obstacle)) { continue; }

            // check overlap with bump pos
            Vector2 obstaclePos = (!bumpingActive) ? Onyx.Math.ToVector2(obstacle.transform.position) : Onyx.Math.ToVector2(GetBumpChainPosition(obstacle));
            Vector2 offset = obstaclePos - position;
            float distSq = offset.sqrMagnitude;
            float combinedRadius = moverRadius + obstacle.Radius;
            combinedRadius *= combinedRadius;
            // The test uses < so exactly touching is allowed, which the TinyBuffer separation from
            // AdjustOverlap satisfies.
            if (distSq < combinedRadius)
            {
                badObstacle = obstacle;
                break;
            }
        }

        if (badObstacle != null)
        {
            return false;
        }

        // Ensure bump position is on nav mesh
        Vector3 outPos = Vector3.zero;
        Vector3 navPos = Onyx.Math.ToVector3(position);
        // The 2D position takes the mover's current height before being grounded and checked
        // against its navmesh area mask.
        navPos.y = pathingMover.transform.position.y;
        if (!NavMeshUtility.GetGroundPosition(navPos, 0.5f, 1f, pathingMover, out outPos)) { return false; }
        if (!NavMeshUtility.IsPositionOnNavMesh(outPos, pathingMover.NavMeshAreaMask, 0.001f)) { return false; }

        return true;
    }

    /// <summary>
    /// If bumpPos lies inside the combined radii around moverPos, it is moved out along the same
    /// direction to the combined radii plus TinyBuffer; otherwise it is returned unchanged.
    /// Example: radii 0.5 and 0.5 with bumpPos 0.8 away gives a point 1.005 away.
    /// </summary>
    private Vector2 AdjustOverlap(Mover pathingMover, Mover obstacle, Vector2 moverPos, Vector2 bumpPos)
    {
        Vector2 offset = bumpPos - moverPos;
        float dist = offset.magnitude;
        float overlap = pathingMover.Radius + obstacle.Radius;
        if (dist < overlap)
        {
            Vector2 dir = bumpPos - moverPos;
            dir.Normalize();
            float newDist = pathingMover.Radius + obstacle.Radius + BumpSteering.TinyBuffer;
            Vector2 pos = moverPos + (dir * newDist);
            return pos;
        }
        return bumpPos;
    }

    /// <summary>
    /// While the same obstacle keeps bumping this mover, the saved swap heading is reused so
    /// repeated swaps keep one direction. Otherwise the heading is turned 175 degrees. Example:
    /// heading (0,1) with the obstacle to the right rotates by -175 degrees to about (0.087,
    /// -0.996).
    /// </summary>
    private Vector2 GenerateSwapHeading(Mover pathingMover, Mover obstacle, Vector2 moverPos, Vector2 obstaclePos, Vector2 heading)
    {
        // Save last bump heading so we don't conflict with movers if we're continuing to swap.
        if (pathingMover.BumpSteering.LastBumpedBy == obstacle && pathingMover.BumpSteering.LastSwapHeading != Vector2.zero)
        {
            return pathingMover.BumpSteering.LastSwapHeading;
        }

        // Rotate heading to get swap direction.
        Vector2 swapHeading = Vector2.zero;
        Vector2 offset = obstaclePos - moverPos;
        offset.Normalize();
        if (IsRight(heading, offset))
        {
            swapHeading = Rotate(heading, -175f);
        }
        else
        {
            swapHeading = Rotate(heading, 175f);
        }

        return swapHeading;
    }

    // Return first failed bump obstacle.
    private Mover GetFailedBumpObstacle()
    {
        // Uses the same rule as HandleBumpFailure, but for the first failed node rather than the
        // first node: the bumping mover for a swap, else the bumped obstacle. Returns null when
        // every node succeeded.
        int count = m_bumpChain.Count;
        for (int i = 0; i < count; ++i)
        {
            ChainNode node = m_bumpChain[i];
            if (!node.m_success)
            {
                if (node.m_swap)
                {
                    return node.m_bumpingMover;
                }
                return node.m_bumpedObstacle;
            }
        }

        return null;
    }

    // Bump chain has priority in decision-making, so get bumped position.
    // Look backwards so the latest successful bump of this mover wins.
    private Vector3 GetBumpChainPosition(Mover pathingMover)
    {
        // Movers the chain has not yet moved successfully report their transform position. Later
        // chain steps therefore see where earlier steps already placed a mover.
        int count = m_bumpChain.Count;
        for (int i = count - 1; i >= 0; --i)
        {
            ChainNode node = m_bumpChain[i];
            if (node.m_success && node.m_bumpedObstacle == pathingMover)
            {
                return node.m_bumpPos;
            }
        }
        return pathingMover.transform.position;
    }

    /// <summary>
    /// Stores one event in the next pool node; with the pool full, nothing is stored. For a swap,
    /// it marks the chain as swapped and saves heading on the displaced mover. The bump position
    /// takes the displaced mover's current height, and its current position becomes the tether
    /// point.
    /// </summary>
    private void RecordEvent(Mover pathingMover, Mover obstacle, Mover obstacleTarget, Vector2 bumpPos, Vector2 heading, bool swap, bool success)
    {
        // Clear failed pos data on success (used for steering debug)
        if (success)
        {
            obstacle.BumpSteering.FailedPosition = Vector2.zero;
        }

        // Modify heading to ensure proper chain swapping behavior.
        if (swap)
        {
            m_chainSwapped = true;
            obstacle.BumpSteering.LastSwapHeading = heading;
        }

        // Record event from pool
        if (m_nodePoolIndex < MaxChainNodes)
        {
            Vector3 originalPos = obstacle.transform.position;
            ChainNode node = m_nodePool[m_nodePoolIndex];
            node.m_bumpingMover = pathingMover;
            node.m_bumpedObstacle = obstacle;
            node.m_obstacleTarget = obstacleTarget;
            node.m_success = success;
            node.m_swap = swap;
            node.m_bumpPos = Onyx.Math.ToVector3(bumpPos);
            node.m_bumpPos.y = originalPos.y;
            node.m_tetherPos = originalPos;
            m_bumpChain.Add(node);
            m_nodePoolIndex++;
        }
    }

    private void RecordEventMessage(Mover pathingMover, Mover obstacle, string message)
    {
    }

    /// <summary>
    /// Moves the bumped mover to its bump position and records who bumped it, with a fresh tether
    /// cooldown. For a push the pusher lists the obstacle; for a swap the displaced pathing mover
    /// lists the obstacle it swapped with. Either way, the mover that started that step records the
    /// other, and SkipBump and IsBumping later read it.
    /// </summary>
    private void CommitBump(ChainNode node)
    {
        Mover pathingMover = node.m_bumpingMover;
        Mover obstacle = node.m_bumpedObstacle;
        BumpSteering bp = obstacle.BumpSteering;
        CommitPosition(obstacle, node.m_bumpPos);

        // Save some bump-related data
        bp.LastBumpedBy = node.m_bumpingMover;
        bp.TetherCooldown = BumpTetherCooldown;

        // Record who is bumping out our mover.
        if (node.m_swap)
        {
            bp.AddBumpedObstacle(pathingMover);
        }
        else
        {
            pathingMover.BumpSteering.AddBumpedObstacle(obstacle);
        }

        // Tether our bumped mover if he pushed a stationary mover and has no need to tether.
        // Allows pushed stationary movers to track back to the active encounter.
        if (!node.m_swap && !IsMoving(obstacle) && !bp.NeedsTether && node.m_obstacleTarget == null)
        {
            // Only a push of a standing mover with no recorded target and no existing tether
            // starts a tether. It returns to its goal if it has one, else to where it stood before
            // the push.
            if (obstacle.HasGoal)
            {
                bp.TetherOrigin = obstacle.Goal;
            }
            else
            {
                bp.TetherOrigin = node.m_tetherPos;
            }
            bp.NeedsTether = true;
        }
    }

    /// <summary>
    /// Skips unchanged positions; otherwise sets the transform and calls MoveToGround to settle its
    /// height.
    /// </summary>
    private void CommitPosition(Mover pathingMover, Vector3 position)
    {
        Transform tx = pathingMover.transform;
        if (tx.position == position) { return; }
        tx.position = position;
        pathingMover.MoveToGround();
    }

    /// <summary>
    /// True when both movers are on the player team or neither is.
    /// </summary>
    private bool IsSameBumpTeam(Mover pathingMover, Mover obstacle)
    {
        bool isPlayerTeam1 = IsPlayerBumpTeam(pathingMover);
        bool isPlayerTeam2 = IsPlayerBumpTeam(obstacle);
        if ((isPlayerTeam1 && isPlayerTeam2 != false) || (!isPlayerTeam1 && !isPlayerTeam2))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// A mover is on the player team when its AI controller's faction is in the player faction. A
    /// mover with no AI or no faction counts as non-player.
    /// </summary>
    private bool IsPlayerBumpTeam(Mover pathingMover)
    {
        AIController ai = pathingMover.AIController;
        if (ai != null)
        {
            Faction faction = ai.Faction;
            if (faction != null && faction.IsInPlayerFaction)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A mover counts as moving while it reports moving, has positive speed, or its own steering is
    /// simulating. So during SimulateUpdate the simulating mover always counts as moving.
    /// </summary>
    private bool IsMoving(Mover pathingMover)
    {
        if (pathingMover.IsMoving || pathingMover.Speed > 0f || pathingMover.BumpSteering.Simulating)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// This is the sign of the 2D cross product. With forward (0,1), offset (1,0) gives 1 (right)
    /// and offset (-1,0) gives -1. Straight ahead or behind gives 0, which counts as not right.
    /// </summary>
    private bool IsRight(Vector2 forward, Vector2 offset)
    {
        return -forward.x * offset.y + forward.y * offset.x > 0f;
    }

    /// <summary>
    /// Positive degrees rotate counterclockwise: (1,0) rotated by 90 gives (0,1). 0.017453292 is
    /// π/180.
    /// </summary>
    private Vector2 Rotate(Vector2 v, float degrees)
    {
        float rads = 0.017453292f * degrees;
        float cos = Mathf.Cos(rads);
        float sin = Mathf.Sin(rads);
        return new Vector2(cos * v.x - sin * v.y, sin * v.x + cos * v.y);
    }

    /// <summary>
    /// Returns the current target's Mover only when it lies within sqrt(minDistSq) in 2D, which is
    /// 9 units with AvoidanceCastDistanceSq. Otherwise it returns null.
    /// </summary>
    private Mover GetTargetMover(Mover pathingMover, float minDistSq)
    {
        AIController ai = pathingMover.AIController;
        if (ai != null)
        {
            GameObject target = ai.CurrentTarget;
            if (target != null)
            {
                float distSq = Onyx.Math.Distance2DSquared(pathingMover.transform.position, target.transform.position);
                if (distSq < minDistSq)
                {
                    return target.GetComponent<Mover>();
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Acts only when this mover overlaps the obstacle. It then returns the point at exactly the
    /// combined radii from the obstacle, in the direction from the obstacle toward offsetPos, at
    /// the mover's current height. Example: obstacle at (0,0), radii 0.5 each, mover at (0.6,0) and
    /// offsetPos equal to it gives (1,0). Without overlap it returns the current position.
    /// </summary>
    public Vector3 SpreadOut(Mover obstacle, Vector3 offsetPos)
    {
        // check if steering movers overlap this pos and offset our dir
        Transform tx = m_mover.transform;
        Vector2 moverPos = Onyx.Math.ToVector2(tx.position);
        Vector2 obstaclePos = Onyx.Math.ToVector2(obstacle.transform.position);
        Vector2 offset = obstaclePos - moverPos;
        float distSq = offset.sqrMagnitude;
        float bufferSq = m_mover.Radius + obstacle.Radius;
        bufferSq *= bufferSq;
        if (distSq < bufferSq)
        {
            Vector2 spreadDir = Onyx.Math.ToVector2(offsetPos) - obstaclePos;
            spreadDir.Normalize();
            float dist = m_mover.Radius + obstacle.Radius;
            Vector2 newPos = obstaclePos + (spreadDir * dist);
            Vector3 resultPos = Onyx.Math.ToVector3(newPos);
            resultPos.y = tx.position.y; // Keep height pos intact.
            return resultPos;
        }

        return tx.position;
    }

    private void PrintBumpResults()
    {
    }
}
} // Game
