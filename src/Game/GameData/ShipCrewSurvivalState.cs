/*
 * Holds tuning values for one crew survival state, read from JSON: an efficiency decrease, a
 * minimum-days threshold and a death constitution modifier. A property missing from the object
 * keeps its default of zero.
 */
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipCrewSurvivalState : GameDataStructure
	{
		public float EfficiencyDecrease
		{
			get;
			private set;
		}

		public int MinimumDaysThreshold
		{
			get;
			private set;
		}

		public float DeathConstitutionModifier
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
					if (value.Equals("EfficiencyDecrease"))
					{
						// ReadAsDecimal returns a nullable decimal, so a JSON null makes .Value
						// throw; the cast narrows the decimal to float.
						EfficiencyDecrease = (float)jsonReader.ReadAsDecimal().Value;
						continue;
					}
					if (value.Equals("MinimumDaysThreshold"))
					{
						MinimumDaysThreshold = jsonReader.ReadAsInt32().Value;
						continue;
					}
					if (value.Equals("DeathConstitutionModifier"))
					{
						DeathConstitutionModifier = (float)jsonReader.ReadAsDecimal().Value;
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
