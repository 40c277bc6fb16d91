/*
 * Holds one sound cue for a visual state: the audio event string plus delay, fade time and
 * looping, read by Parse from a flat JSON object. Parse does not assign properties that are absent
 * from the object.
 */
using System;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;

namespace Game.GameData
{
    /// <example>
    /// Json File Example:
    /// {
    ///     "AudioEvent": "Assets/audio/ui/ui_main/ui_main_pulse.wav",
    ///     "Delay": 0
    /// }
    /// </example>
    public class VisualStateAudioEvent : GameDataStructure
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VisualStateAudioEvent()
        {
        }

        #region Parsable Member Variables
        public String AudioEvent { get; private set; }
        public float Delay { get; private set; }
        public float FadeTime { get; private set; }
        public bool Looping { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// Parses the content of the json reader into owned data members.
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (JsonToken.PropertyName == jsonReader.TokenType)
                {
                    string elementName = (jsonReader.Value as string);
                    if (elementName.Equals("AudioEvent"))
                    {
                        AudioEvent = jsonReader.ReadAsString();
                    }
                    else if (elementName.Equals("Delay"))
                    {
                        // ReadAsDecimal returns a nullable decimal, so a JSON null throws at
                        // .Value; the decimal is then narrowed to float, so 0 in the sample
                        // becomes 0f and 0.25 would become 0.25f.
                        Delay = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (elementName.Equals("FadeTime"))
                    {
                        // Uses the same nullable decimal to float conversion as Delay.
                        FadeTime = (float)jsonReader.ReadAsDecimal().Value;
                    }
                    else if (elementName.Equals("Looping"))
                    {
                        // bool.Parse of the value text accepts any letter case; other text throws
                        // FormatException.
                        Looping = bool.Parse (jsonReader.ReadAsString());
                    }
                }
                else if (JsonToken.EndObject == jsonReader.TokenType)
                {
                    return;
                }
            }
        }
        #endregion
    }

}
