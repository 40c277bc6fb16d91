/*
 * The main menu's new-game shortcut: it starts the title introduction straight away.
 */
namespace Game.UI
{
	public static class UIMainMenuClickHandler
	{
		public static void StartIntroShortcut()
		{
			FrontEndTitleIntroductionManager.Start();
		}
	}
}
