/*
 * Keeps the owner knocked down and unable to act until its TimerParams timer elapses. Clear makes
 * the reaction play once and stops its loop. After Clear, the next turn start also ends the state.
 */
using UnityEngine;
using Onyx;
using Game.GameData;
using Game.TacticalMode;
using Game.UI;

namespace Game.AI
{
	public class KnockedDownState : PlayReactionState
	{	
		private bool m_stayDownForTimer;

		public override bool CanAct
		{
			get { return false; }
		}

		public override void Reset()
		{
			base.Reset();

			m_stayDownForTimer	= true;
		}

		protected override ReactionType GetReactionType()
		{
			return ReactionType.Knockdown;
		}

		protected override bool GetPlayOnce()
		{
			// In tactical combat the reaction keeps looping even after Clear.
			return !m_stayDownForTimer && !TacticalModeManager.IsInTacticalCombat(OwnerAI);
		}

		public override void OnTurnStart ()
		{
			base.OnTurnStart ();

			if (!m_stayDownForTimer)
				m_isStateFinished = true;
		}
		
		public override void OnTimeElapsed(float deltaTime)
		{
			base.OnTimeElapsed(deltaTime);

			TimerParams timerParams = m_params as TimerParams;

			// The params are used as TimerParams; the state ends as soon as the timer reports
			// IsTime.
			timerParams.UpdateTimer (deltaTime);

			if (timerParams.IsTime ())
			{
				m_isStateFinished = true;
			}
		}

		public void Clear()
		{
			m_stayDownForTimer = false;
			m_animController.Loop = false;
		}

	}
}
