/*
 * Decides how a non-combatant character reacts when a fight breaks out nearby. It detects combat,
 * picks a reaction (cower, flee to a guard or flee to a waypoint) and pushes the matching behavior
 * onto the AI controller's behavior stack. Tuning values are static and shared by every instance,
 * and they are loaded once from global settings on the first awake. The scan methods gate
 * ScanForNearbyCombat, which finds the nearest targetable party member and hands it to
 * BeginCombatReaction. That method falls back from guard to waypoint to cower when
 * FindBestFleePoint's distance and angle filters leave no candidate.
 */
using System.Collections.Generic;
using Game;
using Game.AI;
using Game.GameData;
using Onyx;
using UnityEngine;

public class Townie : OnyxBehavior
{
    /// <summary>
    /// Random is never acted on directly. GetRandomReaction turns it into one of the other three
    /// values using the static weights.
    /// </summary>
    public enum CombatReactionType
    {
        Cower,
        FleeToWaypoint,
        FleeToGuard,
        Random
    }

    /// <summary>
    /// Set once by the first OnyxAwake. The defaults below apply only until then.
    /// </summary>
    private static bool s_isSettingsInitialized = false;
    private static float s_cowerReactionProbability = 0.4f;
    private static float s_fleeToWaypointProbability = 0.4f;
    private static float s_fleeToGuardProbability = 0.2f;
    /// <summary>
    /// Squared distances, so they can be compared with Distance2DSquared without a square root. For
    /// example, 625 is a 25-unit radius.
    /// </summary>
    private static float s_waypointSearchRadiusSq = 625f;
    private static float s_guardSearchRadiusSq = 900f;
    private static float s_minWaypointDistanceFromCombatSq = 81f;
    private static float s_minGuardDistanceFromCombatSq = 81f;
    /// <summary>
    /// Cosines of angles in degrees: 0 is 90 degrees and 0.5 is 60 degrees. A smaller cosine means
    /// a wider required turn away from the combat direction.
    /// </summary>
    private static float s_cosMinFleeAngle = 0f;
    private static float s_cosMinFleeAngleBackup = 0.5f;
    private static float s_maxCowerDistanceToConsiderFleeing = 6f;
    private static float s_minCowerDistanceToBeAbleToFlee = 3f;
    private static float s_minCowerTime = 1.3f;

    /// <summary>
    /// Used when the townie is not yet reacting. SecondaryReactionType is used once IsReacting is
    /// true.
    /// </summary>
    public CombatReactionType InitialReactionType = CombatReactionType.Cower;
    public CombatReactionType SecondaryReactionType = CombatReactionType.Cower;

    /// <summary>
    /// Combat state seen on the previous RequiresImmediateScanning call, used to detect the moment
    /// combat starts.
    /// </summary>
    private bool m_inCombatPrevious = false;
    private AIController m_aiController;
    private Game.Faction m_faction;
    /// <summary>
    /// Written only through the public IsReacting setter in this class. It blocks rescans, selects
    /// the secondary reaction and makes flee setup pop the earlier flee behavior.
    /// </summary>
    private bool m_isReacting;

    public static float MinCowerDistanceToBeAbleToFlee
    {
        get { return s_minCowerDistanceToBeAbleToFlee; }
    }

    public static float MinCowerTime
    {
        get { return s_minCowerTime; }
    }

    public bool IsReacting
    {
        get { return m_isReacting; }
        set { m_isReacting = value; }
    }

    protected override void OnyxAwake()
    {
        base.OnyxAwake();

        m_aiController = GetComponent<AIController>();
        m_faction = GetComponent<Game.Faction>();

        if (m_aiController == null)
        {
            Debug.LogWarning(name + "(townie) needs an AIController!", gameObject);
        }

        if (m_faction == null)
        {
            Debug.LogWarning(name + "(townie) needs a Faction!", gameObject);
        }

        // Squared radii and the angle cosines are computed here once, so FindBestFleePoint
        // compares plain squared distances and dot products.
        if (!s_isSettingsInitialized)
        {
            s_cowerReactionProbability = GlobalGameSettingsGameData.Instance.RandomCowerProbability;
            s_fleeToWaypointProbability = GlobalGameSettingsGameData.Instance.RandomFleeToWaypointProbability;
            s_fleeToGuardProbability = GlobalGameSettingsGameData.Instance.RandomFleeToGuardProbability;
            s_waypointSearchRadiusSq = GlobalGameSettingsGameData.Instance.WaypointSearchRadius * GlobalGameSettingsGameData.Instance.WaypointSearchRadius;
            s_guardSearchRadiusSq = GlobalGameSettingsGameData.Instance.GuardSearchRadius * GlobalGameSettingsGameData.Instance.GuardSearchRadius;
            s_minWaypointDistanceFromCombatSq = GlobalGameSettingsGameData.Instance.MinWaypointDistanceToCombat * GlobalGameSettingsGameData.Instance.MinWaypointDistanceToCombat;
            s_minGuardDistanceFromCombatSq = GlobalGameSettingsGameData.Instance.MinGuardDistanceFromCombat * GlobalGameSettingsGameData.Instance.MinGuardDistanceFromCombat;
            s_cosMinFleeAngle = Mathf.Cos(Mathf.Deg2Rad * GlobalGameSettingsGameData.Instance.MinFleeAngle);
            s_cosMinFleeAngleBackup = Mathf.Cos(Mathf.Deg2Rad * GlobalGameSettingsGameData.Instance.MinFleeAngleBackup);
            s_maxCowerDistanceToConsiderFleeing = GlobalGameSettingsGameData.Instance.MaxCowerDistanceToConsiderFleeing;
            s_minCowerDistanceToBeAbleToFlee = GlobalGameSettingsGameData.Instance.MinCowerDistanceToBeAbleToFlee;
            s_minCowerTime = GlobalGameSettingsGameData.Instance.MinCowerTime;

            s_isSettingsInitialized = true;
        }
    }

    public bool RequiresScanning()
    {
        return GameState.InCombat;
    }

    /// <summary>
    /// Returns true only on the call where combat has just begun and the townie is not already
    /// reacting. Because the previous state is updated on every call, a second call in the same
    /// combat returns false.
    /// </summary>
    public bool RequiresImmediateScanning()
    {
        bool shouldScan = false;

        if (GameState.InCombat && !m_inCombatPrevious && !m_isReacting)
        {
            shouldScan = true;
        }

        m_inCombatPrevious = GameState.InCombat;
        return shouldScan;
    }

    public void Scan()
    {
        if (GameState.InCombat && !m_isReacting)
        {
            ScanForNearbyCombat();
        }
    }

    /// <summary>
    /// In tactical combat the nearest party member alone triggers a reaction. Otherwise a fighting
    /// AI that is friendly to this townie's faction must also be within perception distance.
    /// </summary>
    public void ScanForNearbyCombat()
    {
        if (m_isReacting)
            return;

        float perceptionDistance = m_aiController.PerceptionDistance;
        PartyMember partyMember = FindNearestPartyMember(perceptionDistance, true);

        if (partyMember == null)
            return;

        if (TacticalModeManager.IsInTacticalCombat())
        {
            BeginCombatReaction(partyMember.gameObject, partyMember.transform.position);
        }
        else
        {
            bool checkForAIInCombat = false;
            Vector3 position = m_aiController.transform.position;
            float perceptionDistanceSq = perceptionDistance * perceptionDistance;
            var rangeManager = SingletonBehavior<RangeManager>.Instance;
            // The returned start/end pair is a half-open index range into the range manager's
            // factions. The exact 2D squared distance test inside the loop still filters each
            // entry.
            var factionData = rangeManager.GetFactionRange(position.x, perceptionDistance);

            for (int i = factionData.m_start; i < factionData.m_end; ++i)
            {
                var faction = rangeManager.GetFaction(i);
                float distanceSq = Onyx.Math.Distance2DSquared(position, faction.transform.position);

                if (distanceSq > perceptionDistanceSq)
                    continue;

                var aiController = faction.AIController;
                // The party member is passed as the enemy, and its position becomes the combat
                // position used to choose flee points.
                if (aiController && aiController.IsFighting && m_faction.IsFriendly(faction))
                {
                    checkForAIInCombat = true;
                    break;
                }
            }

            if (checkForAIInCombat)
            {
                BeginCombatReaction(partyMember.gameObject, partyMember.transform.position);
            }
        }
    }

    /// <summary>
    /// Uses the cower distance instead of perception distance and does not require the party member
    /// to be fighting.
    /// </summary>
    public PartyMember FindNearestPartyMemberWithinCowerDistance()
    {
        return FindNearestPartyMember(s_maxCowerDistanceToConsiderFleeing, false);
    }

    /// <summary>
    /// Keeps the closest party member within the given 2D distance that has a targetable Health
    /// component and an AIController. Members without an AIController are never returned. When
    /// combat is required, non-fighting members are skipped unless tactical combat is active.
    /// Returns null if nothing qualifies.
    /// </summary>
    private PartyMember FindNearestPartyMember(float perceptionDistance, bool partyMemberRequiredToBeInCombat)
    {
        float perceptionDistanceSq = perceptionDistance;
        perceptionDistanceSq *= perceptionDistanceSq;

        List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers();

        PartyMember nearestPartyMember = null;
        float nearestPartyMemberDistSq = float.MaxValue;

        for (int i = 0; i < partyMembers.Count; ++i)
        {
            PartyMember partyMember = partyMembers[i];
            float distSq = Onyx.Math.Distance2DSquared(transform.position, partyMember.transform.position);

            if (distSq > perceptionDistanceSq)
                continue;

            Health health = partyMember.GetComponent<Health>();
            if (health == null || !health.IsTargetable())
                continue;

            AIController aiController = partyMember.GetComponent<AIController>();

            if (aiController != null)
            {
                if (partyMemberRequiredToBeInCombat && !aiController.IsFighting
                    && !TacticalModeManager.IsInTacticalCombat())
                    continue;

                if (distSq < nearestPartyMemberDistSq)
                {
                    nearestPartyMember = partyMember;
                    nearestPartyMemberDistSq = distSq;
                }
            }
        }
        return nearestPartyMember;
    }

    /// <summary>
    /// The three checks run in sequence, so an unmet choice falls through to the next one. For
    /// example, Random may give FleeToGuard; with no guard found it becomes FleeToWaypoint, and
    /// with no free waypoint it ends as Cower.
    /// </summary>
    public void BeginCombatReaction(GameObject enemy, Vector3 combatPosition)
    {
        CombatReactionType tempReactionType;
        if (!m_isReacting)
        {
            tempReactionType = InitialReactionType;
        }
        else
        {
            tempReactionType = SecondaryReactionType;
        }

        if (tempReactionType == CombatReactionType.Random)
        {
            tempReactionType = GetRandomReaction();
        }

        if (tempReactionType == CombatReactionType.FleeToGuard)
        {
            Game.Faction guard = FindGuardToFleeTo(combatPosition);
            if (guard != null)
            {
                FleeToGuard(enemy, combatPosition, guard);
            }
            else
            {
                tempReactionType = CombatReactionType.FleeToWaypoint;
            }
        }

        if (tempReactionType == CombatReactionType.FleeToWaypoint)
        {
            Waypoint waypoint = FindWaypointToFleeTo(combatPosition);
            if (waypoint != null)
            {
                FleeToWaypoint(enemy, combatPosition, waypoint);
            }
            else
            {
                tempReactionType = CombatReactionType.Cower;
            }
        }

        if (tempReactionType == CombatReactionType.Cower)
        {
            Cower();
        }
    }

    /// <summary>
    /// Pops any earlier flee behavior first, so a repeated reaction replaces it rather than
    /// stacking a second flee.
    /// </summary>
    private void FleeToGuard(GameObject enemy, Vector3 combatPosition, Game.Faction guard)
    {
        ClearPreviousFleeBehavior();
        AIBehavior fleeToGuardBehavior = AIBehaviorManager.AllocateFleeToGuardBehavior(enemy, combatPosition, m_aiController, guard);
        m_aiController.BehaviorStack.PushBehavior(fleeToGuardBehavior);
    }

    private void FleeToWaypoint(GameObject enemy, Vector3 combatPosition, Waypoint waypoint)
    {
        ClearPreviousFleeBehavior();
        AIBehavior fleeToWaypointBehavior = AIBehaviorManager.AllocateFleeToWaypointBehavior(enemy, combatPosition, waypoint);
        m_aiController.BehaviorStack.PushBehavior(fleeToWaypointBehavior);
    }

    /// <summary>
    /// Skips the push when the townie is already reacting and its current behavior is in
    /// CowerState, so repeated reactions do not stack cower behaviors.
    /// </summary>
    private void Cower()
    {
        if (m_isReacting && m_aiController.BehaviorStack.CurrentBehavior.CurrentState is CowerState)
            return;

        AIBehavior cowerBehavior = AIBehaviorManager.AllocateCowerBehavior();
        m_aiController.BehaviorStack.PushBehavior(cowerBehavior);
    }

    private void ClearPreviousFleeBehavior()
    {
        if (m_isReacting)
        {
            AIBehavior previousBehavior = m_aiController.GetBehavior(Game.GameData.AIBehaviorType.Flee);
            m_aiController.BehaviorStack.PopBehavior(previousBehavior);
        }
    }

    /// <summary>
    /// Weighted pick. Scaling Random.value by the total lets the weights sum to anything. With 0.4,
    /// 0.4 and 0.2, a draw of 0.55 is not below 0.4 but is below 0.8, so the result is
    /// FleeToWaypoint.
    /// </summary>
    private CombatReactionType GetRandomReaction()
    {
        float random = UnityEngine.Random.value;
        float totalProb = s_cowerReactionProbability + s_fleeToWaypointProbability + s_fleeToGuardProbability;
        random *= totalProb;

        if (random < s_cowerReactionProbability)
        {
            return CombatReactionType.Cower;
        }
        else
        {
            if (random < (s_cowerReactionProbability + s_fleeToWaypointProbability))
            {
                return CombatReactionType.FleeToWaypoint;
            }
            else
            {
                return CombatReactionType.FleeToGuard;
            }
        }
    }

    private Game.Faction FindGuardToFleeTo(Vector3 combatPosition)
    {
        // Passes the faction list only, so FindBestFleePoint considers guards.
        return (Game.Faction)FindBestFleePoint(combatPosition, Game.Faction.ActiveFactionComponents, null, s_guardSearchRadiusSq, s_minGuardDistanceFromCombatSq);
    }

    private Waypoint FindWaypointToFleeTo(Vector3 combatPosition)
    {
        // Passes the waypoint list only, so FindBestFleePoint considers free flee waypoints.
        return (Waypoint)FindBestFleePoint(combatPosition, null, Waypoint.ActiveFleeWaypoints, s_waypointSearchRadiusSq, s_minWaypointDistanceFromCombatSq);
    }

    /// <summary>
    /// Only one list is searched, and factions win if both are given. A candidate must be within
    /// the search radius, at least the minimum squared distance from combat, and farther from
    /// combat than the townie is. It must also lie far enough off the direction toward combat.
    /// Despite its name, minFleePointDistanceFromCombat is a squared distance.
    /// </summary>
    private Component FindBestFleePoint(Vector3 combatPosition, List<Game.Faction> fleeFactions, List<Waypoint> fleeWaypoints,
        float fleePointSearchRadiusSq, float minFleePointDistanceFromCombat)
    {
        if (fleeFactions == null && fleeWaypoints == null)
        {
            return null;
        }

        bool fleeFactionsNotNull = (fleeFactions != null);
        Component bestPoint = null;
        float bestDistSq = float.MaxValue;
        // True while no point has passed the primary angle test. The first primary candidate
        // replaces any backup regardless of distance. After that, only nearer primary candidates
        // replace it, and backup candidates stop being considered.
        bool angleBackupIsUsed = true;
        Vector3 myPosition = transform.position;
        float combatDistSq = Onyx.Math.Distance2DSquared(myPosition, combatPosition);

        int pointsCount;
        if (fleeFactionsNotNull)
        {
            pointsCount = fleeFactions.Count;
        }
        else
        {
            pointsCount = fleeWaypoints.Count;
        }

        for (int i = 0; i < pointsCount; ++i)
        {
            Component curPointComponent;

            if (fleeFactionsNotNull)
            {
                // Factions qualify only if they are on a Guard team and not currently fighting.
                if (fleeFactions[i].CurrentTeam.TeamType != Game.GameData.TeamType.Guard || fleeFactions[i].AIController.IsFighting)
                {
                    continue;
                }
                curPointComponent = fleeFactions[i];
            }
            else
            {
                if (fleeWaypoints[i].IsReservedOrOccupied)
                {
                    continue;
                }
                curPointComponent = fleeWaypoints[i];
            }

            Vector3 point = curPointComponent.transform.position;
            float distSq = Onyx.Math.Distance2DSquared(point, myPosition);
            if (distSq > fleePointSearchRadiusSq)
            {
                continue;
            }

            float pointDistFromCombatSq = Onyx.Math.Distance2DSquared(point, combatPosition);
            // The second test rejects points closer to the combat than the townie's own position.
            if (pointDistFromCombatSq < minFleePointDistanceFromCombat || pointDistFromCombatSq < combatDistSq)
            {
                continue;
            }

            Vector2 combatDir = Onyx.Math.ToVector2(combatPosition - myPosition);
            combatDir.Normalize();
            Vector2 pointDir = Onyx.Math.ToVector2(point - myPosition);
            pointDir.Normalize();
            float dot = Onyx.Math.Dot2D(combatDir, pointDir);

            // The dot product is the cosine of the angle between the combat direction and the
            // point direction. With a cosine of 0, a point at 120 degrees qualifies as primary. A
            // point at 70 degrees (cosine about 0.34) can only be a backup when the backup cosine
            // is 0.5.
            if (dot <= s_cosMinFleeAngle && (angleBackupIsUsed || distSq < bestDistSq))
            {
                bestPoint = curPointComponent;
                bestDistSq = distSq;
                angleBackupIsUsed = false;
            }
            else if (angleBackupIsUsed && dot <= s_cosMinFleeAngleBackup && distSq < bestDistSq)
            {
                bestPoint = curPointComponent;
                bestDistSq = distSq;
                angleBackupIsUsed = true;
            }
        }
        return bestPoint;
    }

    /// <summary>
    /// Debug drawing runs only when the global Onyx GUI debug flag is on.
    /// </summary>
    public override bool UsesOnyxGUI
    {
        get { return OnyxBehaviorManagerBase.DebugOnyxGUI; }
    }

    /// <summary>
    /// Shapes are laid out from the townie's position and facing, not from any actual combat
    /// position. The cones span 360 minus twice each flee angle, and the red circle sits
    /// distToCheck behind the townie. Radii come from InitialReactionType only, so Cower and Random
    /// draw zero-radius cones.
    /// </summary>
    protected override void OnyxGUI()
    {
        base.OnyxGUI();

        if (AIController.DebuggingMode == AIController.DebugMode.All ||
            (AIController.DebuggingMode == AIController.DebugMode.MouseOver && GameCursor.ObjectUnderCursor == gameObject))
        {
            float radius;
            float distToCheck;

            switch (InitialReactionType)
            {
                case CombatReactionType.FleeToWaypoint:
                    radius = GlobalGameSettingsGameData.Instance.WaypointSearchRadius;
                    distToCheck = GlobalGameSettingsGameData.Instance.MinWaypointDistanceToCombat;
                    break;
                case CombatReactionType.FleeToGuard:
                    radius = GlobalGameSettingsGameData.Instance.GuardSearchRadius;
                    distToCheck = GlobalGameSettingsGameData.Instance.MinGuardDistanceFromCombat;
                    break;
                default:
                    radius = 0f;
                    distToCheck = 0f;
                    break;
            }

            GUIHelper.DrawTargetingConeOuter(transform.position, transform.forward, 1f, radius,
                360f - (2f * GlobalGameSettingsGameData.Instance.MinFleeAngle), Color.white);
            GUIHelper.DrawTargetingConeOuter(transform.position, transform.forward, 1f, radius,
                360f - (2f * GlobalGameSettingsGameData.Instance.MinFleeAngleBackup), Color.white);
            GUIHelper.DrawCircle(transform.position - transform.forward * distToCheck, distToCheck, Color.red);
            GUIHelper.DrawCircle(transform.position - transform.forward * distToCheck, 0.1f, Color.red);

            GUIHelper.DrawCircle(transform.position, s_minCowerDistanceToBeAbleToFlee, Color.white);
            GUIHelper.DrawCircle(transform.position, s_maxCowerDistanceToConsiderFleeing, Color.white);
        }
    }
}
