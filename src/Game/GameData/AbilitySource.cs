/*
 * Where an ability came from; Count equals 14, the number of sources before it.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AbilitySource
	{
		Undefined,
		Native,
		Equipment,
		Ring,
		Attribute,
		Talent,
		Consumable,
		Racial,
		[Description("Weapon Or Shield")]
		WeaponOrShield,
		Trap,
		Ability,
		Progression,
		Grimoire,
		Script,
		Count
	}
}
