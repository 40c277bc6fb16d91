/*
 * Holds a single string, TrapPrefab, read from a JSON object by Parse; Empty is a lazily created
 * shared instance prepared by the inherited InitEmptyComponent, since this class does not override
 * it.
 */
using System;
using OEIFormats.FlowCharts;
using Newtonsoft.Json;
using Onyx;
 
namespace Game.GameData
{
    public class HazardAttackComponent : GameDataComponent
    {
        private static HazardAttackComponent s_empty;
        public static HazardAttackComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new HazardAttackComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public string TrapPrefab { get; private set; }

        
        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads until the first EndObject; without a TrapPrefab property the value stays null,
            // and a JSON null is kept as null by ReadAsString.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string currentProperty = jsonReader.Value as string;

                    if (currentProperty.Equals("TrapPrefab"))
                    {
                        TrapPrefab = jsonReader.ReadAsString();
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
