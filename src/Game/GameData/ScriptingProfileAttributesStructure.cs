/*
 * Pairs one AttributeType with an integer value, both parsed from a JSON object, with no
 * references to resolve.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;
    using System;

    public class ScriptingProfileAttributesStructure : GameDataStructure
    {
        public ScriptingProfileAttributesStructure()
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
                        case "AttributeType":
                            // The enum name must match in case; an unknown name throws
                            // ArgumentException.
                            this.AttributeType = (AttributeType)Enum.Parse(typeof(AttributeType), jsonReader.ReadAsString());
                            break;

                        case "Value":
                            // A missing Value leaves 0; a JSON null throws at .Value. The number
                            // is stored with no range check.
                            this.Value = jsonReader.ReadAsInt32().Value;
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public AttributeType AttributeType { get; private set; }

        public int Value { get; private set; }
    }
}
