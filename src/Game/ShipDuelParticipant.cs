/*
 * Roles in a ship duel, with Player as the zero default.
 */
namespace Game
{
	public enum ShipDuelParticipant
	{
		Player,
		Opponent,
		Actor,
		NonActor
	}
}
