/*
 * Fades an object's renderers in and out. Several reasons to fade (fog of war, AI, others) are
 * tracked apart and the object shows at the lowest of their alphas; each fade runs over a time.
 * A fully faded object hides its renderers; what it does then is its fade-out behaviour (for
 * instance deactivating, as a townie does who walks out through a door). Renderers can also be
 * hidden one by one, and occlusion (seeing characters through walls) turned on per object.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game
{
    public class AlphaControl : OnyxBehavior
    {
        public enum FadeType { Misc, FogOfWar, AI, Count }

        public enum FadeOutBehavior { None, Deactivate }

        /// <summary>Shows characters behind walls as outlines, for all objects.</summary>
        public static bool OcclusionEnabled = true;

        public bool DrawOcclusion = true;
        public FadeOutBehavior OnFadeOut;

        private readonly float[] m_alpha = { 1f, 1f, 1f };
        private readonly float[] m_target = { 1f, 1f, 1f };
        private readonly float[] m_speed = { 0f, 0f, 0f };
        private readonly HashSet<Renderer> m_hiddenRenderers = new HashSet<Renderer>();
        private bool m_locked;
        private bool m_hidden;
        private bool m_occlusion;

        public float Alpha
        {
            get { return Mathf.Min(m_alpha[0], Mathf.Min(m_alpha[1], m_alpha[2])); }
            set { for (int i = 0; i < m_alpha.Length; i++) { m_alpha[i] = m_target[i] = value; m_speed[i] = 0f; } Refresh(); }
        }

        public bool IsFaded { get { return Alpha <= 0f; } }

        public void FadeTo(float alpha, float time, FadeType type)
        {
            if (m_locked) return;
            int i = (int)type;
            m_target[i] = Mathf.Clamp01(alpha);
            if (time <= 0f) { m_alpha[i] = m_target[i]; m_speed[i] = 0f; Refresh(); }
            else m_speed[i] = Mathf.Abs(m_target[i] - m_alpha[i]) / time;
        }

        public void FadeIn(float time, FadeType type) { FadeTo(1f, time, type); }
        public void FadeOut(float time, FadeType type) { FadeTo(0f, time, type); }

        /// <summary>Keeps the alpha as it is from now on.</summary>
        public void LockAlphaControl() { m_locked = true; }

        public void Hide() { m_hidden = true; Refresh(); }
        public void Show() { m_hidden = false; Refresh(); }

        public void HideMesh(Renderer renderer) { if (renderer != null) { m_hiddenRenderers.Add(renderer); renderer.enabled = false; } }
        public void ShowMesh(Renderer renderer) { if (renderer != null) { m_hiddenRenderers.Remove(renderer); renderer.enabled = !m_hidden && Alpha > 0f; } }

        public void EnableOcclusion(bool enable) { m_occlusion = enable && OcclusionEnabled; }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            bool changed = false;
            for (int i = 0; i < m_alpha.Length; i++)
            {
                if (m_speed[i] <= 0f) continue;
                m_alpha[i] = Mathf.MoveTowards(m_alpha[i], m_target[i], m_speed[i] * Time.deltaTime);
                if (m_alpha[i] == m_target[i]) m_speed[i] = 0f;
                changed = true;
            }
            if (!changed) return;
            Refresh();
            if (IsFaded) HandleFadeOutBehavior(gameObject, OnFadeOut);
        }

        /// <summary>Shows or hides the renderers as the alpha and the hidden meshes say.</summary>
        public void Refresh()
        {
            bool visible = !m_hidden && Alpha > 0f;
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
                renderer.enabled = visible && !m_hiddenRenderers.Contains(renderer);
        }

        public static void HandleFadeOutBehavior(GameObject obj, FadeOutBehavior behavior)
        {
            if (obj != null && behavior == FadeOutBehavior.Deactivate) obj.SetActive(false);
        }
    }
}
