/*
 * Holds the defense type used by an enervating blows ability, read from JSON by Parse; Empty
 * returns one shared instance created on first access.
 */
using OEIFormats.FlowCharts;
using Onyx;
using System;
using Newtonsoft.Json;

namespace Game.GameData
{
    public class EnervatingBlowsAbilityComponent : GameDataComponent
    {
        private static EnervatingBlowsAbilityComponent s_empty;

        public EnervatingBlowsAbilityComponent()
            : base()
        {
        }

        #region properties
        public static EnervatingBlowsAbilityComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new EnervatingBlowsAbilityComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Keeps the enum's zero value when the JSON has no EnervatingBlowsDefense property.
        /// </summary>
        public DefenseType EnervatingBlowsDefense { get; private set; }
        #endregion // properties

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                    if (val.Equals("EnervatingBlowsDefense"))
                    {
                        // Enum.Parse matches the string to a DefenseType member name
                        // case-sensitively. An unknown name throws ArgumentException, and a null
                        // string throws ArgumentNullException. Numeric strings are accepted as
                        // well.
                        EnervatingBlowsDefense = (DefenseType)Enum.Parse(typeof(DefenseType), jsonReader.ReadAsString());
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stops at this object's closing brace so the caller resumes after it.
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing
    }
}
