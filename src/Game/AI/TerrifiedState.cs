using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game.AI
{
	// The pawn is terrified and will stop physical actions.
	public class TerrifiedState : AIState
	{
		private float m_waitTimer = 0.0f;
		private float m_waitTime = 0.0f;
		private AnimationController m_animationController = null;
		
		private const float m_minWaitTime = 3.0f;
		private const float m_maxWaitTime = 5.0f;
		
		public TerrifiedState()
		{
		}
		
		public override void Reset()
		{
			m_animationController = null;
			m_waitTimer = 0.0f;
			m_waitTime = 0.0f;
			base.Reset();
		}
		
		public override void OnFirstUpdate()
		{
			m_animationController = Owner.GetComponent<AnimationController>();
			m_animationController.ClearCurrentAnimation();
			m_animationController.SetStatusEffect( StatusEffectAnimType.Fear );

			if ( TacticalModeManager.Instance.WhoseTurn == OwnerAI )
			{
				// Fearful pawn whose turn it is will just pass turn without feeling the terror.
				// Still want a brief duration for raising menu events when resuming and whatnot.
				m_isStateFinished = true;
			}
			else
			{
				m_waitTime = UnityEngine.Random.Range( m_minWaitTime, m_maxWaitTime );
				m_waitTimer = m_waitTime;
			}
			
			base.OnFirstUpdate();
		}
		
		public override void OnTurnStart()
		{
			// Raise menu events before changing states.
			base.OnTurnStart();
			
			// Don't want to stay feared! Let the fearful Pawn go when their turn comes around.
			m_isStateFinished = true;
		}
		
		public override void OnTimeElapsed( float deltaTime )
		{
			base.OnTimeElapsed( deltaTime );
			
			m_waitTimer -= deltaTime;
			
			if ( m_waitTimer <= 0.0f )
			{
				// Brief delay is over, come to.
				m_isStateFinished = true;
			}
		}
		
		public override void OnExit()
		{
			if ( m_animationController != null )
			{
				m_animationController.SetStatusEffect( StatusEffectAnimType.None );
			}
			
			base.OnExit();
		}
	}
}
