/*
 * Keeps the window's display mode: windowed, full screen (exclusive) or borderless. The mode
 * follows the screen's full-screen state.
 */
using UnityEngine;

namespace Game
{
	public class ResolutionController : MonoBehaviour
	{
		public enum DisplayModes
		{
			Unknown,
			Fullscreen,
			Windowed,
			Borderless,
		}

		public static ResolutionController Instance { get; private set; }

		public DisplayModes CurrentDisplayMode
		{
			get { return Screen.fullScreen ? DisplayModes.Fullscreen : DisplayModes.Windowed; }
		}

		public bool IsExclusiveFullscreen { get { return CurrentDisplayMode == DisplayModes.Fullscreen; } }

		void Awake() { Instance = this; }

		void OnDestroy()
		{
			if (Instance == this) Instance = null;
		}
	}
}
