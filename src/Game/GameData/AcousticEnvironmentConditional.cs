using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
    /// <summary>
    /// Enables acoustic environment selection based on game condition
    /// </summary>
    public class AcousticEnvironmentConditional : Onyx.GameDataStructure
    {
        public AcousticEnvironmentConditional() :
            base()
        {
        }

        /// <summary>
        /// The acoustic environment to select if the condition is met
        /// </summary>
        public string Environment
        {
            get;
            private set;
        }

        /// <summary>
        /// The condition for this acoustic environment
        /// </summary>
        public ConditionalExpression EnvironmentCondition
        {
            get;
            private set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string name = jsonReader.Value as string;
                    if (name.Equals("Environment"))
                    {
                        this.Environment = jsonReader.ReadAsString();
                    }
                    else if (name.Equals("EnvironmentCondition"))
                    {
                        this.EnvironmentCondition = Onyx.GameDataObject.ParseConditional(jsonReader);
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
