/*
 * Holds one float, FuryAoeRadius, parsed from a JSON object; Empty is a shared instance created on
 * first access and set up by the inherited InitEmptyComponent.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class HeartOfFuryAbilityComponent : GameDataComponent
    {
        private static HeartOfFuryAbilityComponent s_empty;
        public static HeartOfFuryAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new HeartOfFuryAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Stays 0 when the JSON has no FuryAoeRadius property.
        /// </summary>
        public float FuryAoeRadius { get; private set; }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("FuryAoeRadius"))
                    {
                        // ReadAsDecimal reads the number as decimal, which is then narrowed to
                        // float: 2.5 comes through exactly while longer fractions round to float
                        // precision; a JSON null makes .Value throw InvalidOperationException.
                        FuryAoeRadius = (float)jsonReader.ReadAsDecimal().Value;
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
