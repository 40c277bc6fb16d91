/*
 * Holds the names of the sound events played for each kind of weather: rain, hail, snow, two kinds
 * of fog, dust, ash, wind, and lightning strikes and flashes. WeatherAudioGameData extends
 * AudioEventListGameData and adds a WeatherAudioComponent. AssignComponentLinks fills that
 * component after the base links and puts WeatherAudioComponent.Empty in its place when it is
 * absent. Every event property forwards to that component. WeatherAudioGameDataReference keeps an
 * ID, resolves it through ResourceManager on the first read and caches the record. It exposes the
 * same event names together with the inherited AudioEventListComponent.
 */
using Onyx;
using System;
using UnityEngine;


namespace Game.GameData
{
    public class WeatherAudioGameData : AudioEventListGameData
    {
        public const string DataTypeID = "af3b4ed0-f92a-4b8b-b666-0e59606a0910";
        public const string BundleName = "audio";

        /// <summary>
        /// Null until AssignComponentLinks runs, and never null afterwards because of the Empty
        /// fallback.
        /// </summary>
        public WeatherAudioComponent WeatherAudioComponent { get; private set; }
        
        /// <summary>
        /// Event names are plain strings, returned from the component as they are. This class
        /// neither checks them nor plays them.
        /// </summary>
        public string RainSoundEvent
        {
            get
            {
                return WeatherAudioComponent.RainSoundEvent;
            }
        }
        public string HailSoundEvent
        {
            get
            {
                return WeatherAudioComponent.HailSoundEvent;
            }
        }
        public string SnowSoundEvent
        {
            get
            {
                return WeatherAudioComponent.SnowSoundEvent;
            }
        }
        /// <summary>
        /// Depth fog and volume fog each have their own event.
        /// </summary>
        public string DepthFogSoundEvent
        {
            get
            {
                return WeatherAudioComponent.DepthFogSoundEvent;
            }
        }
        public string VolumeFogSoundEvent
        {
            get
            {
                return WeatherAudioComponent.VolumeFogSoundEvent;
            }
        }
        /// <summary>
        /// Dust, ash and wind each map to one event, like the precipitation events above.
        /// </summary>
        public string DustSoundEvent
        {
            get
            {
                return WeatherAudioComponent.DustSoundEvent;
            }
        }
        public string AshSoundEvent
        {
            get
            {
                return WeatherAudioComponent.AshSoundEvent;
            }
        }
        public string WindSoundEvent
        {
            get
            {
                return WeatherAudioComponent.WindSoundEvent;
            }
        }
        /// <summary>
        /// Lightning has three events: one for the strike, and separate primary and secondary flash
        /// events.
        /// </summary>
        public string LightningStrikeSoundEvent
        {
            get
            {
                return WeatherAudioComponent.LightningStrikeSoundEvent;
            }
        }
        public string PrimaryLightningFlashSoundEvent
        {
            get
            {
                return WeatherAudioComponent.PrimaryLightningFlashSoundEvent;
            }
        }
        public string SecondaryLightningFlashSoundEvent
        {
            get
            {
                return WeatherAudioComponent.SecondaryLightningFlashSoundEvent;
            }
        }
        
        
        /// <summary>
        /// Base links run first, so the inherited audio event list component is set before the
        /// weather component is linked.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            this.WeatherAudioComponent = GetComponent(typeof(WeatherAudioComponent)) as WeatherAudioComponent;
            if (this.WeatherAudioComponent == null)
            {
                this.WeatherAudioComponent = WeatherAudioComponent.Empty;
            }
        }

        static WeatherAudioGameData s_empty;
        /// <summary>
        /// Single placeholder, created on first use and set up with InitEmptyGameDataObject. The
        /// reference falls back to it when its ID does not resolve.
        /// </summary>
        public new static WeatherAudioGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new WeatherAudioGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                
                return s_empty;
            }
        }




    }

    [System.Serializable]
    public class WeatherAudioGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null only until the first read. After that it holds the found record or Empty, so the
        /// lookup is not repeated.
        /// </summary>
        private WeatherAudioGameData m_data = null;
        
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }
        /// <summary>
        /// The base class reaches the record through this method, so it goes through the same lazy
        /// lookup as Data.
        /// </summary>
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        /// <summary>
        /// One static array, shared by every reference of this type.
        /// </summary>
        private static Guid[] s_dataTypeIDs = 
        { 
            new Guid( WeatherAudioGameData.DataTypeID ),
        };
        public WeatherAudioGameData Data
        {
            get {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// The lookup is checked by type: a record of another type fails the cast and is treated as
        /// missing. The ID is reset only while the game is playing, so the editor keeps the ID that
        /// was set.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as WeatherAudioGameData;
            if (m_data == null)
            {
                m_data = WeatherAudioGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        
        /// <summary>
        /// AssignReference always leaves m_data set, so the fallback return cannot read through
        /// null.
        /// </summary>
        public WeatherAudioComponent WeatherAudioComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.WeatherAudioComponent;
                }
                AssignReference();
                return m_data.WeatherAudioComponent;
            }
        }
        /// <summary>
        /// This component comes from the AudioEventListGameData base and is resolved the same lazy
        /// way.
        /// </summary>
        public AudioEventListComponent AudioEventListComponent
        {
            get {
                if (m_data != null)
                {
                    return m_data.AudioEventListComponent;
                }
                AssignReference();
                return m_data.AudioEventListComponent;
            }
        }

        
        // GENERATED accessors for component fields
        
        public string RainSoundEvent
        {
            // Each event accessor reads the WeatherAudioComponent getter above. The first one read
            // may perform the lookup, and with an unresolved ID they all read from the Empty
            // record.
            get
            {
                return WeatherAudioComponent.RainSoundEvent;
            }
        }
        public string HailSoundEvent
        {
            get
            {
                return WeatherAudioComponent.HailSoundEvent;
            }
        }
        public string SnowSoundEvent
        {
            get
            {
                return WeatherAudioComponent.SnowSoundEvent;
            }
        }
        public string DepthFogSoundEvent
        {
            get
            {
                return WeatherAudioComponent.DepthFogSoundEvent;
            }
        }
        public string VolumeFogSoundEvent
        {
            get
            {
                return WeatherAudioComponent.VolumeFogSoundEvent;
            }
        }
        public string DustSoundEvent
        {
            get
            {
                return WeatherAudioComponent.DustSoundEvent;
            }
        }
        public string AshSoundEvent
        {
            get
            {
                return WeatherAudioComponent.AshSoundEvent;
            }
        }
        public string WindSoundEvent
        {
            get
            {
                return WeatherAudioComponent.WindSoundEvent;
            }
        }
        public string LightningStrikeSoundEvent
        {
            get
            {
                // Strike and flash events are read separately, just as on the record.
                return WeatherAudioComponent.LightningStrikeSoundEvent;
            }
        }
        public string PrimaryLightningFlashSoundEvent
        {
            get
            {
                return WeatherAudioComponent.PrimaryLightningFlashSoundEvent;
            }
        }
        public string SecondaryLightningFlashSoundEvent
        {
            get
            {
                return WeatherAudioComponent.SecondaryLightningFlashSoundEvent;
            }
        }

        
    }




}
