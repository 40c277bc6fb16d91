/*
 * Single instance that controls the visibility of the turn tooltip. The tooltip's panel is fully
 * shown while tactical combat runs, the combat tooltip option and the HUD tooltip flag are on, and
 * someone has the turn; otherwise it is fully transparent. Each turn start re-anchors the tooltip
 * to the acting character.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UITacticalTooltipManager : SingletonBehavior<UITacticalTooltipManager>
    {
        [SerializeField]
        private GameObject TurnTooltipGO = null;

        private UIPanel m_panel;
        private UIAnchorToWorld m_anchor;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            TacticalModeManager.OnTurnStart.Subscribe(OnTurnStart);

            if (TurnTooltipGO != null)
            {
                m_panel = TurnTooltipGO.GetComponent<UIPanel>();
                m_anchor = TurnTooltipGO.GetComponent<UIAnchorToWorld>();
                // Starts transparent until the first update decides.
                m_panel.alpha = 0.0f;
            }
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            TacticalModeManager.OnTurnStart.Unsubscribe(OnTurnStart);
        }


        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // Re-evaluated every frame, so toggling the option or HUD flag takes effect
            // immediately.
            if (TacticalModeManager.IsInTacticalCombat() && GameState.Option.GetOption(GameOption.BoolOption.COMBAT_TOOLTIPS_UI) && InGameHUD.Instance.GetHudFlagVisible(HUDVisibleFlags.Tooltips) && TacticalModeManager.Instance.WhoseTurn != null)
            {
                m_panel.alpha = 1.0f;
            } else
            {
                m_panel.alpha = 0.0f;
            }
        }


        private void OnTurnStart(AIController obj)
        {
            // A null actor keeps the previous anchor.
            if (obj != null)
            {
                m_anchor.Anchor = obj.gameObject;
            }
        }
    }
}
