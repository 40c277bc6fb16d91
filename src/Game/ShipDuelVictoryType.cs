/*
 * How a ship duel is won; Sunk is the zero default.
 */
namespace Game
{
	public enum ShipDuelVictoryType
	{
		Sunk,
		Boarded
	}
}
