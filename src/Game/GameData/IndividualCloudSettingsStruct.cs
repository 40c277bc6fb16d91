/*
 * Holds the cloud values for one weather strength type: density, intensity, water intensity, edge
 * softness and speed. Parse reads them all from one JSON object.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualCloudSettingsStruct : GameDataStructure
    {
        public IndividualCloudSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float Density { get; private set; }
        public float Intensity { get; private set; }
        public float WaterIntensity { get; private set; }
        public float EdgeSoftness { get; private set; }
        public float Speed { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a StrengthType name that is not a member. All five
                    // floats come through ReadAsDecimal and are narrowed to float, so a JSON null
                    // in any of them throws at .Value, and a field absent from the JSON stays 0.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("Density"))
                        Density = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("Intensity"))
                        Intensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("WaterIntensity"))
                        WaterIntensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("EdgeSoftness"))
                        EdgeSoftness = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("Speed"))
                        Speed = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Returns at the first EndObject, leaving the reader on this object's closing
                    // brace, so the caller resumes after it.
                    return;
                }
            }
        }
    }
}
