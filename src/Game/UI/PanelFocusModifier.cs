/*
 * Sets an NGUI panel's alpha each frame. It uses HoverAlpha while the UI camera's ray under the
 * mouse hits a collider whose nearest parent panel is PanelToModifier, and DefaultAlpha when the
 * ray hits nothing.
 */
using UnityEngine;

namespace Game.UI
{
    public class PanelFocusModifier : MonoBehaviour
    {
        public UIPanel PanelToModifier;

        public float HoverAlpha;
        public float DefaultAlpha;

        private void Update()
        {
            // A panel at alpha 0 counts as hidden and is left alone, so this never fades a closed
            // panel back in.
            bool hasPanel = PanelToModifier && PanelToModifier.alpha != 0;

            if (!hasPanel)
            {
                return;
            }

            RaycastHit hit;
            Vector3 mouseLocation = Input.mousePosition;

            if (UICamera.Raycast(mouseLocation, out hit))
            {
                // A hit on a collider under another panel leaves the alpha as it was.
                if (PanelToModifier == NGUITools.FindInParents<UIPanel>(hit.collider.gameObject))
                {
                    PanelToModifier.alpha = HoverAlpha;
                }
            }
            else
            {
                PanelToModifier.alpha = DefaultAlpha;
            }
        }
    }
}
