/*
 * On every level load, activates or deactivates Target depending on free-rest availability, with
 * Invert flipping the outcome; an event-args type carrying a target map is declared alongside.
 */
using UnityEngine;

namespace Game.UI
{
	public class TransitionEventArgs : System.EventArgs
	{
		public GameData.MapGameData TargetMap;
		public TransitionEventArgs (GameData.MapGameData target)
		{
			this.TargetMap = target;
		}
	}

	public class UIDisableIfFreeRestAvailable : MonoBehaviour
	{
		[Tooltip ("The object to disable and enable.")]
		public GameObject Target;

		[Tooltip ("If set, enable the object instead.")]
		public bool Invert = false;

		void Start ()
		{
			GameState.OnLevelLoaded += OnLevelLoaded;
		}

		void OnDestroy ()
		{
			// Unsubscribing here stops the static event from calling into a destroyed component.
			GameState.OnLevelLoaded -= OnLevelLoaded;
			ComponentUtils.NullOutObjectReferences (this);
		}

		private void OnLevelLoaded (string sceneName)
		{
			// Target is active when Invert matches availability: rest available with Invert set,
			// or unavailable with Invert clear.
			Target.SetActive (Invert == FreeRestAvailable ());
		}

		public static bool FreeRestAvailable ()
        {
			return false;
        }
	}
}
