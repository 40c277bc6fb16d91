using System;
using Onyx;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Plays the listed sound event with a flow chart condition that determines if it should be played or not
    /// </summary>
    /// <seealso cref="Onyx.GameDataStructure" />
    [GameDataInheritIgnore]
    public class SoundEventConditional : GameDataStructure
    {
        /// <summary>
        /// Gets the sound event.
        /// </summary>
        /// <value>
        /// The sound event.
        /// </value>
        public String SoundEvent { get; private set; }

        /// <summary>
        /// Gets the sound event condition.
        /// </summary>
        /// <value>
        /// The sound event condition.
        /// </value>
        public ConditionalExpression SoundEventCondition { get; private set; }

        /// <summary>
        /// Parses the specified json reader.
        /// </summary>
        /// <param name="jsonReader">The json reader.</param>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                switch (jsonReader.TokenType)
                {
                    case JsonToken.PropertyName:
                        string valueStr = jsonReader.Value as string;

                        if (valueStr.Equals("SoundEvent"))
                        {
                            this.SoundEvent = jsonReader.ReadAsString();
                        } else if (valueStr.Equals("SoundEventCondition"))
                        {
                            this.SoundEventCondition = GameDataObject.ParseConditional(jsonReader);
                        }
                        break;
                    case JsonToken.EndObject:
                        return;
                }
            }
        }
    }
}
