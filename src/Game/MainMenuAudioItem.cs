/*
 * Maps one main-menu UI audio event type to the name of the audio event to play, both read by
 * Parse from a JSON object.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class MainMenuAudioItem : GameDataStructure
        {
            public MainMenuAudioItem()
            {
            }


            #region Variables
            public MainMenuUIAudioEventType EventType {get; private set;}
            public string AudioEvent {get; private set;}
            #endregion //Variables
            /// <summary>
            /// EventType arrives as text and goes through Enum.Parse, which matches names
            /// case-sensitively and throws ArgumentException for an unknown name or
            /// ArgumentNullException for null; the loop ends at this object's EndObject.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("EventType"))
                        {
                            EventType = (MainMenuUIAudioEventType)Enum.Parse(typeof(MainMenuUIAudioEventType), jsonReader.ReadAsString());
                        }
                        else if (property.Equals("AudioEvent"))
                        {
                            AudioEvent = jsonReader.ReadAsString();
                        }
                    }
                    else if (jsonReader.TokenType == Json.JsonToken.EndObject)
                    {
                        return;
                    }
                }
            }
        }
    } //GameData
} //Game
