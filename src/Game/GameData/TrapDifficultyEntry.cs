using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Trap difficulty entry.
    /// VIT used for DisarmMechanics
    /// Spirit Used For DetectionPerception
    /// </summary>
    public class TrapDifficultyEntry : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the TrapDifficultyEntry class.
        /// </summary>
        public TrapDifficultyEntry()
        {
        }

        /// <summary>
        /// Difficulty
        /// </summary>
        public int DisarmMechanics { get; private set; }

        /// <summary>
        /// Difficulty for Trap Perception
        /// </summary>
        public int DetectionPerception { get; private set; }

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

                    if (propertyName.Equals("DisarmMechanics"))
                    {
                        this.DisarmMechanics = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("DetectionPerception"))
                    {
                        this.DetectionPerception = jsonReader.ReadAsInt32().Value;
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
