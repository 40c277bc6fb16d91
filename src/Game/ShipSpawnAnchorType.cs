/*
 * Ship spawn anchor side, with None as the zero default value.
 */
namespace Game
{
	public enum ShipSpawnAnchorType
	{
		None,
		Right,
		Left
	}
}
