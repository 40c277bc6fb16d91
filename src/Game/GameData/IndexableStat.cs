/*
 * Stat slots numbered implicitly from None at 0, with Description attributes giving spaced labels
 * where a name joins several words.
 */
using System.ComponentModel;

namespace Game.GameData
{
	public enum IndexableStat
	{
		None,
		Kills,
		Name,
		Picture,
		Level,
		[Description("OBSOLETE Health")]
		ObsoleteHealth,
		Accuracy,
		Might,
		Dexterity,
		Resolve,
		Intellect,
		Constitution,
		Perception,
		Deflection,
		Fortitude,
		Reflexes,
		Will,
		[Description("Armor Rating")]
		ArmorRating,
		Description,
		[Description("Special Armor Ratings")]
		SpecialArmorRatings,
		Health,
		[Description("Primary Damage")]
		PrimaryDamage,
		[Description("Secondary Damage")]
		SecondaryDamage,
		Abilities,
		Race,
		Immunities,
		Resistances,
		Weaknesses,
		/// <summary>
		/// Count is 28, the number of members above it, so inserting a member above it shifts every
		/// later value and raises Count.
		/// </summary>
		Count
	}
}
