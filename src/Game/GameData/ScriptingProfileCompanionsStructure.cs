/*
 * Reads four companion GUIDs, Companion0 to Companion3, from a JSON object. Unlike the classes
 * structure, it keeps them only as raw GUIDs: it has no UpdateReferences, so nothing is looked up.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptingProfileCompanionsStructure : GameDataStructure
    {
        public ScriptingProfileCompanionsStructure()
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
                    // The nested negated tests route each name. Companion0 falls through to the
                    // assignment at the bottom, Companion1 takes the else branch, Companion2 and
                    // Companion3 are handled innermost, and any other name just continues the
                    // loop. For example, Companion1 fails the first test, fails the inner negated
                    // test and lands in the else branch.
                    if (!(str == "Companion0"))
                    {
                        if (!(str == "Companion1"))
                        {
                            if (str == "Companion2")
                            {
                                this.Companion2 = new Guid(jsonReader.ReadAsString());
                            }
                            else if (str == "Companion3")
                            {
                                this.Companion3 = new Guid(jsonReader.ReadAsString());
                            }
                        }
                        else
                        {
                            this.Companion1 = new Guid(jsonReader.ReadAsString());
                        }
                        continue;
                    }
                    // Throws FormatException if the text is not a valid GUID; an absent property
                    // leaves the default Guid.
                    this.Companion0 = new Guid(jsonReader.ReadAsString());
                    continue;
                }
                if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public Guid Companion0 { get; private set; }

        public Guid Companion1 { get; private set; }

        public Guid Companion2 { get; private set; }

        public Guid Companion3 { get; private set; }
    }
}
