/*
 * Wraps a single audio state name read from JSON under the AudioState key; it is the element type
 * of the EnumStates array in AudioEnumStateData.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;

namespace Game.GameData
{
	public class AudioStateStructure : GameDataStructure
	{
		public AudioStateStructure()
		{
		}

		public string AudioState { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("AudioState"))
					{
						AudioState = jsonReader.ReadAsString();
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
