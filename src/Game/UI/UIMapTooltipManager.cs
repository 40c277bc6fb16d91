/*
 * Tooltips of the map windows; while Locked they stay as they are instead of following the
 * pointer.
 */
namespace Game.UI
{
	public static class UIMapTooltipManager
	{
		public static bool Locked;
	}
}
