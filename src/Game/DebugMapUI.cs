/*
 * Draws a cheat-only debug window that F11 shows and hides. In it a tester picks a map and either
 * starts a new game there with a chosen party setup and difficulty, or moves the current party
 * there. Update flips the shared visibility flag. OnGUI opens the window through IMGUIHelper and,
 * while the mouse is over it, swallows clicks and turns off camera scrolling. DrawDebugWorldMap is
 * the window callback that lays out the controls and runs the chosen action. The map and party
 * choices are kept across sessions as GUID strings in PlayerPrefs and are reloaded the first time
 * the window draws with nothing selected.
 */
using Onyx;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// All state is static, so there is a single window per process, and selections and filters
    /// stay as they were across Hide and Show.
    /// </summary>
    public static class DebugMapUI
    {
        /// <summary>
        /// Read by OnGUI each frame; written by Update, Show and Hide, and cleared after START or
        /// GO runs.
        /// </summary>
        static bool s_isVisible = false;

        static Vector2 s_mapScrollPos;
        static Vector2 s_partyScrollPos;
        private static Game.GameData.MapGameData s_mapSelection;
        private static Game.GameData.DebugPartySetupGameData s_partySelection;
        static string s_mapFilter;
        static string s_partyFilter;
        /// <summary>
        /// The selection grid index is cast straight back to GameDifficulty, which matches only
        /// while the enum values run 0, 1, 2… in declaration order.
        /// </summary>
        static string[] s_difficultyNames = System.Enum.GetNames(typeof(Game.GameData.GameDifficulty));
        /// <summary>
        /// After the options block in DrawDebugWorldMap, exactly one of these two flags is true.
        /// </summary>
        static bool s_modeNewGame;
        static bool s_modeTransition;
        static bool s_rescaleParty;
        /// <summary>
        /// Records that this class turned off camera scrolling, so it turns scrolling back on only
        /// once and only when it was the one that turned it off.
        /// </summary>
        static bool s_isBlockingScrolling;

        const string DebugMapSelectionPrefKey = "DebugMapSelection";
        const string DebugPartySelectionPrefKey = "DebugPartySelection";

        /// <summary>
        /// Half the screen minus 100 px; for a 1920 px screen this gives 860, so a window at x =
        /// 1010 ends at 1870, leaving a 50 px right margin.
        /// </summary>
        static float width
        {
            get
            {
                return Screen.width / 2f - 100f;
            }
        }

        /// <summary>
        /// Must be called once per frame by the owner; the key does nothing unless a GameState
        /// exists and cheats are enabled.
        /// </summary>
        public static void Update()
        {
            if (GameState.Instance
                && GameState.Instance.CheatsEnabled
                && GameInput.GetKeyDown(KeyCode.F11, true))
            {
                s_isVisible = !s_isVisible;
            }
        }

        static GUIContent s_windowTitleContent;
        /// <summary>
        /// mousePosInWindow stays false while hidden, so hiding the window also runs the branch
        /// that restores camera scrolling.
        /// </summary>
        public static void OnGUI()
        {
            bool mousePosInWindow = false;
            if (s_isVisible)
            {
                // Created once and reused, so OnGUI does not allocate new content on every GUI
                // event.
                if (s_windowTitleContent == null)
                {
                    s_windowTitleContent = new GUIContent("Debug Transition");
                }

                int windowID = 61;
                Rect rect = new Rect(
                    Screen.width / 2f + 50f,
                    50,
                    width,
                    Screen.height - 250);


                Rect toolWindowRect = IMGUIHelper.Instance.Window(windowID, rect, DrawDebugWorldMap, s_windowTitleContent);

                // Set the position of the window for mouse input filtering
                Vector3 pos = GameInput.MousePosition;
                // GUI rects have y growing downward and the mouse position has y growing upward,
                // so y is flipped: on a 1080 px screen a mouse y of 1000 becomes 80, which lies
                // inside a window whose top is at 50.
                if (toolWindowRect.Contains(new Vector3(pos.x, Screen.height - GameInput.MousePosition.y, Input.mousePosition.z)))
                {
                    // This mouse position is within the tool window
                    mousePosInWindow = true;

                    // Only process GUI events
                    GameInput.HandleAllClicks();

                    if (GameCursor.UiCursor == GameCursor.CursorType.None)
                    {
                        // Most likely we should be changing the cursor to normal, so trigger a proper update
                        GameCursor.UiCursor = GameCursor.CursorType.Normal;
                    }

                    // Scrolling is turned off once on entry, not on every event while the mouse
                    // stays inside.
                    if (CameraControl.Instance && !s_isBlockingScrolling)
                    {
                        s_isBlockingScrolling = true;
                        CameraControl.Instance.EnablePlayerScroll(false);
                    }
                }
            }

            // When the mouse leaves the window or the window is hidden, scrolling comes back
            // exactly once.
            if (!mousePosInWindow)
            {
                if (s_isBlockingScrolling)
                {
                    s_isBlockingScrolling = false;
                    if (CameraControl.Instance)
                    {
                        CameraControl.Instance.EnablePlayerScroll(true);
                    }
                }
            }
        }

        /// <summary>
        /// The starting mode follows whether a player character exists, and the rescale option is
        /// reset on every Show; the F11 path in Update skips this and only flips visibility.
        /// </summary>
        public static void Show()
        {
            s_isVisible = true;
            s_modeNewGame = !GameState.PlayerCharacter;
            s_modeTransition = !s_modeNewGame;

            s_rescaleParty = false;
        }

        public static void Hide()
        {
            s_isVisible = false;
        }

        public static void Toggle()
        {
            if (s_isVisible)
            {
                DebugMapUI.Hide();
            }
            else
            {
                DebugMapUI.Show();
            }
        }

        /// <summary>
        /// Window callback, so IMGUI can run it several times a frame (layout, then repaint); every
        /// Begin must stay matched with its End in the same order on every pass.
        /// </summary>
        static void DrawDebugWorldMap(int windowID)
        {
            // If the lookup returns null, the HasKey check passes again and the lookup repeats on
            // the next draw.
            if (s_mapSelection == null && PlayerPrefs.HasKey(DebugMapSelectionPrefKey))
            {
                s_mapSelection = ResourceManager.GetGameDataObject<GameData.MapGameData>(new System.Guid(PlayerPrefs.GetString(DebugMapSelectionPrefKey)));
            }
            if (s_partySelection == null && PlayerPrefs.HasKey(DebugPartySelectionPrefKey))
            {
                s_partySelection = ResourceManager.GetGameDataObject<GameData.DebugPartySetupGameData>(new System.Guid(PlayerPrefs.GetString(DebugPartySelectionPrefKey)));
            }

            bool isPlayerNull = GameState.PlayerCharacter == null;
            bool isPlayerNotNull = !isPlayerNull;

            GUILayout.BeginVertical();

            // Options. 
            {
                GUILayout.BeginHorizontal(GUILayout.Width(400));
                GUILayout.Label("MODE: ");
                // GUI.enabled is switched around each toggle so that only the mode matching player
                // presence can be clicked.
                GUI.enabled = isPlayerNull;
                bool wasNewGame = GUILayout.Toggle(s_modeNewGame, "New Game");
                GUI.enabled = true;
                GUI.enabled = isPlayerNotNull;
                bool wasTransition = GUILayout.Toggle(s_modeTransition, "Change Map");
                GUI.enabled = true;
                // The mode is forced from player presence: no player means New Game, and an
                // existing player means Change Map, whatever the toggles returned.
                if (isPlayerNull)
                {
                    s_modeNewGame = true;
                    s_modeTransition = false;
                }
                else if (isPlayerNotNull)
                {
                    s_modeNewGame = false;
                    s_modeTransition = true;
                }
                else if (wasNewGame != s_modeNewGame && wasNewGame)
                {
                    s_modeNewGame = true;
                    s_modeTransition = false;
                }
                else if (wasTransition != s_modeTransition && wasTransition)
                {
                    s_modeNewGame = false;
                    s_modeTransition = true;
                }
                if (!s_modeNewGame && !s_modeTransition)
                {
                    s_modeTransition = true;
                }

                GUILayout.EndHorizontal();
            }

            // Change Map shows one full-width column and New Game shows two half-width ones; with
            // width 860 a pane is 844 or 414 px.
            float paneWidth = s_modeTransition ? width - 16 : width / 2 - 16;

            GUILayout.BeginHorizontal();
            // Maps
            {
                GUILayout.BeginVertical(GUILayout.Width(paneWidth));

                GUILayout.Label("MAP");
                var prevMap = s_mapSelection;
                // Only scenes whose names begin with AR_ or RM_ (case-insensitive) are offered.
                GameDataGuiHelper.DrawGameDataPickerButtons<GameData.MapGameData>(
                    ref s_mapSelection,
                    ref s_mapFilter,
                    ref s_mapScrollPos,
                    mapData => mapData.SceneName.StartsWith("AR_", System.StringComparison.InvariantCultureIgnoreCase) ||
                                mapData.SceneName.StartsWith("RM_", System.StringComparison.InvariantCultureIgnoreCase));
                // Reference comparison; the new choice is saved only when the picker changed it
                // during this draw.
                if (s_mapSelection != prevMap)
                {
                    PlayerPrefs.SetString(DebugMapSelectionPrefKey, s_mapSelection.ID.ToString());
                }

                GUILayout.EndVertical();
            }

            if (s_modeNewGame)
            {
                GUILayout.BeginVertical(GUILayout.Width(paneWidth));
                {
                    // Two empty labels push the difficulty grid down by two text rows.
                    GUILayout.Label(string.Empty);
                    GUILayout.Label(string.Empty);
                    // Difficulty, Trial of Iron and Expert are written straight into
                    // GameState.Option on every draw, before START is pressed.
                    GameState.Option.Difficulty = (GameData.GameDifficulty)GUILayout.SelectionGrid((int)GameState.Option.Difficulty, s_difficultyNames, 1);

                    GUILayout.BeginHorizontal();
                    GameState.Option.TrialOfIron = GUILayout.Toggle(GameState.Option.TrialOfIron, "Trial of Iron");
                    GameState.Option.Expert = GUILayout.Toggle(GameState.Option.Expert, "Expert Mode");
                    GUILayout.EndHorizontal();

                    // Party selection
                    GUILayout.Label("PARTY");
                    var prevParty = s_partySelection;
                    GameDataGuiHelper.DrawGameDataPickerButtons<GameData.DebugPartySetupGameData>(
                        ref s_partySelection,
                        ref s_partyFilter,
                        ref s_partyScrollPos,
                        null);
                    if (s_partySelection != prevParty)
                    {
                        PlayerPrefs.SetString(DebugPartySelectionPrefKey, s_partySelection.ID.ToString());
                    }
                }
                GUILayout.EndVertical();
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical(GUILayout.Width(paneWidth));

            // Map description
            if (!DataObject.IsNullOrEmpty(s_mapSelection))
            {
                GUILayout.Label($"MAP: {s_mapSelection.DebugName}");
                GUILayout.Label($"Expected Player Level: {s_mapSelection.ExpectedPlayerLevel}");
                GUILayout.Label($"Expected Party Size: {s_mapSelection.ExpectedPartySize}");
            }
            else
            {
                GUILayout.Label("MAP: None");
            }

            GUILayout.EndVertical();

            if (s_modeNewGame)
            {
                GUILayout.BeginVertical(GUILayout.Width(paneWidth));

                // Party description
                if (!GameData.DebugPartySetupGameData.IsNullOrEmpty(s_partySelection))
                {
                    GUILayout.Label($"PARTY: {s_partySelection.DebugName}");
                    GUILayout.Label($"Level: {s_partySelection.PartyLevel}");
                    // The player is stored apart from PartyMembers, hence the +1: three members
                    // give a party size of 4.
                    GUILayout.Label($"Party Size: {s_partySelection.PartyMembers.Length + 1}");
                    string partyList = $" • {Path.GetFileNameWithoutExtension(s_partySelection.Player)}\n";
                    for (int i = 0; i < s_partySelection.PartyMembers.Length; i++)
                    {
                        partyList += $" • {Path.GetFileNameWithoutExtension(s_partySelection.PartyMembers[i].FilenameReference)}\n";
                    }
                    // TrimEnd(null) strips trailing white space, which removes the last newline.
                    GUILayout.Label(partyList.TrimEnd(null));
                }
                else
                {
                    GUILayout.Label("PARTY: None");
                }

                GUILayout.EndVertical();
            }

            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal();
            GUILayout.FlexibleSpace();
            // Shown in both modes but read only by the Change Map branch of GO.
            s_rescaleParty = GUILayout.Toggle(s_rescaleParty, "Automatically Rescale Party");
            GUILayout.FlexibleSpace();
            GUILayout.EndHorizontal();

            // Start or GO button
            GUI.enabled = !DataObject.IsNullOrEmpty(s_mapSelection) && (!DataObject.IsNullOrEmpty(s_partySelection) || !s_modeNewGame);
            bool doGo = GUILayout.Button(s_modeNewGame ? "START" : "GO");
            if (doGo)
            {
                if (s_modeNewGame)
                {
                    // Start a new game at the map
                    GameState.Option.EnabledGodChallenges.Clear();
                    GameState.LoadToNewGame(s_mapSelection.SceneName, s_partySelection);
                }
                else
                {
                    // Transition to a map
                    if (s_rescaleParty)
                    {
                        // Builds the console command from the map's expected level, e.g. level 12
                        // gives "LevelPartyTo12"; this runs before the level change is started.
                        CommandLine.Exec("LevelPartyTo" + s_mapSelection.ExpectedPlayerLevel);
                    }

                    // The party is sent to the "PartySpawner" start point, and LoadedGame is
                    // cleared before the fade to the new map.
                    GameState.PlayerCharacter.SetStartPoint("PartySpawner", null);
                    GameState.LoadedGame = false;

                    Debug.Log("-- DEBUG MAP TRANSITION TRIGGERED -- (F11)");
                    GameState.ChangeLevelAfterFade(s_mapSelection, AudioFadeMode.MusicAndFx);
                }

                // The button click is consumed so it does not reach the game, and the window
                // closes without calling Hide.
                GameInput.HandleAllClicks();
                s_isVisible = false;
            }
            // Restores GUI.enabled so the rest of the GUI is not drawn greyed out after the
            // button.
            GUI.enabled = true;

            GUILayout.EndVertical();
        }
    }
}
