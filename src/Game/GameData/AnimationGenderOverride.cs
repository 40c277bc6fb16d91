/*
 * Reads from JSON a per-gender animation override: the gender it applies to, a controller string
 * and a paper doll string, all stored as given.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class AnimationGenderOverride : GameDataStructure
	{
		public AnimationGenderOverride()
		{
		}

		public Gender Gender { get; private set; }
		public string Controller { get; private set; }
		public string PaperDoll { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Gender"))
					{
						// The this qualifier keeps the property Gender apart from the enum type of
						// the same name used in the cast.
						this.Gender = (Gender)Enum.Parse(typeof(Gender), jsonReader.ReadAsString());
					}
					else if (key.Equals("Controller"))
					{
						Controller = jsonReader.ReadAsString();
					}
					else if (key.Equals("PaperDoll"))
					{
						PaperDoll = jsonReader.ReadAsString();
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
