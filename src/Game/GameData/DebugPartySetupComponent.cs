/*
 * Holds a debug party setup read from JSON: a party level, exec script references, a player string
 * and the party members as character file references. Parse is the only code here that sets these
 * values, and nothing is resolved afterwards.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class DebugPartySetupComponent : GameDataComponent
    {
        static DebugPartySetupComponent s_empty;

        public static DebugPartySetupComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new DebugPartySetupComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Read with ReadAsInt32().Value, so a JSON null throws; when the key is absent it keeps
        /// its default of 0.
        /// </summary>
        public int PartyLevel
        {
            get;
            private set;
        }

        public ExecScriptReferenceStructure[] ExecScripts
        {
            get;
            set;
        }

        public string Player
        {
            get;
            private set;
        }

        public CharacterFilenameReference[] PartyMembers
        {
            get;
            set;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Returns at the first EndObject; unknown keys are ignored.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string property = jsonReader.Value as string;
                    if (property.Equals("PartyLevel"))
                    {
                        PartyLevel = jsonReader.ReadAsInt32().Value;
                    }
                    else if (property.Equals("ExecScripts"))
                    {
                        ExecScripts = ParseArray<ExecScriptReferenceStructure>(jsonReader);
                    }
                    else if (property.Equals("Player"))
                    {
                        // ReadAsString returns null for a JSON null, so Player may be null whether
                        // the key is absent or null.
                        this.Player = jsonReader.ReadAsString();
                    }
                    else if (property.Equals("PartyMembers"))
                    {
                        PartyMembers = ParseArray<CharacterFilenameReference>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
    }
}
