/*
 * Tracks an AI walking a chain of waypoints linked through NextWaypoint, with its decision-tree
 * node and GUID, an on-destination flag and a pop-when-complete flag. Setting CurrentWaypoint also
 * passes that waypoint's object to SetTargetObject, so the target moves along as the patrol
 * advances.
 */
using Onyx;
using UnityEngine;

public class PatrolParams : AIGameObjectRadiusParams
{
	private int m_nodeID = -1;
	private System.Guid m_decisionTreeGuid = System.Guid.Empty;
	private bool m_isOnDestination;
	private Waypoint m_currentWaypoint;
	private bool m_shouldPopWhenComplete;

	public PatrolParams()
	{
		m_isOnDestination = false;
		m_currentWaypoint = null;
		m_nodeID = -1;
		m_decisionTreeGuid = System.Guid.Empty;
		m_shouldPopWhenComplete = false;
	}

	public Waypoint CurrentWaypoint
	{
		get {
			return m_currentWaypoint;
		}
		// A null waypoint is stored but leaves the previous target object in place.
		set {
			m_currentWaypoint = value;

			if(m_currentWaypoint != null) {
				SetTargetObject(m_currentWaypoint.gameObject);
			}
		}
	}

	public bool IsOnDestination
	{
		get { return m_isOnDestination; }
		set { m_isOnDestination = value; }
	}

	public int NodeID
	{
		get { return m_nodeID; }
		set { m_nodeID = value; }
	}

	public System.Guid DecisionTreeID
	{
		get { return m_decisionTreeGuid; }
		set { m_decisionTreeGuid = value; }
	}

	public bool ShouldPopWhenComplete
	{
		get { return m_shouldPopWhenComplete; }
		set { m_shouldPopWhenComplete = value; }
	}

	/// <summary>
	/// Stays on the current waypoint at the end of the chain or when none is set, so callers can
	/// check HasNextWaypoint to detect the end.
	/// </summary>
	public void MoveToNextWaypoint()
	{
		if(CurrentWaypoint == null) {
			return;
		}

		if(CurrentWaypoint.NextWaypoint) {
			CurrentWaypoint = CurrentWaypoint.NextWaypoint;
		}
	}

	public bool HasNextWaypoint()
	{
		if(CurrentWaypoint == null) {
			return false;
		}

		return (CurrentWaypoint.NextWaypoint != null);
	}

	public override void Reset()
	{
		base.Reset();

		m_isOnDestination = false;
		m_currentWaypoint = null;
		m_nodeID = -1;
		m_decisionTreeGuid = System.Guid.Empty;
		m_shouldPopWhenComplete = false;
	}

	/// <summary>
	/// In combat only while a decision-tree node is assigned.
	/// </summary>
	public override bool InCombat
	{
		get { return (m_nodeID != -1); }
	}
}
