/*
 * Combat tooltips over characters; ShowAbilityTooltips adds the ability being used to them.
 */
using Onyx;

namespace Game.UI
{
	public class UICombatTooltipManager : SingletonBehavior<UICombatTooltipManager>
	{
		public bool ShowAbilityTooltips;
	}
}
