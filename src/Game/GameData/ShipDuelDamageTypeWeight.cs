/*
 * One entry in a damage-type weight table: a damage type and its weight, read from JSON.
 * ShipDamageData looks these entries up by array position, not by the DamageType parsed here.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipDuelDamageTypeWeight : GameDataStructure
	{
		public ShipDuelDamageType DamageType
		{
			get;
			private set;
		}

		public float Weight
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
					if (value.Equals("DamageType"))
					{
						DamageType = (ShipDuelDamageType)Enum.Parse(typeof(ShipDuelDamageType), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("Weight"))
					{
						Weight = (float)jsonReader.ReadAsDecimal().Value;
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
