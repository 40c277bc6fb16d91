/*
 * Deactivates its own object when enabled if the graphics device name starts with Prefix; a null
 * or empty Prefix leaves the object active.
 */
using UnityEngine;

namespace Onyx
{
	[ClassTooltip("Disables the object if the user is on a certain type of graphics card.")]
	public class DisableByGraphicsCard : OnyxBehavior
	{
        [Tooltip("Prefix to check for on the graphics device name.")]
        public string Prefix;

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (!string.IsNullOrEmpty(Prefix) && SystemInfo.graphicsDeviceName.StartsWith(Prefix))
            {
                gameObject.SetActive(false);
            }
        }
	}
}
