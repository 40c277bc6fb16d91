/*
 * Holds the audio events fired by animations as an array that Parse fills from JSON; this class
 * resolves no links to other data.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationAudioComponent : GameDataComponent
    {
        #region Public Properties
        public AnimationAudioItem[] AnimationAudioEvents { get; set; }
        #endregion

        #region Private Variables
        private static AnimationAudioComponent s_empty;
        #endregion
        #region Constructors
        public AnimationAudioComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// One shared instance, made on the first access and run through InitEmptyComponent once.
        /// </summary>
        public static AnimationAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnimationAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion
        #region Parsing
        /// <summary>
        /// The AnimationAudioEvents key is the only one read, through ParseArray. Parsing ends at
        /// the first EndObject, and a missing key leaves the array unset.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("AnimationAudioEvents"))
                        AnimationAudioEvents = ParseArray<AnimationAudioItem>(jsonReader);

                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }
        #endregion
    }
}
