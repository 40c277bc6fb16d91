/*
 * Reads from JSON an audio state group name and the states it can take, as AudioStateStructure
 * items built by ParseArray from the EnumStates array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;

namespace Game.GameData
{
	public class AudioEnumStateData : GameDataStructure
	{
		public AudioEnumStateData()
		{
		}

		public string Group { get; private set; }
		public AudioStateStructure[] EnumStates { get; set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Group"))
					{
						// A group absent from the JSON leaves Group null.
						Group = jsonReader.ReadAsString();
					}
					else if (key.Equals("EnumStates"))
					{
						EnumStates = GameDataObject.ParseArray<AudioStateStructure>(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					return;
				}
			}
		}
	}
}
