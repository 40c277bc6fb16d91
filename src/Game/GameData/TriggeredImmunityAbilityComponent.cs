/*
 * Carries one number, an endurance trigger threshold, read from a JSON object by Parse; Empty
 * returns a single shared instance made on first access.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Trigger threshold for self heal ability
    /// </summary>
    public class TriggeredImmunityAbilityComponent : GameDataComponent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TriggeredImmunityAbilityComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static TriggeredImmunityAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TriggeredImmunityAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static TriggeredImmunityAbilityComponent s_empty;

        /// <summary>
        /// Trigger threshold for self heal ability
        /// </summary>
        public float EnduranceTrigger { get; private set; }

        /// <summary>
        /// Consumes tokens until the first EndObject; if the EnduranceTrigger key is missing the
        /// value stays 0.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {

            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;

                    if (s.Equals("EnduranceTrigger"))
                    {
                        // A JSON null makes .Value throw; otherwise the decimal narrows to float,
                        // e.g. 0.25 stays 0.25f.
                        this.EnduranceTrigger = (float)jsonReader.ReadAsDecimal().Value;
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
