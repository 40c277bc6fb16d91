/*
 * Inspect window variants, with None as the zero default value.
 */
namespace Game
{
	public enum InspectWindowType
	{
		None,
		Small,
		Large,
		Grimoire
	}
}
