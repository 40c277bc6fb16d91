using System;

using UnityEngine;

using Newtonsoft.Json;

using OEIFormats.FlowCharts;

using Onyx;

using OEIFormats;

namespace Game.GameData
{
    /// <summary>
    /// UI Audio Item object.
    /// </summary>
    public class UIAudioItem : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the UIAudioItem class.
        /// </summary>
        public UIAudioItem()
        {
        }

        /// <summary>
        /// Gets the type of the event.
        /// </summary>
        /// <value>The type of the event.</value>
        public UIAudioEventType EventType { get; private set; }

        /// <summary>
        /// Gets the audio event.
        /// </summary>
        /// <value>The audio event.</value>
        public string AudioEvent { get; private set; }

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

                    if (propertyName.Equals("EventType"))
                    {
                        this.EventType = (UIAudioEventType)Enum.Parse(typeof(UIAudioEventType), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("AudioEvent"))
                    {
                        this.AudioEvent = jsonReader.ReadAsString();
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
