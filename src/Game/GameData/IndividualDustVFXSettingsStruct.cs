/*
 * Holds the dust and fog effect values for one weather strength type: three fog densities, two
 * alpha values and a mesh emission rate. Parse reads them from one JSON object.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualDustVFXSettingsStruct : GameDataStructure
    {
        public IndividualDustVFXSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float FogDensity { get; private set; }
        public float FogMinDepthDensity { get; private set; }
        public float FogDepthDensity { get; private set; }
        public float DustAlpha { get; private set; }
        public float DustMeshAlpha { get; private set; }
        public float DustMeshEmissionRate { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a StrengthType name that is not a member. The six
                    // floats come through ReadAsDecimal and are narrowed to float, so a JSON null
                    // in any of them throws at .Value, and a field absent from the JSON stays 0.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("FogDensity"))
                        FogDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("FogMinDepthDensity"))
                        FogMinDepthDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("FogDepthDensity"))
                        FogDepthDensity = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("DustAlpha"))
                        DustAlpha = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("DustMeshAlpha"))
                        DustMeshAlpha = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("DustMeshEmissionRate"))
                        DustMeshEmissionRate = (float)jsonReader.ReadAsDecimal().Value;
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
