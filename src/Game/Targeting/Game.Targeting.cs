/*
 * Targeting enums: find the highest or lowest value, and comparison operators.
 */
namespace Game.Targeting
{
	public enum FindType
	{
		Highest,
		Lowest
	}

	public enum Operator
	{
		Equals,
		GreaterThan,
		LessThan,
		NotEqualTo,
		GreaterThanOrEqualTo,
		LessThanOrEqualTo
	}
}
