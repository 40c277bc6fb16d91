/*
 * Holds the success and failure audio event names for a scripted interaction check, parsed from
 * one JSON object. ScriptedInteractionAudioEventListStructure creates one of these for its
 * ScriptedInteractionCheckAudioEventList property.
 */
namespace Game.GameData
{
    using Newtonsoft.Json;
    using Onyx;

    public class ScriptedInteractionCheckAudioEventListStructure : GameDataStructure
    {
        public ScriptedInteractionCheckAudioEventListStructure()
        {
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            // Either name stays null if its property is absent. Other properties are read past,
            // and the loop ends at the first EndObject.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    switch ((jsonReader.Value as string))
                    {
                        case "SuccessAudioEvent":
                            this.SuccessAudioEvent = jsonReader.ReadAsString();
                            break;

                        case "FailureAudioEvent":
                            this.FailureAudioEvent = jsonReader.ReadAsString();
                            break;
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

        public string SuccessAudioEvent { get; private set; }

        public string FailureAudioEvent { get; private set; }
    }
}
