/*
 * Axis direction including Neutral, which is zero and so the default.
 */
namespace Game.GameData
{
	public enum AxisNeutral
	{
		Neutral,
		Positive,
		Negative
	}
}
