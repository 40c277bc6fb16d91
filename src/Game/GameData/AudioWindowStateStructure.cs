/*
 * Reads from JSON one pairing of a window type with the audio state name that goes with it, used
 * as the element type of AudioWindowStateData's EnumStates array.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AudioWindowStateStructure : GameDataStructure
	{

		public AudioWindowStateStructure()
		{
		}

		public WindowType WindowType { get; private set; }
		public string AudioState { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("WindowType"))
					{
						// Throws when the text names no WindowType member.
						this.WindowType = (WindowType)Enum.Parse(typeof(WindowType), jsonReader.ReadAsString());
					}
					else if (key.Equals("AudioState"))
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
