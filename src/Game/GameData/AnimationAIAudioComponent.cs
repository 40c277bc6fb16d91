/*
 * Holds the audio events tied to AI-driven animations as an array that Parse fills from JSON; this
 * class resolves no links to other data.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationAIAudioComponent : GameDataComponent
    {
        #region Public Properties
        public AnimationAIAudioItem[] AnimationAIAudioEvents { get; set; }
        #endregion

        #region Private Variables
        private static AnimationAIAudioComponent s_empty;
        #endregion
        #region Constructors
        public AnimationAIAudioComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// The first access creates the instance and runs InitEmptyComponent on it; later accesses
        /// reuse it.
        /// </summary>
        public static AnimationAIAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnimationAIAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion
        #region Parsing
        /// <summary>
        /// Reads only the AnimationAIAudioEvents key through ParseArray and returns at the first
        /// EndObject; without that key the array stays unset.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("AnimationAIAudioEvents"))
                        AnimationAIAudioEvents = ParseArray<AnimationAIAudioItem>(jsonReader);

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
