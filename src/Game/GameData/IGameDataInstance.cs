/*
 * A live instance made from a game data object, which it answers.
 */
using Onyx;

namespace Game.GameData
{
	public interface IGameDataInstance
	{
		GameDataObject GetGameData();
	}
}
