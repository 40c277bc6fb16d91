/*
 * One step of an AI behaviour, made for one node of the behaviour's chart (its AIStateData, whose
 * component holds the step's settings). The behaviour enters it, updates it each frame (the first
 * update through OnFirstUpdate) and leaves it once the state sets m_isStateFinished. A state
 * reaches its character through Owner and OwnerAI, and the behaviour's parameters through Params.
 */
using UnityEngine;

using Game;

namespace Onyx
{
	public class AIState
	{
		private int m_id;
		private GameObject m_owner;
		private AIController m_ownerAI;
		private AIBehavior m_parentBehavior;

		protected AIParams m_params;
		protected AIStateData m_aiStateData;
		protected bool m_isStateFinished;

		public GameObject Owner
		{
			get { return m_owner; }
		}

		public AIController OwnerAI
		{
			get { return m_ownerAI; }
		}

		public AIParams Params
		{
			get { return m_params; }
		}

		public AIBehavior ParentBehavior
		{
			get { return m_parentBehavior; }
		}

		public AIStateData AIStateData
		{
			get { return m_aiStateData; }
		}

		public bool IsStateFinished
		{
			get { return m_isStateFinished; }
		}

		/// <summary>
		/// The pool ID the AI manager gave this state; 0 for a state that isn't pooled.
		/// </summary>
		public int GetID()
		{
			return m_id;
		}

		public void SetID(int id)
		{
			m_id = id;
		}

		/// <summary>
		/// Ties the state to the behaviour that runs it and the chart node it was made for.
		/// </summary>
		public void Init(AIBehavior parentBehavior, AIStateData aiStateData)
		{
			m_parentBehavior = parentBehavior;
			m_aiStateData = aiStateData;
			m_owner = parentBehavior != null ? parentBehavior.Owner : null;
			m_ownerAI = m_owner != null ? m_owner.GetComponent<AIController>() : null;
			m_params = parentBehavior != null ? parentBehavior.AIParams : null;
			m_isStateFinished = false;
		}

		/// <summary>
		/// Clears the state for reuse.
		/// </summary>
		public virtual void Reset()
		{
			m_owner = null;
			m_ownerAI = null;
			m_parentBehavior = null;
			m_params = null;
			m_aiStateData = null;
			m_isStateFinished = false;
		}

		public virtual void OnEnter()
		{
		}

		public virtual void OnFirstUpdate()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void UpdateWhenPaused()
		{
		}

		public virtual void OnExit()
		{
		}

		/// <summary>
		/// Game time passing while the state runs.
		/// </summary>
		public virtual void OnTimeElapsed(float deltaTime)
		{
		}

		public virtual void OnTurnStart()
		{
		}

		/// <summary>
		/// Asks the state to finish what it is doing so the behaviour can leave it.
		/// </summary>
		public virtual void PrepareForExit()
		{
		}

		public virtual bool IsReadyForExit()
		{
			return true;
		}

		public virtual bool CanBehaviorBeCancelledByUser()
		{
			return m_parentBehavior == null || m_parentBehavior.AIBehaviorData == null || m_parentBehavior.AIBehaviorData.CanBeCancelledByUser;
		}

		/// <summary>
		/// Whether the character blocks others' paths while in this state.
		/// </summary>
		public virtual bool BlockPathing
		{
			get { return true; }
		}

		public virtual bool IsMoving
		{
			get { return false; }
		}

		/// <summary>
		/// A behaviour this state runs inside itself (a jump during a move), or null.
		/// </summary>
		public virtual AIBehavior SubBehavior
		{
			get { return null; }
		}

		public virtual void PopSubBehavior()
		{
		}

		public virtual float GetDesiredAlpha()
		{
			return 1f;
		}

		public virtual Waypoint GetCurrentWaypoint()
		{
			return null;
		}

		public virtual string GetDebugText()
		{
			return GetType().Name;
		}
	}
}
