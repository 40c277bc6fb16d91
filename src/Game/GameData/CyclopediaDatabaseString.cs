/*
 * Stores a Cyclopedia string-table ID and turns it into text on demand. InitEmptyComponent sets
 * the ID to -1, and Parse overwrites it when a "String" property is present. Both GetString
 * overloads look the ID up in the Cyclopedia table, which is the table StringStringTable reports.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class CyclopediaDatabaseString : GameDataStructure
	{
		#region Properties
		
		public int String { get; private set; }
		public StringTableType StringStringTable { get { return StringTableType.Cyclopedia; } }
		
		#endregion

		public string GetString()
		{
			return StringTableManager.GetText(StringTableType.Cyclopedia, String);
		}
		public string GetString(Gender gender)
		{
			return StringTableManager.GetText(StringTableType.Cyclopedia, String, gender);
		}

		#region Init

		protected override void InitEmptyComponent()
		{
			String = -1;
		}

		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("String"))
					{
						// If the JSON value is null, .Value throws InvalidOperationException.
						String = jsonReader.ReadAsInt32().Value;
					}
				}
				else if(jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}

		#endregion

	} //end of class

} //end of namespace
