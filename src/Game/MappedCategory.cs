/*
 * Control groupings; COUNT equals 5, the number of real categories before it.
 */
namespace Game
{
	public enum MappedCategory
	{
		Party,
		Interaction,
		UI,
		Screens,
		Abilities,
		COUNT
	}
}
