/*
 * Holds one weighted cannon event entry. Parse reads Weight, the DamageTypes mask and EventID from
 * JSON. UpdateReferences then resolves EventID to a ShipDuelEventGameData, using
 * ShipDuelEventGameData.Empty when the lookup gives nothing of that type. IsValid reads the
 * resolved Event, so it relies on UpdateReferences or InitEmptyComponent having run first.
 */
using System;
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipCannonEventData : GameDataStructure
	{
		public float Weight
		{
			get;
			private set;
		}

		public ShipDuelDamageType DamageTypes
		{
			get;
			private set;
		}

		public ShipDuelEventGameData Event
		{
			get;
			private set;
		}

		public Guid EventID
		{
			get;
			private set;
		}

		public override void UpdateReferences(IGameDataProvider gameDataManager)
		{
			Event = gameDataManager.GetGameDataObject(EventID) as ShipDuelEventGameData;
			if (Event == null)
			{
				Event = ShipDuelEventGameData.Empty;
			}
		}

		protected override void InitEmptyComponent()
		{
			Event = ShipDuelEventGameData.Empty;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string value = jsonReader.Value as string;
					if (value.Equals("Weight"))
					{
						Weight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("DamageTypes"))
					{
						DamageTypes = (ShipDuelDamageType)Enum.Parse(typeof(ShipDuelDamageType), jsonReader.ReadAsString());
						continue;
					}
					if (value.Equals("EventID"))
					{
						EventID = new Guid(jsonReader.ReadAsString());
						continue;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		public bool IsValid(ShipState shipState, ShipDuelDamageType damageType)
		{
			// DamageTypes is treated as a bit mask indexed by the damage type's integer value; for
			// example, damage type 2 tests bit 1 << 2 = 4, and a clear bit rejects the entry.
			if (((int)DamageTypes & (1 << (int)damageType)) == 0)
			{
				return false;
			}
			// An entry is rejected when the ship already has this event, as reported by HasEvent
			// with the second argument true.
			if (shipState != null && shipState.HasEvent(Event, true))
			{
				return false;
			}
			// When the current difficulty sets PlayerCannotSink, events with a SinkClock or
			// HullDamage effect are never valid for the player's ship; a null ship skips this
			// check.
			if (shipState != null && shipState.IsPlayer && (Event.HasEffectOfType(ShipDuelEventType.SinkClock) || Event.HasEffectOfType(ShipDuelEventType.HullDamage)) && ShipDuelSettingsGameData.Instance.GetDifficultySettings(GameState.Option.Difficulty).PlayerCannotSink)
			{
				return false;
			}
			return true;
		}
	}
}
