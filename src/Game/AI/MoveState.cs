/*
 * Moves the owner toward the position or target in its params, with settings from IMoveParams or,
 * when those are absent, from the state's AIMoveComponent. Entry configures the Mover and
 * PathingController and ends the state at once if the destination is already reached. Update then
 * drives pathing until arrival, retargeting to a nearby free spot when a partial path ends close
 * by. When the Mover reports a jump, a jump sub-behavior takes over; popping it resets the state
 * and reruns the entry setup toward the same params. Running out of tactical movement stops the
 * Mover and can pass the turn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;
using Game.TacticalMode;
using Game.UI;

namespace Game.AI
{
	public class MoveState : AIState
	{
		private AIMoveComponent m_moveComponent;
		/// <summary>
		/// Null when the params are not IMoveParams; m_moveComponent is used instead.
		/// </summary>
		private IMoveParams m_moveParams;
		protected Mover m_mover;

		private PathingParams m_pathingParams = new PathingParams();
		private PathingController m_pathingController = new PathingController();

		private bool m_isBlocked;

		private AIBehavior m_aiSubBehavior;
		
		/// <summary>
		/// Cached delegate, so the same instance is subscribed on entry and unsubscribed on exit or
		/// at the end of a jump.
		/// </summary>
		private readonly Action<Vector3, Vector3> m_beginJump;
		
		public MoveState()
			: base()
		{
			m_beginJump = BeginJump;
		}

		public override AIBehavior SubBehavior
		{
			get { return m_aiSubBehavior; }
		}
		
		public override bool IsMoving
		{
			get { return true; }
		}

		public bool CanMove
		{
			// A frozen mover cannot move even with movement left.
			get { return (!m_mover.Frozen && HasMovementAvailable); }
		}

		protected virtual bool AutoPassTurnWhenOutOfMovement
		{
			get { return true; }
		}
		
		protected bool HasMovementAvailable
		{
			// Outside tactical combat this is true whenever there is an owner AI; inside it, the
			// owner also needs AvailableMovement above zero.
			get { return (OwnerAI != null && (!TacticalModeManager.IsInTacticalCombat(OwnerAI) || OwnerAI.AvailableMovement > 0)); }
		}

		public override void Reset()
		{
			base.Reset();

			ResetMoveState();
		}

		private void ResetMoveState()
		{
			m_moveComponent = null;
			m_moveParams = null;
			m_mover = null;
			m_pathingParams.Reset();
			m_pathingController.Reset();
			m_isBlocked = false;
			m_aiSubBehavior = null;
		}

		protected virtual MovementType GetMovementType()
		{
			if (m_moveParams != null)
			{
				return m_moveParams.GetMovementType();
			}
			
			return m_moveComponent.MovementType;
		}

		protected virtual bool GetRequiresLOS()
		{
			if (m_moveParams != null)
			{
				return m_moveParams.GetRequiresLOS();
			}
			
			return m_moveComponent.RequiresLOS;
		}
		
		protected virtual bool GetShowDestinationCircle()
		{
			if (m_moveParams != null)
			{
				return m_moveParams.GetShowDestinationCircle();
			}
			
			return m_moveComponent.ShowDestinationCircle;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();

			OnEnterMoveState();
		}
		
		private void OnEnterMoveState()
		{
			m_moveParams = m_params as IMoveParams;
			
			if (m_moveParams == null)
			{
				// Only read when the params carry no move settings, so the Get methods fall back
				// to it.
				m_moveComponent = m_aiStateData.Component as AIMoveComponent;	
			}

			m_mover = Owner.GetComponent<Mover>();
			m_mover.ClearForcedTurnDirection();
			m_mover.ReachedGoal = false;
			m_mover.OnJump.Subscribe(m_beginJump);
			m_mover.WillStopAtGoal = true;
			m_mover.TargetWaypoint = null;

			m_pathingParams.Destination = m_params.GetPosition();
			m_pathingParams.ForcedPath = m_moveParams != null ? m_moveParams.GetForcedPath() : null;
			m_pathingParams.Target = m_params.GetTargetObject();
			m_pathingParams.ArrivalDistance = m_params.GetRadius();
			m_pathingParams.MovementType = GetMovementType();
			m_pathingParams.RequiresLOS = GetRequiresLOS();

			if (m_pathingParams.Target != null)
			{
				// A waypoint target makes the mover stop at the goal unless it is an instant nav
				// point, in which case the owner keeps going through it.
				Waypoint waypointTarget = m_pathingParams.Target.GetComponentUnlikely<Waypoint>();
				
				if (waypointTarget != null)
				{
					m_pathingParams.IsTargetWaypoint = true;

					m_mover.TargetWaypoint = m_pathingParams.Target;
					
					if (waypointTarget.IsInstantNavPoint)
					{
						m_mover.WillStopAtGoal = false;
					}
				}
			}

			PartyMember partyMember = Owner.GetComponentUnlikely<PartyMember>();
			
			if (partyMember != null)
			{
				// Party members never open or re-close blocking doors; other characters open them
				// and re-close them only when not fighting.
				m_pathingParams.OpensBlockingDoors = false;
				m_pathingParams.RecloseBlockingDoors = false;

				// Keeps a running group of selected party members together out of combat: with
				// desired speeds of 4, 3.5 and 5, all three use 3.5.
				if (!GameState.InCombat && PartyManager.Instance.IsSelectedPartyMember(partyMember) && m_pathingParams.MovementType == MovementType.Run)
				{
					List<PartyMember> selectedPartyMembers = PartyManager.Instance.GetSelectedPartyMembers();
					if (selectedPartyMembers.Count > 1)
					{
						float slowestSelectedPartyMemberSpeed = float.MaxValue;
						for (int i = 0; i < selectedPartyMembers.Count; ++i)
						{
							PartyMember selectedPartyMember = selectedPartyMembers[i];
							float selectedPartyMemberSpeed = selectedPartyMember.AIController.Mover.DesiredSpeed;
							if (selectedPartyMemberSpeed < slowestSelectedPartyMemberSpeed)
							{
								slowestSelectedPartyMemberSpeed = selectedPartyMemberSpeed;
							}
						}
						m_pathingParams.OverrideSpeed = true;
						m_pathingParams.OverrideSpeedValue = slowestSelectedPartyMemberSpeed;
					}
				}
			}
			else
			{
				m_pathingParams.OpensBlockingDoors = true;
				AIController ai = Owner.GetComponent<AIController>();
				m_pathingParams.RecloseBlockingDoors = !ai.IsFighting;
			}

			m_mover.enabled = true;
			m_pathingController.Init(Owner, m_pathingParams);
			
			// Already at the destination: the mover is switched back off and the state ends
			// without touching animations.
			if (m_pathingController.ReachedDestination())
			{
				m_mover.enabled = false;
				m_isStateFinished = true;
				return;
			}

			AnimationController animationController = Owner.GetComponent<AnimationController>();
			
			if (animationController != null)
			{
				animationController.ClearInterrupt();
				animationController.ClearCurrentAnimation();
			}

			// If the path is partial and its last point lies within ArrivalDistance in 2D, the
			// mover cannot get closer, so the state ends and stops. The squares are compared, so a
			// distance of 0.5 is tested as 0.25.
			if ((m_mover.IsPartialPath() && (Onyx.Math.Distance2DSquared(m_mover.transform.position, m_mover.Route[m_mover.Route.Count - 1]) < m_mover.ArrivalDistance * m_mover.ArrivalDistance)))
			{
				m_isStateFinished = true;
				m_mover.Stop();
			}			
		}

		public override void OnExit()
		{
			base.OnExit();
			
			m_mover.ClearOverrideRunSpeed();
			m_mover.ClearOverrideWalkSpeed();

			AIController ai = Owner.GetComponent<AIController> ();
			// Runs on every exit, including interrupted moves.
			ai.StartHoldTimer ();

			m_mover.WillStopAtGoal = true;

			// Only ever sets Blocked here, never clears it.
			if (m_isBlocked)
			{
				m_mover.Blocked = true;
			}

			m_mover.OnJump.Unsubscribe(m_beginJump);
			
			FreeSubBehavior();

			// The scripted-move callback fires only when the state finished by itself, not when it
			// was exited early.
			if (m_isStateFinished && m_moveParams != null && m_moveParams.HasScriptCallback())
			{
				ScriptEvent scriptEvent = Owner.GetComponent<ScriptEvent>();
				if (scriptEvent)
				{
					scriptEvent.ExecuteScript(ScriptEvent.ScriptEvents.OnScriptedMoveComplete);
				}
			}
		}

		public override void OnTurnStart()
		{
			base.OnTurnStart();

			if (m_aiSubBehavior != null)
			{
				m_aiSubBehavior.OnTurnStart();
			}
		}

		public override void Update()
		{
			base.Update();
			
			// Checked every frame, so spending the last movement mid-path ends the state.
			if (!HasMovementAvailable)
			{
				OutOfMovement();
				return;
			}

			// PassTurnIfNPC runs only when it is the owner's turn and the mover is frozen; if it
			// returns true, the CannotMove effect's name is shown as a warning.
			if (TacticalModeManager.Instance.WhoseTurn == OwnerAI && m_mover.Frozen && OwnerAI.PassTurnIfNPC())
			{
				StatusEffectManager effectManager = Owner.GetComponent<StatusEffectManager>();
				if (effectManager != null)
				{
					StatusEffectInstance effect = effectManager.FindFirstStatusEffectByType(StatusEffectType.CannotMove); 
					if (effect != null)
					{
						UIPopcornTextManager.ShowWarning(effect.GetName(), Owner, 1f);
					}
				}
			}

			if (m_aiSubBehavior != null)
			{
				// While a jump runs, the sub-behavior gets the updates and pathing is paused.
				m_aiSubBehavior.Update(false);
			}
			else
			{
				// A mover that lost its goal while it can still move gets its path rebuilt from
				// the stored params.
				if (!m_mover.HasGoal && CanMove)
				{ 	// we have movement, but no goal?  please pass a new goal and recalc path if necessary
					m_pathingController.Init(Owner, m_pathingParams);
				}

			    m_pathingController.UpdateStealth();
				m_pathingController.Update();
				
				m_mover.enabled = true;
				
				if (m_pathingController.ReachedDestination())
				{
					m_isStateFinished = true;
					return;
				}

				if ((m_mover.IsPartialPath() && (Onyx.Math.Distance2DSquared(m_mover.transform.position, m_mover.Route[m_mover.Route.Count - 1]) < m_mover.ArrivalDistance * m_mover.ArrivalDistance)))
				{
					// Marks the move as blocked for OnExit and retargets to the nearest unoccupied
					// location around the owner, keeping the other pathing params.
					m_isBlocked = true;

					Vector3 nearestDest = NavMeshUtility.NearestUnoccupiedLocation(m_mover.transform.position, 6.0f, m_mover);

					m_pathingParams.Destination = nearestDest;
					m_pathingController.Init(Owner, m_pathingParams);					
				}
			}
		}

		protected void OutOfMovement()
		{
			// The warning shows only before the state has finished, on the owner's turn and for
			// controllable party members; the stop happens regardless.
			if (!m_isStateFinished && TacticalModeManager.Instance.WhoseTurn == OwnerAI && PartyManager.IsControllablePartyMember(OwnerAI))
			{
				UIPopcornTextManager.ShowWarning(GuiStringTable.GetText(5195), Owner, 1f);
			}

			// stop movement
			m_isStateFinished = true;
			m_mover.Stop();
			
			// Subclasses can override this to keep the turn when movement runs out.
			if (AutoPassTurnWhenOutOfMovement)
			{
				OwnerAI.PassTurnIfNPC();
			}
		}

		public override void UpdateWhenPaused()
		{
			base.UpdateWhenPaused();

			if (m_aiSubBehavior != null)
			{
				// Paused updates pass true, while Update passes false.
				m_aiSubBehavior.Update(true);
			}
		}

		public override string GetDebugText()
		{
			string debugText = base.GetDebugText();

			if (m_aiSubBehavior != null)
			{
				debugText += m_aiSubBehavior.GetDebugText();
			}

			return debugText;
		}

		private void BeginJump(Vector3 startPosition, Vector3 endPosition)
		{
			// Replaces any running sub-behavior and disables the Mover, so only the jump moves the
			// owner.
			FreeSubBehavior();
			m_mover.enabled = false;

			m_aiSubBehavior = AIBehaviorManager.AllocateJumpBehavior(startPosition, endPosition, 1);
			m_aiSubBehavior.Init(Owner);
			m_aiSubBehavior.OnEnter();
		}

		private void EndJump()
		{
			FreeSubBehavior();
			
			// Unsubscribed first because OnEnterMoveState subscribes again, which would otherwise
			// register the handler twice.
			m_mover.OnJump.Unsubscribe(m_beginJump);

			ResetMoveState();
			
			// ResetMoveState leaves m_params alone, so pathing restarts from the landing point
			// toward the same destination.
			OnEnterMoveState();
		}

		public override void PopSubBehavior()
		{
			EndJump();
		}

		private void FreeSubBehavior()
		{
			if (m_aiSubBehavior != null)
			{
				m_aiSubBehavior.OnExit();
				
				ResourceManager.AIManager.FreeAIBehavior(m_aiSubBehavior);
				m_aiSubBehavior = null;

				AIController ai = Owner.GetComponent<AIController>();
				// Once the sub-behavior is freed, a queued behavior of higher priority takes over
				// from the current one.
				if (ai.BehaviorStack.QueuedBehavior != null && ai.BehaviorStack.QueuedBehavior.Priority > ai.BehaviorStack.CurrentBehavior.Priority)
				{
					ai.BehaviorStack.PopCurrentBehavior();
				}
			}
		}
	}
}
