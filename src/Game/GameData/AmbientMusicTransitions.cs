/*
 * Holds the list of ambient music transitions read from JSON; the Transitions key is handed to
 * ParseArray, which builds AmbientMusicTransition items from the array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;

namespace Game.GameData
{
	public class AmbientMusicTransitions : GameDataStructure
	{
		public AmbientMusicTransition[] Transitions { get; set; }

		public AmbientMusicTransitions()
		{
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Transitions"))
					{
						Transitions = GameDataObject.ParseArray<AmbientMusicTransition>(jsonReader);
					}
				}
				else if (jsonReader.TokenType == JsonToken.EndObject)
				{
					// Returning on the closing brace leaves the reader on this object's end, so
					// the caller resumes from there.
					return;
				}
			}
		}
	}
}
