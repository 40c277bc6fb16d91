/*
 * A field-less component: Parse moves the reader past its JSON object, ignoring all properties,
 * and Empty supplies one instance created and initialised on first request.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIInUseComponent : GameDataComponent
    {
        private static AIInUseComponent s_empty = null;

        public AIInUseComponent() {}

        public static AIInUseComponent Empty
        {
            get
            {
                // Cached after the first access so every caller gets the same object.
                if (s_empty == null)
                {
                    s_empty = new AIInUseComponent();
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
                    // Hands control back with the reader on the closing EndObject.
                    return;
                }
            }
        }
    }
}
