/*
 * Copies a preset color from the shared UIGlobalColor palette onto the widget on the same object.
 * The color is applied at start and on inspector validation, and it is applied again whenever the
 * palette reports a change. PreserveAlpha can keep the widget's alpha.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    [ExecuteInEditMode]
    public class UIFetchColor : OnyxBehavior
    {
        public PresetColor ColorType;
        public bool PreserveAlpha;

        private IUIWidget m_widget;

        protected override void OnyxStart()
        {
            base.OnyxStart();
            SetColor();

            // The change subscription is made only if the palette exists when this starts.
            if (UIGlobalColor.Instance)
            {
                UIGlobalColor.Instance.OnColorChanged += OnColorChanged;
            }
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
            SetColor();
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            if (UIGlobalColor.Instance)
            {
                UIGlobalColor.Instance.OnColorChanged -= OnColorChanged;
            }
        }

        private void OnColorChanged()
        {
            SetColor();
        }

        private void SetColor()
        {
            // The widget is looked up on first use, because validation can run before start.
            if (m_widget == null)
                m_widget = GetComponent<IUIWidget>();

            if (m_widget != null && UIGlobalColor.Instance != null)
            {
                Color color = UIGlobalColor.Instance.Get(ColorType);
                if (PreserveAlpha)
                {
                    // Example: a widget at alpha 0.5 keeps 0.5 while its red, green and blue come
                    // from the palette.
                    color.a = m_widget.color.a;
                }

                m_widget.color = color;
            }
        }

        public void SetColor(PresetColor colorType)
        {
            ColorType = colorType;
            SetColor();
        }
    }
}
