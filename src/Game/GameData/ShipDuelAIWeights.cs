/*
 * Holds the tuning weights for ship duel AI, read from JSON. There are weights for hull, sail and
 * crew damage and for death, each given separately for the AI's own ship and for the opponent.
 * There are also weights for its own events, boarding and retreat, plus a retreat skew. A weight
 * missing from the object stays at zero.
 */
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipDuelAIWeights : GameDataStructure
	{
		public float SelfHullDamageWeight
		{
			get;
			private set;
		}

		public float SelfSailDamageWeight
		{
			get;
			private set;
		}

		public float SelfCrewDamageWeight
		{
			get;
			private set;
		}

		public float SelfDeathWeight
		{
			get;
			private set;
		}

		public float SelfEventWeight
		{
			get;
			private set;
		}

		public float OpponentHullDamageWeight
		{
			get;
			private set;
		}

		public float OpponentSailDamageWeight
		{
			get;
			private set;
		}

		public float OpponentCrewDamageWeight
		{
			get;
			private set;
		}

		public float OpponentDeathWeight
		{
			get;
			private set;
		}

		public float BoardingWeight
		{
			get;
			private set;
		}

		public float RetreatWeight
		{
			get;
			private set;
		}

		public float RetreatSkew
		{
			get;
			private set;
		}

		/// <summary>
		/// Reads tokens until the first EndObject. Each matched name reads its value with
		/// ReadAsDecimal, whose .Value throws on a JSON null, and the cast narrows the decimal to
		/// float. An unmatched name is passed over, and the next Read moves onto its value.
		/// </summary>
		public override void Parse(JsonTextReader jsonReader)
		{
			while (jsonReader.Read())
			{
				if (jsonReader.TokenType == JsonToken.PropertyName)
				{
					string value = jsonReader.Value as string;
					if (value.Equals("SelfHullDamageWeight"))
					{
						SelfHullDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("SelfSailDamageWeight"))
					{
						SelfSailDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("SelfCrewDamageWeight"))
					{
						SelfCrewDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("SelfDeathWeight"))
					{
						SelfDeathWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("SelfEventWeight"))
					{
						SelfEventWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("OpponentHullDamageWeight"))
					{
						OpponentHullDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("OpponentSailDamageWeight"))
					{
						OpponentSailDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("OpponentCrewDamageWeight"))
					{
						OpponentCrewDamageWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("OpponentDeathWeight"))
					{
						OpponentDeathWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("BoardingWeight"))
					{
						BoardingWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("RetreatWeight"))
					{
						RetreatWeight = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("RetreatSkew"))
					{
						RetreatSkew = (float)jsonReader.ReadAsDecimal().Value;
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
