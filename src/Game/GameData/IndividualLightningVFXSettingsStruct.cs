/*
 * Holds the thunder and lightning effect values for one weather strength type: a cluster
 * probability, minimum and maximum cluster counts, minimum and maximum times between cluster
 * strikes, and a thunder-versus-lightning probability. Parse reads them all from one JSON object.
 */
using System;
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class IndividualLightningVFXSettingsStruct : GameDataStructure
    {
        public IndividualLightningVFXSettingsStruct()
            : base()
        {
        }

        public Game.GameData.WeatherSettingsStrengthType StrengthType { get; private set; }
        public float ThunderClusterProbability { get; private set; }
        public int ThunderClusterMinCount { get; private set; }
        public int ThunderClusterMaxCount { get; private set; }
        public float ThunderClusterMinTimeBetween { get; private set; }
        public float ThunderClusterMaxTimeBetween { get; private set; }
        public float ThunderVsLightningProbability { get; private set; }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    // Enum.Parse throws on a StrengthType name that is not a member. The two
                    // cluster counts are read with ReadAsInt32 and the other four values as
                    // decimals narrowed to float. A JSON null in any of them throws at .Value, and
                    // a field absent from the JSON stays 0.
                    if (propertyName.Equals("StrengthType"))
                        StrengthType = (Game.GameData.WeatherSettingsStrengthType)Enum.Parse(typeof(Game.GameData.WeatherSettingsStrengthType),
                            jsonReader.ReadAsString());
                    else if (propertyName.Equals("ThunderClusterProbability"))
                        ThunderClusterProbability = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("ThunderClusterMinCount"))
                        ThunderClusterMinCount = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("ThunderClusterMaxCount"))
                        ThunderClusterMaxCount = jsonReader.ReadAsInt32().Value;
                    else if (propertyName.Equals("ThunderClusterMinTimeBetween"))
                        ThunderClusterMinTimeBetween = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("ThunderClusterMaxTimeBetween"))
                        ThunderClusterMaxTimeBetween = (float)jsonReader.ReadAsDecimal().Value;
                    else if (propertyName.Equals("ThunderVsLightningProbability"))
                        ThunderVsLightningProbability = (float)jsonReader.ReadAsDecimal().Value;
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
