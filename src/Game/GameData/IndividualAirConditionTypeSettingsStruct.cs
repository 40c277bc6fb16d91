/*
 * Pairs a weather strength type with one Strength value, both read from a JSON object by Parse.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualAirConditionTypeSettingsStruct : GameDataStructure
    {
        public IndividualAirConditionTypeSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float Strength { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Strength is read as a decimal and narrowed to float. A JSON null makes
                    // .Value throw, and an unknown StrengthType name makes Enum.Parse throw.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("Strength"))
                        Strength = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns at the first EndObject, leaving the reader on this object's closing
                    // brace for the caller.
                    return;
                }
            }
        }
    }
}
