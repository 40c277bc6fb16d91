/*
 * Maps a ship damage state to an image name, both read from JSON. Image stays null when the object
 * has no Image property, and Enum.Parse throws when the text does not name a ShipDamageState
 * member.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipDuelDamageImage : GameDataStructure
	{
		public ShipDamageState DamageState
		{
			get;
			private set;
		}

		public string Image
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
					string value = jsonReader.Value as string;
					if (value.Equals("DamageState"))
					{
						DamageState = (ShipDamageState)Enum.Parse(typeof(ShipDamageState), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("Image"))
					{
						Image = jsonReader.ReadAsString();
						continue;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}
	}
}
