/*
 * The options window. Its controls edit the game's options (Options) directly; its layout differs between the main menu and a game in progress (new-game mode also lets the
 * difficulty be changed). ToggleGameMode switches between the game options and the difficulty
 * (game mode) settings; from the main menu it opens the window in the new-game layout, whose start
 * button begins the new game.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIOptionsManager : UISingletonHudWindow<UIOptionsManager>
	{
		public UIOptionsManager()
		{
			WindowType = Game.GameData.WindowType.Options;
		}

		public enum OptionsMenuLayout
		{
			MainMenu,
			InGame,
			NewGame
		}

		public GameObject GameOptionsContent;
		public GameObject GameModeContent;
		public UIMultiSpriteImageButton NewGameStartButton;

		public OptionsMenuLayout MenuLayout { get; private set; }
		public bool InGame { get { return MenuLayout == OptionsMenuLayout.InGame; } }
		public bool ShowingGameMode { get; private set; }

		/// The options the window's controls edit.
		public GameMode Options { get { return GameState.Option; } }

		[Tooltip("Shows the window mode the options hold (fullscreen, windowed...).")]
		public UIDropdownMenu DisplayModeDropdown;

		public void SetMenuLayout(OptionsMenuLayout layout)
		{
			MenuLayout = layout;
		}

		public void ShowWindowNewGame()
		{
			SetMenuLayout(OptionsMenuLayout.NewGame);
			ShowWindow();
		}

		public void ToggleGameMode()
		{
			ShowingGameMode = !ShowingGameMode;
			if (GameOptionsContent) GameOptionsContent.SetActive(!ShowingGameMode);
			if (GameModeContent) GameModeContent.SetActive(ShowingGameMode);
			if (ShowingGameMode && !IsVisible) ShowWindowNewGame();
		}

		protected override void OnyxStart()
		{
			base.OnyxStart();
			NewGameStartButton.onClick += OnNewGameStartClick;
		}

		private void OnNewGameStartClick(GameObject sender)
		{
			if (MenuLayout != OptionsMenuLayout.NewGame)
				return;
			FrontEndTitleIntroductionManager.Start();
			HideWindow();
		}

		/// The difficulty is chosen freely for a new game; in a game it can't change.
		public bool GetCanChangeDifficulty(GameDifficulty difficulty)
		{
			return MenuLayout != OptionsMenuLayout.InGame || (GameState.Option != null && GameState.Option.Difficulty == difficulty);
		}

		/// The window mode changed outside the window (the player switched it with a key): the
		/// window mode control shows it again.
		public void ForceUpdateFullscreen()
		{
			if (DisplayModeDropdown)
				DisplayModeDropdown.SelectedItem = Options.DisplayMode;
		}

		protected override bool Hide(bool forced)
		{
			ShowingGameMode = false;
			return base.Hide(forced);
		}
	}
}
