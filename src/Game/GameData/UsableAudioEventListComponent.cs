/*
 * Holds a usable object's audio event name and a delay before its bank is unloaded, both set from
 * a JSON object by Parse; Empty returns one shared instance made on first access.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Holds data about a usables audio
    /// </summary>
    public class UsableAudioEventListComponent : GameDataComponent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public UsableAudioEventListComponent() {}

        /// <summary>
        /// Gets a singleton, empty one of this component type
        /// </summary>
        public static UsableAudioEventListComponent Empty
        {
            // Built on the first read and reused; the base InitEmptyComponent applies because this
            // class does not override it.
            get
            {
                if (s_empty == null)
                {
                    s_empty = new UsableAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }
        private static UsableAudioEventListComponent s_empty;

        public string UsedAudioEvent { get; private set; }
        /// <summary>
        /// Stays 0 when the key is missing; no unit or range is enforced here.
        /// </summary>
        public float UnloadBankDelay { get; private set; }

        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if(s.Equals("UsedAudioEvent"))
                    {
                        UsedAudioEvent = jsonReader.ReadAsString();
                    }
                    else if(s.Equals("UnloadBankDelay"))
                    {
                        // A JSON null makes .Value throw; a number such as 1.5 is narrowed from
                        // decimal to 1.5f.
                        UnloadBankDelay = (float)jsonReader.ReadAsDecimal().Value;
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
