/*
 * Names the two sides of a minigame: the player and the opponent.
 */
namespace Game.Minigames
{
	public enum Contestant
	{
		PLAYER,
		OPPONENT
	}
}
