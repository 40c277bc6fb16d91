/*
 * Reads from JSON a per-race animation override: the race and an array of AnimationGenderOverride
 * items built by ParseArray, so one race can carry separate overrides by gender.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnimationRaceOverride : GameDataStructure
	{
		public AnimationRaceOverride()
		{
		}

		public Race Race { get; private set; }
		public AnimationGenderOverride[] GenderOverride { get; set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Race"))
					{
						// Throws when the text names no Race member.
						this.Race = (Race)Enum.Parse(typeof(Race), jsonReader.ReadAsString());
					}
					else if (key.Equals("GenderOverride"))
					{
						GenderOverride = GameDataObject.ParseArray<AnimationGenderOverride>(jsonReader);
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
