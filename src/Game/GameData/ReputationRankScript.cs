/*
 * Binds a RankType value to a global script reference, both parsed from one JSON object, with
 * nothing to resolve afterwards.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ReputationRankScript : GameDataStructure
    {
        public ReputationRankScript()
        {
        }
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "RankType":
                            // Enum.Parse is case-sensitive. It throws on a name not in RankType,
                            // and a numeric string is accepted as is.
                            this.RankType = (RankType)Enum.Parse(typeof(RankType), jsonReader.ReadAsString());
                            break;

                        case "Script":
                            // A new GlobalScriptReference is created each time the property
                            // appears and then filled from the parsed reference. If the property
                            // is absent, Script stays null.
                            Script = new GlobalScriptReference();
                            Script.Assign(GameDataObject.ParseReference(jsonReader));
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public RankType RankType { get; private set; }

        public GlobalScriptReference Script { get; private set; }
    }
}
