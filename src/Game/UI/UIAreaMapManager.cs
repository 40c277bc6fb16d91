/*
 * The area map window: the current map's picture, filling the given share of the window's width
 * and height.
 */
using Onyx;

namespace Game.UI
{
	public class UIAreaMapManager : UISingletonHudWindow<UIAreaMapManager>
	{
		public UIAreaMapManager()
		{
			WindowType = Game.GameData.WindowType.AreaMap;
		}

		public float AreaMapWidthFillPercentage = 1f;
		public float AreaMapHeightFillPercentage = 1f;

		public override bool CanShow()
		{
			return !GameState.IsLoading && base.CanShow();
		}
	}
}
