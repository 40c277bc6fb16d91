/*
 * Holds the tactical turn order for a fixed time without any actor or visible entry.
 */
using System;

namespace Game.TacticalMode
{
	public class TacticalDelayEvent : TacticalEvent
	{
		private float m_duration;

		public TacticalDelayEvent(float duration) : base(null)
		{
			// Durations of zero or below are raised to 0.01, so the event always has a positive
			// timeout.
			m_duration = Math.Max(0.01f, duration);
		}

		public override float TimeOutDuration
		{
			get { return m_duration; }
		}

		public override bool IsVisible
		{
			get { return false; }
		}
	}
}
