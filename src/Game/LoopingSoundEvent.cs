/*
 * Describes a looping sound as the name of an audio event plus a delay and a fade time, all read
 * by Parse from one JSON object; fields missing from the object keep their defaults of null and 0.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class LoopingSoundEvent : GameDataStructure
        {
            public LoopingSoundEvent()
            {

            }


            #region Variables
            public string AudioEvent {get; private set;}
            public float Delay {get; private set;}
            public float FadeTime {get; private set;}
            #endregion //Variables
            /// <summary>
            /// Stops at the first EndObject it reads. Delay and FadeTime come in as decimal and are
            /// narrowed to float, so 0.5 in the data becomes 0.5f; a null number makes .Value
            /// throw.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("AudioEvent"))
                        {
                            AudioEvent = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("Delay"))
                        {
                            Delay = (float)jsonReader.ReadAsDecimal().Value;
                        }
                        else if (property.Equals("FadeTime"))
                        {
                            FadeTime = (float)jsonReader.ReadAsDecimal().Value;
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
