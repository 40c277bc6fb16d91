/*
 * Shows a title with a smaller subtitle on a TextMeshPro text and fades it on unscaled time. After
 * ShowText, each update first spends the delay, then spends the duration while raising alpha by
 * one per second, then lowers it at that rate and stops at zero. A level unload cancels it at
 * once.
 */
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI {
    public class UIHudTitleText : SingletonBehavior<UIHudTitleText>
    {
        public TextMeshPro TitleText;
        public float TitleTextSize = 100;
        public float SubtitleTextSize = 50;
        private float m_delay;
        private float m_duration;
        private bool m_active = false;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            TitleText.alpha = 0;

            Game.GameState.OnLevelUnload.Subscribe(OnLevelUnloaded);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            Game.GameState.OnLevelUnload.UnsubscribeSafe(OnLevelUnloaded);
        }

        private void OnLevelUnloaded(Game.GameData.MapGameData map)
        {
            if (m_active)
            {
                m_duration = 0;
                m_active = false;
                TitleText.alpha = 0;
            }
        }

        /// <summary>
        /// Shows a title for the defined duration
        /// </summary>
        public void ShowText(string title, string subtitle, float duration, float delay)
        {
            ShowText(title, subtitle, duration, delay, Color.white);
        }

        /// <summary>
        /// Shows a title for the defined duration
        /// </summary>
        public void ShowText(string title, string subtitle, float duration, float delay, Color color)
        {
            TitleText.fontSize = TitleTextSize;
            TitleText.text = string.Format("{0}\n<size={1}>{2}</size>", title, SubtitleTextSize, subtitle);
            TitleText.color = color;
            // Starting again from zero alpha means a new call replaces a banner already showing
            // with a fresh fade-in.
            TitleText.alpha = 0;
            m_duration = duration;
            // A duration of zero or less leaves the banner inactive, so it never appears.
            m_active = m_duration > 0;
            m_delay = delay;
        }

        public void Stop()
        {
            TitleText.alpha = 0;
            m_active = false;
        }

        public void FadeOutStop()
        {
            // Zeroing both sends the next active update into the fade-out branch, lowering alpha
            // from its current value rather than hiding it at once. It does nothing if the banner
            // is inactive.
            m_delay = 0;
            m_duration = 0;
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            if (m_active)
            {
                if (m_delay > 0)
                {
                    m_delay -= TimeController.UnscaledDeltaTime;
                    if (m_delay <= 0)
                        m_duration += m_delay; //remove any overlap from the time remaining for the main duration
                    return;
                }

                m_duration -= TimeController.UnscaledDeltaTime;
                if (m_duration > 0)
                {
                    // Fade-in takes one second from zero, so a duration under one second peaks
                    // below full alpha.
                    TitleText.alpha = Mathf.Min(1.0f, TitleText.alpha + 1.0f * TimeController.UnscaledDeltaTime);
                }
                else
                {
                    TitleText.alpha = Mathf.Max(0.0f, TitleText.alpha - 1.0f * TimeController.UnscaledDeltaTime);
                    if (TitleText.alpha <= 0)
                        Stop();
                }
            }
        }
    }
}
