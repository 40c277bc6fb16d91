/*
 * Has no data to load; Parse reads and discards tokens until the object's EndObject, and Empty
 * lazily builds one instance that all callers share.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIInactiveComponent : GameDataComponent
    {
        private static AIInactiveComponent s_empty = null;

        public AIInactiveComponent() {}

        public static AIInactiveComponent Empty
        {
            get
            {
                // Runs only while s_empty is null, that is, on the first access.
                if (s_empty == null)
                {
                    s_empty = new AIInactiveComponent();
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
                    // No branch follows the name, so each property's value is skipped by the loop.
                    string propertyName = jsonReader.Value as string;
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
