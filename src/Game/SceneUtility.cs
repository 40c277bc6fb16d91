/*
 * Pairs area scenes with companion native-assets scenes by naming convention. HasNativeAssetsScene
 * decides from the path and file name whether an area has such a scene. The name and path getters
 * strip one "ar_" or "rm_" prefix, prepend "NV_" and append an optional suffix; the path variant
 * places the result in a folder named after the full area scene name, beside the area scene.
 * IsSceneLoaded checks the loaded scenes by name, and GetShipNativeAssetsAppend builds the suffix
 * used for ship areas.
 */
using Game.GameData;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game
{
    /// <summary>
    /// Scene utilities are used to easily utilize the native assets system with scenes and conversions between them.
    /// </summary>
    public static class SceneUtility
    {
        /// <summary>
        /// Gets a value indicating whether or not the given scene has a native assets scene that should be automatically loaded/unloaded with it.
        /// </summary>
        public static bool HasNativeAssetsScene(Scene scene)
        {
            // Only the scene's path is used, so a scene with an empty path falls through to the
            // name checks and returns false.
            return HasNativeAssetsScene(scene.path);
        }

        /// <summary>
        /// Gets a value indicating whether or not the given scene has a native assets scene that should be automatically loaded/unloaded with it.
        /// </summary>
        public static bool HasNativeAssetsScene(string scenePath)
        {
            string sceneName = Path.GetFileNameWithoutExtension(scenePath);

            // Do not allow loading for any scene in the test directory.
            if (Onyx.StringUtility.Contains(scenePath, "/test", System.StringComparison.OrdinalIgnoreCase) || Onyx.StringUtility.Contains(scenePath, "\\test", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Do not allow loading for any scene in the template directory.
            if (Onyx.StringUtility.Contains(scenePath, "/template", System.StringComparison.OrdinalIgnoreCase) || Onyx.StringUtility.Contains(scenePath, "\\template", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Do not allow loading for any scene in the blockouts directory.
            if (Onyx.StringUtility.Contains(scenePath, "/blockouts", System.StringComparison.OrdinalIgnoreCase) || Onyx.StringUtility.Contains(scenePath, "\\blockouts", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Outside those folders, names starting with "ad_" are rejected, "ar_" and "rm_"
            // accepted, and any other name returns false unless it starts with FreeWorldMap.
            if (sceneName.StartsWith("ad_", System.StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            if (sceneName.StartsWith("ar_", System.StringComparison.OrdinalIgnoreCase) ||
                sceneName.StartsWith("rm_", System.StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // This check uses the default case-sensitive, culture-sensitive comparison, so a scene
            // named "freeworldmap" returns false.
            if (sceneName.StartsWith("FreeWorldMap"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets a native assets scene file path that would map to the given area scene.
        /// </summary>
        /// <param name="areaScene">The current area scene.</param>
        /// <param name="appendName">The name to append (this is for variation such as a player home).</param>
        public static string GetNativeAssetsScenePath(Scene areaScene, string appendName = "")
        {
            string sceneName = areaScene.name;
            if (sceneName.StartsWith("ar_", System.StringComparison.OrdinalIgnoreCase))
            {
                // Only one prefix is removed. For example, area "ar_Village" with appendName
                // "_Home" at "Assets/Scenes/ar_Village.unity" yields the directory joined with
                // folder "ar_Village" and file "NV_Village_Home.unity"; a name with neither prefix
                // just gains "NV_".
                sceneName = sceneName.Remove(0, 3);
            }
            else if (sceneName.StartsWith("rm_", System.StringComparison.OrdinalIgnoreCase))
            {
                sceneName = sceneName.Remove(0, 3);
            }
            sceneName = sceneName.Insert(0, "NV_") + appendName;
            string finalScenePath = FileUtility.CombinePath(FileUtility.CombinePath(Path.GetDirectoryName(areaScene.path), areaScene.name), sceneName) + ".unity";
            return finalScenePath;
        }

        /// <summary>
        /// Gets a native assets scene that maps to the given area scene.
        /// </summary>
        /// <param name="areaScene">The main area scene.</param>
        /// <param name="appendName">The name to append (this is for variation such as a player home).</param>
        public static string GetNativeAssetsSceneName(Scene areaScene, string appendName = "")
        {
            return GetNativeAssetsSceneName(areaScene.name, appendName);
        }

        /// <summary>
        /// Gets a native assets scene that maps to the given area scene.
        /// </summary>
        /// <param name="areaSceneName">The name of the scene that we will load a modification to.</param>
        /// <param name="appendName">The name to append (this is for variation such as a player home).</param>
        public static string GetNativeAssetsSceneName(string areaSceneName, string appendName = "")
        {
            // Applies the same transformation as GetNativeAssetsScenePath without directory or
            // extension, so "rm_Cellar" becomes "NV_Cellar" plus appendName; the two must stay in
            // step for the name to match the file.
            string sceneName = areaSceneName;
            if (sceneName.StartsWith("ar_", System.StringComparison.OrdinalIgnoreCase))
            {
                sceneName = sceneName.Remove(0, 3);
            }
            else if (sceneName.StartsWith("rm_", System.StringComparison.OrdinalIgnoreCase))
            {
                sceneName = sceneName.Remove(0, 3);
            }
            sceneName = sceneName.Insert(0, "NV_") + appendName;
            return sceneName;
        }

        /// <summary>
        /// Gets a value indicating whether or not a scene is loaded.
        /// </summary>
        public static bool IsSceneLoaded(string sceneName)
        {
            // Matching is by scene name only, so two loaded scenes with the same name in different
            // folders cannot be told apart.
            for (int i = 0; i < SceneManager.sceneCount; ++i)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (Onyx.StringUtility.CompareOrdinal(sceneName, scene.name, true) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a hardcoded ship native assets scene append field for loading purposes to match up with the player area scene.
        /// </summary>
        public static string GetShipNativeAssetsAppend(GameObject spawnPoint, ShipGameData shipData)
        {
            // For example, a ship type whose enum name is X and a spawn point named "Dock" give
            // "_X_Dock", which is meant to be passed as appendName to the getters above.
            return "_" + shipData.ShipType.ToString() + "_" + spawnPoint.name;
        }
    }
}
