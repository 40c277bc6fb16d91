/*
 * Pairs the name of an existing visual effect with the name of a new one to use in its place. Both
 * are read as plain strings from one JSON object.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class ReplacedVisualEffect : GameDataStructure
    {
        public ReplacedVisualEffect()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Either string stays null if its property is absent or set to JSON null. Other
            // property names are read past without effect.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "ExistingVisualEffect":
                            this.ExistingVisualEffect = jsonReader.ReadAsString();
                            break;

                        case "NewVisualEffect":
                            this.NewVisualEffect = jsonReader.ReadAsString();
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public string ExistingVisualEffect { get; private set; }

        public string NewVisualEffect { get; private set; }
    }
}
