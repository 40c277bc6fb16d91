/*
 * Holds the damage threshold for an ability applied on damage, read from JSON by Parse as one
 * float.
 */
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class ApplyOnDamageThresholdAbilityComponent : GameDataComponent
    {
        private static ApplyOnDamageThresholdAbilityComponent s_empty;
        public ApplyOnDamageThresholdAbilityComponent() { }

        /// <summary>
        /// Created on first access and shared afterwards; InitEmptyComponent runs on it once.
        /// </summary>
        public static ApplyOnDamageThresholdAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ApplyOnDamageThresholdAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public float Threshold{ get; private set; }

        /// <summary>
        /// Threshold arrives as a decimal and is narrowed to float. A JSON null there makes .Value
        /// throw.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName == "Threshold")
                        Threshold = (float)jsonReader.ReadAsDecimal().Value;
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
