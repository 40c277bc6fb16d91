/*
 * Holds appearance variation settings, per-subrace skin variation tags, as an array that Parse
 * fills from JSON; this class resolves no links to other data.
 */
using System;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AppearanceVariationSettingsComponent : GameDataComponent
    {
        #region Public Properties
        public SubraceAppearanceVariation[] SubraceSkinVariationTags { get; set; }
        #endregion
        #region Private Variables
        private static AppearanceVariationSettingsComponent s_empty;
        #endregion
        #region Constructors
        public AppearanceVariationSettingsComponent() { }
        #endregion
        #region Public Functions
        /// <summary>
        /// Built on first access, with InitEmptyComponent run once, and reused by every later
        /// caller.
        /// </summary>
        public static AppearanceVariationSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AppearanceVariationSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Reads only the SubraceSkinVariationTags key via ParseArray and returns at the first
        /// EndObject; without the key the array stays unset.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName.Equals("SubraceSkinVariationTags"))
                        SubraceSkinVariationTags = ParseArray<SubraceAppearanceVariation>(jsonReader);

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
