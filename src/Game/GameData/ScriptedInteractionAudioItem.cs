/*
 * Maps one ScriptedInteractionAudioEventType to an audio event name, both read from a single JSON
 * object.
 */
namespace Game.GameData
{
    using System;
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptedInteractionAudioItem : GameDataStructure
    {
        public ScriptedInteractionAudioItem()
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
                        case "EventType":
                            // Enum.Parse is case-sensitive. A name that is unknown or differs only
                            // in case throws ArgumentException, and a null string throws
                            // ArgumentNullException.
                            this.EventType = (ScriptedInteractionAudioEventType)Enum.Parse(typeof(ScriptedInteractionAudioEventType), jsonReader.ReadAsString());
                            break;

                        case "AudioEvent":
                            // Stays null when the property is missing or set to JSON null.
                            this.AudioEvent = jsonReader.ReadAsString();
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public ScriptedInteractionAudioEventType EventType { get; private set; }

        public string AudioEvent { get; private set; }
    }
}
