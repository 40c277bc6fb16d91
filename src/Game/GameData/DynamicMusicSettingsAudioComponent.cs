/*
 * Holds two stealth timing values for dynamic music, read from a JSON object by Parse, and Empty
 * gives a shared default instance that is built once, on first access.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Game.GameData
{
    public class DynamicMusicSettingsAudioComponent : Onyx.GameDataComponent
    {
        private static DynamicMusicSettingsAudioComponent s_empty;

        public DynamicMusicSettingsAudioComponent()
            : base()
        {
        }

        #region properties
        public static DynamicMusicSettingsAudioComponent Empty
        {
            get
            {
                // The instance is created lazily on the first read of Empty and reused by every
                // later caller.
                if (s_empty == null)
                {
                    s_empty = new DynamicMusicSettingsAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        public float InStealthRequiredTime { get; private set; }
        public float OutStealthRequiredTime { get; private set; }
        #endregion // properties

        #region Serialization and Parsing
        public override void Parse(JsonTextReader jsonReader)
        {
            // Reads tokens until this object's own closing brace. Unrecognized property names and
            // their scalar values fall through to continue.
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string val = jsonReader.Value as string;
                    if (val.Equals("InStealthRequiredTime"))
                    {
                        // ReadAsDecimal moves to the value token, and .Value on the nullable
                        // result throws InvalidOperationException if the JSON value is null. The
                        // decimal-to-float cast can round: 0.1, for example, becomes the nearest
                        // float.
                        InStealthRequiredTime = (float)(jsonReader.ReadAsDecimal().Value);
                    }
                    else if (val.Equals("OutStealthRequiredTime"))
                    {
                        OutStealthRequiredTime = (float)(jsonReader.ReadAsDecimal().Value);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Stopping at EndObject leaves the reader just past this object for the
                    // caller.
                    break;
                }
                else
                {
                    continue;
                }
            }
        }
        #endregion // Serialization and Parsing
    };
}
