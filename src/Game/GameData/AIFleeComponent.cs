/*
 * Stores no values; Parse only moves the JSON reader forward until its object ends, and Empty
 * lazily builds a single instance that all callers share.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIFleeComponent : GameDataComponent
    {
        private static AIFleeComponent s_empty = null;

        public AIFleeComponent() {}

        public static AIFleeComponent Empty
        {
            get
            {
                // The check makes the instance once; later reads skip construction and
                // InitEmptyComponent.
                if (s_empty == null)
                {
                    s_empty = new AIFleeComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    // Parsing stops at the first EndObject the loop meets.
                    return;
                }
            }
        }
    }
}
