/*
 * Unique ability set groups, with None as the zero default.
 */
namespace Game.GameData
{
	public enum AbilityUniqueSetType
	{
		None,
		Walls,
		Storms
	}
}
