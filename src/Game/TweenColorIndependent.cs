/*
 * Interpolates a colour into the color property without applying it to anything, so other code
 * must read color; sample keeps the last tween factor.
 */
using UnityEngine;

namespace Game
{
    public class TweenColorIndependent : UITweener
    {
        public Color from = Color.white;
        public Color to = Color.white;
        public float sample;

        public Color color { get; set; }

        protected override void OnUpdate(float factor, bool isFinished) 
        {
            // Factor 0.5 gives the halfway blend of from and to.
            color = Color.Lerp(from, to, factor);
            this.sample = factor;
        }

        static public TweenColorIndependent Begin (GameObject go, float duration, Color color) 
        {
            TweenColorIndependent comp = UITweener.Begin<TweenColorIndependent>(go, duration);
            comp.from = comp.color;
            comp.to = color;

            if (duration <= 0f)
            {
                comp.Sample(1f, true);
                comp.enabled = false;
            }
            return comp;
        }
    }
}
