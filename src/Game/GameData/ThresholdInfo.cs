using System;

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
    public class ThresholdInfo : GameDataStructure
    {
        /// <summary>
        /// Initializes a new instance of the ThresholdInfo class.
        /// </summary>
        public ThresholdInfo()
        {
        }

        /// <summary>
        /// The threshold type.
        /// </summary>
        public RelationshipThreshold Threshold { get; private set; }

        /// <summary>
        /// A ConversationReference to the conversation used to display threshold effects.
        /// This conversation is normally only displayed once.
        /// </summary>
        public ConversationReference Conversation { get; private set; }
        /// <summary>
        /// An integer containing the node reference to show after the threshold has been hit.
        /// </summary>
        public int Node { get; private set; }
        /// <summary>
        /// Condition used when showing the Thresholds that will effect the Node/Convo
        /// </summary>
        public ConditionalExpression Conditionals { get; private set; }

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
                        this.Threshold = (RelationshipThreshold)Enum.Parse(typeof(RelationshipThreshold), jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("Conversation"))
                    {
                        Conversation = new ConversationReference();
                        Conversation.Assign(ParseReference(jsonReader));
                    }
                    else if (propertyName.Equals("Node"))
                    {
                        Node = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("Conditionals"))
                    {
                        Conditionals = ParseConditional(jsonReader);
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
