/*
 * The title introduction of the main menu scene: it starts when the player begins a new game
 * from the menu. ShowDebug draws its state for debugging.
 */
namespace Game.UI
{
	public static class FrontEndTitleIntroductionManager
	{
		public static bool ShowDebug;

		private static bool s_started;

		public static void Start()
		{
			s_started = true;
		}

		public static bool HasStarted()
		{
			return s_started;
		}
	}
}
