/*
 * Wraps the list of per-movie audio settings; Parse fills the array through ParseArray from the
 * MovieAudioEvents property of one JSON object.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class MovieAudioEventListStructure : GameDataStructure
        {
            public MovieAudioEventListStructure()
            {

            }


            #region Variables
            /// <summary>
            /// Stays null when that property is absent; the setter is public, so other code can
            /// replace the array.
            /// </summary>
            public MovieAudioItem[] MovieAudioEvents {get; set;}
            #endregion //Variables
            /// <summary>
            /// Returns at the first EndObject the loop reads, with the reader left on it.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("MovieAudioEvents"))
                        {
                            MovieAudioEvents = ParseArray<MovieAudioItem>(jsonReader);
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
