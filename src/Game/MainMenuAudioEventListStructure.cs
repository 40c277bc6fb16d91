/*
 * Wraps the list of main-menu audio mappings; Parse fills the array through ParseArray from the
 * MainMenuAudioEvents property of one JSON object.
 */
using UnityEngine;
using System;

using Onyx;
using Json = Newtonsoft.Json;

namespace Game
{
    namespace GameData
    {
        public class MainMenuAudioEventListStructure : GameDataStructure
        {
            public MainMenuAudioEventListStructure()
            {

            }


            #region Variables
            /// <summary>
            /// Stays null when the JSON has no MainMenuAudioEvents property; the public setter lets
            /// other code replace it.
            /// </summary>
            public MainMenuAudioItem[] MainMenuAudioEvents {get; set;}
            #endregion //Variables
            /// <summary>
            /// Returns at the first EndObject the loop reads, leaving the reader on that token for
            /// the caller.
            /// </summary>
            public override void Parse(Json.JsonTextReader jsonReader)
            {
                while (jsonReader.Read())
                {
                    if (jsonReader.TokenType == Json.JsonToken.PropertyName)
                    {
                        string property = jsonReader.Value as string;
                        if (property.Equals("MainMenuAudioEvents"))
                        {
                            MainMenuAudioEvents = ParseArray<MainMenuAudioItem>(jsonReader);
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
