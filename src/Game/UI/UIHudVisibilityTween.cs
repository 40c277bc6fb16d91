/*
 * Plays the attached UITweener each time InGameHUD reports a visibility change, and once on enable
 * so the element starts in the right state. The argument is true when HudFlag is not visible.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Plays the attached tween (forward = hide) based on the HUD visibility state.")]
    public class UIHudVisibilityTween : OnyxBehavior
    {
        [Tooltip("The HUD visibilty flag that is checked to see if this element stops being visible.")]
        public HUDVisibleFlags HudFlag;
        UITweener m_tweener;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            InGameHUD.Instance.OnHudVisibilityChanged.Subscribe(OnHudVisibilityChanged);
            OnHudVisibilityChanged();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            // Checks that the instance still exists; OnyxEnable makes no such check.
            if (InGameHUD.Instance)
                OnyxEventUtility.UnsubscribeSafe(InGameHUD.Instance.OnHudVisibilityChanged, OnHudVisibilityChanged);
        }

        void OnHudVisibilityChanged()
        {
            // Cached on first use, which is the call from OnyxEnable.
            if (m_tweener == null)
                m_tweener = GetComponent<UITweener>();

            bool playReversed = !InGameHUD.Instance.GetHudFlagVisible(HudFlag);
            m_tweener.Play(playReversed);
        }
    }
}
