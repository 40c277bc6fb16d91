using Newtonsoft.Json;
using Onyx;

namespace Game.GameData
{
    /// <summary>
    /// A component for holding audio settings that are applied to weather.
    /// </summary>
    public class WeatherAudioSettingsComponent : GameDataComponent
    {
        private static WeatherAudioSettingsComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeatherAudioSettingsComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeatherAudioSettingsComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Associated lightning audio delays.
        /// </summary>
        public LightningAudioDelayItem[] LightningAudioDelays { get; set; }

        #endregion
        
        /// <summary>
        /// Parses the weather audio settings component data using a json reader
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("LightningAudioDelays"))
                    {
                        this.LightningAudioDelays = GameDataObject.ParseArray<LightningAudioDelayItem>(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Reached the end of the component, so we are finished parsing it
                    return;
                }
            }
        }
    }
}
