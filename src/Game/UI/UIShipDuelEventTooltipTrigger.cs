/*
 * Shows a ship event tooltip for the event selected by the parent selector, anchored to this
 * object's widget. Hovering with a selection shows the tooltip; leaving, or hovering with no
 * selection, hides the global tooltip.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    /// <summary>
    /// Triggers tooltips for a <see cref="ShipDuelEventInstance"/> object.
    /// </summary>
    [ClassTooltip("Shows the tooltip for the parent's selected ShipDuelEventInstance when hovered.")]
    [RequireComponent(typeof(IUIWidget))]
    public class UIShipDuelEventTooltipTrigger : UIParentSelectorListener<ShipDuelEventInstance>
    {
        #region Fields

        private IUIWidget m_widget = null;

        #endregion // Fields

        protected override void OnyxAwake()
        {
            // The widget is fetched before the base awake runs, and is later used as the tooltip
            // anchor.
            m_widget = GetComponent<IUIWidget>();

            base.OnyxAwake();
        }

        private void OnTooltip(bool over)
        {
            if (over && ParentSelector.SelectedObject != null)
            {
                UIShipEventInstanceTooltip.GlobalShow(m_widget, ParentSelector.SelectedObject);
            }
            else
            {
                UIBaseTooltip.GlobalHide();
            }
        }
    } // UIShipDuelEventTooltipTrigger
}
