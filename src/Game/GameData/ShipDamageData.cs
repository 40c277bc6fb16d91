/*
 * Describes a weapon's damage: a ship damage range, a crew damage range and a weight per damage
 * type, all parsed from JSON. GetRandomDamageType collects the damage types the target ship
 * accepts and picks one by weight through OEIRandom.WeightedElement. That pick uses static buffers
 * shared by every instance, which is why it asserts that it runs on the main thread. RollDamage,
 * HasDamageType and the string helpers read the same parsed values to roll damage and build UI
 * text.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
namespace Game.GameData
{
	public class ShipDamageData : GameDataStructure
	{
		/// <summary>
		/// Static scratch list shared by every GetRandomDamageType call; it is cleared at the start
		/// of each call.
		/// </summary>
		private static List<ShipDuelDamageType> s_damageTypeBuffer = new List<ShipDuelDamageType>();
		/// <summary>
		/// Holds the weights of the call in progress so the static GetDamageTypeWeight callback can
		/// read them.
		/// </summary>
		private static IList<ShipDuelDamageTypeWeight> s_damageTypeWeights;
		/// <summary>
		/// A single delegate for GetDamageTypeWeight, created once and passed to each weighted
		/// pick.
		/// </summary>
		private static OEIRandom.WeightFunction<ShipDuelDamageType> s_getDamageTypeWeight = GetDamageTypeWeight;
		public int DamageMin
		{
			get;
			private set;
		}

		public int DamageMax
		{
			get;
			private set;
		}

		public int CrewDamageMin
		{
			get;
			private set;
		}

		public int CrewDamageMax
		{
			get;
			private set;
		}

		/// <summary>
		/// GetDamageTypeWeight and HasDamageType index this array by the damage type's integer
		/// value, so entry order must follow the enum order; the DamageType field of each entry is
		/// not checked.
		/// </summary>
		public ShipDuelDamageTypeWeight[] DamageTypes
		{
			get;
			set;
		}

		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string value = jsonReader.Value as string;
					if (value.Equals("DamageMin"))
					{
						DamageMin = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("DamageMax"))
					{
						DamageMax = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("CrewDamageMin"))
					{
						CrewDamageMin = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("CrewDamageMax"))
					{
						CrewDamageMax = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("DamageTypes"))
					{
						DamageTypes = GameDataObject.ParseArray<ShipDuelDamageTypeWeight>(jsonReader);
						continue;
					}
				}
				if (jsonReader.TokenType == JsonToken.EndObject)
				{
					break;
				}
			}
		}

		public static bool IsCrewDamage(ShipDuelDamageType damageType)
		{
			return damageType == ShipDuelDamageType.AnyCrew || damageType == ShipDuelDamageType.AboveDeckCrew || damageType == ShipDuelDamageType.BelowDeckCrew;
		}

		public ShipDuelDamageType GetRandomDamageType(ShipState targetShip)
		{
			return GetRandomDamageType(DamageTypes, targetShip);
		}

		public static ShipDuelDamageType GetRandomDamageType(IList<ShipDuelDamageTypeWeight> weights, ShipState targetShip)
		{
			GameState.AssertIsMainThread();
			s_damageTypeBuffer.Clear();
			// Walks every enum value from Hull up to, but not including, Count; with a null
			// target, every value is a candidate.
			for (ShipDuelDamageType shipDuelDamageType = ShipDuelDamageType.Hull; shipDuelDamageType < ShipDuelDamageType.Count; shipDuelDamageType++)
			{
				if (targetShip == null || targetShip.IsDamageTypeValid(shipDuelDamageType))
				{
					s_damageTypeBuffer.Add(shipDuelDamageType);
				}
			}
			// Must be set before WeightedElement runs, because the weight callback reads it.
			s_damageTypeWeights = weights;
			return OEIRandom.WeightedElement(s_damageTypeBuffer, s_getDamageTypeWeight);
		}

		public static float GetDamageTypeWeight(ShipDuelDamageType damageType)
		{
			// Indexes by enum value, so the weights list needs an entry for every damage type that
			// passed the filter.
			return s_damageTypeWeights[(int)damageType].Weight;
		}

		public bool HasDamageType(ShipDuelDamageType damageType)
		{
			// An AnyCrew weight also counts for either deck; with AnyCrew weight 1 and
			// BelowDeckCrew weight 0, HasDamageType(BelowDeckCrew) returns true.
			if ((damageType == ShipDuelDamageType.AboveDeckCrew || damageType == ShipDuelDamageType.BelowDeckCrew) && HasDamageType(ShipDuelDamageType.AnyCrew))
			{
				return true;
			}
			return DamageTypes[(int)damageType].Weight > 0f;
		}

		public int RollDamage(ShipDuelDamageType damageType)
		{
			if (IsCrewDamage(damageType))
			{
				// The bounds are inclusive and the three crew types use the crew range; min 2 and
				// max 5 can return 2, 3, 4 or 5.
				return OEIRandom.RangeInclusive(CrewDamageMin, CrewDamageMax);
			}
			return OEIRandom.RangeInclusive(DamageMin, DamageMax);
		}

		public float GetAverageDamage()
		{
			// Divides by 2f so the result is not truncated; min 3 and max 6 give 4.5.
			return (DamageMax + DamageMin) / 2f;
		}

		public string GetShipDamageTypesString()
		{
			string text = string.Empty;
			// Sail comes first, then Hull, joined with the format from string 3799; the result is
			// empty when the weapon has neither type.
			if (HasDamageType(ShipDuelDamageType.Sail))
			{
				text = TextUtils.JoinFormat(GuiStringTable.GetText(3799), text, GuiStringTable.GetShipDamageTypeString(ShipDuelDamageType.Sail));
			}
			if (HasDamageType(ShipDuelDamageType.Hull))
			{
				text = TextUtils.JoinFormat(GuiStringTable.GetText(3799), text, GuiStringTable.GetShipDamageTypeString(ShipDuelDamageType.Hull));
			}
			return text;
		}

		public string GetCrewDamageTypesString()
		{
			// Damage to both decks collapses into the AnyCrew label; otherwise the first matching
			// deck's label is used, or an empty string if none match.
			if (HasDamageType(ShipDuelDamageType.AnyCrew) || (HasDamageType(ShipDuelDamageType.AboveDeckCrew) && HasDamageType(ShipDuelDamageType.BelowDeckCrew)))
			{
				return GuiStringTable.GetShipDamageTypeString(ShipDuelDamageType.AnyCrew);
			}
			if (HasDamageType(ShipDuelDamageType.AboveDeckCrew))
			{
				return GuiStringTable.GetShipDamageTypeString(ShipDuelDamageType.AboveDeckCrew);
			}
			if (HasDamageType(ShipDuelDamageType.BelowDeckCrew))
			{
				return GuiStringTable.GetShipDamageTypeString(ShipDuelDamageType.BelowDeckCrew);
			}
			return string.Empty;
		}

		public string GetShipRangeString(float multiplier)
		{
			// Each bound is scaled and rounded on its own; Mathf.RoundToInt rounds halves to even,
			// so 10 to 15 with multiplier 1.5 becomes 15 to 22.
			int arg = Mathf.RoundToInt(DamageMin * multiplier);
			int arg2 = Mathf.RoundToInt(DamageMax * multiplier);
			return GuiStringTable.Format(445, arg, arg2);
		}

		public string GetCrewRangeString(float multiplier)
		{
			int arg = Mathf.RoundToInt(CrewDamageMin * multiplier);
			int arg2 = Mathf.RoundToInt(CrewDamageMax * multiplier);
			return GuiStringTable.Format(445, arg, arg2);
		}
	}
}
