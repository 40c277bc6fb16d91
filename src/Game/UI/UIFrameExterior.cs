/*
 * Shows the frame's exterior only when the screen is wider or taller than the target size, and
 * hides it otherwise. This is checked in Start and again on each Apply call.
 */
using UnityEngine;

namespace Game.UI
{
    /** This component should be on the exterior image/elements of the frame,
	 * and will hide itself (by consulting a component, like the interior
	 * or the background) when the target resolution is small enough 
	 * that the exterior frame is not needed.
	 * 
	 * This is controlled explicitly via an Apply() call, instead
	 * of listening for events, by design
	 */
    public class UIFrameExterior : MonoBehaviour
    {
        public int TargetWidth = 1280;
        public int TargetHeight = 720;

        private void Start()
        {
            Apply();
        }

        public void Apply()
        {
            // Example: at 1280x720 the exterior hides, while at 1366x720 the width exceeds the
            // target and it shows.
            if (Screen.width <= TargetWidth && Screen.height <= TargetHeight)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }
    }
}
