/*
 * Holds one crew level-up threshold, the SailorTales count read from JSON; if the object has no
 * SailorTales property, the value stays at zero.
 */
using Newtonsoft.Json;
using Onyx;
namespace Game.GameData
{
	public class ShipCrewLevelUpThreshold : GameDataStructure
	{
		public int SailorTales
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
					if (value.Equals("SailorTales"))
					{
						SailorTales = jsonReader.ReadAsInt32().Value;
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
