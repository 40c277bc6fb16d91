/*
 * Fades this UIPanel toward a target alpha. The target copies OverrideAlphaPanel when the option
 * for Group allows it, and is zero otherwise. The target is recomputed when the override's alpha
 * changes, on combat start or end, on enable, and when pause flips, unless a pausing window is
 * open. Runs in edit mode too.
 */
using Game;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(UIPanel))]
    [ExecuteInEditMode]
    public class UIHudAlphaGroup : OnyxBehavior
    {
        const float FADE_TIME = 0.5f;

        UIPanel m_Panel;

        [SerializeField]
        GameMode.HudGroupType Group;

        [SerializeField]
        UIPanel OverrideAlphaPanel;


        #region Computed Properties
        bool ShouldDisplay
        {
            get 
            {  
                // A hidden override panel hides the group whatever the option says.
                if (OverrideAlphaPanel.alpha <= 0.0f) { return false; }
                return GameState.Option.ShouldDisplayHudGroup(Group); 
            }
        }
        #endregion

        #region Control
        protected override void OnyxStart()
        {
            base.OnyxStart();
            m_Panel = GetComponent<UIPanel>();

            if (OverrideAlphaPanel != null)
            {
                OverrideAlphaPanel.OnAlphaChanged += OnPanelAlphaChanged;
                m_Panel.alpha = OverrideAlphaPanel.alpha;
            }

            GameState.OnCombatStart.Subscribe(Refresh);
            GameState.OnCombatEnd.Subscribe(Refresh);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            Refresh();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (OverrideAlphaPanel != null)
            {
                OverrideAlphaPanel.OnAlphaChanged -= OnPanelAlphaChanged;
            }

            OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatStart, Refresh);
            OnyxEventUtility.UnsubscribeSafe(GameState.OnCombatEnd, Refresh);
        }

        /// <summary>
        /// Last seen pause state, so Refresh runs only on a change.
        /// </summary>
        bool m_Paused = false;
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if(GameState.Paused != m_Paused)
            {
                m_Paused = GameState.Paused;

                // m_Paused is already updated, so a pause change skipped here is not retried.
                if (SingletonBehavior<UIWindowManager>.Instance && SingletonBehavior<UIWindowManager>.Instance.AnyWindowPausingGame())
                    return;

                Refresh();
            }

            // Lerping from the current alpha makes the fade ease out. The factor is
            // m_curDisplayTime / FADE_TIME, and time advances at twice the unscaled delta. So the
            // factor reaches 1, and the panel reaches the target, 0.25 s after SetAlpha resets it.
            m_Panel.alpha = Mathf.Lerp(m_Panel.alpha, m_targetAlpha, m_curDisplayTime / FADE_TIME);
            m_curDisplayTime += TimeController.UnscaledDeltaTime * 2.0f;
        }
        #endregion


        void OnPanelAlphaChanged(UIPanel sender, float alpha)
        {
            SetAlpha(alpha);
        }

        float m_targetAlpha = 0;
        float m_curDisplayTime = 0;
        void SetAlpha(float alpha)
        {
            m_targetAlpha = (ShouldDisplay) ? alpha : 0.0f;
            m_curDisplayTime = 0.0f;
        }

        void Refresh()
        {
            // With no override panel nothing is recomputed, and the panel fades to the initial
            // target of 0.
            if(OverrideAlphaPanel != null)
            {
                SetAlpha(OverrideAlphaPanel.alpha);
            }
        }
    }
}
