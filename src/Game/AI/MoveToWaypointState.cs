/*
 * Walks or runs the owner to the Waypoint named by its parent behavior's target, reserving the
 * waypoint for the trip and clearing the reservation on exit. The movement type comes from the
 * waypoint, with stealth mapped to walking plus the sneaking animation. Line of sight and the
 * destination circle are never used. Without a waypoint the state ends immediately, and the base
 * entry and exit are skipped.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
	// Used for things like ambients which need to go to specific places outside of the main default logic.
	public class MoveToWaypointState : MoveState
	{
		private Waypoint m_waypoint;
		private AnimationController m_animationController;
		/// <summary>
		/// Records whether MoveState.OnEnter ran, so OnExit calls the base exit only when the Mover
		/// setup exists.
		/// </summary>
		private bool m_baseEntered;

		public MoveToWaypointState() : base()
		{	
		}

		protected override MovementType GetMovementType()
		{
			if (m_waypoint != null)
			{
				switch (m_waypoint.MoveType)
				{
					case Waypoint.MovementType.Walk: return MovementType.Walk;
					case Waypoint.MovementType.Run: return MovementType.Run;
					// Stealth moves at walking speed; the sneaking look comes from SetSneaking in
					// OnFirstUpdate.
					case Waypoint.MovementType.Stealth: return MovementType.Walk;
				}
			}
			
			// Any unmatched waypoint type, or no waypoint at all, walks.
			return MovementType.Walk;
		}

		protected override bool GetRequiresLOS()
		{
			return false;
		}

		protected override bool GetShowDestinationCircle()
		{
			return false;
		}

		public override void Reset()
		{
			base.Reset();
			
			m_waypoint = null;
		}

		public override void OnEnter()
		{
			GameObject target = ParentBehavior.AIParams.GetTargetObject();
			
			if (target != null)
			{
				m_waypoint = target.GetComponent<Waypoint>();
			}

			if (m_waypoint == null)
			{
				m_isStateFinished = true;
				m_baseEntered = false;
				return;
			}

			m_animationController = Owner.GetComponent<AnimationController>();
			
			m_waypoint.Reserve();

			m_baseEntered = true;
			base.OnEnter();
		}

		public override void OnFirstUpdate()
		{
			base.OnFirstUpdate();
			
			if (m_animationController != null && m_waypoint.MoveType == Waypoint.MovementType.Stealth)
			{
				m_animationController.SetSneaking(true);
			}
		}

		public override void OnExit()
		{
			if (m_baseEntered)
			{
				base.OnExit();
			}
			
			if (m_waypoint == null)
			{
				return;
			}
			
			if (m_animationController != null && m_waypoint.MoveType == Waypoint.MovementType.Stealth)
			{
				m_animationController.SetSneaking(false);
			}
			
			m_waypoint.ClearReservation();
		}
	}
}
