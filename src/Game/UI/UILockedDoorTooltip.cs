/*
 * The tooltip of a locked door or container: the lock's difficulty and the party's best chance of
 * opening it.
 */
using Onyx;
using TMPro;

namespace Game.UI
{
	public class UILockedDoorTooltip : SingletonBehavior<UILockedDoorTooltip>
	{
		public TMP_Text TextLabel;

		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
