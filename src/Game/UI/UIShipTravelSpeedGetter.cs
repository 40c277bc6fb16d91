/*
 * Label showing the selected ship's overland travel speed, scaled by SpeedDisplayScale and rounded
 * up, with a tooltip that breaks the speed down into its parts.
 */
using Game.GameData;
using UnityEngine;
using TMPro;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipTravelSpeedGetter : UIParentSelectorListener<ShipConfiguration>
    {
        private TextMeshPro m_label;

        [Tooltip("Value to multiply player speed by to display more user-friendly values when.")]
        public float SpeedDisplayScale = 1f;

        protected override void NotifySelectionChanged(ShipConfiguration selection)
        {
            base.NotifySelectionChanged(selection);

            UpdateText();
        }

        private void UpdateText()
        {
            if (this.m_label == null)
            {
                this.m_label = GetComponent<TextMeshPro>();
            }

            // With no selected ship the label shows 0.
            float speed = 0;
            if (ParentSelector.SelectedObject != null)
            {
                speed = (float)ParentSelector.SelectedObject.GetOverlandMapSpeed(null);
            }

            // Rounded up after scaling: a speed of 2.31 with a scale of 10 gives 23.1 and displays
            // 24.
            this.m_label.text = IntUtils.ToStringObfuscate(Mathf.CeilToInt(speed * SpeedDisplayScale), "#0");
        }

        private void OnTooltip(bool over)
        {
            if (over)
            {
                if (ParentSelector.SelectedObject != null)
                {
                    // Here a breakdown is passed into GetOverlandMapSpeed, unlike the null in
                    // UpdateText; its total and base value are then multiplied by the same scale
                    // as the label.
                    StatBreakdown breakdown = new StatBreakdown(
                        CustomGameDataLookup.GetShipAttributeGameDataObject(ShipAttributeType.TravelSpeed));

                    breakdown.Total = (float)(ParentSelector.SelectedObject.GetOverlandMapSpeed(breakdown) * SpeedDisplayScale);
                    breakdown.BaseValue *= SpeedDisplayScale;

                    UIAbilityTooltip.GlobalShow(this.m_label, breakdown);
                }
            }
            else
            {
                // Leaving the label hides the shared tooltip.
                UIBaseTooltip.GlobalHide();
            }
        }
    }
}
