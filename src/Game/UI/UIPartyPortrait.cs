/*
 * One party member's portrait on the HUD's portrait bar; the pointer sprite marks where an ability
 * bar row opened from it points.
 */
using Onyx;

namespace Game.UI
{
	public class UIPartyPortrait : OnyxBehavior
	{
		public UISprite PointerSprite;
	}
}
