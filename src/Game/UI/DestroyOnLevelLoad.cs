/*
 * Destroys its object when the next level loads. One marked in-game-level-only goes only when a
 * game level loads, and stays when the game goes back to the main menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Game.UI
{
	public class DestroyOnLevelLoad : MonoBehaviour
	{
		public const string MainMenuSceneName = "MainMenu";

		public bool InGameLevelOnly;

		void OnEnable() { SceneManager.sceneLoaded += OnSceneLoaded; }
		void OnDisable() { SceneManager.sceneLoaded -= OnSceneLoaded; }

		void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			if (!InGameLevelOnly || scene.name != MainMenuSceneName) Destroy(gameObject);
		}
	}
}
