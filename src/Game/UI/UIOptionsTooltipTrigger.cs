/*
 * Sends its localized text to all option tooltips when hovered; leaving changes nothing, so the
 * text stays.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIOptionsTooltipTrigger : MonoBehaviour
	{
		public GUIDatabaseString TooltipString;

		private void OnHover(bool over)
		{
			if (over)
			{
				UIOptionsTooltip.Show(TooltipString.GetText());
			}
		}

		private void OnDestroy()
		{
			ComponentUtils.NullOutObjectReferences(this);
		}
	}
}
