/*
 * The window shown when the party has died: the player loads a save or returns to the main menu.
 */
using Onyx;

namespace Game.UI
{
	public class UIDeathManager : UISingletonHudWindow<UIDeathManager>
	{
		public UIDeathManager()
		{
			WindowType = Game.GameData.WindowType.Death;
		}

		public override bool CanShow()
		{
			return true;
		}
	}
}
