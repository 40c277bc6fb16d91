/*
 * Auto-attack stances with no None, so Passive is the default.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AutoAttackType
	{
		Passive,
		[Description("Defend Self")]
		DefendSelf,
		Defensive,
		Aggressive
	}
}
