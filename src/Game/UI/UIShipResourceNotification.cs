/*
 * Shows one resource message whose icon, text and backing alpha follow an attached TweenValue each
 * frame. Show resets that tween and starts a countdown from the manager's NotificationLifetime.
 * When the countdown runs out the tween plays, and IsDead reports when both are finished.
 */
using Game;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIShipResourceNotification : OnyxBehavior
    {
        [SerializeField] UISprite m_icon;
        [SerializeField] TMPro.TMP_Text m_label;
        [SerializeField] UIWidget m_backing;

        float m_lifetime;
        TweenValue m_alphaTween;

        /// <summary>
        /// Show disables the tween, so a fresh notification stays alive while its lifetime remains.
        /// </summary>
        public bool IsDead => !m_alphaTween.enabled && m_lifetime <= 0.0f;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_alphaTween = GetComponent<TweenValue>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if (m_icon)
                m_icon.alpha = m_alphaTween.Value;

            if (m_label != null)
                m_label.alpha = m_alphaTween.Value;

            // The backing stays at 65% of the text's alpha.
            if (m_backing != null)
                m_backing.alpha = m_alphaTween.Value * 0.65f;

            if (m_lifetime > 0.0f)
            {
                // Uses unscaled time, so the countdown keeps running during pause.
                m_lifetime -= Time.unscaledDeltaTime;

                if (m_lifetime <= 0.0f)
                    m_alphaTween.Play(true);
            }
        }

        public void Show(SpriteKey icon, string text)
        {
            gameObject.SetActive(true);
            icon.CopyDataToSprite(m_icon);
            m_icon.alpha = icon.IsValid ? 1.0f : 0.0f;
            m_label.text = text;
            m_lifetime = UIShipResourceNotificationManager.Instance.NotificationLifetime;
            m_alphaTween.enabled = false;
            m_alphaTween.ResetToStart();
        }
    }
}
