/*
 * Forced attack target choices, with None as the zero default.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AttackForcedTarget
	{
		None,
		Self,
		[Description("Animal Companion")]
		AnimalCompanion,
		Summoner
	}
}
