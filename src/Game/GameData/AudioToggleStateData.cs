/*
 * Reads from JSON an audio state group and the two state names it switches between, one for active
 * and one for inactive; all three are kept as plain strings and any is null if its key is missing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;

namespace Game.GameData
{
	public class AudioToggleStateData : GameDataStructure
	{
		public AudioToggleStateData()
		{
		}

		public string Group { get; private set; }
		public string ActiveState { get; private set; }
		public string InactiveState { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Group"))
					{
						Group = jsonReader.ReadAsString();
					}
					else if (key.Equals("ActiveState"))
					{
						ActiveState = jsonReader.ReadAsString();
					}
					else if (key.Equals("InactiveState"))
					{
						InactiveState = jsonReader.ReadAsString();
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
