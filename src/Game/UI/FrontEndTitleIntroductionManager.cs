/*
 * The title introduction of the main menu scene: it starts when the player begins a new game
 * from the menu, and begins the new game that the global settings name (their start map and
 * party). ShowDebug draws its state for debugging.
 */
using Game.GameData;

namespace Game.UI
{
	public static class FrontEndTitleIntroductionManager
	{
		public static bool ShowDebug;

		private static bool s_started;

		public static void Start()
		{
			s_started = true;
			NewGameSettingsComponent settings = GlobalGameSettingsGameData.Instance.NewGameSettingsComponent;
			GameState.LoadToNewGame(settings.NewGameStartMap.SceneName, settings.NewGameParty);
		}

		public static bool HasStarted()
		{
			return s_started;
		}
	}
}
