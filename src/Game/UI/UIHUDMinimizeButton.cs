/*
 * A button that minimizes a part of the HUD; clicking it flips MinimizedState, which the parts
 * that hide when minimized read.
 */
using Onyx;

namespace Game.UI
{
	public class UIHUDMinimizeButton : OnyxBehavior
	{
		public bool MinimizedState;

		private void OnClick()
		{
			MinimizedState = !MinimizedState;
		}
	}
}
