/*
 * Data that has a glossary entry explaining it.
 */
namespace Game.GameData
{
	public interface IHasGlossaryEntry
	{
		GlossaryEntryGameData GetGlossaryEntry();
	}
}
