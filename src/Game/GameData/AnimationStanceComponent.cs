/*
 * Holds a single integer stance value that Parse reads from JSON.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationStanceComponent : GameDataComponent
    {
        #region Public Properties
        public int Value { get; private set; }
        #endregion
        #region Private Variables
        private static AnimationStanceComponent s_empty;
        #endregion
        #region Constructors
        public AnimationStanceComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// Shared instance, made on first access and run through InitEmptyComponent once.
        /// </summary>
        public static AnimationStanceComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnimationStanceComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Returns at the first EndObject token. A JSON null for Value makes .Value throw, because
        /// ReadAsInt32 then gives an empty nullable. A non-integer number is also rejected by
        /// ReadAsInt32.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("Value"))
                        Value = jsonReader.ReadAsInt32().Value;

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
