/*
 * Anything that can show an ability-style tooltip: a name, an icon and the tooltip text for an owner.
 */
using UnityEngine;

namespace Game
{
	public interface IAbilityTooltipContent : IDisplayName, IIcon
	{
		string GetTooltipContent(GameObject owner, bool advancedMode);
	}
}
