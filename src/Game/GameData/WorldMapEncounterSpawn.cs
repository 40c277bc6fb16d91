/*
 * Describes one world map encounter spawn: a prefab and an alternate prefab name, a spawn type,
 * the difficulty it appears in, an emerge index and a crew-killed number. Parse reads these from a
 * JSON object, converting the two enums from their names and the two integers directly, and stops
 * at the closing brace. Omitted keys keep null or 0.
 */
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class WorldMapEncounterSpawn : Onyx.GameDataStructure
    {
		public WorldMapEncounterSpawn()
		{
		}
		
		public string SpawnPrefab { get; private set; }
		public EncounterSpawnType SpawnType { get; private set; }
		public SpawnDifficultySettings AppearsInDifficulty { get; private set; }
		public int EmergeIndex { get; private set; }
		public string AlternateSpawnPrefab { get; private set; }
        public int CrewKilled { get; private set; }
		
        public override void Parse(JsonTextReader jsonReader)
        {
			while (jsonReader.Read())
            {
				if (jsonReader.TokenType == JsonToken.PropertyName)
                {
					var propName = jsonReader.Value as string;
					
	                if (propName.Equals("SpawnPrefab"))
		            {
		                SpawnPrefab = jsonReader.ReadAsString();
		            }
	                else if (propName.Equals("SpawnType"))
		            {
		                SpawnType = (EncounterSpawnType) Enum.Parse(typeof(EncounterSpawnType), jsonReader.ReadAsString());
		            }
					else if (propName.Equals("AppearsInDifficulty"))
		            {
		                // This is parsed the same way as SpawnType, so a name missing from
		                // SpawnDifficultySettings throws ArgumentException rather than falling
		                // back to a default.
		                AppearsInDifficulty = (SpawnDifficultySettings) Enum.Parse(typeof(SpawnDifficultySettings), jsonReader.ReadAsString());
		            }
	                else if (propName.Equals("EmergeIndex"))
		            {
		                EmergeIndex = jsonReader.ReadAsInt32().Value;
		            }
	                else if (propName.Equals("AlternateSpawnPrefab"))
		            {
                        AlternateSpawnPrefab = jsonReader.ReadAsString();
		            }
                    else if (propName.Equals("CrewKilled"))
                    {
                        // A JSON null here makes .Value throw, because ReadAsInt32 returns a
                        // nullable int.
                        CrewKilled = jsonReader.ReadAsInt32().Value;
                    }
                }
				else if (jsonReader.TokenType == JsonToken.EndObject)
                {
					break;
            	}
	        }
        }
    }
}
