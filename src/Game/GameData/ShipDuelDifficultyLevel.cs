/*
 * Holds the ship duel settings for one game difficulty, read from JSON. These are enemy health,
 * damage and accuracy adjustments, event chance multipliers for the player and for enemies, a
 * close-to-board damage multiplier, and a flag that keeps the player's ship from sinking.
 * ShipCannonEventData reads that flag through ShipDuelSettingsGameData.GetDifficultySettings to
 * reject sinking and hull-damage events.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipDuelDifficultyLevel : GameDataStructure
	{
		public GameDifficulty Difficulty
		{
			get;
			private set;
		}

		public float EnemyHealthMultiplier
		{
			get;
			private set;
		}

		public float EnemyDamageMultiplier
		{
			get;
			private set;
		}

		public int EnemyShipAccuracyBonus
		{
			get;
			private set;
		}

		public float PlayerEventChanceMultiplier
		{
			get;
			private set;
		}

		public float EnemyEventChanceMultiplier
		{
			get;
			private set;
		}

		public bool PlayerCannotSink
		{
			get;
			private set;
		}

		public float CloseToBoardDamageMultiplier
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
					if (value.Equals("Difficulty"))
					{
						Difficulty = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("EnemyHealthMultiplier"))
					{
						EnemyHealthMultiplier = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("EnemyDamageMultiplier"))
					{
						EnemyDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("EnemyShipAccuracyBonus"))
					{
						EnemyShipAccuracyBonus = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("PlayerEventChanceMultiplier"))
					{
						PlayerEventChanceMultiplier = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("EnemyEventChanceMultiplier"))
					{
						EnemyEventChanceMultiplier = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("PlayerCannotSink"))
					{
						// The flag is read as text and then parsed; bool.Parse accepts "true" or
						// "false" in any letter case and throws on other text.
						PlayerCannotSink = bool.Parse(jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("CloseToBoardDamageMultiplier"))
					{
						CloseToBoardDamageMultiplier = (float)jsonReader.ReadAsDecimal().Value;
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
