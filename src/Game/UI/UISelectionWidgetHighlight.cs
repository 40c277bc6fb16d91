/*
 * Points the optional anchor and stretch components at a target widget so the highlight follows
 * it. RepositionAnchor forces the anchor to update, and either component may be left unset.
 */
using UnityEngine;

namespace Game.UI
{
    public class UISelectionWidgetHighlight : MonoBehaviour
    {
        public UIAnchor Anchor;
        public UIStretch Stretch;
        
        public void SetWidgetTarget(IUIWidget widgetToTarget)
        {
            if (Anchor != null)
            {
                Anchor.LayoutContainer = widgetToTarget;
            }

            if (Stretch != null)
            {
                Stretch.LayoutContainer = widgetToTarget;
            }
        }

        public void RepositionAnchor()
        {
            if (Anchor != null)
            {
                Anchor.Reposition();
            }
        }
    }
}
