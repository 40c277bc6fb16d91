using System;

using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    public class AirConditionTypeSettingsStruct : Onyx.GameDataStructure
    {
        public AirConditionTypeSettingsStruct() :
            base()
        {
        }

        /// <summary>
        /// The time to transition a value from one to another in seconds
        /// </summary>
        public float TransitionTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Fog levels based on the strength of fog. Strength is determined by game RTPCs typically.
        /// </summary>
        public IndividualAirConditionTypeSettingsStruct[] StrengthSettings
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
                    string name = jsonReader.Value as string;
                    if (name.Equals("TransitionTime"))
                    {
                        this.TransitionTime = (float)jsonReader.ReadAsDecimal();
                    }
                    else if (name.Equals("StrengthSettings"))
                    {
                        this.StrengthSettings = Onyx.GameDataObject.ParseArray<IndividualAirConditionTypeSettingsStruct>(jsonReader);
                    }

                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
