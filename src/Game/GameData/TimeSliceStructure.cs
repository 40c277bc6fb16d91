using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// This class represents a SCO game data time slice object.
    /// </summary>
    public class TimeSliceStructure : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TimeSliceStructure class.
        /// </summary>
        public TimeSliceStructure()
        {
        }

        #region Data Member Accessors
        /// <summary>
        /// Gets a debug display name for the time slice.
        /// </summary>
        public String DisplayName { get; private set; }
        /// <summary>
        /// Gets the time slice's starting time.
        /// </summary>
        public float StartTime { get; private set; }
        /// <summary>
        /// Gets the time slice's ending time.
        /// </summary>
        public float EndTime { get; private set; }
        /// <summary>
        /// Gets the conditional for this time slice.
        /// </summary>
        public ConditionalExpression Conditional { get; private set; }
        #endregion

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

                    if (propertyName.Equals("DisplayName"))
                    {
                        this.DisplayName = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("StartTime"))
                    {
                        this.StartTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName == "EndTime")
                    {
                        this.EndTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName == "Conditional")
                    {
                        this.Conditional = ParseConditional(jsonReader);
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
