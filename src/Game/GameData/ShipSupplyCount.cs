/*
 * Holds a count for one ship supply type, read from a JSON object with Type and Count keys. The
 * getters return the parsed values unchanged.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipSupplyCount : Onyx.GameDataStructure
	{
		#region Members
		public ShipSupplyType Type { get { return this.mType; } }
		public int Count { get { return this.mCount; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					if (curProp.Equals("Type"))
					{	
						// The Type string must name a ShipSupplyType member exactly, or Enum.Parse
						// throws.
						this.mType = (ShipSupplyType)Enum.Parse(typeof(ShipSupplyType), jsonReader.ReadAsString());
					}
					else if (curProp.Equals("Count"))
					{	this.mCount = jsonReader.ReadAsInt32().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					// Breaking on EndObject leaves the reader at this object's end so the caller
					// resumes after it.
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private ShipSupplyType mType;
		private int mCount;
		#endregion // Private Members
	}
}
