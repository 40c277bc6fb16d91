using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Summon Path Reference 
    /// </summary>
    public class SummonPath : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the SummonPath class.
        /// </summary>
        public SummonPath()
        {
        }

        /// <summary>
        /// Reference to the Filename for this summon path
        /// </summary>
        public string Filename { get; private set; }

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

                    if (propertyName.Equals("Filename"))
                    {
                        this.Filename = jsonReader.ReadAsString();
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
