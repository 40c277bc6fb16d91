/*
 * Tweens a plain float Value for other code to read; Begin starts from the current Value, so Value
 * 0.3 tweened to 1 reads 0.65 at factor 0.5.
 */
using UnityEngine;

namespace Game
{
    public class TweenValue : UITweener
    {
        public float from = 0f;
        public float to = 1f;

        public float Value { get; private set; }

        protected override void OnUpdate(float factor, bool isFinished)
        {
            Value = Mathf.Lerp(from, to, factor);
        }

        static public TweenValue Begin(GameObject go, float duration, float value)
        {
            TweenValue comp = UITweener.Begin<TweenValue>(go, duration);
            comp.from = comp.Value;
            comp.to = value;

            // A zero or negative duration jumps straight to the target and stops.
            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }
    }
}
