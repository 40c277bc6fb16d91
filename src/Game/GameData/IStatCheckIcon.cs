/*
 * Data with its own icon for the stat-check tags of dialogue choices.
 */
namespace Game.GameData
{
	public interface IStatCheckIcon
	{
		SpriteKey GetSpriteIconForStatCheck();
	}
}
