/*
 * A count-up timer: UpdateTimer advances Timer through GenericAbility.AddDuration, and IsTime
 * turns true once Timer reaches Duration, so a zero Duration is due at once.
 */
using Game.AI;
using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class TimerParams : AIParams
	{
		public float Timer;
		public float Duration;

		public TimerParams()
		{
			Timer = 0f;
			Duration = 0f;
		}

		public virtual float GetDuration()
		{
			return Duration;
		}

		/// <summary>
		/// Only the timer is cleared; Duration keeps its value.
		/// </summary>
		public override void Reset()
		{
			ResetTimer();
		}

		public void UpdateTimer(float deltaTime)
		{
			Timer = GenericAbility.AddDuration(Timer, Duration, deltaTime);
		}

		public void ResetTimer()
		{
			Timer = 0f;
		}

		public virtual bool IsTime()
		{
			return (Timer >= Duration);
		}

		public override string GetDebugText()
		{
			return "Duration - " + Duration + "\nTimer - " + Timer;
		}
	}
}
