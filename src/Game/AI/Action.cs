/*
 * Base class for queued AI orders. It holds an owner, either a target object or a fixed target
 * position, the AIController and Faction components read from both, completion flags, and the
 * decision-tree node that produced it. Reset restores defaults. One of the public Init overloads
 * then sets the owner and target, and SetAISource may be called afterwards. Subclasses override
 * the protected Init, IsValid, IsReady, Attack and the movement queries to supply type-specific
 * rules. When a target object is set it takes precedence over the stored position.
 */
using Game;
using Game.GameData;
using System;
using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// Class that holds order data that gets queued up.
	/// Not a data object at the moment, but could be one
	/// in the future.
	/// </summary>
	public class Action
	{
		public enum ActionType
		{
			None,
			Attack,
			AttackDestructible,
			Cast,
			ConsumeItem,
			UseObject,
			UseWaypoint,
			Grapple,
			SwitchWeaponSet
		}

		/// <summary>
		/// Whether the action has been completed successfully
		/// </summary>
		public bool IsActionFinished
		{
			get
			{
				return m_isActionComplete;
			}

			set
			{
				m_isActionComplete = value;
			}
		}

		public bool	IsMidAction
		{
			get
			{
				return m_isMidAction;
			}

			set
			{
				m_isMidAction = value;
			}
		}

		public int NodeID
		{
			get { return m_nodeID; }
		}

		public Guid DecisionTreeID
		{
			get { return m_decisionTreeID; }
		}

		public bool IsForced
		{
			get { return m_isForced; }
		}

		public AllowedMovementToTargetType AllowedMovementType
		{
			get { return m_allowedMovementType; }
		}

		public virtual GenericAbility Ability
		{
			get
			{
				return null;
			}
		}

		public virtual bool ShouldForceTarget
		{
			get
			{
				return true;
			}
		}

		public virtual bool RequiresLOS
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Compares owner, target, cached components, factions, completion flags and decision-tree
		/// source. The stored position is compared only when there is no target object, because an
		/// object target's position is read live from the object. IsForced, movement type and the
		/// invalidated flag are not compared.
		/// </summary>
		public virtual bool Equals(Action other)
		{
			if(m_owner != other.m_owner)
				return false;

			if(m_target != other.m_target)
				return false;

			if(m_target == null && m_targetPosition != other.m_targetPosition)
				return false;

			if(m_ownerAIController != other.m_ownerAIController)
				return false;

			if(m_targetAIController != other.m_targetAIController)
				return false;

			if(m_ownerFaction != other.m_ownerFaction)
				return false;

			if(m_targetFaction != other.m_targetFaction)
				return false;

			if(m_isActionComplete != other.m_isActionComplete)
				return false;

			if(m_isMidAction != other.m_isMidAction)
				return false;

			if(m_decisionTreeID != other.m_decisionTreeID)
				return false;

			if(m_nodeID != other.m_nodeID)
				return false;

			return true;
		}

		/// <summary>
		/// After Reset an action counts as forced with node -1 and an empty tree ID until
		/// SetAISource changes them.
		/// </summary>
		public virtual void Reset()
		{
			m_owner = null;
			m_target = null;
			m_targetPosition = Vector3.zero;
			m_ownerFaction = null;
			m_targetFaction = null;
			m_ownerAIController = null;
			m_targetAIController = null;
			m_isActionComplete = false;
			m_isMidAction = false;
			m_nodeID = -1;
			m_decisionTreeID = Guid.Empty;
			m_isForced = true;
			m_allowedMovementType = AllowedMovementToTargetType.BreakEngagement;
			m_invalidated = false;
		}

		/// <summary>
		/// The owner is assigned before SetTarget and the protected Init, because Init reads
		/// components from m_owner. SetTarget calls GetComponent on the target, so the target must
		/// be non-null.
		/// </summary>
		public void Init(GameObject owner, GameObject target)
		{
			m_owner = owner;
			SetTarget(target);

			Init();
		}

		public void Init(GameObject owner, Vector3 targetPos)
		{
			m_owner = owner;
			SetTargetPosition(targetPos);

			Init();
		}

		/// <summary>
		/// Subclass overrides call this first, because they rely on m_ownerAIController being
		/// filled in.
		/// </summary>
		protected virtual void Init()
		{
			m_ownerAIController = m_owner.GetComponent<AIController>();
			m_ownerFaction = m_owner.GetComponent<Faction>();

			// Initialize as not complete.
			m_isActionComplete = false;
			m_isMidAction = false;
		}

		/// <summary>
		/// Marks the action as coming from a decision tree, which clears the forced flag set by
		/// Reset.
		/// </summary>
		public void SetAISource(Guid decisionTreeID, int nodeID, AllowedMovementToTargetType allowedMovementType)
		{
			m_nodeID = nodeID;
			m_decisionTreeID = decisionTreeID;
			m_isForced = false;
			m_allowedMovementType = allowedMovementType;
		}

		/// <summary>
		/// Retrieves the attack this action would use. This should remain consistent over the lifetime of the action.
		/// Needs to take into account the desired target (e.g., do we want to melee or what).
		/// </summary>
		public virtual AttackBase Attack
		{
			get { return null; }
		}

		public virtual AttackBase SecondaryAttack
		{
			get { return null; }
		}

		public virtual ActionType GetActionType()
		{
			return ActionType.None;
		}

		/// <summary>
		/// The target's AIController and Faction are re-read here, so they always match the current
		/// target. With propagateToAttack the object is also pushed to the attack returned by
		/// Attack.
		/// </summary>
		public void SetTarget(GameObject target, bool propagateToAttack = false)
		{
			m_target = target;
			m_targetAIController = m_target.GetComponent<AIController>();
			m_targetFaction = m_target.GetComponent<Faction>();

			if(propagateToAttack && Attack != null)
				Attack.TargetObject = target;
		}

		public GameObject GetTarget()
		{
			return m_target;
		}

		/// <summary>
		/// Clearing the target object and its components makes GetTargetPosition return the stored
		/// position.
		/// </summary>
		public void SetTargetPosition(Vector3 targetPos, bool propagateToAttack = false)
		{
			m_target = null;
			m_targetAIController = null;
			m_targetFaction = null;
			m_targetPosition = targetPos;

			if(propagateToAttack && Attack != null)
				Attack.TargetLocation = targetPos;
		}

		/// <summary>
		/// For an object target this is the object's current transform position, so it follows the
		/// target as it moves.
		/// </summary>
		public virtual Vector3 GetTargetPosition()
		{
			if(m_target != null)
				return m_target.transform.position;
			else
				return m_targetPosition;
		}

		/// <summary>
		/// The flag stays set until Reset; base IsValid returns false from then on.
		/// </summary>
		public void Invalidate()
		{
			m_invalidated = true;
		}

		public virtual bool IsValid()
		{
			return !m_invalidated;
		}

		public virtual bool IsReady()
		{
			return false;
		}

		public virtual bool IsHostileAction()
		{
			return false;
		}

		/// <summary>
		/// Default stop distance of 0.1; attack-based subclasses ask the owner's AIController
		/// instead.
		/// </summary>
		public virtual float GetArrivalDistance()
		{
			return 0.1f;
		}

		public virtual bool GetAsCloseAsPossibleToTarget()
		{
			return true;
		}

		public virtual string GetDebugName()
		{
			return "None";
		}

		public virtual string GetDebugText()
		{
			if(m_target != null)
				return "Target - " + m_target.name;
			return "TargetPosition - " + Onyx.Math.ToVector2(m_targetPosition).ToString();
		}

		/// <summary>
		/// Returns true only when the target has an AIController, the owner's faction is hostile to
		/// it, the relationship ignoring overrides is not Hostile, and the owner has no
		/// PartyMember. m_ownerAIController must be non-null here.
		/// </summary>
		public virtual bool	GetShouldShoutToAlliesIntermittently()
		{
			if(m_targetAIController != null && m_ownerAIController.Faction.IsHostile(m_targetAIController.Faction))
			{
				bool isMyFactionOveride = m_ownerAIController.Faction.GetRelationshipIgnoringOverride(m_targetAIController.Faction) == Relationship.Hostile;
				bool isPartyMember = m_ownerAIController.PartyMember != null;
				if(!isMyFactionOveride && !isPartyMember)
					return true;
			}

			return false;
		}

		protected GameObject m_owner;
		/// <summary>
		/// Null when the action was initialised with a position instead of an object.
		/// </summary>
		protected GameObject m_target;
		protected Vector3 m_targetPosition;
		protected AIController m_ownerAIController;
		protected AIController m_targetAIController;
		protected Faction m_ownerFaction;
		protected Faction m_targetFaction;
		protected bool m_isActionComplete;
		protected bool m_isMidAction;
		protected Guid m_decisionTreeID;
		protected int m_nodeID;
		protected bool m_isForced;
		protected AllowedMovementToTargetType m_allowedMovementType;
		/// <summary>
		/// Private, so subclasses reach it only through Invalidate and base.IsValid.
		/// </summary>
		private bool m_invalidated;
	}
}
