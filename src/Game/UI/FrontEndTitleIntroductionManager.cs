/*
 * The title introduction of the main menu scene: it starts when the player begins a new game
 * from the menu, and begins the new game that the global settings name (their start map and
 * party); once that map has loaded, character creation opens for the new player. ShowDebug draws
 * its state for debugging.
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
			GameState.OnLevelLoaded += OnNewGameLevelLoaded;
			GameState.LoadToNewGame(settings.NewGameStartMap.SceneName, settings.NewGameParty);
		}

		private static void OnNewGameLevelLoaded(string sceneName)
		{
			GameState.OnLevelLoaded -= OnNewGameLevelLoaded;
			CharacterStats stats = GameState.PlayerCharacter.GetComponent<CharacterStats>();
			UICharacterCreationManager.Instance.OpenCharacterCreation(UICharacterCreationManager.CharacterCreationType.NewPlayer, stats.gameObject, 0, stats.Level, stats.Experience, false);
		}

		public static bool HasStarted()
		{
			return s_started;
		}
	}
}
