/*
 * Each update, turns the object about Axis by a fraction of a full circle taken from world time,
 * including seconds not yet applied. The fraction is the position within the chosen unit's cycle,
 * with progress inside the current tick shaped by JumpCurve. The result is applied as a local
 * rotation, so it stays relative to the parent.
 */
using System;
using Onyx;
using UnityEngine;


namespace Game
{
    [ClassTooltip("Sets the angle of this object based on the time-of-day.")]
    public class RotateByTime : OnyxBehavior
    {
        public enum TimeUnit
        {
            Second,
            Minute,
            HourHalfDay,
            HourFullDay
        }

        public TimeUnit Unit;

        [Range(0f, 360f)]
        [Tooltip("An offset to apply to the angle.")]
        public float Offset;

        [Tooltip("If set, reverses the direction.")]
        public bool Reverse;

        [Tooltip("The axis to rotate on.")]
        public Vector3 Axis = Vector3.forward;

        [Tooltip("Animation curve defining how the object will move from one tick to the next (over the duration of the tick).")]
        public AnimationCurve JumpCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // GetRatio returns a fraction of a full turn, which is scaled to degrees here.
            float ratio = GetRatio() * 360f;

            if (Reverse)
            {
                ratio = -ratio;
            }

            float angle = ratio + Offset;

            transform.localRotation = Quaternion.AngleAxis(angle, Axis);
        }

        /// <summary>
        /// For HourFullDay with 24 hours per day and 45000 seconds, time is 12.5, giving a whole
        /// part of 12 and a part of 0.5. The ratio is then 12/24 + JumpCurve(0.5)/24, which is
        /// about 0.5208 with the default linear curve, or 187.5 degrees.
        /// </summary>
        private float GetRatio()
        {
            float seconds = SingletonBehavior< WorldTime >.Instance.CurrentTime.TotalDaySeconds + SingletonBehavior< WorldTime >.Instance.UnappliedSeconds;

            float time;
            float partsPerWhole;

            switch (Unit)
            {
                // Completes one turn per minute, with one tick per second.
                case TimeUnit.Second:
                    time = seconds;
                    partsPerWhole = SingletonBehavior< WorldTime >.Instance.SecondsPerMinute;
                    break;

                case TimeUnit.Minute:
                    time = seconds / SingletonBehavior< WorldTime >.Instance.SecondsPerMinute;
                    partsPerWhole = SingletonBehavior< WorldTime >.Instance.MinutesPerHour;
                    break;

                case TimeUnit.HourHalfDay:
                    // Hour units divide by the seconds in one hour, from SecondsPerMinute and
                    // MinutesPerHour.
                    time = seconds / (SingletonBehavior< WorldTime >.Instance.SecondsPerMinute * SingletonBehavior< WorldTime >.Instance.MinutesPerHour);
                    partsPerWhole = SingletonBehavior<WorldTime>.Instance.HoursPerDay / 2;
                    break;

                case TimeUnit.HourFullDay:
                    time = seconds / (SingletonBehavior< WorldTime >.Instance.SecondsPerMinute * SingletonBehavior< WorldTime >.Instance.MinutesPerHour);
                    partsPerWhole = SingletonBehavior<WorldTime>.Instance.HoursPerDay;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // The fractional part measures progress through the current tick and is what JumpCurve
            // reshapes.
            float timeWhole = Mathf.Floor(time);
            float timePart = time - timeWhole;

            // For example: '6' hours a day, so can go from 0 to 5 sixths, and then be back at 0
            time = ((int)timeWhole) % partsPerWhole;

            // Do NOT allow for the amount of time to go 'over' the amount of parts per whole,
            // as this can mean that merely adding time to a value could cause objects to jump
            // from say, 355 degrees to 1 degree within the span of a single tick, which is not
            // a 'lovely' experience.
            float ratio = (time / partsPerWhole) + (JumpCurve.Evaluate(timePart) / partsPerWhole);

            return ratio;
        }
    }
}
