/*
 * Three logic operators: Or is 0 and the default, followed by And and Not.
 */
namespace Game.GameData
{
	public enum LogicalOperator
	{
		Or,
		And,
		Not
	}
}
