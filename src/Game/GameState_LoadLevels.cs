/*
 * Moves the game between scenes. A faded change stores the target in m_pendingMap and hooks the
 * fade's end, which calls ChangeLevel and so HandleLevelSwitch. That tears down combat, party
 * behaviors and conversations, saves the outgoing scene's data and starts the async load. Once the
 * new scene is in, FinalizeLevelLoad sets the current map, grants first-visit exploration XP,
 * spawns the party, runs first-load setup, may autosave and fires the level events before clearing
 * the loading flags. Errors in either stage are logged and send the game back to the main menu,
 * and CountWords adds the words of shown text to WordCountSeen.
 */
using UnityEngine;
using Onyx;
using System;
using System.Collections.Generic;
using Game;
using Game.UI;
using System.IO;
using Game.GameData;

namespace Game
{
public partial class GameState
{    
    /// <summary>
    /// Marks the coming load as a new game, so FinalizeLevelLoad activates the new game bonuses and
    /// skips its autosave. It also passes the optional debug party to PartySpawner before the fade
    /// starts.
    /// </summary>
    public static void LoadToNewGame(string scene, DebugPartySetupGameData overrideParty)
    {
        NewGame = true;
        IsLoading = true;
        PartySpawner.OverridePartySetup = overrideParty;

        Debug.Log("\n");
        Debug.Log("------- BEGIN LEVEL LOAD INITIATED --------" +
            "        Pending level = " + scene + ". (NEW GAME)");

        ChangeLevelAfterFade(WorldMap.GetMapData(scene), AudioFadeMode.MusicAndFx);
    }

    /// <summary>
    /// The party, combat and scene saving steps run only in a game session. The scene load itself
    /// runs whenever a SceneLoadManager exists, so it also covers loads from the front end.
    /// IsRestoredLevel comes from whether saved data already exists for the target scene.
    /// </summary>
    public static void HandleLevelSwitch(MapGameData map)
    {
        try
        {
            if (IsInGameSession)
            {
                // Ends combat without the delay, so saving is not blocked in the new scene.
                if (InCombat) { EndCombat(false); }

                foreach (PartyMember member in Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
                {
                    if (member == null) { continue; }
                    if (member.AIController) { member.AIController.BehaviorStack.PopAllBehaviors(); }
                    Stealth stealth = member.GetComponent<Stealth>();
                    if (stealth)
                    {
                        stealth.ClearAllSuspicion();
                    }
                }

                // Entering a ship crew map from one without a crew pushes the current party, and
                // leaving crew maps pops it. Moving between two crew maps, or between two maps
                // without a crew, does neither.
                if (map.HasShipCrew && !Instance.CurrentMapHasShipCrew)
                {
                    Onyx.SingletonBehavior<PartyManager>.Instance.PushCurrentParty();
                }
                //Is at the end of this else/if so that change level to world map can transfer the pushed party's control transfers.
                else if (!map.HasShipCrew && Instance.CurrentMapHasShipCrew)
                {
                    Onyx.SingletonBehavior<PartyManager>.Instance.PopCurrentParty();
                }

                StartPoint.s_ChosenStartPoint = null;
                IsLoading = true;

                ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnSceneExited);

                Onyx.SingletonBehavior<ConditionalToggleManager>.Instance.ResetBetweenSceneLoads();

                // Runs after OnSceneExited is broadcast, so anything scripts change on exit is
                // included in the saved scene data.
                SaveLoadManager.SaveCurrentSceneData();

                Onyx.SingletonBehavior<ConversationManager>.Instance.KillAll();

                IsRestoredLevel = SaveLoadManager.DoesSaveFileForSceneExist(map.SceneName);
            }

            if (SceneLoadManager.Instance)
            {
                SceneLoadManager.Instance.AsyncLoadAndSwitchToScene(map, false);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
            ReturnToMainMenuFromError();
        }
    }

    /// <summary>
    /// Cached delegate for ChangeLevelOnFadeComplete, created on first use and combined into
    /// OnFadeEnded.
    /// </summary>
    static FadeManager.OnFadeEnd s_changeLevelFadeEndAdded = null;
    /// <summary>
    /// Only one faded change can be pending. While m_pendingMap is set, any further request returns
    /// at once, so the first request wins. Reset also clears m_pendingMap, which lets a new request
    /// through.
    /// </summary>
    public static void ChangeLevelAfterFade(MapGameData map, AudioFadeMode audioFadeMode)
    {
        if (m_pendingMap != null) { return; }
        m_pendingMap = map;
        FadeManager fadeManager = Onyx.SingletonBehavior<FadeManager>.Instance;
        FadeManager.OnFadeEnd eh = fadeManager.OnFadeEnded;
        if (s_changeLevelFadeEndAdded == null) { s_changeLevelFadeEndAdded = ChangeLevelOnFadeComplete; }
        fadeManager.OnFadeEnded = (FadeManager.OnFadeEnd)System.Delegate.Combine(eh, s_changeLevelFadeEndAdded);
        Onyx.SingletonBehavior<FadeManager>.Instance.FadeForTransition(m_pendingMap, audioFadeMode);
    }

    static FadeManager.OnFadeEnd s_changeLevelFadeEndRemoved = null;
    /// <summary>
    /// Unhooks itself first, so the next fade does not fire it again. It then changes level
    /// synchronously and only afterwards clears m_pendingMap, so HasPendingMap stays true
    /// throughout HandleLevelSwitch.
    /// </summary>
    private static void ChangeLevelOnFadeComplete()
    {
        FadeManager fadeManager = Onyx.SingletonBehavior<FadeManager>.Instance;
        FadeManager.OnFadeEnd eh = fadeManager.OnFadeEnded;
        if (s_changeLevelFadeEndRemoved == null) { s_changeLevelFadeEndRemoved = ChangeLevelOnFadeComplete; }
        fadeManager.OnFadeEnded = (FadeManager.OnFadeEnd)System.Delegate.Remove(eh, s_changeLevelFadeEndRemoved);
        ChangeLevel(m_pendingMap);
        m_pendingMap = null;
    }
    
    public static void ChangeLevel(MapGameData map)
    {
        HandleLevelSwitch(map);
    }
    
    /// <summary>
    /// Marks every DestroyOnLevelLoad as not limited to in-game levels and sets a flag that the
    /// main menu reads. It then waits until SaveLoadManager reports it is safe before resetting and
    /// loading the main menu.
    /// </summary>
    public static void ReturnToMainMenuFromError()
    {
        var destroyOnLevelLoads = ResourceManager.FindObjectsOfType<DestroyOnLevelLoad>();
        if (destroyOnLevelLoads != null)
        {
            foreach (var destroyOnLevelLoad in destroyOnLevelLoads)
            {
                destroyOnLevelLoad.InGameLevelOnly = false;
            }
        }

        Debug.Log("\n");
        Debug.Log("------- LOAD TO MAIN MENU --------\n\n");
        global::Game.UI.UIMainMenuManager.s_ReturningToMainMenuFromError = true;
        SaveLoadManager.WaitUntilSafeToSaveLoad();
        Instance.Reset(ResetStyle.FrontEnd);
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).DeletedAllObjectsInContainer();
        SceneLoadManager.Instance.LoadScene("MainMenu", SceneLoadMode.NonAdditive);
    }

    /// <summary>
    /// Loads a save file and goes to the map it was saved on, whose scene restores the saved objects.
    /// </summary>
    public static void LoadGame(string filename)
    {
        Instance.Reset(ResetStyle.LoadedGame);
        // The reset makes the next scene load the first, which loads DesignGlobal again: the one loaded goes.
        UnityEngine.SceneManagement.SceneManager.UnloadScene("DesignGlobal");
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).DeletedAllObjectsInContainer();
        // If the file cannot be read, the method returns with the game already reset and no level
        // change. Otherwise LoadedGame and LoadedFileName are set before an immediate, unfaded
        // ChangeLevel to the saved scene.
        SaveGameMetadata metadata = SaveLoadManager.LoadSaveFileFromDisk(filename);
        if (metadata == null) { return; }
        LoadedGame = true;
        LoadedFileName = metadata.FileName;
        ChangeLevel(metadata.SceneName);
    }

    public static void LoadLevel(MapType level)
    {
        // Resolves the map type and loads it directly. An unknown type is only logged.
        MapGameData mapData = WorldMap.GetMapData(level);
        if (mapData != null)
        {
            LoadLevel(mapData);
        }
        else
        {
            Debug.LogError("Unable to find a map with ID '" + level + "'. Ensure it has a corresponding Game Data 'MapGameData' object.");
        }
    }

    /// <summary>
    /// Given a string, finds a corresponding game data entry with matching map name.
    /// If unable to find, reports an error.
    /// </summary>
    public static void LoadLevel(string level)
    {
        MapGameData mapData = WorldMap.GetMapData(level);
        if (mapData != null)
        {
            LoadLevel(mapData);
        }
        else
        {
            Debug.LogError("Unable to find a map named '" + level + "'. Ensure it has a corresponding Game Data 'MapGameData' object.");
        }
    }
    
    /// <summary>
    /// Loads the scene of the given map.
    /// </summary>
    public static void LoadLevel(MapGameData map)
    {
        //Destroy persisted things that don't need to be
        if (Onyx.SingletonBehavior<PartyManager>.Instance) {
            // Each party member's behavior stack is destroyed outright rather than popped, as
            // HandleLevelSwitch does.
            foreach (PartyMember member in Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
            {
                if (member != null && member.AIController)
                {
                    member.AIController.BehaviorStack.Destroy();
                }
            }
        }

        StartPoint.s_ChosenStartPoint = null;

        if (Onyx.SingletonBehavior<ConditionalToggleManager>.Instance) {
            Onyx.SingletonBehavior<ConditionalToggleManager>.Instance.ResetBetweenSceneLoads();
        }

        // Clearing s_firstLoad here means FinalizeLevelLoad does not clear the working save data
        // for this load, and the combat update becomes active.
        s_firstLoad = false;
        IsRestoredLevel = SaveLoadManager.DoesSaveFileForSceneExist(map.SceneName);
        // The load runs as a coroutine on the GameState instance, so it needs Instance to exist
        // and stops if that object is destroyed.
        Instance.StartCoroutine(GameResources.LoadScene(map.SceneName, transitionalLoad:true));
    }

    /// <summary>
    /// Logs the pending scene, fires OnLevelUnload with the map being loaded, then creates the
    /// in-game global prefab object.
    /// </summary>
    public void HandleBeginLevelSwitch(MapGameData mapData)
    {
        Debug.Log("\n");
        Debug.Log("------- BEGIN LEVEL LOAD INITIATED --------" +
            "        Pending level = " + mapData.SceneName + ".");

        OnLevelUnload.Trigger(mapData);

        GameUtilities.CreateInGameGlobalPrefabObject();
    }

    /// <summary>
    /// Moves the current map into PreviousScene, which is saved with the game, then looks up the
    /// new map by scene name.
    /// </summary>
    public void SetActiveScene(string name)
    {
        PreviousScene = CurrentMap;
        CurrentMap = WorldMap.GetMapData(name);
    }

    /// <summary>
    /// Runs after a scene has loaded. A null CurrentMap, or one whose DisplayName is negative, is
    /// replaced with the map of the active scene. CouldAccessStashOnLastMap is computed from the
    /// map held before that replacement, and it is true when there was none.
    /// </summary>
    public void FinalizeLevelLoad()
    {
        try
        {
            MapGameData oldMap = CurrentMap;
            if (CurrentMap == null || CurrentMap.DisplayName < 0)
            {
                SetActiveScene(SceneLoadManager.Instance.GetActiveSceneName());
            }
            CouldAccessStashOnLastMap = oldMap == null || WorldMap.Instance.GetCanAccessStash(oldMap.MapType);
            if (s_firstLoad)
            {
                SaveLoadManager.ClearWorkingSaveData();
                s_firstLoad = false;
            }

            bool isWorldMap = CurrentMap != null && CurrentMap.IsWorldMap();

            // Reveal some special level things if not from a load.
            if (!isWorldMap)
            {
                // Exploration XP is granted once per map, on the first visit outside the world
                // map, when the map allows it. The amount is MapExplorationExperience times the
                // map's ExpectedPlayerLevel, so 50 and level 4 give 200 before party bonuses. The
                // visited mark stops a later entry from granting it again.
                if (CurrentMap != null && !WorldMap.Instance.HasVisited(CurrentMap) && CurrentMap.GrantsExplorationXp)
                {
                    WorldMap.Instance.SetHasVisited(CurrentMap);
                    int exp = ExperienceTable.GameData.MapExplorationExperience * CurrentMap.ExpectedPlayerLevel;

                    // This will take in to account all card bonuses and experience bonuses
                    int totalExp = Onyx.SingletonBehavior<PartyManager>.Instance.GetSumTotalXPAssignedToParty(exp);

                    ExperienceBreakdown eBreakdown = new ExperienceBreakdown();
                    eBreakdown.SetContent_ExploreMap(CurrentMap.GetDisplayName());
                    eBreakdown.SetTotalXP(totalExp);

                    Onyx.SingletonBehavior<PartyManager>.Instance.AssignXPToParty(exp, evenly: true, breakdown: eBreakdown);

                }

                StartPoint.SpawnPartyAtMostAppropriateLocation();
            }

            //Important items we should do once on first level to be valid (i.e. after all above code is done).
            if (IsFirstSceneLoad)
            {
                // NumSceneLoads is increased only near the end of this method, so IsFirstSceneLoad
                // stays true for the whole call on the first load after a reset.
                OnFirstLevelLoaded.Trigger(SceneLoadManager.Instance.GetActiveSceneName());

                Onyx.SingletonBehavior<LootManager>.Instance.LoadFromLootSettings();

                //Force UI on
                if (Onyx.SingletonBehavior<InGameHUD>.Instance)
                {
                    Onyx.SingletonBehavior<InGameHUD>.Instance.ForceShowUI();
                }

                //Game Play Stats
                if (AnalyticsManager.Instance != null)
                {
                    Guid SessionID = Guid.Empty;
                     
                    if (PlayerCharacter)
                    {
                        //Start Game Play Stats Collection 
                        SessionID = PlayerCharacter.GetComponent<Player>().SessionID;
                    
                        AnalyticsManager.Instance.GameSessionBegin(SessionID, NewGame, LoadedGame, false);
                    }
                }
            }

            if (Onyx.SingletonBehavior<FogOfWar>.Instance)
            {
                Onyx.SingletonBehavior<FogOfWar>.Instance.SetupPartyMemberRevealers();
            }

            bool inGame = PlayerCharacter != null;
            // This reduces to being on the world map or having a player. The autosave inside needs
            // a scene reached in normal play: not a loaded game, not a new game, not the first
            // load, and not with minimal UI. Tiles are forced visible only while that autosave is
            // written.
            if ((!isWorldMap && inGame) || isWorldMap)
            {
                if (!LoadedGame && !NewGame && !IsFirstSceneLoad && !Onyx.SingletonBehavior<InGameHUD>.Instance.GetMinimalUIStateActivate())
                {
                    if (Onyx.SingletonBehavior<FogOfWar>.Instance)
                    {
                        Onyx.SingletonBehavior<FogOfWar>.Instance.WaitForFogUpdate();
                    }
                    if (Onyx.SingletonBehavior<WorldMapFogOfWar>.Instance)
                    {
                        Onyx.SingletonBehavior<WorldMapFogOfWar>.Instance.ForceUpdate();
                    }

                    Camera mainCamera = Onyx.OnyxMainCamera.MainCamera;
                    if (mainCamera != null)
                    {
                        CameraControl camControl = mainCamera.GetComponent<CameraControl>();

                        if (camControl != null)
                        {
                            camControl.FocusOnPlayer(0f);
                            camControl.UpdateCamera();
                        }
                    }

                    if (Onyx.SingletonBehavior<StreamTileManager>.Instance)
                    {
                        Onyx.SingletonBehavior<StreamTileManager>.Instance.ForceAllTilesVisible = true;
                        Onyx.SingletonBehavior<StreamTileManager>.Instance.UpdateFrustumVisibleTileList();
                    }

                    //Create your rich save.
                    Autosave();

                    if (Onyx.SingletonBehavior<StreamTileManager>.Instance)
                    {
                        Onyx.SingletonBehavior<StreamTileManager>.Instance.ForceAllTilesVisible = false;
                    }
                }
            }

            OnLevelLoaded.Trigger(SceneLoadManager.Instance.GetActiveSceneName());
            ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnLevelLoaded);

            // OnSceneEntered is skipped when restoring a manual save but fires for new games,
            // level changes and autosave loads.
            if (!LoadedGame || IsLoadingAutosave)
            {
                OnSceneEntered.Trigger(SceneLoadManager.Instance.GetActiveSceneName());
                ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnSceneEntered);
            }

            OnFinalizeLevelLoaded.Trigger(SceneLoadManager.Instance.GetActiveSceneName());

            if (NewGame)
            {
                Onyx.SingletonBehavior<NewGameBonusManager>.Instance.ActivateBonuses(NewGameBonusActivationMethod.OnGameStart);
            }

            // IsLoading and NewGame are cleared only after all the level events have fired.
            IsLoading = false;

            NewGame = false;

            if (Onyx.SingletonBehavior<PartyManager>.Instance) {
                if (UIPartyPortraitBar.Instance) {
                    UIPartyPortraitBar.Instance.RefreshPortraits();
                }

                Onyx.SingletonBehavior<PartyManager>.Instance.SelectAllPartyMembers();
            }

            NumSceneLoads++;

            if (CurrentMap != null) //Can be null in cutscene loads
            {
                TutorialManager.TutorialTrigger trigger = new TutorialManager.TutorialTrigger(TutorialEventType.EnteredMap);
                trigger.Map = CurrentMap;
                TutorialManager.STriggerTutorialsOfType(trigger);
                // Every map except the one named here sets the AllowIntroShortcut preference to 1.
                // Nothing here sets it back.
                if (CurrentMap.MapType != MapType.AR_2101_Prologue_Exterior)
                {
                    PlayerPrefs.SetInt("AllowIntroShortcut", 1);
                }
            }

            // LoadedGame, IsLoadingAutosave and IsRestoredLevel are cleared last, so all the steps
            // above still see how this level was reached.
            Instance.UnsetLoadedGameFlags();
            ResourceManager.RemoveNullEntriesFromAssetCache();

            //Game Play Statistics
            if (CurrentMap != null && CurrentMap.ID != Guid.Empty)
            {
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.MapEnter(CurrentMap);
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            ReturnToMainMenuFromError();
        }
    }

    public void UnsetLoadedGameFlags()
    {
        LoadedGame = false;
        IsLoadingAutosave = false;
        IsRestoredLevel = false;
    }

    /// <summary>
    /// Counts one word each time the text moves from a separator into other characters. Text
    /// between &lt; and &gt; is skipped and does not end a word, so "Hello, &lt;b&gt;big&lt;/b&gt;
    /// world" counts 3 while "big&lt;i&gt;ger" counts 1. Nothing is counted when no GameState
    /// instance exists. With conversation logging on, the raw string, tags included, is appended to
    /// the log file followed by a newline.
    /// </summary>
    public static void CountWords(string str)
    {
        if (Instance != null) {

            bool inWord = false;
            bool inTag = false;
            // Changed for performance to not be an array read.
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == '<')
                {
                    inTag = true;
                }
                else if (inTag)
                {
                    if (str[i] == '>')
                    {
                        inTag = false;
                    }
                }
                else if (Char.IsPunctuation(str[i]) || Char.IsWhiteSpace(str[i]))
                {
                    if (inWord) { inWord = false; }
                }
                else
                {
                    if (!inWord)
                    {
                        inWord = true;
                        GameState.Instance.WordCountSeen++;
                    }
                }
            }
            if (Instance.m_logConversations)
            {
                File.AppendAllText(Instance.m_logConversationsToFile, str + "\n");
            }
        }
    }    
}
}
