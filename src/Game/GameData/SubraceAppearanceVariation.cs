using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// Definition of a character appearance variation than can be used by a party member.
    /// 
    /// Used for character customization.
    /// </summary>
    public class SubraceAppearanceVariation : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the SubraceAppearanceVariation class.
        /// </summary>
        public SubraceAppearanceVariation()
        {
        }

        /// <summary>
        /// Gets the subrace type for this variation.
        /// </summary>
        public Subrace Subrace { get; private set; }

        /// <summary>
        /// Gets the string appended to the default parts names.
        /// </summary>
        public string VariationString { get; private set; }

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

                    if (propertyName.Equals("Subrace"))
                    {
                        this.Subrace = (Subrace)Enum.Parse(typeof(Subrace), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("VariationString"))
                    {
                        this.VariationString = jsonReader.ReadAsString();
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
