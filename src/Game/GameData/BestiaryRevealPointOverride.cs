/*
 * Reads from JSON a pairing of one IndexableStat with a reveal point number, the stat parsed by
 * enum name and the point read as a decimal.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Onyx;
using System;

namespace Game.GameData
{
	public class BestiaryRevealPointOverride : GameDataStructure
	{
		public BestiaryRevealPointOverride()
		{
		}

		public IndexableStat Stat { get; private set; }
		public float RevealPoint { get; private set; }

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string key = jsonReader.Value as string;
					if (key.Equals("Stat"))
					{
						Stat = (IndexableStat)Enum.Parse(typeof(IndexableStat), jsonReader.ReadAsString());
					}
					else if (key.Equals("RevealPoint"))
					{
						// Narrowed from decimal to float; a JSON null makes the cast throw.
						RevealPoint = (float)jsonReader.ReadAsDecimal();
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
