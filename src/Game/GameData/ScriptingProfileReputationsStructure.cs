/*
 * Reads two integer reputation values from a JSON object, one per named property. Each keeps its
 * default of 0 when its property is absent.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptingProfileReputationsStructure : GameDataStructure
    {
        public ScriptingProfileReputationsStructure()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string str = jsonReader.Value as string;
                    if (str == null)
                    {
                        continue;
                    }
                    // Only the first name reaches the assignment after this block. The second name
                    // is handled inside it, and every other name continues the loop without
                    // reading its value.
                    if (!(str == "VailianTradingCompany"))
                    {
                        if (str == "TikawaraHuana")
                        {
                            this.TikawaraHuana = jsonReader.ReadAsInt32().Value;
                        }
                        continue;
                    }
                    // .Value throws if the JSON value is null; the number is stored without
                    // limits.
                    this.VailianTradingCompany = jsonReader.ReadAsInt32().Value;
                    continue;
                }
                if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public int VailianTradingCompany { get; private set; }

        public int TikawaraHuana { get; private set; }
    }
}
