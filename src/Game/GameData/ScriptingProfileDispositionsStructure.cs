/*
 * Reads ten integer disposition values from a JSON object, one property each. The values are
 * independent of one another: any that is absent keeps its default of 0, and names outside the ten
 * are skipped.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptingProfileDispositionsStructure : GameDataStructure
    {
        public ScriptingProfileDispositionsStructure()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Loops until the first EndObject. Properties may appear in any order, and a repeated
            // name overwrites its earlier value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "Aggressive":
                            // ReadAsInt32 returns a nullable int. A JSON null leaves it empty, and
                            // .Value then throws InvalidOperationException; the same holds for
                            // every case below.
                            this.Aggressive = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Benevolent":
                            this.Benevolent = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Clever":
                            this.Clever = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Cruel":
                            this.Cruel = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Shady":
                            this.Shady = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Diplomatic":
                            this.Diplomatic = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Honest":
                            this.Honest = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Passionate":
                            this.Passionate = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Rational":
                            this.Rational = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Stoic":
                            this.Stoic = jsonReader.ReadAsInt32().Value;
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Values are stored as read, with no range check, so negative or large numbers pass
        /// through unchanged.
        /// </summary>
        public int Aggressive { get; private set; }

        public int Benevolent { get; private set; }

        public int Clever { get; private set; }

        public int Cruel { get; private set; }

        public int Shady { get; private set; }

        public int Diplomatic { get; private set; }

        public int Honest { get; private set; }

        public int Passionate { get; private set; }

        public int Rational { get; private set; }

        public int Stoic { get; private set; }
    }
}
