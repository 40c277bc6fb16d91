/*
 * During layout repositioning, sets the pixel offset of the UIAnchor on this object to
 * TargetOffset when the screen fits the target size. On larger screens the anchor keeps whatever
 * offset it already had.
 */
using UnityEngine;
using Onyx;

namespace Game.UI
{
    /** This component should be on the interior-content of the Frame
	 * (and may be used with a Reposition to sync up with any changes
	 * any other component makes). It will consult another component
	 * (say, the exterior) to allow consumers to scale the Frame
	 * to a large size while preserving the visible size by adjusting
	 * the interior elements to be a pixel offset.
	 * 
	 * This is controlled explicitly via an Apply() call, instead
	 * of listening for events, by design
	 */
    public class UIFrameInterior : UILayoutComponent
    {
        public int TargetWidth = 1280;
        public int TargetHeight = 720;
        public Vector2 TargetOffset = Vector2.zero;

        public override void Reposition()
        {
            // Both screen sizes must be within the target; exceeding either leaves the anchor
            // untouched.
            if (Screen.width <= TargetWidth && Screen.height <= TargetHeight)
            {
                var anchor = GetComponent<UIAnchor>();

                // Without an anchor on this object, repositioning does nothing.
                if (anchor)
                {
                    anchor.PixelOffset = TargetOffset;
                }
            }
        }
    }
}
