/*
 * Holds a single setting, DrainPercentage, read from JSON; Parse is the only code here that sets
 * it, and nothing is resolved afterwards.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using UnityEngine;

    public class DrainingTouchAbilityComponent : GameDataComponent
    {
        static DrainingTouchAbilityComponent s_empty;

        public static DrainingTouchAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DrainingTouchAbilityComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Stored as read, without scaling: a JSON 25 becomes 25f and 0.25 becomes 0.25f.
        /// </summary>
        public float DrainPercentage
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
                    string property = jsonReader.Value as string;
                    if (property.Equals("DrainPercentage"))
                    {
                        // Read as decimal, then cast to float; a JSON null makes .Value throw.
                        DrainPercentage = (float)jsonReader.ReadAsDecimal().Value;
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
