/*
 * Groups three sounds under the names activate, active and deactivate: two delayed sound events
 * around one looping sound event. Parse builds each as a new child structure and hands the reader
 * to GameDataStructure.Parse to fill it.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class MultiSoundEvent : GameDataStructure
        {
            public MultiSoundEvent()
            {

            }


            #region Variables
            /// <summary>
            /// Each stays null until its property is parsed, and the public setters allow
            /// replacement from outside.
            /// </summary>
            public DelayedSoundEvent ActivateAudioEvent {get; set;}
            public LoopingSoundEvent ActiveAudioEvent {get; set;}
            public DelayedSoundEvent DeactivateAudioEvent {get; set;}
            #endregion //Variables
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("ActivateAudioEvent"))
                        {
                            // A new instance per property, so a repeated key in the data replaces
                            // the earlier object instead of merging into it.
                            ActivateAudioEvent = new DelayedSoundEvent();
                            GameDataStructure.Parse(jsonReader, ActivateAudioEvent);
                        }
                        else if (property.Equals("ActiveAudioEvent"))
                        {
                            // The middle phase uses the looping type, while both ends share
                            // DelayedSoundEvent.
                            ActiveAudioEvent = new LoopingSoundEvent();
                            GameDataStructure.Parse(jsonReader, ActiveAudioEvent);
                        }
                        else if (property.Equals("DeactivateAudioEvent"))
                        {
                            DeactivateAudioEvent = new DelayedSoundEvent();
                            GameDataStructure.Parse(jsonReader, DeactivateAudioEvent);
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
