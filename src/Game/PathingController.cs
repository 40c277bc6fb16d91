/*
 * Drives a Mover toward either a fixed destination or a moving target, as described by
 * PathingParams. Init picks walk or run speed, snaps the destination onto the nav mesh and can
 * request the first path. Update then re-paths when a followed target has moved enough, tries to
 * open doors that block the Mover, and stops it once ReachedDestination reports arrival.
 * m_prevTargetPos, m_prevTargetDistSq and m_targetCheckTimer carry state between Update calls, and
 * Init must run before UpdateStealth or SetMovementType, which use m_mover without a null check.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Game
{
  public class PathingController
  {
    public Mover Mover { get { return m_mover; } }
    /// <summary>
    /// Unbinds the controller so the instance can be reused; until Init runs again, Update returns
    /// at once because m_params and m_mover are null.
    /// </summary>
    public void Reset()
    {
      m_owner = null;
      m_params = null;
      m_mover = null;
      m_prevTargetPos = Vector3.zero;
      m_prevTargetDistSq = 0.0f;
      m_targetCheckTimer = 0.0f;
      m_currentMovementType = GameData.MovementType.Run;
    }

    public void Init(GameObject owner, AI.PathingParams pathParams, bool startPathing = true)
    {
      m_owner = owner;
      m_params = pathParams;

      m_mover = m_owner.GetComponent<Mover>();
      // m_params is already assigned when this early return happens, but Update still does nothing
      // because m_mover stays null.
      if (m_mover == null)
      {
        Debug.LogError("PathingController owner doesn't have a Mover component: " + m_owner.name);
        return;
      }

      m_currentMovementType = m_params.MovementType;
      // Stealth forces walk speed even when the params ask to run, and the speed override is
      // applied only to whichever speed was chosen.
      if (Stealth.IsInStealthMode(m_mover.gameObject, false) || m_params.MovementType == GameData.MovementType.Walk)
      {
        m_mover.UseWalkSpeed();
        if (m_params.OverrideSpeed)
          m_mover.OverrideWalkSpeed(m_params.OverrideSpeedValue);
      }
      else
      {
        m_mover.UseRunSpeed();
        if (m_params.OverrideSpeed)
          m_mover.OverrideRunSpeed(m_params.OverrideSpeedValue);
      }

      Vector3 destination = GetDestination();
      NavMeshHit hit;
      float maxSampleDist = GetMaxSampleDistance();
      // Sampling is skipped when the limit is zero. A fixed destination is snapped in place inside
      // the params, while a followed target's snapped point goes to m_prevTargetPos so the first
      // dirty check in Update compares against it.
      if (maxSampleDist > 0.0f && NavMeshUtility.SamplePosition(destination, out hit, maxSampleDist, m_mover))
      {
        if (m_params.Target == null)
        {
          m_params.Destination = hit.position; // only set this for single destinations
          destination = m_params.Destination;
        }
        else
        {
          m_prevTargetPos = hit.position;
          destination = m_prevTargetPos;
        }
      }

      if (startPathing)
        GeneratePath(destination);
    }

    /// <summary>
    /// Changes speed only when the state actually changes, as tracked by m_currentMovementType, so
    /// overrides are cleared once rather than on every call. Run speed returns only if the params
    /// did not ask to walk, and the Init override is not applied again.
    /// </summary>
    public void UpdateStealth()
    {
      if (Stealth.IsInStealthMode(m_mover.gameObject, false))
      {
        if (m_currentMovementType != GameData.MovementType.Walk)
        {
          m_currentMovementType = GameData.MovementType.Walk;
          m_mover.ClearOverrideRunSpeed();
          m_mover.ClearOverrideWalkSpeed();
          m_mover.UseWalkSpeed();
        }
      }
      else if (m_params.MovementType != GameData.MovementType.Walk && m_currentMovementType != GameData.MovementType.Run)
      {
        m_currentMovementType = GameData.MovementType.Run;
        m_mover.ClearOverrideRunSpeed();
        m_mover.ClearOverrideWalkSpeed();
        m_mover.UseRunSpeed();
      }
    }

    public void Update()
    {
      if (m_params == null || m_mover == null)
        return;

      Vector3 destination = GetDestination();

      // If it's a new location, generate a new path. Make sure to sample the new destination location first.
      if (IsTargetPositionDirty(destination, m_prevTargetPos))
      {
        NavMeshHit hit;
        float maxSampleDist = GetMaxSampleDistance();
        // m_prevTargetPos advances only when GeneratePath succeeds, so a failed attempt is retried
        // on a later dirty check.
        if (NavMeshUtility.SamplePosition(destination, out hit, maxSampleDist, m_mover))
        {
          if (GeneratePath(hit.position))
          {
            m_prevTargetPos = hit.position;
            destination = m_prevTargetPos;
          }
        }
      }

      if (m_mover.Blocked || !m_mover.HasGoal)
      {
        // If the path to our destination is blocked by a door, try opening it.
        if (m_params.OpensBlockingDoors && m_mover.BlockedByDoor != null)
        {
          Door closedDoor = m_mover.BlockedByDoor;

          // The door must be within UseRadius + 2 in 2D, compared squared; for example, UseRadius
          // 1 allows a squared distance up to 9.
          float maxDist = closedDoor.UseRadius + 2.0f;
          if (Onyx.Math.Distance2DSquared(closedDoor.transform.position, m_mover.transform.position) <= maxDist * maxDist)
          {
            if (closedDoor.CurrentState == GameData.OCLState.Closed || 
                (m_params.RecloseBlockingDoors && closedDoor.CurrentState == GameData.OCLState.Locked))
            {
              // The state is captured before Use so that the scheduled close can restore Closed or
              // Locked.
              GameData.OCLState lockState = closedDoor.CurrentState;
              closedDoor.Use(m_owner);
              if (closedDoor.CurrentState == GameData.OCLState.Open)
              {
                // If the blocked NPC is not fighting, we should wait for it to open before trying to pass through.
                if (!m_mover.AIController.IsFighting)
                {
                  Onyx.AIBehavior doorBehavior = AIBehaviorManager.AllocateWaitForBlockingDoorBehavior(closedDoor, Game.GameData.GlobalGameSettingsGameData.Instance.BlockingDoorMaxWaitDuration);
                  m_mover.AIController.BehaviorStack.PushBehavior(doorBehavior);
                }

                // Reclose the door if requested.
                if (m_params.RecloseBlockingDoors)
                {
                  closedDoor.ScheduleAutomaticClose(lockState, Game.GameData.GlobalGameSettingsGameData.Instance.AutomaticDoorCloseTime, m_owner);
                }
              }
            }

            // The block is cleared and a new path requested even if the door did not open. The
            // return below skips the arrival check on any frame with a blocking door, even when it
            // is out of reach.
            m_mover.SetBlockFlag(Mover.BlockFlag.None);
            m_mover.BlockedByDoor = null;

            // Recalculate the path.
            GeneratePath(destination);
          }
          return;
        }
      }

      // If we're close enough to the destination, stop moving.
      if (ReachedDestination())
      {
        // On a partial route, drop the current behavior unless we're an active party member.
        if (m_mover.IsPartialPath() && m_mover.BlockedByDoor == null && !PartyManager.Instance.IsActivePartyMember(m_mover.gameObject))
          m_mover.AIController.BehaviorStack.PopCurrentBehavior();
        m_mover.Stop();
      }
    }

    /// <summary>
    /// Returns true when there is no Mover or when the Mover reports its goal reached. On a partial
    /// path it measures to the last route point, or to the Mover's own position if the route is
    /// empty, which counts as arrived. It can also request a new path as a side effect.
    /// </summary>
    public bool ReachedDestination()
    {
      if (m_mover == null)
        return true;

      // We're close enough if the Mover said it has reached its goal.
      if (m_mover.ReachedGoal)
        return true;

      Vector3 destination = GetDestination();

      if (m_mover.IsPartialPath())
      {
        List<Vector3> path = m_mover.Route;
        if (path.Count > 0)
          destination = m_mover.Route[path.Count - 1];
        else
          destination = m_mover.transform.position;
      }

      // The check is 2D and squared; for example, ArrivalDistance 1.5 accepts any squared distance
      // up to 2.25.
      float distSq = Onyx.Math.Distance2DSquared(destination, m_owner.transform.position);

      float arrivalDist = m_params.ArrivalDistance;

      // When a ship-captain NPC is chasing the world map player, the captain's trigger distance
      // replaces ArrivalDistance.
      if (m_mover.WorldMapAIController != null && m_mover.WorldMapAIController.WorldMapNPC != null && !Onyx.DataReference.IsNullOrEmpty(m_mover.WorldMapAIController.WorldMapNPC.ShipCaptain) && WorldMapPlayer.Instance != null && m_params.Target == WorldMapPlayer.Instance.gameObject)
      {
        arrivalDist = m_mover.WorldMapAIController.WorldMapNPC.ShipCaptain.TriggerDistance;
      }

      // Check distance.

      if (distSq <= arrivalDist * arrivalDist)
      {
        // Check LOS.
        if (m_params.RequiresLOS && !Game.GameUtilities.LineofSight(m_owner.transform.position, destination))
        {
          // We can't see the target.
          return false;
        }
        else
        {
          return true;
        }
      }
      else if (m_mover.ReachedGoal)
      {
        // Clear this flag to generate a new path to chase a target.
        m_mover.ReachedGoal = false;
        GeneratePath(destination);
      }

      return false;
    }

    /// <summary>
    /// Resets the dirty-check timer on every attempt. It follows ForcedPath when one is set, and
    /// resets steering timers only when a path was produced.
    /// </summary>
    private bool GeneratePath(Vector3 destination)
    {
      m_targetCheckTimer = 0.0f;
      bool result;
      if (m_params.ForcedPath != null)
        result = m_mover.FollowPath(m_params.ForcedPath, destination, m_params.ArrivalDistance);
      else
        result = m_mover.PathToDestination(destination, m_params.ArrivalDistance, false);

      if (result)
        m_mover.ResetSteeringTimers();

      return result;
    }

    /// <summary>
    /// A set Target always takes priority over Destination.
    /// </summary>
    public Vector3 GetDestination()
    {
      if (m_params.Target == null)
        return m_params.Destination;
      return m_params.Target.transform.position;
    }

    public GameData.MovementType GetMovementType()
    {
      return m_currentMovementType;
    }

    /// <summary>
    /// Unlike UpdateStealth, this does not clear speed overrides.
    /// </summary>
    public void SetMovementType(GameData.MovementType movementType)
    {
      m_currentMovementType = movementType;
      if (movementType == GameData.MovementType.Walk)
        m_mover.UseWalkSpeed();
      else
        m_mover.UseRunSpeed();
    }

    /// <summary>
    /// Picks the larger of the waypoint allowance and twice the arrival distance; for example,
    /// ArrivalDistance 1 gives 2, while a waypoint with ArrivalDistance 0.1 gives 0.3.
    /// </summary>
    private float GetMaxSampleDistance()
    {
      float extra = m_params.IsTargetWaypoint ? SampleDistanceWaypoint : 0.0f;
      return Mathf.Max(extra, m_params.ArrivalDistance * ArrivalDistanceScalar);
    }

    /// <summary>
    /// Only followed, non-waypoint targets count, and only while no door blocks the way. The target
    /// must have moved more than 0.1 units (0.01 squared) in 2D from the last path point. Then it
    /// is dirty if 0.25 s have built up since the last path, if the target is nearer the Mover than
    /// at the previous check, or if it moved more than 60° away from the Mover-to-target direction
    /// (dot &lt; 0.5); a sideways move gives dot 0.
    /// </summary>
    private bool IsTargetPositionDirty(Vector3 newPos, Vector3 prevPos)
    {
      if (m_params.Target == null || m_params.IsTargetWaypoint || m_mover.BlockedByDoor)
        return false;

      // Don't generate a new path every frame.
      m_targetCheckTimer = m_targetCheckTimer + Time.deltaTime;

      Vector2 dir = Onyx.Math.Subtract2D(newPos, prevPos); ;
      float sqrMag = dir.sqrMagnitude;
      dir.Normalize();

      if (sqrMag > 0.01f)
      {
        Vector2 dirFromMover = Onyx.Math.Subtract2D(newPos, m_mover.transform.position);
        float distSq = dirFromMover.sqrMagnitude;
        dirFromMover.Normalize();

        float prevDistSq = m_prevTargetDistSq;
        // Updated only when the target has moved enough, so the "got closer" test compares against
        // the last significant move.
        m_prevTargetDistSq = distSq;

        if (m_targetCheckTimer > TargetCheckTime || distSq < prevDistSq || Vector2.Dot(dir, dirFromMover) < 0.5f)
          return true;
      }
      return false;
    }

    private GameObject m_owner;
    private AI.PathingParams m_params;
    private Mover m_mover;
    /// <summary>
    /// The nav-mesh-snapped position of the target when a path to it was last made.
    /// </summary>
    private Vector3 m_prevTargetPos;
    private float m_prevTargetDistSq;
    private float m_targetCheckTimer;
    private GameData.MovementType m_currentMovementType = GameData.MovementType.Run;

    private const float AdjacentDistance = 0.1f;
    private const float ArrivalDistanceScalar = 2.0f;
    private const float SampleDistanceWaypoint = 0.3f;
    /// <summary>
    /// Seconds of built-up time after which any significant target move triggers a new path.
    /// </summary>
    private const float TargetCheckTime = 0.25f;
  }
}
