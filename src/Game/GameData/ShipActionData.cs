/*
 * Describes one ship duel action: its ShipDuelActionType, whether it is available and an integer
 * duration, all read from one JSON object.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipActionData : GameDataStructure
    {
        public ShipActionData()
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
                        case "Action":
                            // Enum.Parse needs an exact, case-sensitive name or a numeric string;
                            // anything else throws.
                            this.Action = (ShipDuelActionType)Enum.Parse(typeof(ShipDuelActionType), jsonReader.ReadAsString());
                            break;

                        case "IsAvailable":
                            // The boolean is read as text and parsed, so True and False are
                            // accepted in any case; an absent property leaves false.
                            this.IsAvailable = bool.Parse(jsonReader.ReadAsString());
                            break;

                        case "Duration":
                            // A missing Duration stays 0; a JSON null throws at .Value.
                            this.Duration = jsonReader.ReadAsInt32().Value;
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public ShipDuelActionType Action { get; private set; }

        public bool IsAvailable { get; private set; }

        public int Duration { get; private set; }
    }
}
