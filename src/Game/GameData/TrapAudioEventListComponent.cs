/*
 * Stores three audio event names for a trap, for when it is triggered, disarmed, or fails to be
 * disarmed, read from a JSON object by Parse, which copies each matched string value and stops at
 * the object's closing brace; Empty supplies one shared instance built on first use.
 */
using System;
using Onyx;
using Newtonsoft.Json;

namespace Game.GameData
{
    /// <summary>
    /// Holds data about a trap's audio event list
    /// </summary>
    public class TrapAudioEventListComponent : GameDataComponent
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TrapAudioEventListComponent() {}

        /// <summary>
        /// Gets a singleton, empty one of this component type
        /// </summary>
        public static TrapAudioEventListComponent Empty
        {
            // Created on the first read and reused afterwards; the base InitEmptyComponent
            // applies, since this class does not override it.
            get
            {
                if (s_empty == null)
                {
                    s_empty = new TrapAudioEventListComponent();
                    s_empty.InitEmptyComponent();
                }

                return s_empty;
            }
        }
        private static TrapAudioEventListComponent s_empty;

        public string TriggeredAudioEvent { get; private set; }
        public string DisarmedAudioEvent { get; private set; }
        public string DisarmFailAudioEvent { get; private set; }

        /// <see cref="GameDataComponent.Parse"/> for details
        public override void Parse(JsonTextReader jsonReader)
        {
            // Loop through the json tokens
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string s = jsonReader.Value as string;
                    if(s.Equals("TriggeredAudioEvent"))
                    {
                        // ReadAsString yields null for a JSON null, so an event name can be null
                        // whether the key is missing or set to null.
                        TriggeredAudioEvent = jsonReader.ReadAsString();
                    }
                    else if(s.Equals("DisarmedAudioEvent"))
                    {
                        DisarmedAudioEvent = jsonReader.ReadAsString();
                    }
                    else if(s.Equals("DisarmFailAudioEvent"))
                    {
                        DisarmFailAudioEvent = jsonReader.ReadAsString();
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Leaves the reader on this object's closing brace for the caller.
                    return;
                }
            }
        }
    }
}
