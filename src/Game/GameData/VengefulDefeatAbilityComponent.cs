/*
 * Holds the radius of an area of effect, read from a JSON object by Parse; Empty returns a single
 * shared instance built on first access.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Radius of AOE
    /// </summary>
    public class VengefulDefeatAbilityComponent : GameDataComponent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public VengefulDefeatAbilityComponent() : base()
        {
        }

        /// <summary>
        /// Gets an empty component of this type
        /// </summary>
        public static VengefulDefeatAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new VengefulDefeatAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        private static VengefulDefeatAbilityComponent s_empty;

        /// <summary>
        /// Radius of AOE
        /// </summary>
        public float AOERadius { get; private set; }

        /// <summary>
        /// Reads tokens until the first EndObject and takes only the AOERadius key; without that
        /// key the radius stays 0.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {

            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;

                    if (s.Equals("AOERadius"))
                    {
                        // The decimal is narrowed to float, e.g. 3 becomes 3f; a JSON null makes
                        // .Value throw.
                        this.AOERadius = (float)jsonReader.ReadAsDecimal().Value;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Leaves the reader on this object's closing brace.
                    return;
                }
            }
        }
    }
}
