/*
 * Reads from JSON a pairing of an animation event name with an audio event name, both kept as
 * plain strings; parsing ends at the first closing brace and other property names set nothing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnimationAudioItem : GameDataStructure
	{
		public AnimationAudioItem()
		{
		}

		public string AnimationEvent { get; private set; }
		public string AnimationAudioEvent { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					// Keys are matched case-sensitively by string.Equals.
					if (key.Equals("AnimationEvent"))
					{
						AnimationEvent = jsonReader.ReadAsString();
					}
					else if (key.Equals("AnimationAudioEvent"))
					{
						AnimationAudioEvent = jsonReader.ReadAsString();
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
