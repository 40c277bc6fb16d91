/*
 * Base attack AI state that holds the current attack, animation controller and action parameters,
 * and decides when the attack animation has run and the owner is back to idle.
 */
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.AI
{
	public class AttackBaseState : AIState
	{
		public AttackBase Attack { get { return m_attack; } }
		public bool IsLongCast { get { return m_attack != null && m_attack.IsLongCast; } }

		protected AttackBase m_attack;
		protected AnimationController m_animationController;
		protected ActionParams m_actionParams;

		bool m_shouldReturnToIdle;
		bool m_startedAttackAnimation;

		public override void Reset()
		{
			m_animationController = null;
			m_attack = null;
			m_actionParams = null;
			m_shouldReturnToIdle = false;
			m_startedAttackAnimation = false;
			base.Reset();
		}

		/// <summary>
		/// Progresses in order: seeing the attack clip marks it started; once started, a different,
		/// non-pending clip is cleared and a return to idle is awaited; reaching idle or fidget
		/// then finishes the state.
		/// </summary>
		protected void CheckReturnedToIdle()
		{
			if(m_isStateFinished)
				return;

			if(m_animationController.IsPlayingAnimation(AnimationType.Attack, m_attack.AttackVariation))
			{
				m_startedAttackAnimation = true;
			}
			else if(m_shouldReturnToIdle && m_animationController.IsPlayingIdleOrFidget)
			{
				m_isStateFinished = true;
			}
			else if(m_startedAttackAnimation && m_animationController.CurrentAnimationType != AnimationType.None && !m_animationController.IsAnimationPending() && !m_animationController.IsPlayingAnimation(AnimationType.Attack, m_attack.AttackVariation))
			{
				m_animationController.ClearCurrentAnimation();
				m_shouldReturnToIdle = true;
			}
		}
	}
}
