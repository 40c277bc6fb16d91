/*
 * Fills the attached label with the clamped hit chance of the parent grid item's cannon, and gives
 * it a tooltip that breaks down how that chance was built. On each reload, the player's duel state
 * computes the modifier while filling a StatBreakdown. The clamped value becomes both the
 * breakdown total and the label text. The colour then follows the status window's view of that
 * slot: hidden when the cannon can't fire, dimmed when the player has switched it off, black
 * otherwise.
 */
using Game;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Populates the attached label with the hit chance of the cannon in the parent Grid Item.")]
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipFireCannonHitChanceLabel : UIInventoryGridItemDependentBehavior
    {
        private TextMeshPro m_label;
        private UITooltipContentTrigger m_tooltipTrigger;

        protected override void Reload(UIInventoryBaseGridItem gridItem)
        {
            base.Reload(gridItem);

            if (!ShipDuelManager.Instance)
            {
                return;
            }

            // Both components are fetched on the first reload and reused on later reloads.
            if (m_label == null)
            {
                m_label = GetComponent<TextMeshPro>();
            }

            if (m_tooltipTrigger == null)
            {
                m_tooltipTrigger = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(gameObject);
            }

            float stat;
            var breakdown = new StatBreakdown(StringTableType.Gui, 3772);
            // The raw modifier is clamped to 0–100, so 112 shows as 100 and -5 shows as 0. The
            // breakdown keeps its parts, but its total is overwritten with the clamped value.
            float calculatedStat = Mathf.Clamp(ShipDuelManager.Instance.CurrentState.Player.CalculateCannonHitModifier(ParentGridItem.GetShipUpgradeSlotKey(), breakdown), 0.0f, 100.0f);
            breakdown.Total = calculatedStat;
            stat = calculatedStat;
            m_label.text = GuiStringTable.Format(1277, FloatUtils.ToStringObfuscate(stat, "#0"));
            m_tooltipTrigger.SetTooltipContent(breakdown);

            // Color.clear hides the text while its content stays set, and readiness is checked
            // before the enabled state.
            if (!UISingletonHudWindow<UIShipStatusManager>.Instance.CanFireCannon(ParentGridItem.GetShipUpgradeSlotKey()))
            {
                m_label.color = Color.clear;
            }
            else if (!UISingletonHudWindow<UIShipStatusManager>.Instance.GetCannonEnabled(ParentGridItem.GetShipUpgradeSlotKey()))
            {
                m_label.color = UIGlobalColor.Instance.Get(PresetColor.DarkDisabled);
            }
            else
            {
                m_label.color = Color.black;
            }
        }
    }
}
