/*
 * Moves a character along a straight planar line from a start point in a given direction and
 * distance, playing a PushedBack or PulledForward reaction depending on OrientBackwards.
 * OnFirstUpdate checks the move against a navmesh path, trims the end short of occupied space,
 * derives a speed, fixes the facing and reserves the end point with a phantom mover. Update then
 * steps the transform each frame until it arrives, and EndPushBack stops the looping reaction.
 */
using Onyx;
using UnityEngine;
using UnityEngine.AI;
using System.Linq;

namespace Game.AI
{
	public class PushedBackState : PlayReactionState
	{
		private const float MAX_SPEED = 25.0f;
		private const float MAX_TRAVEL_TIME = 0.4f;
		
		// Parameter
		private PushedBackParams m_pushedBackParams = null;
		
		// Data
		private Vector3 m_start = Vector3.zero;
		private Vector3 m_end = Vector3.zero;
		private Vector3 m_moveDir = Vector3.zero;
		private float m_speed = 0.0f;
		private Quaternion m_facing = Quaternion.identity;
		private bool m_isComplete = false;
		private Transform m_transform = null;
		private Mover m_mover = null;
		private AIController m_aiController = null;
		
		private GameObject m_phantomMover = null;
		
		public PushedBackState()
		{
		}
		
		public override bool BlockPathing
		{
			get
			{
				return false;
			}
		}
		
		public override void Reset ()
		{
			base.Reset ();
			
			m_pushedBackParams = null;
			
			m_start = Vector3.zero;
			m_end = Vector3.zero;
			m_moveDir = Vector3.zero;
			m_speed = 0.0f;
			m_facing = Quaternion.identity;
			m_isComplete = false;
			m_transform = null;
			m_mover = null;
			m_aiController = null;
			m_phantomMover = null;
		}
		
		protected override Game.GameData.ReactionType GetReactionType()
		{
			if (m_pushedBackParams.OrientBackwards)
			{
				return Game.GameData.ReactionType.PushedBack;
			}
			else
			{
				return Game.GameData.ReactionType.PulledForward;
			}
		}
		
		protected override bool GetPlayOnce()
		{
			return m_isComplete;
		}
		
		public override void OnFirstUpdate()
		{
			// Assigned before the base call because GetReactionType dereferences this field.
			m_pushedBackParams = m_params as PushedBackParams;
			
			base.OnFirstUpdate();
			
			m_transform = Owner.transform;
			m_mover = Owner.GetComponent<Mover>();
			m_aiController = Owner.GetComponent<AIController>();
			
			if ( m_mover == null || ( m_animController == null ))
			{
				m_isStateFinished = true;
				return;
			}
			
			m_start = m_pushedBackParams.StartPosition;
			m_end = m_start + ( m_pushedBackParams.Direction * m_pushedBackParams.Distance );

			NavMeshPath path = NavMeshUtility.PreallocatedNavMeshPath;
			// The push is accepted only when the navmesh gives a complete path; a partial or
			// failed path ends the state without moving.
			if( m_mover.NavMeshCalculatePath( m_start, m_end, path ) && ( path.status == NavMeshPathStatus.PathComplete ))
			{
				float distance = 0;
				Vector3[] corners = NavMeshUtility.s_corners;
				int cornersCount = path.GetCornersNonAlloc( corners );
				for( int i = 0; i < cornersCount-1; i++ )
				{
					// Measure path based on XZ distance to get closer to "gameplay" distance.
					distance += Math.Distance2D( corners[i], corners[i+1] );
				}
		
				// Measured navmesh paths that are too long from the line of intended travel are invalid.
				if( distance > m_pushedBackParams.Distance + 1.0 )
				{
					// Example: a Distance of 3 with a measured path of 4.5 exceeds 4, so the push
					// is dropped.
					m_end = m_start;
					m_isStateFinished = true;
					return;
				}
			}
			else
			{
				m_end = m_start;
				m_isStateFinished = true;
				return;
			}
			
			// Adjust end target to be just before unoccupied cell, if occupied cell is further along.
			m_end = NavMeshUtility.GetFarthestUnoccupiedPositionAlongPath( m_start, m_end, 0.05f, m_mover );
			
			Vector2 moveInfo = Math.Subtract2D( m_end, m_start );
			float moveDistance = moveInfo.magnitude;
			
			m_speed = m_pushedBackParams.Speed;
			// Example: 4 units at Speed 5 would take 0.8 s, over 0.4, so speed becomes 10; 12
			// units at Speed 5 gives 30, which is then clamped to 25 and takes 0.48 s. A Speed of
			// zero gives an infinite ratio and also takes this branch.
			if ( moveDistance / m_speed > MAX_TRAVEL_TIME )
			{
				// Don't let it go too slowly, cap travel time.
				m_speed = moveDistance / MAX_TRAVEL_TIME;
			}
			
			// For now, set a max speed to keep it sane.
			m_speed = Mathf.Min( m_speed, MAX_SPEED );
			
			// Moves of 0.02 units or less end the state, which also avoids normalizing a near-zero
			// offset.
			if ( moveDistance > 0.02f ) //Must be a decently large if.
			{
				m_moveDir = Math.ToVector3( moveInfo.normalized );
			}
			else
			{
				m_end = m_start;
				m_isStateFinished = true;
				return;
			}
			
			// If orientation is locked, set the facing now.
			if ( m_pushedBackParams.LockOrientation )
			{
				Vector3 facingDir;
				if ( m_pushedBackParams.OrientBackwards )
				{
					facingDir = -m_moveDir;
				}
				else
				{
					facingDir = m_moveDir;
				}
				// Update reapplies this rotation every frame, so the character holds this facing
				// for the whole push.
				m_facing = Quaternion.LookRotation( facingDir );
			}
			else
			{
				m_facing = Owner.transform.rotation;
			}
			
			// Reserves the end point at the mover's radius; OnExit frees it, and skips the free
			// when an early return left it null.
			m_phantomMover = PathFindingManager.Instance.PhantomMoverManager.Allocate( m_end, m_mover.Radius );
		}
		
		public override void Update()
		{
			if( !m_isComplete )
			{
				// face proper direction
				m_transform.rotation = m_facing;
				
				// move toward target
				Vector3 nextPos = m_transform.position + ( m_moveDir * m_speed * Time.deltaTime );
				
				Vector3 adjustedDirection = ( m_end - nextPos ).normalized;
				adjustedDirection.Normalize();
				
				// Once the step reaches or overshoots m_end, the direction to m_end no longer
				// points along m_moveDir, so the dot product drops to zero or below and the
				// position snaps to m_end.
				bool pastTarget = Vector3.Dot( m_moveDir, adjustedDirection ) <= float.Epsilon;
				if ( pastTarget )
				{
					nextPos = m_end;
				}
					
				m_transform.position = nextPos;
				
				m_mover.MoveToGround();
				
				if ( pastTarget )
				{
					EndPushBack();
					return;
				}
			}
			
			base.Update();
		}
		
		/// <summary>
		/// Stops looping and sets m_isComplete, which also makes GetPlayOnce true; if the queued
		/// behavior is KnockedDown, the prone knock-back trigger plays and the state ends at once.
		/// </summary>
		private void EndPushBack()
		{
			m_animController.Loop = false;
			m_isComplete = true;
			if( ( m_aiController.BehaviorStack.QueuedBehavior != null ) &&
				( m_aiController.BehaviorStack.QueuedBehavior.AIBehaviorData.Component as Game.GameData.AIBehaviorDataComponent ).BehaviorType == Game.GameData.AIBehaviorType.KnockedDown )
			{
				m_animController.PlayTrigger( AnimationController.AnimationTrigger.KnockBackProne );
				m_isStateFinished = true;
			}
		}
		
		public override void OnExit()
		{
			if( m_phantomMover != null )
			{
				PathFindingManager.Instance.PhantomMoverManager.Free( m_phantomMover );
			}
			base.OnExit();
		}
	}
}
