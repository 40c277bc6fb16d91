/*
 * Provides the single shared tooltip for combat log entries. GlobalShow loads a message into the
 * current instance and shows it next to the given widget. SetContent writes the verbose text,
 * marks each of the message's damage breakdowns as Active for advanced mode, and shows the
 * hold-shift hint only when damage data exists. Entering advanced mode lays out chained breakdown
 * panels through UIAbilityTooltipManager, and entering basic mode hides them all again.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UICombatLogTooltip : UIBaseTooltip
    {
        // -- Properties --
        public static UICombatLogTooltip Instance { get; private set; }

        // -- Fields --
        public TMPro.TextMeshPro Label;

        private ConsoleMessage m_content;

        [SerializeField]
        private GameObject m_holdShiftForMore;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            // The most recently awakened tooltip becomes the shared instance.
            Instance = this;
        }

        protected override void OnyxDestroy()
        {
            // Only the current instance clears the static reference, so destroying an older
            // tooltip does not wipe out a newer one.
            if (Instance == this)
            {
                Instance = null;
            }

            base.OnyxDestroy();
        }

        protected void SetContent(ConsoleMessage t_message)
        {
            m_content = t_message;

            Label.text = m_content.VerboseMessage;

            var t_damageInfo = m_content.BatchData.DamageInfo;
            if (t_damageInfo != null)
            {
                if (t_damageInfo.DamageBreakdown != null)
                {
                    // This flag is set on the message's own breakdown objects, so it still applies
                    // whenever those objects are shown later.
                    t_damageInfo.DamageBreakdown.ShowInAdvancedMode = StatBreakdown.BonusState.Active;
                }

                if (t_damageInfo.PenetrationRatingBreakdown != null)
                {
                    t_damageInfo.PenetrationRatingBreakdown.ShowInAdvancedMode =
                        StatBreakdown.BonusState.Active;
                }

                if (t_damageInfo.ArmorRatingBreakdown != null)
                {
                    t_damageInfo.ArmorRatingBreakdown.ShowInAdvancedMode = StatBreakdown.BonusState.Active;
                }

                if (t_damageInfo.DefenseRatingBreakdown != null)
                {
                    t_damageInfo.DefenseRatingBreakdown.ShowInAdvancedMode =
                        StatBreakdown.BonusState.Active;
                }

                if (t_damageInfo.AccuracyRatingBreakdown != null)
                {
                    t_damageInfo.AccuracyRatingBreakdown.ShowInAdvancedMode =
                        StatBreakdown.BonusState.Active;
                }
            }

            // The hint is shown only when there is damage data to expand.
            m_holdShiftForMore.SetActive(t_message.BatchData.DamageInfo != null);
        }

        public static void GlobalShow(IUIWidget t_button, ConsoleMessage t_message)
        {
            // When no tooltip instance exists, the call does nothing.
            if (Instance != null)
            {
                Instance.SetContent(t_message);
                Instance.Show(t_button);
            }
        }

        protected override void EnterAdvancedMode()
        {
            base.EnterAdvancedMode();

            // m_content stays null until the first SetContent call, so advanced mode shows nothing
            // before then.
            if (m_content != null && m_content.BatchData.DamageInfo != null)
            {
                // A miss shows only defense in slot 0, anchored to this tooltip's background, with
                // accuracy in slot 1 chained off slot 0's background.
                if (m_content.BatchData.DamageInfo.IsMiss)
                {
                    UIAbilityTooltipManager.Instance.Show(0, m_background, null, IUIWidgetPivot.BottomLeft,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.DefenseRatingBreakdown});
                    UIAbilityTooltipManager.Instance.Show(1, UIAbilityTooltipManager.Instance.GetBg(0), null,
                        IUIWidgetPivot.BottomLeft,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.AccuracyRatingBreakdown});
                }
                else
                {
                    // A hit chains slots 0, 1 and 2 (damage, then penetration, then armor), with
                    // each one anchored to the previous slot's background through GetBg.
                    var damageTooltip = UIAbilityTooltipManager.Instance.Show(0, m_background, null, IUIWidgetPivot.BottomRight,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.DamageBreakdown});
                    UIAbilityTooltipManager.Instance.Show(1, UIAbilityTooltipManager.Instance.GetBg(0), null,
                        IUIWidgetPivot.BottomLeft,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.PenetrationRatingBreakdown});
                    UIAbilityTooltipManager.Instance.Show(2, UIAbilityTooltipManager.Instance.GetBg(1), null,
                        IUIWidgetPivot.BottomLeft,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.ArmorRatingBreakdown});
                    // Slot 3 (defense) uses the same anchor and pivot as slot 0, so it would
                    // overlap it. It is shifted left by slot 0's background width, taken from
                    // localScale.x, to sit beside it.
                    var defenseTooltip = UIAbilityTooltipManager.Instance.Show(3, m_background, null, IUIWidgetPivot.BottomRight,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.DefenseRatingBreakdown});
                    // The new pixel offset takes effect only after Reposition is called.
                    defenseTooltip.LikeContext.PixelOffset = new Vector2(-damageTooltip.Background.transform.localScale.x, 0);
                    defenseTooltip.LikeContext.Reposition();
                    // Slot 4 (accuracy) is chained off slot 3, which forms a second row of panels.
                    UIAbilityTooltipManager.Instance.Show(4, UIAbilityTooltipManager.Instance.GetBg(3), null,
                        IUIWidgetPivot.BottomLeft,
                        new IAbilityTooltipContent[] {m_content.BatchData.DamageInfo.AccuracyRatingBreakdown});
                }
            }
        }

        protected override void EnterBasicMode()
        {
            base.EnterBasicMode();

            // This closes every panel opened by EnterAdvancedMode, for both the hit and the miss
            // layouts.
            UIAbilityTooltipManager.Instance.HideAll();
        }
    }
}
