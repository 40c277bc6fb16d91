/*
 * Animates a marker at the player's world-map destination by driving a set of NGUI tweeners. The
 * static Show overloads forward to the single live instance, defaulting to the anchor's current
 * position and clicked = false. TryShow moves the world anchor, then starts a fade-in or a
 * fade-out of the parent panel. Two flags stop it from restarting a fade that is already under
 * way. The fade tweeners' finished callbacks, hooked in Awake, clear those flags, and the fade-out
 * callback also deactivates the marker parts.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIWorldMapPlayerDestinationNugget : MonoBehaviour
    {
        public static UIWorldMapPlayerDestinationNugget Instance
        {
            get
            {
                return m_instance;
            }
        }

        private void Awake()
        {
            m_instance = this;

            // Paired with the removals in OnDestroy; these callbacks are the only place both
            // fading flags return to false.
            m_panelFadeInTweener.onFinished += OnPanelFadedIn;
            m_panelFadeOutTweener.onFinished += OnPanelFadedOut;
        }

        private void OnDestroy()
        {
            m_instance = null;

            m_panelFadeInTweener.onFinished -= OnPanelFadedIn;
            m_panelFadeOutTweener.onFinished -= OnPanelFadedOut;
        }

        public static void Show(bool shouldShow)
        {
            if (m_instance != null)
            {
                // Keeps the position already stored on the anchor, so only visibility changes.
                Show(shouldShow, m_instance.m_worldAnchor.AnchorPosition);
            }
        }

        public static void Show(bool shouldShow, Vector3 position)
        {
            if (m_instance != null)
            {
                Show(shouldShow, position, false);
            }
        }

        public static void Show(bool shouldShow, Vector3 position, bool clicked)
        {
            if (m_instance != null)
            {
                m_instance.TryShow(shouldShow, position, clicked);
            }
        }

        private void TryShow(bool shouldShow, Vector3 position, bool clicked)
        {
            // The anchor moves on every call, even when no fade starts, so a new destination
            // relocates a visible marker at once.
            m_worldAnchor.AnchorPosition = position;

            // Fades in only when not already fading in and the panel is below full alpha;
            // otherwise a show request falls through to the click branch.
            if (shouldShow && !m_fadingIn && m_parentPanel.alpha < 1.0f)
            {
                m_nuggetPositionTweener.gameObject.SetActive(true);
                m_glowAlphaTweener.gameObject.SetActive(true);
                m_shadowAlphaTweener.gameObject.SetActive(true);

                m_nuggetPositionTweener.ResetToStart();
                m_shadowAlphaTweener.ResetToStart();

                m_glowAlphaTweener.ResetToStart();
                m_glowAlphaTweener.Play();

                m_glowScaleTweener.ResetToStart();
                m_glowScaleTweener.Play();

                // Disabling the fade-out tweener halts an unfinished fade-out so it cannot keep
                // changing the panel during the fade-in.
                m_panelFadeOutTweener.enabled = false;
                m_panelFadeInTweener.enabled = true;
                m_panelFadeInTweener.ResetToStart();
                m_panelFadeInTweener.Play();

                m_fadingOut = false;
                m_fadingIn = true;
            }
            else if (!shouldShow && !m_fadingOut && m_parentPanel.alpha > 0.0f)
            {
                // Mirror of the fade-in switch: the fade-in tweener is disabled so only the
                // fade-out runs.
                m_panelFadeInTweener.enabled = false;
                m_panelFadeOutTweener.enabled = true;
                m_panelFadeOutTweener.ResetToStart();
                m_panelFadeOutTweener.Play();

                m_fadingIn = false;
                m_fadingOut = true;
            }
            else if (shouldShow)
            {
                // While the marker is shown or fading in, only a click replays the glow; other
                // calls just move the anchor.
                if(clicked)
                {
                    m_glowAlphaTweener.ResetToStart();
                    m_glowAlphaTweener.Play();
                }
            }
        }

        private void OnPanelFadedOut(UITweener tween)
        {
            // The parts are deactivated only once the fade-out ends, so they stay visible while
            // fading; the fade-in branch reactivates them.
            m_nuggetPositionTweener.gameObject.SetActive(false);
            m_glowAlphaTweener.gameObject.SetActive(false);
            m_shadowAlphaTweener.gameObject.SetActive(false);
            m_fadingIn = false;
            m_fadingOut = false;
        }

        private void OnPanelFadedIn(UITweener tween)
        {
            m_fadingIn = false;
            m_fadingOut = false;
        }

        [SerializeField] private UIPanel m_parentPanel = null;
        [SerializeField] private UITweener m_panelFadeOutTweener = null;
        [SerializeField] private UITweener m_panelFadeInTweener = null;
        [SerializeField] private UITweener m_nuggetPositionTweener = null;
        [SerializeField] private UITweener m_glowScaleTweener = null;
        [SerializeField] private UITweener m_glowAlphaTweener = null;
        [SerializeField] private UITweener m_shadowAlphaTweener = null;
        [SerializeField] private UIAnchorToWorld m_worldAnchor = null;

        private static UIWorldMapPlayerDestinationNugget m_instance = null;

        /// <summary>
        /// Each flag is true only while its panel fade runs.
        /// </summary>
        private bool m_fadingOut = false;
        private bool m_fadingIn = false;
    }
}
