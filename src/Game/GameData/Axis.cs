/*
 * Axis direction with no neutral value, so Positive is the default.
 */
namespace Game.GameData
{
	public enum Axis
	{
		Positive,
		Negative
	}
}
