/*
 * Holds the dynamic music states as an array filled by Parse from JSON; this class resolves no
 * Guid links.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AmbientMusicDynamicStates : GameDataComponent
    {
        #region Public Properties
        public AmbientMusicDynamicStateItem[] States { get; set; }
        #endregion
        #region Private Variables
        private static AmbientMusicDynamicStates s_empty;
        #endregion
        #region Constructors
        public AmbientMusicDynamicStates() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// Created once on first access and then shared by all callers.
        /// </summary>
        public static AmbientMusicDynamicStates Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AmbientMusicDynamicStates();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Stops at the first EndObject token. When the States key is absent, the property keeps
        /// whatever it held before, and each item is built by ParseArray.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("States"))
                        States = ParseArray<AmbientMusicDynamicStateItem>(jsonReader);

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
