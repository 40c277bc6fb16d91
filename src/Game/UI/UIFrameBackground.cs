/*
 * Saves the starting scale once in Start. Apply subtracts ScaleDown from that saved scale when the
 * screen fits the target size. Because Apply always works from the saved value, repeated calls
 * don't shrink further, but on larger screens it never restores the original.
 */
using UnityEngine;

namespace Game.UI
{
    /** This component should be on the background of the Frame, 
	 * and it will consult another component (say, the exterior)
	 * to allow consumers to scale the Frame to a large size,
	 * while preserving the visible size by scaling the background down.
	 * 
	 * This is controlled explicitly via an Apply() call, instead
	 * of listening for events, by design
	 */
    public class UIFrameBackground : MonoBehaviour
    {
        public int TargetWidth = 1280;
        public int TargetHeight = 720;

        public Vector2 ScaleDown = new Vector2(8f, 8f);

        private Vector3 m_OriginalScale;

        void Start()
        {
            m_OriginalScale = transform.localScale;
            Apply();
        }

        public void Apply()
        {
            // Both sizes must fit: 1280x720 qualifies, while 1280x800 does not.
            if (Screen.width <= TargetWidth && Screen.height <= TargetHeight)
            {
                // Example: a saved scale of (100, 100, 1) with ScaleDown (8, 8) becomes (92, 92,
                // 1); the cast leaves z unchanged.
                transform.localScale = m_OriginalScale - (Vector3)ScaleDown;
            }
        }
    }
}
