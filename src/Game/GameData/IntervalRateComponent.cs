/*
 * Holds an interval length as a float and a flag named OnlyWhileMoving, both read from a JSON
 * object by Parse. Empty is a lazily created shared instance set up by the inherited
 * InitEmptyComponent.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class IntervalRateComponent : GameDataComponent
    {
        private static IntervalRateComponent s_empty;
        public static IntervalRateComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new IntervalRateComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public float Interval { get; private set; }
        public bool OnlyWhileMoving { get; private set; }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("Interval"))
                    {
                        // The JSON number is read as decimal and narrowed to float; a null value
                        // makes .Value throw InvalidOperationException.
                        Interval = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (currentProperty.Equals("OnlyWhileMoving"))
                    {
                        // bool.Parse accepts only "true" or "false" in any letter case and throws
                        // on anything else.
                        OnlyWhileMoving = bool.Parse(jsonReader.ReadAsString());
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
