/*
 * Cycles a UISprite through named frames at a fixed rate, using unscaled time so pausing or time
 * scaling doesn't slow it.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIAtlasSpriteAnimation : MonoBehaviour
    {
        public string[] SpriteNames;
        public float FPS = 5f;
        public UISprite Sprite;
        public bool SkipFrames;

        private float m_frameTime;
        private int m_frameIndex;

        private void Update()
        {
            if (this.SpriteNames.Length == 0)
            {
                return;
            }

            m_frameTime += TimeController.UnscaledDeltaTime;

            bool changed = false;
            // Each full frame period is consumed, but without SkipFrames the index advances only
            // once per Update. For example, at 5 FPS a 0.5 s hitch advances one frame, or two with
            // SkipFrames. An FPS of 0 never advances.
            while (m_frameTime > 1f / FPS)
            {
                m_frameTime -= 1f / FPS;
                if (this.SkipFrames || !changed)
                {
                    m_frameIndex++;
                }
                changed = true;
            }

            // Wraps the index back into range; the sprite is only reassigned when a frame advanced
            // or the index wrapped.
            while (m_frameIndex >= this.SpriteNames.Length)
            {
                m_frameIndex -= this.SpriteNames.Length;
                changed = true;
            }

            if (changed)
            {
                this.Sprite.spriteName = this.SpriteNames[m_frameIndex];
            }
        }
    }
}
