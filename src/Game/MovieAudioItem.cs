/*
 * Describes the audio tied to one movie type: event names for start, end and skip, plus a music
 * track and its priority. Parse reads each from one JSON object, and anything absent keeps its
 * default, null for the strings and 0 for the priority.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class MovieAudioItem : GameDataStructure
        {
            public MovieAudioItem()
            {
            }


            #region Variables
            public MovieType MovieType {get; private set;}
            public string StartAudioEvent {get; private set;}
            public string EndAudioEvent {get; private set;}
            public string SkipAudioEvent {get; private set;}
            /// <summary>
            /// Stored as a name only; no lookup happens here.
            /// </summary>
            public string MusicTrack {get; private set;}
            public int MusicPriority {get; private set;}
            #endregion //Variables
            /// <summary>
            /// MovieType goes through Enum.Parse, which is case-sensitive and throws
            /// ArgumentException on an unknown name; MusicPriority uses ReadAsInt32().Value, which
            /// throws InvalidOperationException if the data holds null. Other matched values are
            /// stored as read, null included.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("MovieType"))
                        {
                            MovieType = (MovieType)Enum.Parse(typeof(MovieType), jsonReader.ReadAsString());
                        }
                        else if (property.Equals("StartAudioEvent"))
                        {
                            StartAudioEvent = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("EndAudioEvent"))
                        {
                            EndAudioEvent = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("SkipAudioEvent"))
                        {
                            SkipAudioEvent = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("MusicTrack"))
                        {
                            MusicTrack = jsonReader.ReadAsString();
                        }
                        else if (property.Equals("MusicPriority"))
                        {
                            MusicPriority = jsonReader.ReadAsInt32().Value;
                        }
                    }
                    else if (jsonReader.TokenType == Json.JsonToken.EndObject)
                    {
                        // Returning here leaves the reader on this object's EndObject, where the
                        // caller resumes.
                        return;
                    }
                }
            }
        }
    } //GameData
} //Game
