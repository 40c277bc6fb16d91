/*
 * A reference to one game data object. Subclasses name the data types they accept
 * (GetDataTypes), resolve the ID through ResourceManager in AssignReference, and hand the
 * resolved object back through GetGameDataObject.
 */
using System;

namespace Onyx
{
	[Serializable]
	public abstract class GameDataReference : DataReference
	{
		public abstract Guid[] GetDataTypes();

		protected abstract GameDataObject GetGameDataObject();

		public override DataObjectType GetDataType()
		{
			return DataObjectType.GameData;
		}
	}
}
