/*
 * One component of a game data object, read from an entry of the object's JSON "Components"
 * array: GameDataObject creates it from the entry's "$type" and calls Parse with the reader just
 * after that type name; Parse reads the remaining properties up to the entry's EndObject. After
 * all data is loaded, UpdateReferences turns its IDs into objects and UpdateRequiredComponents
 * lets it check the object it belongs to.
 */
using System;

namespace Onyx
{
	[Serializable]
	public abstract class GameDataComponent : GameDataStructure
	{
		public virtual void UpdateRequiredComponents(GameDataObject gameDataObject)
		{
		}
	}
}
