/*
 * Keeps a character in a looping Stun reaction until its TimerParams timer expires, then lets the
 * animation play out and finish. OnTimeElapsed advances the timer, and Update flips the loop flag
 * whenever the timer state changes.
 */
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class StunnedState : PlayReactionState
	{
		private TimerParams m_timerParams = null;
		private bool m_stayDownForTimer;
		
		public StunnedState()
		{
		}
		
		public override string EffectName
		{
			get
			{
				string name = base.EffectName;
				// Uses the base effect name, or a string-table text when that is null or empty.
				return !string.IsNullOrEmpty( name ) ? name : GuiStringTable.GetText( 1128 );
			}
		}
		
		public override void Reset()
		{
			base.Reset();
			
			m_timerParams = null;
			m_stayDownForTimer = true;
		}
		
		public override bool CanAct
		{
			get
			{
				return false;
			}
		}
		
		protected override Game.GameData.ReactionType GetReactionType()
		{
			return Game.GameData.ReactionType.Stun;
		}
		
		protected override bool GetPlayOnce()
		{
			// While staying down the reaction loops; once the timer has elapsed it plays once and
			// ends.
			return !m_stayDownForTimer;
		}
		
		public override void OnFirstUpdate()
		{
			m_timerParams = m_params as TimerParams;
			
			base.OnFirstUpdate();
		}
		
		public override void OnTimeElapsed( float deltaTime )
		{
			base.OnTimeElapsed( deltaTime );
			m_timerParams.UpdateTimer( deltaTime );
		}
		
		public override void Update()
		{
			if ( m_timerParams.IsTime() )
			{
				if ( m_stayDownForTimer )
				{
					m_stayDownForTimer = false;
					m_animController.Loop = false;
				}
			}
			else if ( !m_stayDownForTimer ) // Go back down if it comes back while up.
			{
				m_stayDownForTimer = true;
				m_animController.Loop = true;
			}
			
			// That's all - play the normal reaction. (This will state finish when the animation does)
			base.Update();
		}
	}
}
