using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using OEIFormats.FlowCharts;

using Onyx;
using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Contains information about a specific relationship threshold.
    /// </summary>
    public class ThresholdValue : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the ThresholdValue class.
        /// </summary>
        public ThresholdValue()
        {
        }

        /// <summary>
        /// Val1 = attitude linear interpolation threshold
        /// Val2 = linear interpolation value for the threshold
        /// </summary>
        public float Threshold { get; private set; }

        public float Value { get; private set; }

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

                    if (propertyName.Equals("Threshold"))
                    {
                        this.Threshold = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (propertyName.Equals("Value"))
                    {
                        this.Value = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return; // Go 1 level back before exiting
                }
            }
        }
        #endregion

        #region Static Functions
        /// <summary>
        /// Gets the Y value of the threshold values for a given float value
        /// </summary>
        /// <param name="thresholds">The threshold values.</param>
        /// <param name="threshold">The float value.</param>
        /// <returns>The Value for the specific threshold value</returns>
        public static float GetValueForThreshold(IList<ThresholdValue> thresholds, float threshold)
        {
            return thresholds[GetIndexForThreshold(thresholds, threshold)].Value;
        }

        /// <summary>
        /// Gets the Y value index of the threshold values for a given float value
        /// </summary>
        /// <param name="thresholds">The threshold values.</param>
        /// <param name="threshold">A float value to index.</param>
        /// <returns>The index of the specific threshold value</returns>
        public static int GetIndexForThreshold(IList<ThresholdValue> thresholds, float threshold)
        {
            float firstThreshold = float.MinValue;
            int firstThresholdIndex = -1;
            for (int index = 0; index < thresholds.Count; index++)
            {
                if (threshold >= thresholds[index].Threshold && thresholds[index].Threshold > firstThreshold)
                {
                    firstThreshold = thresholds[index].Threshold;
                    firstThresholdIndex = index;
                }
            }

            if (firstThresholdIndex >= 0)
            {
                return firstThresholdIndex;
            }

            throw new ArgumentOutOfRangeException("threshold", threshold, string.Empty);
        }
        #endregion
    }
}
