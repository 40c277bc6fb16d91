/*
 * Chooses whether a stat modifier adds or scales as a multiplier.
 */
namespace Game.ModifiedStatAttributes
{
	public enum UsageType
	{
		Additive,
		ScaledMultiplier
	}
}
