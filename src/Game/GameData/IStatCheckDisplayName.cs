/*
 * Data with its own name for the stat-check tags of dialogue choices.
 */
namespace Game.GameData
{
	public interface IStatCheckDisplayName
	{
		string GetNameForStatCheck(Gender gender);
	}
}
