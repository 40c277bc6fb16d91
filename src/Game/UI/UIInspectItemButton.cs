/*
 * Turns on the HUD's inspect mode when clicked, but only while this component is enabled.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIInspectItemButton : UIIsButton
    {
        void OnClick()
        {
            if (enabled)
            {
                InGameHUD.Instance.InspectMode = true;
            }
        }
    }
}
