/*
 * Attack range kinds, with None as the zero default value.
 */
namespace Game.GameData
{
	public enum AttackRangeCategory
	{
		None,
		Melee,
		Ranged,
		Both
	}
}
