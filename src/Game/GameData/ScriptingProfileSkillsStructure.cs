/*
 * Reads seven integer skill values from a JSON object, one property per skill, with no checks
 * between them. Absent skills stay 0, and names that are not recognised are passed over.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptingProfileSkillsStructure : GameDataStructure
    {
        public ScriptingProfileSkillsStructure()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // The switch on the property name picks which skill to fill, and a null name matches
            // no case. Order does not matter, and a repeated name keeps its last value.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "Alchemy":
                            // A JSON null makes .Value throw InvalidOperationException; the same
                            // applies to each skill below.
                            this.Alchemy = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Arcana":
                            this.Arcana = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Athletics":
                            this.Athletics = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Herbalism":
                            this.Herbalism = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Mechanics":
                            this.Mechanics = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Stealth":
                            this.Stealth = jsonReader.ReadAsInt32().Value;
                            break;

                        case "Survival":
                            this.Survival = jsonReader.ReadAsInt32().Value;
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
        /// Values are kept as read with no clamp, so for example -3 stays -3.
        /// </summary>
        public int Alchemy { get; private set; }

        public int Arcana { get; private set; }

        public int Athletics { get; private set; }

        public int Herbalism { get; private set; }

        public int Mechanics { get; private set; }

        public int Stealth { get; private set; }

        public int Survival { get; private set; }
    }
}
