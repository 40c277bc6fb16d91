/*
 * Summon kinds; NotSummoned is zero, so an unset value reads that way.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AISummonType
	{
		[Description("Not Summoned")]
		NotSummoned,
		[Description("Animal Companion")]
		AnimalCompanion,
		Summoned,
		Pet,
		[Description("Combat Pet")]
		CombatPet
	}
}
