/*
 * Shows one injury slot with exactly one of two sprites active: ActiveIcon when the slot is lit
 * and InactiveIcon when it is not.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    public class UIInjuryIcon : OnyxBehavior
    {
        public UISprite InactiveIcon;
        public UISprite ActiveIcon;

        public void RefreshIcon(bool active)
        {
            if(active)
            {
                ActiveIcon.gameObject.SetActive(true);
                InactiveIcon.gameObject.SetActive(false);
            }
            else
            {
                ActiveIcon.gameObject.SetActive(false);
                InactiveIcon.gameObject.SetActive(true);
            }
        }
    }
}
