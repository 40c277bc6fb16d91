/*
 * Holds four DLC script sets, LAX1 through LAX4, read from a JSON object. Each set present in the
 * JSON gets a new DLCScriptSet, which GameDataStructure.Parse fills from the same reader. The
 * class overrides neither UpdateReferences nor InitEmptyComponent.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class DLCScriptData : GameDataComponent
    {
        static DLCScriptData s_empty;

        /// <summary>
        /// Shared placeholder built on first access; it never goes through Parse.
        /// </summary>
        public static DLCScriptData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DLCScriptData();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        public DLCScriptSet LAX1ScriptSet
        {
            get;
            set;
        }

        public DLCScriptSet LAX2ScriptSet
        {
            get;
            set;
        }

        public DLCScriptSet LAX3ScriptSet
        {
            get;
            set;
        }

        public DLCScriptSet LAX4ScriptSet
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; names are compared ordinally and case-sensitively,
            // and unknown ones are ignored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("LAX1ScriptSet"))
                    {
                        // A fresh object is made for each property, so a repeated key replaces the
                        // earlier set instead of merging into it.
                        LAX1ScriptSet = new DLCScriptSet();
                        GameDataStructure.Parse(jsonReader, LAX1ScriptSet);
                    }
                    else if (property.Equals("LAX2ScriptSet"))
                    {
                        LAX2ScriptSet = new DLCScriptSet();
                        GameDataStructure.Parse(jsonReader, LAX2ScriptSet);
                    }
                    else if (property.Equals("LAX3ScriptSet"))
                    {
                        LAX3ScriptSet = new DLCScriptSet();
                        GameDataStructure.Parse(jsonReader, LAX3ScriptSet);
                    }
                    else if (property.Equals("LAX4ScriptSet"))
                    {
                        LAX4ScriptSet = new DLCScriptSet();
                        GameDataStructure.Parse(jsonReader, LAX4ScriptSet);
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
