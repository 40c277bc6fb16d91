/*
 * Each time this object is enabled, the chosen clipping mode is applied to the UIPanel on the same
 * object; without a panel nothing happens.
 */
using UnityEngine;

namespace Game.UI
{
    public class UIOnEnableChangePanelClip
        : MonoBehaviour
    {
        public UIDrawCall.Clipping Clip = UIDrawCall.Clipping.None;

        private void OnEnable()
        {
            UIPanel panel = GetComponent<UIPanel>();
            if (panel)
            {
                panel.clipping = Clip;
            }
        }
    }
}
