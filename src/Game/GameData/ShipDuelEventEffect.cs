/*
 * One effect of a ship duel event: an effect type, a value and a chance, read from JSON. Apply
 * rolls the chance on each call and then acts on the ship according to the type: it deals damage,
 * removes repair supplies, sinks the ship, or loses the sailor overboard once the event has lived
 * Value rounds. NotifyActionTaken loses the overboard sailor when the ship sails. GetString builds
 * the description text.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
namespace Game.GameData
{
	public class ShipDuelEventEffect : GameDataStructure
	{
		public ShipDuelEventType EventType
		{
			get;
			private set;
		}

		public float Value
		{
			get;
			private set;
		}

		public float Chance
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
					// An else-if chain is used here instead of continue; after a match the value
					// token is current, so the EndObject check below is false.
					if (value.Equals("EventType"))
					{
						EventType = (ShipDuelEventType)Enum.Parse(typeof(ShipDuelEventType), jsonReader.ReadAsString());
					}
					else if (value.Equals("Value"))
					{
						Value = (float)jsonReader.ReadAsDecimal().Value;
					}
					else if (value.Equals("Chance"))
					{
						Chance = (float)jsonReader.ReadAsDecimal().Value;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		public void Apply(ShipDuelState parentState, ShipState shipState, ShipDuelEventInstance parentEvent)
		{
			// The chance is rolled on every call, so a SinkClock effect with Chance 0.5 can skip a
			// round even after its threshold has been reached.
			if (!OEIRandom.Chance(Chance))
			{
				return;
			}
			switch (EventType)
			{
			case ShipDuelEventType.AboveDeckCrewDamage:
				// The int cast truncates toward zero, so a Value of 2.7 deals 2 damage.
				shipState.DoDamage(ShipDuelDamageType.AboveDeckCrew, (int)Value);
				break;
			case ShipDuelEventType.BelowDeckCrewDamage:
				shipState.DoDamage(ShipDuelDamageType.BelowDeckCrew, (int)Value);
				break;
			case ShipDuelEventType.CrewDamage:
				shipState.DoDamage(ShipDuelDamageType.AnyCrew, (int)Value);
				break;
			case ShipDuelEventType.HullDamage:
				shipState.DoDamage(ShipDuelDamageType.Hull, (int)Value);
				break;
			case ShipDuelEventType.SailDamage:
				shipState.DoDamage(ShipDuelDamageType.Sail, (int)Value);
				break;
			case ShipDuelEventType.LoseResource:
				break;
			case ShipDuelEventType.LoseRepairSupplies:
				// Only the player's stock changes, and not while the duel is simulating; a Value
				// of 3 removes 3 repair supplies.
				if (shipState.IsPlayer && !parentState.IsSimulating)
				{
					ShipManager.Instance.AdjustSupplyCount(ShipSupplyType.Repair, (OnyxInt)(-(int)Value));
				}
				break;
			case ShipDuelEventType.MultiplyCombatSpeed:
				break;
			case ShipDuelEventType.SinkClock:
				// With a Value of 3, the ship sinks on the first Apply in which RoundsAlive is 3
				// or more.
				if (parentEvent.RoundsAlive >= Value)
				{
					shipState.Sink(ShipDeathType.Flooded);
				}
				break;
			case ShipDuelEventType.SailorOverboard:
				if (parentEvent.RoundsAlive >= Value)
				{
					parentEvent.KillManOverboard();
				}
				break;
			default:
				// Any type not listed above throws, but only after the chance roll has passed.
				throw new NotImplementedException();
			}
		}

		public void NotifyActionTaken(ShipDuelActionType actionType, ShipDuelState parentState, ShipState shipState, ShipDuelEventInstance parentEvent)
		{
			ShipDuelEventType eventType = EventType;
			// Only SailorOverboard effects react here, and only to SailFull or SailHalf.
			if (eventType != ShipDuelEventType.SailorOverboard || (actionType != ShipDuelActionType.SailFull && actionType != ShipDuelActionType.SailHalf))
			{
				return;
			}
			parentEvent.KillManOverboard();
		}

		public string GetString(ShipDuelEventInstance instance)
		{
			string text = StringUtility.Format(new ShipDuelEventEffectFormatProvider(instance), ShipDuelSettingsGameData.Instance.GetEventData(EventType).GetFormatString(), this);
			// When Chance is below 1, the text is wrapped in string 4 with the chance clamped to 0
			// through 1; for example, 0.25 is passed to RatioAsPercent.
			if (Chance < 1f)
			{
				text = StringUtility.Format(StringTableManager.GetText(StringTableType.ShipDuel, 4), text, TextUtils.RatioAsPercent(Mathf.Clamp01(Chance)));
			}
			return text;
		}
	}
}
