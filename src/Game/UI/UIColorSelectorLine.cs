/*
 * The row of colour swatches that opens under a colour picker; Hide closes it.
 */
using Onyx;

namespace Game.UI
{
	public class UIColorSelectorLine : OnyxBehavior
	{

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
