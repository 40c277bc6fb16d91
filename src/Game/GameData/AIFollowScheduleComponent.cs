/*
 * Has no data fields: Parse consumes the JSON object's tokens without storing them and returns at
 * its EndObject, while Empty caches one instance built and initialised on first use.
 */
using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class AIFollowScheduleComponent : GameDataComponent
    {
        private static AIFollowScheduleComponent s_empty = null;

        public AIFollowScheduleComponent() {}

        public static AIFollowScheduleComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AIFollowScheduleComponent();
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
                    // Read and left unused, so every property in the object is skipped.
                    string propertyName = jsonReader.Value as string;
                }
                else if (jsonReader.TokenType == Newtonsoft.Json.JsonToken.EndObject)
                {
                    // Leaves the reader on the closing token for the caller to continue from.
                    return;
                }
            }
        }
    }
}
