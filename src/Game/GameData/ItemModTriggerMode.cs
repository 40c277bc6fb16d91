/*
 * Events that can fire an item mod, numbered 0 to 9. This is not a flags enum, so one value holds
 * a single trigger, and combined outcomes such as crit or hit get their own members.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum ItemModTriggerMode
	{
		[Description("On UI")]
		OnUI,
		[Description("On Scoring Critical Hit")]
		OnScoringCriticalHit,
		[Description("On Being Critically Hit")]
		OnBeingCriticallyHit,
		[Description("On Unconscious")]
		OnUnconscious,
		[Description("As Secondary Attack")]
		AsSecondaryAttack,
		[Description("On Spirit Shift")]
		OnSpiritShift,
		[Description("On Scoring Crit Or Hit")]
		OnScoringCritOrHit,
		[Description("On Being Crit Or Hit")]
		OnBeingCritOrHit,
		/// <summary>
		/// The ratio this trigger compares against is not held in the enum value.
		/// </summary>
		[Description("On Health Below Ratio")]
		OnHealthBelowRatio,
		[Description("On Scoring Kill")]
		OnScoringKill
	}
}
