/*
 * Ability weapon usage: Primary at zero, or FullAttack.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum AbilityWeaponType
	{
		Primary,
		[Description("Full Attack")]
		FullAttack
	}
}
