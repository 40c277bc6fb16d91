/*
 * Tracks elapsed seconds against a duration for one TimeType. It advances only when
 * NotifyTimeElapsed is called with that same type, and it runs OnTimeExpired on the call that
 * first brings it to its duration. Being a struct, it has to be updated through a stored variable,
 * since calling NotifyTimeElapsed on a copy leaves the original unchanged.
 */
using System;

using Game;
using UnityEngine;

namespace Onyx
{
    /// <summary>
    /// Timer utility. Counts elapsed time in seconds.
    /// </summary>
    public struct TimerValue
    {
        public TimeType Type;
        public float TimeElapsed;
        public float Duration;
        public Action OnTimeExpired;

        public TimerValue(float duration) : this(duration, null) { }
        public TimerValue(float duration, Action onTimeExpired)
        {
            Type = TimeType.EffectTime;

            // Treat anything that should only last less than a single frame
            // as GameTime so that any provided TimeSlow modifiers are ignored.
            if (duration <= 0 || duration < TacticalModeManager.ImmediateTimeThreshold)
            {
                Type = TimeType.GameTime;
            }
            TimeElapsed = 0;
            Duration = duration;
            OnTimeExpired = onTimeExpired;
        }

        public float TimeRemaining
        {
            get { return this.Duration - this.TimeElapsed; }
        }

        public bool IsExpired { get { return TimeElapsed >= Duration; } }

		public bool NotifyTimeElapsed(TimeType type, float deltaSec)
        {
            // Skipping other time types and already expired timers means the callback runs, and
            // true is returned, only on the call where expiry first happens.
            if (type != Type || IsExpired)
            {
                return false;
            }

            TimeElapsed = GenericAbility.AddDuration(TimeElapsed, Duration, deltaSec);
            if (IsExpired)
            {
                if (OnTimeExpired != null)
                {
                    OnTimeExpired();
                }

                return true;
            }

            return false;
        }

        public override string ToString()
        {
            return TimeElapsed.ToString("#0.00") + "/" + Duration.ToString("#0.00") + " (" + Type.ToString() + ")";
        }
        
        /// <summary>
        /// Duration 0 makes this GameTime and already expired, so NotifyTimeElapsed always returns
        /// false for it.
        /// </summary>
        public static readonly TimerValue Empty = new TimerValue(0f);
    }
}
