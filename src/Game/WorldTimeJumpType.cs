/*
 * Kinds of world time jump, with Default as the zero value.
 */
namespace Game
{
	public enum WorldTimeJumpType
	{
		Default,
		DefaultNoRest,
		Wait,
		Rest,
		Travel,
		Teleport
	}
}
