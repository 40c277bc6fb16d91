/*
 * Opens URL through SteamManager.OpenWebUrl when the button's OnClick message arrives.
 */
#region Imports

using UnityEngine;

using Onyx;
using Game;

#endregion

namespace Game.UI
{
    [ClassTooltip("Follows the specified link when the button is preseed.")]
	public class UIFollowLinkButton : OnyxBehavior
	{
        public string URL;

		#region Interface Overrides (OnyxBehavior)
		void OnClick()
		{
            SteamManager.OpenWebUrl(URL);
		}
		#endregion
	}
}
