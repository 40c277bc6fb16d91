/*
 * Represents one colour swatch button. Set tints the swatch and gives its hover state a brighter
 * tone, and SetToggleState marks the swatch as the chosen one.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(UIMultiSpriteImageButton))]
    public class UIColorButton : OnyxBehavior
    {
        [SerializeField]
        private UISprite m_coloredWidget;

        private UIImageButtonRevised m_coloredWidgetButton;
        private UIMultiSpriteImageButton m_button;

        public UnityEngine.Color Color { get; private set; }

        public void Set(UnityEngine.Color color)
        {
            m_coloredWidget.color = color;
            Color = color;
            // Fetched on first use and kept, so repeated Set calls skip the lookup.
            if (m_coloredWidgetButton == null)
            {
                m_coloredWidgetButton = m_coloredWidget.gameObject.GetComponent<UIImageButtonRevised>();
            }
            m_coloredWidgetButton.NeutralColor = color;
            HSBColor hsbColor = new HSBColor(color);
            // Brightness is raised by 0.3 and capped at 1. A swatch at brightness 0.5 hovers at
            // 0.8, and a swatch at 0.8 or above hovers at 1.0.
            hsbColor.b = Mathf.Clamp01(hsbColor.b + 0.3f);
            m_coloredWidgetButton.MousedColor = hsbColor.ToColor();
        }

        public void SetToggleState(bool state)
        {
            if (m_button == null)
            {
                m_button = GetComponent<UIMultiSpriteImageButton>();
            }
            m_button.SetToggleState(state);
        }
    }
}
