/*
 * A navigation button of character creation (back, next, done): Refresh enables it when its move
 * is possible from the current step.
 */
using Onyx;

namespace Game.UI
{
	public class UICharacterCreationNavControl : OnyxBehavior
	{
		public bool Forward = true;

		public void Refresh()
		{
			UICharacterCreationManager manager = UISingletonHudWindow<UICharacterCreationManager>.Instance;
			UIIsButton button = GetComponent<UIIsButton>();
			if (manager == null || button == null)
				return;
			UICharacterCreationController current = manager.GetCurrentController();
			button.SetEnabled(Forward ? current == null || current.IsComplete() : current != null);
		}
	}
}
