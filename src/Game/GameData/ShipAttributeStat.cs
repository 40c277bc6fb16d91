/*
 * Pairs a ShipAttributeType with its integer stat value, both read from one JSON object, with
 * nothing to resolve later.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ShipAttributeStat : GameDataStructure
    {
        public ShipAttributeStat()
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
                        case "ShipAttributeType":
                            // Enum.Parse needs an exact, case-sensitive name or a numeric string;
                            // anything else throws ArgumentException.
                            this.ShipAttributeType = (ShipAttributeType)Enum.Parse(typeof(ShipAttributeType), jsonReader.ReadAsString());
                            break;

                        case "StatValue":
                            // Stored without a range check. A JSON null throws at .Value, and an
                            // absent property leaves 0.
                            this.StatValue = jsonReader.ReadAsInt32().Value;
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public ShipAttributeType ShipAttributeType { get; private set; }

        public int StatValue { get; private set; }
    }
}
