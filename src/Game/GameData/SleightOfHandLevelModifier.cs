/*
 * Holds an integer modifier tied to a level, both read from JSON as integers and returned as
 * parsed. Nothing here checks the level's range or links entries.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class SleightOfHandLevelModifier : Onyx.GameDataStructure
	{
		#region Members
		public int Level { get { return level; } }
		public int Modifier { get { return modifier; } }
		#endregion // Members
		
		#region GameDataStructure
		public override void Parse(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
				{
					string curProp = jsonReader.Value as string;
					// Each key's ReadAsInt32().Value needs a numeric value, and a JSON null there
					// throws.
					if (curProp.Equals("Level"))
					{	level = jsonReader.ReadAsInt32().Value; }
					else if (curProp.Equals("Modifier"))
					{	modifier = jsonReader.ReadAsInt32().Value; }
				}
				else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
				{
					break;
				}
			}
		}
		#endregion // GameDataStructure

		#region Private Members
		private int level;
		private int modifier;
		#endregion // Private Members
	}
}
