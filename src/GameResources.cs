/*
 * Where the game's loose resources are found: the override folder, whose files take the place of
 * the shipped ones, and scene loading for level changes. Dialogue audio has no sound bank to load
 * here, as no sound plays.
 */
using System.Collections;
using System.IO;
using Game;
using Game.GameData;
using UnityEngine;

public static class GameResources
{
    /// <summary>The override folder, ending in '/', as it appears in a resource's full path.</summary>
    public static string OverridePath
    {
        get { return ResourceManager.GetOverrideDirectory() + "/"; }
    }

    /// <summary>The override copy of the named file, or an empty string when there is none.</summary>
    public static string GetOverridePath(string fileName)
    {
        if (string.IsNullOrEmpty(fileName))
            return string.Empty;
        string path = FileUtility.CombinePath(ResourceManager.GetOverrideDirectory(), fileName);
        return File.Exists(path) ? path : string.Empty;
    }

    /// <summary>Loads the scene in place of the current ones and waits until it is loaded.</summary>
    public static IEnumerator LoadScene(string sceneName, bool transitionalLoad)
    {
        yield return SceneLoadManager.LoadSceneAsync(sceneName, SceneLoadMode.NonAdditive);
    }

    public static void LoadDialogueAudio(string name)
    {
    }

    /// <summary>The bug reporter's arguments naming where the player is.</summary>
    public static string GetCrashBuddyRegionAreaArguments()
    {
        MapGameData map = GameState.Instance != null ? GameState.Instance.CurrentMap : null;
        return map != null ? "-area \"" + map.DebugName + "\"" : string.Empty;
    }
}
