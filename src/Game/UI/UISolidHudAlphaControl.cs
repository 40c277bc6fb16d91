/*
 * Each frame, sets the alpha of the attached panel, or failing that the widget, to CopyAlphaFrom's
 * alpha (or 1 when unset) times a 0-or-1 factor from the Solid HUD option.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Sets the alpha of the attached widget or panel such that is shows in Solid HUD mode and hides otherwise.")]
    public class UISolidHudAlphaControl : MonoBehaviour
    {
        public UIPanel CopyAlphaFrom;

        private UIPanel m_panel;
        private UIWidget m_widget;

        public bool Invert;

        private void Awake()
        {
            m_panel = GetComponent<UIPanel>();
            m_widget = GetComponent<UIWidget>();
        }

        private void Update()
        {
            float baseAlpha = (CopyAlphaFrom != null) ? CopyAlphaFrom.alpha : 1;

            // Example: with Invert false, Solid HUD on gives factor 1 and off gives 0; Invert true
            // swaps these, so the element shows only outside Solid HUD mode.
            float newAlpha = baseAlpha * (GameState.Option.GetOption(GameOption.BoolOption.SOLID_HUD) == Invert ? 0 : 1);
            if (m_panel)
            {
                m_panel.alpha = newAlpha;
            }
            else if (m_widget != null)
            {
                m_widget.alpha = newAlpha;
            }
        }
    }
}
