/*
 * Holds the fog effect values for one weather strength type: minimum depth density, depth density,
 * volume density and volume wind speed, read from one JSON object by Parse.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualFogVFXSettingsStruct : GameDataStructure
    {
        public IndividualFogVFXSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float MinDepthFogDensity { get; private set; }
        public float DepthFogDensity { get; private set; }
        public float VolumeFogDensity { get; private set; }
        public float VolumeFogWindSpeed { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a StrengthType name that is not a member. The four
                    // floats are read as decimals and narrowed, so a JSON null throws at .Value,
                    // and a field absent from the JSON stays 0.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("MinDepthFogDensity"))
                        MinDepthFogDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("DepthFogDensity"))
                        DepthFogDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("VolumeFogDensity"))
                        VolumeFogDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("VolumeFogWindSpeed"))
                        VolumeFogWindSpeed = (float)jsonReader.ReadAsDecimal().Value;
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
