/*
 * Ship attack kinds, with Cannon as the zero default value.
 */
namespace Game
{
	public enum ShipAttackType
	{
		Cannon,
		Ram,
		Other
	}
}
