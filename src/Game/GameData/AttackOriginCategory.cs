/*
 * Attack origin categories with spaced labels; not marked Flags, so members are single values, not
 * combinable bits.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AttackOriginCategory
	{
		None,
		Weapon,
		[Description("Two Handed Weapon")]
		TwoHandedWeapon,
		[Description("Proficient Weapon")]
		ProficientWeapon,
		[Description("Non-Proficient Weapon")]
		NonproficientWeapon,
		Spell,
		[Description("Non Spell Ability")]
		NonSpellAbility,
		/// <summary>
		/// ParentEquippable is 7, the last value; additions placed after it keep existing numbers
		/// stable.
		/// </summary>
		[Description("Parent Equippable")]
		ParentEquippable
	}
}
