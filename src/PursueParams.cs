/*
 * Holds a pursuit: the object to chase, the tether and trigger distances, a decision-tree node and
 * GUID, and a pop-when-complete flag. GetTargetObject returns the chased object. InCombat is true
 * only while NodeID differs from its default of -1.
 */
using Onyx;
using UnityEngine;

public class PursueParams : AIPositionRadiusParams
{
	private int m_nodeID = -1;
	private System.Guid m_decisionTreeGuid = System.Guid.Empty;
	private float m_tetherDistance;
	private float m_triggerDistance;
	private GameObject m_target;
	private bool m_shouldPopWhenComplete;

	public PursueParams()
	{
		m_tetherDistance = 0.0f;
		m_target = null;
		m_nodeID = -1;
		m_decisionTreeGuid = System.Guid.Empty;
		m_shouldPopWhenComplete = false;
	}

	public GameObject Target
	{
		get { return m_target; }
		set { m_target = value; }
	}

	public float TetherDistance
	{
		get { return m_tetherDistance; }
		set { m_tetherDistance = value; }
	}

	public float TriggerDistance
	{
		get { return m_triggerDistance; }
		set { m_triggerDistance = value; }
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

	public override void Reset()
	{
		base.Reset();

		// Trigger distance is cleared here along with the rest, while the constructor leaves it at
		// the field default of zero.
		m_tetherDistance = 0;
		m_triggerDistance = 0;
		m_target = null;
		m_nodeID = -1;
		m_decisionTreeGuid = System.Guid.Empty;
		m_shouldPopWhenComplete = false;
	}

	public override bool InCombat
	{
		get { return (m_nodeID != -1); }
	}

	public override GameObject GetTargetObject()
	{
		return m_target;
	}
}
