/*
 * Plays a looping ground-impact reaction during which the owner cannot act, ending when the
 * TimerParams timer elapses; Clear turns it into a play-once reaction.
 */
using Onyx;
using Game.GameData;

namespace Game.AI
{
	public class GroundImpactState : PlayReactionState
	{
		private TimerParams m_timerParams;
		private bool m_stayDownForTimer;

		public override bool CanAct
		{
			get { return false; }
		}

		public override void Reset()
		{
			base.Reset();

			m_timerParams = null;
			// Loops by default; GetPlayOnce returns true only after Clear.
			m_stayDownForTimer = true;
		}

		protected override ReactionType GetReactionType()
		{
			return ReactionType.GroundImpact;
		}

		protected override bool GetPlayOnce()
		{
			return !m_stayDownForTimer;
		}


		public override void OnFirstUpdate()
		{
			m_timerParams = m_params as TimerParams;

			base.OnFirstUpdate();
		}


		public override void OnTimeElapsed(float deltaTime)
		{
			base.OnTimeElapsed(deltaTime);

			// Advanced on every elapsed-time tick; the state ends as soon as IsTime reports true.
			m_timerParams.UpdateTimer (deltaTime);

			if (m_timerParams.IsTime ())
			{
				m_isStateFinished = true;
			}
		}

		public void Clear()
		{
			m_stayDownForTimer = false;
		}
	}
}
