/*
 * Kinds of user content: mods and exported characters, Mod at zero.
 */
namespace Game
{
	public enum UserGeneratedContentType
	{
		Mod,
		ExportedCharacter,
		StoryModule
	}
}
