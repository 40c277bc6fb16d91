/*
 * Holds one filename reference string, read from the FilenameReference property of a JSON object;
 * it stays null when that property is absent or null.
 */
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
	public class CharacterFilenameReference : Onyx.GameDataStructure
	{
		public CharacterFilenameReference()
		{
		}

		public string FilenameReference
		{
			get;
			private set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string text = jsonReader.Value as string;
					if (text.Equals("FilenameReference"))
					{
						this.FilenameReference = jsonReader.ReadAsString();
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
