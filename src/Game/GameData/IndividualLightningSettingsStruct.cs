/*
 * Holds the minimum and maximum time between lightning events for one weather strength type, read
 * from one JSON object by Parse.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualLightningSettingsStruct : GameDataStructure
    {
        public IndividualLightningSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float MinTimeBetween { get; private set; }
        public float MaxTimeBetween { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a StrengthType name that is not a member. Both times
                    // are read as decimals and narrowed to float, so a JSON null makes .Value
                    // throw, and a missing field stays 0.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("MinTimeBetween"))
                        MinTimeBetween = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("MaxTimeBetween"))
                        MaxTimeBetween = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns on this object's closing brace, so the caller resumes at the token
                    // after it.
                    return;
                }
            }
        }
    }
}
