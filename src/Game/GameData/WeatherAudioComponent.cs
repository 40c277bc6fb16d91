using Newtonsoft.Json;
using Onyx;
using System;

namespace Game.GameData
{
    /// <summary>
    /// A weather audio component stores event names for rain, hail, etc..
    /// </summary>
    public class WeatherAudioComponent : GameDataComponent
    {
        private static WeatherAudioComponent s_empty;

        #region Properties

        /// <summary>
        /// Returns an empty instance of this class.
        /// </summary>
        public static WeatherAudioComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeatherAudioComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }
        
        /// <summary>
        /// SoundEvent to play for rain.
        /// </summary>
        public String RainSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for hail.
        /// </summary>
        public String HailSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for snow.
        /// </summary>
        public String SnowSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for Depth fog.
        /// </summary>
        public String DepthFogSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for volume fog.
        /// </summary>
        public String VolumeFogSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for Dust.
        /// </summary>
        public String DustSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for ash.
        /// </summary>
        public String AshSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for wind.
        /// </summary>
        public String WindSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for lightning.
        /// </summary>
        public String LightningStrikeSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for primary lightning flash.
        /// </summary>
        public String PrimaryLightningFlashSoundEvent { get; private set; }

        /// <summary>
        /// SoundEvent to play for secondary lightning flash.
        /// </summary>
        public String SecondaryLightningFlashSoundEvent { get; private set; }

        #endregion
        
        /// <summary>
        /// Parses the weather audio component data using a json reader
        /// </summary>
        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("RainSoundEvent"))
                    {
                        RainSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("HailSoundEvent"))
                    {
                        HailSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("SnowSoundEvent"))
                    {
                        SnowSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("DepthFogSoundEvent"))
                    {
                        DepthFogSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("VolumeFogSoundEvent"))
                    {
                        VolumeFogSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("DustSoundEvent"))
                    {
                        DustSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("AshSoundEvent"))
                    {
                        AshSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("WindSoundEvent"))
                    {
                        WindSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("LightningStrikeSoundEvent"))
                    {
                        LightningStrikeSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("PrimaryLightningFlashSoundEvent"))
                    {
                        PrimaryLightningFlashSoundEvent = jsonReader.ReadAsString();
                    }
                    else if (propertyName.Equals("SecondaryLightningFlashSoundEvent"))
                    {
                        SecondaryLightningFlashSoundEvent = jsonReader.ReadAsString();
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
