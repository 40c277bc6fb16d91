/*
 * A game data bundle file (exported/design/gamedata/*.gamedatabundle): its "GameDataObjects" list,
 * each object read by its "$type" with its components. A partial bundle (a mod's changes) is read
 * the same way; its objects then replace the loaded ones with the same IDs.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	public class GameDataBundle : DataBundle<GameDataObject>
	{
		private List<GameDataObject> GameDataObjects = new List<GameDataObject>();

		public static GameDataBundle LoadJson(string filename)
		{
			return LoadJson<GameDataBundle>(filename);
		}

		public static GameDataBundle LoadJson(string filename, GameDataManager existing)
		{
			return LoadJson<GameDataBundle>(filename);
		}

		public override List<GameDataObject> DataObjects { get { return GameDataObjects; } }
	}
}
