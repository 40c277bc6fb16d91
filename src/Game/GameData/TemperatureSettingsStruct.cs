using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// Represents the global temperature settings.
    /// </summary>
    public class TemperatureSettingsStruct : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TemperatureSettingsStruct class.
        /// </summary>
        public TemperatureSettingsStruct()
        {
        }

        /// <summary>
        /// Gets the amount of time in seconds it takes to transition from current temperature to the next targeted one.
        /// </summary>
        public float TransitionTime { get; private set; }
        /// <summary>
        /// The temperature settings that will effect the render settings.
        /// </summary>  
        public IndividualTemperatureSettingsStruct[] TemperatureSettings { get; set; }

        #region GameDataStructure Overridden Functions

        /// <summary>
        /// Parses the json text and fill in all the data member variables for this instance.
        /// </summary>
        /// <param name="jsonReader">The jsonTextReader containing the json string.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;

                    if (propertyName.Equals("TransitionTime"))
                    {
                        TransitionTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("TemperatureSettings"))
                    {
                        TemperatureSettings = ParseArray<IndividualTemperatureSettingsStruct>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion
    }
}
