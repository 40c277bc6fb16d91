/*
 * Holds per-race animation overrides as an array that Parse fills from JSON; this class resolves
 * no links to other data.
 */
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationControllerComponent : GameDataComponent
    {
        public AnimationRaceOverride[] RaceOverrides { get; set; }

        private static AnimationControllerComponent s_empty;
        public AnimationControllerComponent() { }

        /// <summary>
        /// Made on first access, initialised once by InitEmptyComponent, and shared from then on.
        /// </summary>
        public static AnimationControllerComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AnimationControllerComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Reads the RaceOverrides key through ParseArray and stops at the first EndObject; the
        /// array stays unset if the key is missing.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propName = jsonReader.Value as string;

                    if (propName == "RaceOverrides")
                        RaceOverrides = ParseArray<AnimationRaceOverride>(jsonReader);

                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    return;
                }
            }
        }

    }
}
