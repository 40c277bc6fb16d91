/*
 * Holds a set of animation event properties as an array that Parse fills from JSON; this class
 * resolves no links to other data.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationEventSettingsComponent : GameDataComponent
    {
        #region Public Properties
        public AnimationEventProperties[] AnimationEventProperties { get; set; }
        #endregion

        #region Private Variables
        private static AnimationEventSettingsComponent s_empty;
        #endregion
        #region Constructors
        public AnimationEventSettingsComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// Created lazily on first use with InitEmptyComponent applied once, then the same instance
        /// is handed to every caller.
        /// </summary>
        public static AnimationEventSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnimationEventSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        #endregion
        #region Parsing
        /// <summary>
        /// Only the AnimationEventProperties key is read, through ParseArray. The method returns at
        /// the first EndObject, and an absent key leaves the array as it was.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("AnimationEventProperties"))
                        AnimationEventProperties = ParseArray<AnimationEventProperties>(jsonReader);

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
