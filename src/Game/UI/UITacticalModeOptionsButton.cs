/*
 * On double-click, asks the nearest parent UIOptionsManager to show its new-game window, and does
 * nothing if there is none.
 */
using Onyx;

namespace Game.UI
{
	public class UITacticalModeOptionsButton : OnyxBehavior
	{
		private void OnDoubleClick()
		{
			UIOptionsManager componentInParent = GetComponentInParent<UIOptionsManager>();
			if (componentInParent != null)
			{
				componentInParent.ShowWindowNewGame();
			}
		}
	}
}
