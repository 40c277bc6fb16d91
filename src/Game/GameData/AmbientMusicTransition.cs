/*
 * Reads from JSON which ambient music state a transition belongs to and the dynamic music
 * transition to use for it, stopping at this object's closing brace.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AmbientMusicTransition : GameDataStructure
	{
		public AmbientMusicStateType State { get; private set; }
		public DynamicMusicTransition Transition { get; set; }

		public AmbientMusicTransition()
		{
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("State"))
					{
						// Enum.Parse throws when the text names no AmbientMusicStateType member.
						State = (AmbientMusicStateType)Enum.Parse(typeof(AmbientMusicStateType), jsonReader.ReadAsString());
					}
					else if (key.Equals("Transition"))
					{
						// A fresh transition is made for each Transition key and filled from the
						// same reader by the base Parse overload.
						Transition = new DynamicMusicTransition();
						Parse(jsonReader, Transition);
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
