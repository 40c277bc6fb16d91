/*
 * Ways a ship can be destroyed, with Normal as the zero default.
 */
namespace Game
{
	public enum ShipDeathType
	{
		Normal,
		Flooded,
		Exploded
	}
}
