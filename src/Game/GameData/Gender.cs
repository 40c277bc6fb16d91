/*
 * Three gender values, numbered 0 to 2 in declared order; Male is the default.
 */
namespace Game.GameData
{
	public enum Gender
	{
		Male,
		Female,
		Neuter
	}
}
