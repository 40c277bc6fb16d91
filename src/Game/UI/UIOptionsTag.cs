/*
 * One setting among a row of options (a difficulty, say); Enable lets it be chosen or greys it.
 */
using Onyx;

namespace Game.UI
{
	public class UIOptionsTag : OnyxBehavior
	{
		public bool Enabled { get; private set; } = true;

		public void Enable(bool state = true)
		{
			Enabled = state;
			UIIsButton button = GetComponent<UIIsButton>();
			if (button)
				button.SetEnabled(state);
		}
	}
}
