/*
 * Clicking flips the shared Paperdoll zoom flag and holds this object's button pressed while zoom
 * is on, so the button always matches the current state.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIPaperdollZoomButton : OnyxBehavior
    {
        private UIImageButtonRevised m_button;

        public UIImageButtonRevised Button
        {
            get
            {
                // Looks the button up once, on first use.
                if (m_button == null)
                {
                    m_button = GetComponent<UIImageButtonRevised>();
                }
                return m_button;
            }
        }
        
        public void ToggleZoom()
        {
            Paperdoll.Instance.ZoomIn = !Paperdoll.Instance.ZoomIn;
            Button.SetOverridePressed(Paperdoll.Instance.ZoomIn);
        }

        void OnClick()
        {
            ToggleZoom();
        }
    }
}
