/*
 * The save and load window; it can also list the previous game's saves, from which a history is
 * imported (ToggleLoadLegacy).
 */
using Onyx;

namespace Game.UI
{
	public class UISaveLoadManager : UISingletonHudWindow<UISaveLoadManager>
	{
		public UISaveLoadManager()
		{
			WindowType = Game.GameData.WindowType.SaveLoad;
		}

		/// The window lists the previous game's saves instead of this game's.
		public bool LegacyMode { get; private set; }

		public void ToggleLoadLegacy()
		{
			if (WindowActive() && LegacyMode)
			{
				HideWindow(false);
				return;
			}
			LegacyMode = true;
			ShowWindow();
		}

		protected override bool Hide(bool forced)
		{
			LegacyMode = false;
			return base.Hide(forced);
		}
	}
}
