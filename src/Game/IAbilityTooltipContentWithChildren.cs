/*
 * Tooltip content that has further tooltip entries shown beneath it.
 */
using System.Collections.Generic;

namespace Game
{
	public interface IAbilityTooltipContentWithChildren : IAbilityTooltipContent
	{
		IEnumerable<IAbilityTooltipContent> GetTooltipChildren();
	}
}
