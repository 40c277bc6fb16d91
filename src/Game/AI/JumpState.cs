/*
 * Moves the owner in a straight line from the jump's start to its end position while a jump
 * reaction plays. Motion begins only when the animation's jump-start event fires. It then advances
 * at a speed derived from the variation's configured travel time and stops exactly on the end
 * point. A phantom mover holds the landing spot during the jump. OnExit releases it, clears the
 * busy and jumping flags, snaps an interrupted jump to its end and marks the params complete, so a
 * re-entered state finishes at once.
 */
using System;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class JumpState : PlayReactionState
	{		
		private JumpParams m_jumpParams;
		private Vector3 m_start = Vector3.zero;
		private Vector3 m_end = Vector3.zero;
		private Vector3 m_moveDir = Vector3.zero;

		private float m_speed;
		private Quaternion m_facing = Quaternion.identity;
		private bool m_isJumping;
		private bool m_reachedGoal;

		private Transform m_transform;
		private Mover m_mover;
		private AIController m_aiController;
		private GameObject m_phantomMover;
		/// <summary>
		/// Cached delegate, so Subscribe and the Unsubscribe in OnExit refer to the same instance.
		/// </summary>
		private readonly Action<GameObject> m_startJump;
		
		public JumpState()
			: base()
		{
			m_startJump = StartJump;
		}
		
		public override bool BlockPathing
		{
			get { return false; }
		}
		
		public override void Reset()
		{
			base.Reset();

			m_jumpParams = null;
			m_start = Vector3.zero;
			m_end = Vector3.zero;
			m_moveDir = Vector3.zero;
			m_speed = 0.0f;
			m_facing = Quaternion.identity;
			m_isJumping = false;
			m_reachedGoal = false;
			m_transform = null;
			m_mover = null;
			m_aiController = null;
			m_phantomMover = null;
		}

		protected override ReactionType GetReactionType()
		{
			return ReactionType.Jump;
		}

		protected override bool GetPlayOnce()
		{
			return true;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			m_jumpParams = m_params as JumpParams;
			
			// A jump whose params are already complete is not replayed.
			if (m_jumpParams.IsComplete)
			{
				m_isStateFinished = true;
				return;
			}
		}


		public override void OnFirstUpdate()
		{
			m_animController = Owner.GetComponent<AnimationController>();
			m_animController.JumpVariation = m_jumpParams.AnimationVariation;
			
			// Movement waits for this event; until it fires, Update only holds the facing.
			m_animController.OnEventJumpStart.Subscribe(m_startJump);

			base.OnFirstUpdate();

			m_transform = Owner.transform;
			m_mover = Owner.GetComponent<Mover>();
			m_aiController = Owner.GetComponent<AIController>();

			if (m_mover == null || m_animController == null || m_aiController == null)
			{
				m_isStateFinished = true;
				return;
			}

			m_start = m_jumpParams.StartPosition;
			m_end = m_jumpParams.EndPosition;

			Vector3 delta = (m_end - m_start);
			float distance = delta.magnitude;

			float travelTime = 0.0f;

			// Variations outside the JumpTravelTimes list leave the travel time at zero, which
			// makes the jump instant.
			if (m_jumpParams.AnimationVariation >= 0 && m_jumpParams.AnimationVariation < GlobalGameSettingsGameData.Instance.JumpTravelTimes.Count)
			{
				travelTime = GlobalGameSettingsGameData.Instance.JumpTravelTimes [m_jumpParams.AnimationVariation];
			}
			else
			{
				Debug.LogWarning("No jump travel time registered for given jump animation variation");
			}

			// Example: 6 units over 0.5 seconds gives 12 units per second; a zero time gives
			// float.MaxValue, so the first step overshoots and is clamped to the end.
			m_speed = (travelTime > 0.0f) ? distance / travelTime : float.MaxValue;

			m_moveDir = delta.normalized;

			Vector3 trueFacing = m_moveDir;
			// Dropping the vertical part keeps the owner upright when the start and end heights
			// differ.
			trueFacing.y = 0;
			trueFacing.Normalize();
			m_facing = Quaternion.LookRotation(trueFacing);

			m_aiController.IsBusy = true;
			m_mover.IsJumping = true;

			m_phantomMover = Onyx.SingletonBehavior<PathFindingManager>.Instance.PhantomMoverManager.Allocate(m_end, m_mover.Radius);
		}


		public override void Update()
		{
			m_transform.rotation = m_facing;

			if (m_isJumping)
			{
				Vector3 position = m_transform.position + (m_moveDir * m_speed * Time.deltaTime);
				
				// Unnormalized, as the length of a no-travel-time step would overflow to infinity.
				Vector3 dir = m_end - position;

				// A negative dot product means the new position already lies beyond the end point
				// along the jump direction, so it is clamped and the state ends.
				bool goingPastGoal = Vector3.Dot(m_moveDir, dir) < 0.0f;

				if (goingPastGoal)
				{
					position = m_end;
				}
				
				m_transform.position = position;

				if (goingPastGoal)
				{
					m_reachedGoal = true;
					m_isStateFinished = true;
					return;
				}
			}

			base.Update();
		}

		public override void OnExit()
		{
			// An interrupted jump that had started moving is placed on its end point, so the owner
			// is not left mid-air.
			if (!m_jumpParams.IsComplete && !m_reachedGoal && m_isJumping)
			{
				m_transform.position = m_end;
			}
			
			if (m_phantomMover != null)
			{
				Onyx.SingletonBehavior<PathFindingManager>.Instance.PhantomMoverManager.Free(m_phantomMover);
			}
			
			if (m_animController != null)
			{
				m_animController.OnEventJumpStart.Unsubscribe(m_startJump);
			}
			
			if (m_aiController != null)
			{
				m_aiController.IsBusy = false;
			}

			if (m_jumpParams != null)
			{
				m_jumpParams.IsComplete = true;
			}

			if (m_mover)
			{
				m_mover.IsJumping = false;
			}

			base.OnExit();
		}

		private void StartJump(GameObject sender)
		{
			m_isJumping = true;
		}
	}
}
