/*
 * Holds the data script calls tied to an event, read from the "Scripts" JSON array; the class
 * resolves no references, so the array is kept as ParseArray builds it.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using UnityEngine;

    public class DataScriptEventComponent : GameDataComponent
    {
        static DataScriptEventComponent s_empty;

        public static DataScriptEventComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DataScriptEventComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Only Parse assigns this here: it is left as it was when the JSON has no "Scripts" key,
        /// and a repeated key replaces the earlier array.
        /// </summary>
        public DataScriptCall[] Scripts
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; other property names are ignored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("Scripts"))
                    {
                        this.Scripts = ParseArray<DataScriptCall>(jsonReader);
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
