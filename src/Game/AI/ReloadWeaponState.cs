using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class ReloadWeaponState : AIState
	{
		private const float MinAnimDuration = 0.2f;
		
		private AttackFirearm m_firearm = null;
		private AIController m_aiController = null;
		private AnimationController m_animController = null;

		private bool m_waitForIdle = false;
		private float m_reloadTime = 0.0f;
		private float m_animTime = 0.0f;
		private bool m_reloadAnimStarted = false;
		
		public ReloadWeaponState()
		{
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_firearm = null;
			m_aiController = null;
			m_animController = null;
			m_waitForIdle = false;
			m_reloadTime = 0.0f;
			m_animTime = 0.0f;
			m_reloadAnimStarted = false;
		}
		
		public override void OnEnter()
		{
			m_aiController = Owner.GetComponent<AIController>();
			
			m_firearm = m_aiController.GetDesiredFirearmAttack();
			if ( m_firearm == null )
			{
				// A valid firearm not found - finish.
				m_isStateFinished = true;
				return;		
			}
			
		}
		
		public override void OnFirstUpdate()
		{
			if ( m_firearm == null )
			{
				return;
			}
			
			m_animController = Owner.GetComponent<AnimationController>();			
			
			// Reload time could exist if we were interrupted.
			if ( m_firearm.RemainingReloadTime > 0.0f )
			{
				m_reloadTime = m_firearm.RemainingReloadTime;
			}
			else
			{
				m_reloadTime = (float) m_firearm.GetReloadTime();
			}

			CharacterStats stats = Owner.GetComponent<CharacterStats>();
			if ( stats != null )
			{
				stats.InitiativeDelayFromReload += m_reloadTime;
			}
			
			m_animTime = 0.0f;
			
			// Only play reload animation if looking was idle
			if ( m_animController.IsPlayingIdleOrFidget )
			{
				PlayAnimation();
			}
			else
			{
				// Need to let the update kick into gear and choose an idle if not in combat.
				m_reloadAnimStarted = false;
			}
		}
		
		public override void OnExit()
		{
			if ( m_animController != null )
			{
				// Return to an idle.
				m_animController.ClearCurrentAnimation();
				m_animController.Loop = false;
			}
			
			if ( m_firearm != null )
			{
				// Update remaining reload time it if was interrupted.
				m_firearm.RemainingReloadTime = Mathf.Max( 0.0f, m_reloadTime );
			}
		}
		
		public override void Update()
		{	
			if ( m_reloadAnimStarted )
			{
				m_reloadTime -= Time.deltaTime;
				
				if ( m_animController.Loop && ( m_reloadTime <= m_firearm.AttackFirearmData.ReloadAnimationEndTime ))
				{
					// Let the animation end while reloading finishes.
					m_animController.Loop = false;
				}
				
				m_firearm.RemainingReloadTime = Mathf.Max( 0.0f, m_reloadTime );
			}
			
			if ( m_waitForIdle && m_animController.IsPlayingIdleOrFidget )
			{
				m_reloadTime = 0.0f;
				m_firearm.Reload();
				m_isStateFinished = true;
			}
			else if ( m_reloadAnimStarted && ( m_animController.CurrentAnimationType != AnimationType.None ) && !m_animController.IsAnimationPending() && 
					  !m_animController.IsPlayingAnimation( AnimationType.Reload, (int) m_firearm.AttackFirearmData.FirearmType ) && ( m_animTime > MinAnimDuration ) )
			{			
				// Burn the current animation, so it doesn't complete the action early.
				m_animController.ClearCurrentAnimation();
				m_waitForIdle = true;
			}
			else if ( !m_waitForIdle && ( m_animController.CurrentAnimationType != AnimationType.Reload ))
			{
				// Try again if we need to.
				PlayAnimation();
			}
			else if ( m_animController.CurrentAnimationType == AnimationType.Reload )
			{
				m_reloadAnimStarted = true;
				if( !m_animController.Loop && ( m_reloadTime > m_firearm.AttackFirearmData.ReloadAnimationEndTime ))
				{
					m_animController.Loop = true;
				}
			}
			
			m_aiController.FaceTarget( m_firearm );
			m_animTime += Time.deltaTime;
		}
		
		public override void OnTurnStart()
		{
			base.OnTurnStart();
			
			// Begin reload again from scratch.
			m_reloadTime = 0.0f;
		}
		
		private void PlayAnimation()
		{
			bool offhand = ( Owner.IsOffhandAttack( m_firearm ) );
			m_animController.PlayAnimation( AnimationType.Reload, (int) m_firearm.AttackFirearmData.FirearmType, 1.0f, offhand );
			
			// The reload animation may need to be trimmed due to the amount of time to reload the weapon.
			m_animController.ReloadTime = m_reloadTime;
			
			// Default to looping reload animations for naturally slower weapons.
			// Let the state update cancel this as it counts down.
			m_animController.Loop = true;
			m_reloadAnimStarted = true;
			
			// If not in combat, perform the reload on play, instead of on finish.
			// To be consistent with pre-combat behavior on player firearms.
			if( !GameState.InCombat && ( m_firearm != null ))
			{
				m_firearm.Reload();
			}
		}
		
		public override string GetDebugText ()
		{
			return base.GetDebugText () + "\nTime - "+m_reloadTime.ToString("G");
		}
	}
}
