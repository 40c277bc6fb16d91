/*
 * Tooltip content taken from a live instance (an ability or effect in play) rather than from its data.
 */
namespace Game
{
	public interface IAbilityTooltipContentLive : IAbilityTooltipContent
	{
	}
}
