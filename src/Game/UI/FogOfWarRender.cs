/*
 * Draws the fog of war over the level: the scene's one instance holds how strongly the fog shows
 * (1 normally, 0 cleared, as for a cinematic), fading between the two over a given time and passing
 * the strength to the shaders. While its object is inactive the fog is off and everything counts as visible.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class FogOfWarRender : SingletonBehavior<FogOfWarRender>
    {
        private static readonly int s_fogAlphaId = Shader.PropertyToID("Game_FogOfWarAlpha");

        private float m_alpha = 1f;
        private float m_targetAlpha = 1f;
        private float m_fadeSpeed;

        /// <summary>Fades the fog out over the given seconds (at once for 0).</summary>
        public void ClearFog(float fadeTime)
        {
            FadeTo(0f, fadeTime);
        }

        /// <summary>Fades the fog back in over the given seconds (at once for 0).</summary>
        public void SetFog(float fadeTime)
        {
            FadeTo(1f, fadeTime);
        }

        private void FadeTo(float alpha, float fadeTime)
        {
            m_targetAlpha = alpha;
            if (fadeTime <= 0f)
            {
                m_alpha = alpha;
                Shader.SetGlobalFloat(s_fogAlphaId, m_alpha);
            }
            else
            {
                m_fadeSpeed = 1f / fadeTime;
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (m_alpha != m_targetAlpha)
            {
                m_alpha = Mathf.MoveTowards(m_alpha, m_targetAlpha, m_fadeSpeed * Time.unscaledDeltaTime);
                Shader.SetGlobalFloat(s_fogAlphaId, m_alpha);
            }
        }
    }
}
