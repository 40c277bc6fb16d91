/*
 * Static scene helpers whose bodies do no work, each returning a fixed default so callers compile
 * and run without any scene, lighting or progress-bar operation. Methods that return Scene give a
 * default-constructed Scene or the scene passed in. String getters give an empty string, the save
 * check gives false, and the coroutine methods end at once. Void methods have empty bodies, so
 * calling them changes nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Onyx
{
    /// <summary>
    /// Editor-time helper functions related to scene loading and unloading. Provides seamless support for working with both additive and single-loaded scenes.
    /// </summary>
	public static class EditorSceneUtility
    {
		#region Public Methods

		/// <summary>
		/// Creates a new empty scene.
		/// </summary>
		/// <param name="additive">Determines whether or not newly created scenes should be added to the currently open scene.</param>
		/// <returns>The newly created scene.</returns>
		public static Scene CreateEmptyScene(bool additive = false)
        {
            // The additive flag is ignored and no scene is created; the result is a default Scene
            // struct.
            return new Scene();
        }

        /// <summary>
        /// Saves all scenes that the user has opened if the user tries to exit play mode.
        /// </summary>
        /// <returns>True if the user saved the scenes, otherwise false.</returns>
        public static bool SaveCurrentModifiedScenesIfUserWantsTo()
        {
            // Always false, so callers always take the path where nothing was saved.
            return false;
        }

        /// <summary>
        /// Saves the currently active scene.
        /// </summary>
        public static void SaveActiveScene()
        {
        }

        /// <summary>
        /// Returns the file path for the active scene.
        /// </summary>
        /// <returns>The file path for the active scene.</returns>
        public static string GetActiveScenePath()
        {
            // Always an empty string, whatever scene is active.
            return String.Empty;
        }

        /// <summary>
        /// Returns the name of the active scene.
        /// </summary>
        /// <returns>The name for the active scene.</returns>
        public static string GetActiveSceneName()
        {
            // Also always empty, so callers that need a name must handle the empty string.
            return String.Empty;
        }

        /// <summary>
        /// Loads a scene in the editor.
        /// </summary>
        /// <param name="scene">The scene to load.</param>
        /// <param name="sceneLoadMode">The mode to use when loading the desired scene.</param>
        /// <param name="ignoreErrors">Determines whether or not to ignore scene load errors.</param>
        /// <returns>The loaded scene.</returns>
        public static Scene LoadScene(string scene, Game.SceneLoadMode sceneLoadMode, bool ignoreErrors = false)
        {
            // None of the arguments are read, and the result is a default Scene rather than the
            // requested one.
            return new Scene();
        }

		/// <summary>
		/// Unloads a scene in the editor.
		/// </summary>
		/// <param name="scene">The scene to unload.</param>
		/// <param name="removeScene">Determines whether or not to completely remove the unloaded scene from the hierarchy.</param>
		public static void UnloadScene(string scene, bool removeScene = true)
        {
        }

		/// <summary>
		/// Sets the current scene as active so it's used for any lighting and/or prefab creation.
		/// </summary>
		/// <param name="scene">The scene to set as active.</param>
		public static void SetActiveScene(string scene)
        {
        }

		/// <summary>
		/// Erases any NavMesh built for a scene in the editor.
		/// </summary>
		/// <param name="scenePath">The scene's file path.</param>
		/// <returns>The return value for a coroutine.</returns>
		public static IEnumerator EraseNavMeshSetting(string scenePath)
        {
            // yield break ends the enumerator on its first MoveNext, so running this as a
            // coroutine completes immediately.
            yield break;
        }

		/// <summary>
		/// Erases any Enlighten or Light Probe data for a scene in the editor.
		/// </summary>
		/// <param name="scenePath">The scene's file path.</param>
		/// <param name="isActiveScene">Determines whether or not we are working with the currently active scene..</param>
		public static IEnumerator EraseLightingData(string scenePath, bool isActiveScene)
        {
            // Ends at once like EraseNavMeshSetting; scenePath and isActiveScene are not read.
            yield break;
        }

        /// <summary>
        /// Opens / Creates the AssetScene in the editor in order to edit static scene data.
        /// </summary>
        /// <param name="appendName">Optional additional text to append to the asset scene file name appearing in the editor.</param>
        /// <returns>The asset scene that is opened.</returns>
        public static Scene OpenOrCreateNativeAssetsScene(Scene activeScene, string appendName = "")
        {
            // Returns activeScene unchanged and ignores appendName, so callers keep working on the
            // scene they passed in.
            return activeScene;
        }

        #endregion

        #region progressbar

        /// <summary>
        /// Displays a progress bar in the editor for a specified time.
        /// </summary>
        /// <param name="title">The title of the progress bar.</param>
        /// <param name="content">The message to display in the progress bar.</param>
        /// <param name="progress">The desired progress to display in the progress bar.</param>
        public static void DisplayProgressBar(string title, string content, float progress)
        {
        }

        /// <summary>
        /// Clears any progress bars in the editor.
        /// </summary>
        public static void ClearProgressBar()
        {
        }

        #endregion
    }
}
