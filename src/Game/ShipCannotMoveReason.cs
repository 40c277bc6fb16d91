/*
 * Reasons a ship cannot move, with None as the zero default.
 */
namespace Game
{
	public enum ShipCannotMoveReason
	{
		None,
		AllotmentUsed,
		SailsDestroyed,
		NoHelmsman,
		NoDeckhand
	}
}
