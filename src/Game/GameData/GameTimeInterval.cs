using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    public class GameTimeInterval : GameDataStructure
    {
        public GameTimeInterval()
            : base()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
