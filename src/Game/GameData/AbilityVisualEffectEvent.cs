/*
 * Ability visual-effect event kinds, None at zero, each with a spaced Description label.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AbilityVisualEffectEvent
	{
		None,
		[Description("On Activate")]
		OnActivate,
		[Description("On Deactivate")]
		OnDeactivate,
		[Description("On Start")]
		OnStart,
		[Description("On Launch")]
		OnLaunch,
		[Description("On Hit")]
		OnHit
	}
}
