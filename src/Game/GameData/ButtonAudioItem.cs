/*
 * Pairs a ButtonEventType with the name of the audio event to play for it, read from one JSON
 * object up to its closing brace.
 */
using Newtonsoft.Json;

namespace Game.GameData
{
	public class ButtonAudioItem : Onyx.GameDataStructure
	{
		public ButtonAudioItem()
		{
		}

		public Game.GameData.ButtonEventType ButtonEventType
		{
			get;
			private set;
		}

		public string AudioEvent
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
					if (text.Equals("ButtonEventType"))
					{
						this.ButtonEventType = (Game.GameData.ButtonEventType)(System.Enum.Parse(typeof(Game.GameData.ButtonEventType), jsonReader.ReadAsString()));
					}
					else if (text.Equals("AudioEvent"))
					{
						// The audio event is kept as a raw string; nothing here checks that it
						// names an existing event.
						this.AudioEvent = jsonReader.ReadAsString();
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
