/*
 * Pairs an array of ExperienceStructure rows with the WorldMapEncounterType it applies to, both
 * read from JSON.
 */
using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
	public class ExperienceTableStructure : GameDataStructure
	{
		#region Properties
		
		public ExperienceStructure[] ExperienceList { get; set; }
		public WorldMapEncounterType EncounterType { get; private set; }
		
		#endregion

		#region Parsing

		public override void Parse(JsonTextReader jsonReader)
		{
			while(jsonReader.Read()) 
			{
				if(jsonReader.TokenType == JsonToken.PropertyName) 
				{
					string text = jsonReader.Value as string;
					if(text.Equals("ExperienceList"))
					{
						// The array is built by the base ParseArray. Rows are kept in JSON order,
						// and the parser does not sort them.
						ExperienceList = ParseArray<ExperienceStructure>(jsonReader);
					}
					else if(text.Equals("EncounterType"))
					{
						// Case-sensitive Enum.Parse. An unknown encounter type name throws
						// ArgumentException.
						EncounterType = (WorldMapEncounterType)Enum.Parse(typeof(WorldMapEncounterType), jsonReader.ReadAsString());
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
