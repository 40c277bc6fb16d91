/*
 * Runs the weather simulation as a singleton: a forecast holds weighted weather patterns, each
 * pattern holds weighted weather conditions, and each pick runs for a random duration before a new
 * one is drawn. On level load it finds a forecast from the map or its zone and either resumes the
 * saved condition or draws a fresh pattern. Each frame it advances both timers and updates the
 * animation, settings, dynamic weather and audio helpers. The persisted state lives in one nested
 * object that the binary and JSON writers emit in a fixed field order. The active pattern itself
 * is turned into an index by PreSave and resolved back by PostLoad.
 */
using System;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game
{
    /// <summary>
    /// This class holds all the functionality for weather.
    /// </summary>
	[System.Serializable]
    public class WeatherManager : Onyx.SingletonBehavior<WeatherManager>, Onyx.IPersistentData, Onyx.IPersistentDataJson
    {
        /// <summary>
        /// Lets GetRandomIndex draw from either the forecast's patterns or the current pattern's
        /// conditions by supplying the weight of the entry at a given index.
        /// </summary>
        private delegate int GetProbability(int index);
        
        public static readonly System.Guid TypeID = new System.Guid("48b7a258-5f16-4a56-9cfe-b50a1a513daf");
        /// <summary>
        /// Load accepts only this value and throws on any other version.
        /// </summary>
        public const int SaveVersion = 1;
        
		[System.NonSerialized]
		private int m_loadVersion = 0;
        
        /// <summary>
        /// Holds every field that Save writes; the private properties below read and write through
        /// it.
        /// </summary>
        [HideInInspector] 
        private PersistentData m_persistentWeatherManager = new PersistentData();
        
        /// <summary>
        /// Set by RegisterWeatherEffects and cleared by UnregisterWeatherEffects; when it is null,
        /// IsIndoors reports true.
        /// </summary>
        private WeatherEffects m_weatherEffects;
        /// <summary>
        /// Remembers the last registered effects object when SetEnabled toggles it, so a later
        /// SetEnabled can still reach it after it has been unregistered.
        /// </summary>
        private WeatherEffects m_debugWeatherEffects;
        private WeatherAnimationManager m_weatherAnimationManager = new WeatherAnimationManager();
        private WeatherSettingsManager m_weatherSettingsManager = new WeatherSettingsManager();
        private DynamicWeather m_currentWeather = new DynamicWeather();
        private WeatherAudioManager m_weatherAudioManager = new WeatherAudioManager();
        /// <summary>
        /// Not written by Save; PreSave turns it into m_weatherPatternIndex and PostLoad resolves
        /// it again.
        /// </summary>
        private WeatherPattern m_weatherPattern;
        public readonly OnyxEvent<WeatherConditionGameData, WeatherConditionGameData> OnWeatherConditionChange = new OnyxEvent<WeatherConditionGameData, WeatherConditionGameData>();

		public WeatherManager()
		{
		}
        
		public virtual System.Guid GetTypeID()
		{
			return WeatherManager.TypeID;
		}
        
		public virtual int GetSaveVersion()
		{
			return WeatherManager.SaveVersion;
		}
        
        /// <summary>
        /// Routes the state through m_persistentWeatherManager so that the game logic and the save
        /// code share a single copy.
        /// </summary>
        private WeatherForecastGameData m_weatherForecast { get { return m_persistentWeatherManager.m_weatherForecast; } set { m_persistentWeatherManager.m_weatherForecast = value; } }
		
        private WeatherPatternGameData m_overrideWeatherPattern { get { return m_persistentWeatherManager.m_overrideWeatherPattern; } set { m_persistentWeatherManager.m_overrideWeatherPattern = value; } }
        
        private int m_weatherPatternIndex { get { return m_persistentWeatherManager.m_weatherPatternIndex; } set { m_persistentWeatherManager.m_weatherPatternIndex = value; } }
		
        private WeatherConditionGameData m_weatherCondition { get { return m_persistentWeatherManager.m_weatherCondition; } set { m_persistentWeatherManager.m_weatherCondition = value; } }
		
        private float m_weatherPatternDuration { get { return m_persistentWeatherManager.m_weatherPatternDuration; } set { m_persistentWeatherManager.m_weatherPatternDuration = value; } }
		
        private float m_weatherPatternTimer { get { return m_persistentWeatherManager.m_weatherPatternTimer; } set { m_persistentWeatherManager.m_weatherPatternTimer = value; } }
		
        private float m_weatherConditionDuration { get { return m_persistentWeatherManager.m_weatherConditionDuration; } set { m_persistentWeatherManager.m_weatherConditionDuration = value; } }
		
        private float m_weatherConditionTimer { get { return m_persistentWeatherManager.m_weatherConditionTimer; } set { m_persistentWeatherManager.m_weatherConditionTimer = value; } }

		public virtual bool ShouldSave()
		{
			return true;
		}
        
        /// <summary>
        /// Field order here must match LoadVersion1 exactly. A null reference is written as
        /// Guid.Empty, and on load the empty Guid maps back to the matching Empty object.
        /// </summary>
        public virtual void Save(System.IO.BinaryWriter writer)
        {
			if(m_persistentWeatherManager.m_weatherForecast != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWeatherManager.m_weatherForecast.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, System.Guid.Empty);
			}
			if(m_persistentWeatherManager.m_overrideWeatherPattern != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWeatherManager.m_overrideWeatherPattern.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, System.Guid.Empty);
			}
			PersistentUtils.WriteInt(writer, m_persistentWeatherManager.m_weatherPatternIndex);
			if(m_persistentWeatherManager.m_weatherCondition != null)
			{
				PersistentUtils.WriteGuid(writer, m_persistentWeatherManager.m_weatherCondition.ID);
			}
			else
			{
				PersistentUtils.WriteGuid(writer, System.Guid.Empty);
			}
			PersistentUtils.WriteFloat(writer, m_persistentWeatherManager.m_weatherPatternDuration);
			PersistentUtils.WriteFloat(writer, m_persistentWeatherManager.m_weatherPatternTimer);
			PersistentUtils.WriteFloat(writer, m_persistentWeatherManager.m_weatherConditionDuration);
			PersistentUtils.WriteFloat(writer, m_persistentWeatherManager.m_weatherConditionTimer);
        }
        
        /// <summary>
        /// Writes the same fields as Save as named JSON entries, with a comma between each pair and
        /// none after the last.
        /// </summary>
        public virtual void SaveJson(System.Text.StringBuilder writer)
        {
			if(m_persistentWeatherManager.m_weatherForecast != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "m_weatherForecast", m_persistentWeatherManager.m_weatherForecast.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "m_weatherForecast", System.Guid.Empty);
			}
			PersistentUtils.WriteJsonComma(writer);
			if(m_persistentWeatherManager.m_overrideWeatherPattern != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "m_overrideWeatherPattern", m_persistentWeatherManager.m_overrideWeatherPattern.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "m_overrideWeatherPattern", System.Guid.Empty);
			}
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonInt(writer, "m_weatherPatternIndex", m_persistentWeatherManager.m_weatherPatternIndex);
			PersistentUtils.WriteJsonComma(writer);
			if(m_persistentWeatherManager.m_weatherCondition != null)
			{
				PersistentUtils.WriteJsonGuid(writer, "m_weatherCondition", m_persistentWeatherManager.m_weatherCondition.ID);
			}
			else
			{
				PersistentUtils.WriteJsonGuid(writer, "m_weatherCondition", System.Guid.Empty);
			}
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_weatherPatternDuration", m_persistentWeatherManager.m_weatherPatternDuration);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_weatherPatternTimer", m_persistentWeatherManager.m_weatherPatternTimer);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_weatherConditionDuration", m_persistentWeatherManager.m_weatherConditionDuration);
			PersistentUtils.WriteJsonComma(writer);
			PersistentUtils.WriteJsonFloat(writer, "m_weatherConditionTimer", m_persistentWeatherManager.m_weatherConditionTimer);
        }

		public virtual void Load(System.IO.BinaryReader reader, int version)
		{
			m_loadVersion = version;
			// Registration happens before the fields are read, including when the version turns
			// out to be invalid and the switch throws.
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
			
			switch (m_loadVersion)
			{
				case 1:
				{

					LoadVersion1(reader);
					break;
				}
				default:
				{
					throw new System.Exception("Invalid version number " + version + " passed into WeatherManager.");
				}
			}
		}
		
		/// <summary>
		/// Registers this object as loaded under version 1; no field is read from jsonReader here.
		/// </summary>
		public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
		{
			SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
		}
		
        /// <summary>
        /// Each Guid is resolved through ResourceManager; a failed lookup or a type mismatch yields
        /// null, which is replaced with the Empty instance so later code can rely on
        /// DataObject.IsNullOrEmpty.
        /// </summary>
        private void LoadVersion1(System.IO.BinaryReader reader)
        {
			m_persistentWeatherManager.m_weatherForecast = Game.ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.WeatherForecastGameData;
			if(m_persistentWeatherManager.m_weatherForecast == null)
			{
				m_persistentWeatherManager.m_weatherForecast = Game.GameData.WeatherForecastGameData.Empty;
			}
			m_persistentWeatherManager.m_overrideWeatherPattern = Game.ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.WeatherPatternGameData;
			if(m_persistentWeatherManager.m_overrideWeatherPattern == null)
			{
				m_persistentWeatherManager.m_overrideWeatherPattern = Game.GameData.WeatherPatternGameData.Empty;
			}
			m_persistentWeatherManager.m_weatherPatternIndex = PersistentUtils.ReadInt(reader);
			m_persistentWeatherManager.m_weatherCondition = Game.ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as Game.GameData.WeatherConditionGameData;
			if(m_persistentWeatherManager.m_weatherCondition == null)
			{
				m_persistentWeatherManager.m_weatherCondition = Game.GameData.WeatherConditionGameData.Empty;
			}
			m_persistentWeatherManager.m_weatherPatternDuration = PersistentUtils.ReadFloat(reader);
			m_persistentWeatherManager.m_weatherPatternTimer = PersistentUtils.ReadFloat(reader);
			m_persistentWeatherManager.m_weatherConditionDuration = PersistentUtils.ReadFloat(reader);
			m_persistentWeatherManager.m_weatherConditionTimer = PersistentUtils.ReadFloat(reader);
        }

        public bool IsIndoors { get { return m_weatherEffects == null; } }
        public DynamicWind Wind { get { return m_currentWeather.Wind; } }
        public DynamicPrecipitation Precipitation { get { return m_currentWeather.Precipitation; } }
        public DynamicAirCondition AirConditions { get { return m_currentWeather.AirConditions; } }
        public DynamicCloudiness CloudConditions { get { return m_currentWeather.Clouds; } }
        public WeatherEffects WeatherEffects { get { return m_weatherEffects; } }
        public WeatherAnimationManager AnimationManager { get { return m_weatherAnimationManager; } }
        /// <summary>
        /// Reports false when no condition is set instead of dereferencing null.
        /// </summary>
        public bool IsCurrentConditionTreacherous { get { return (m_weatherCondition == null) ? false : m_weatherCondition.IsTreacherous; } }
        
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            
            m_weatherAnimationManager.Initialize();
            // Binds the dynamic weather to the settings manager's current settings and transition,
            // so later settings transitions drive what m_currentWeather produces.
            m_currentWeather.InitializeSettings(m_weatherSettingsManager.CurrentSettings, m_weatherSettingsManager.Transition);
            m_weatherAudioManager.InitializeDefaultValues();
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            
            // Level hooks are added in start and removed in OnyxDestroy, so a destroyed manager
            // gets no more level events.
            GameState.OnLevelLoaded += OnLevelLoaded;
            GameState.OnLevelUnload += OnLevelUnloaded;
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();
            
            ResetAudio();
            GameState.OnLevelLoaded -= OnLevelLoaded;
            GameState.OnLevelUnload -= OnLevelUnloaded;
        }

        /// <summary>
        /// Resolves the forecast for the new map and then decides whether to keep, restore or
        /// reroll the weather.
        /// </summary>
        private void OnLevelLoaded(string sceneName)
        {
            m_weatherAnimationManager.Reset();
            // Audio setup errors are shown on screen and swallowed, so an audio failure does not
            // stop the forecast setup below.
            try
            {
                if (GameState.Instance.CurrentMap != null)
                {
                    m_weatherAudioManager.OnLevelLoaded(GameState.Instance.CurrentMap.AudioData);
                }
            }
            catch (Exception exception)
            {
                UIDebug.LogOnScreenWarning("Exception in WeatherAudioManager.OnLevelLoaded. See the following error.", this, UIDebug.Department.Programming, 10f);
                UIDebug.LogOnScreenException(exception, this, UIDebug.Department.Programming, 10f);
            }
            
            // Effects are bound before any condition transition below, so the restarted or newly
            // picked condition is applied to this scene's effects.
            m_currentWeather.InitializeEffects(m_weatherEffects);
            
            WeatherForecastGameData previousForecast;
            // When a save has just been loaded, the previous forecast is dropped so the comparison
            // below cannot match, and the loaded condition is restored by the LoadedGame branch
            // instead.
            if (GameState.LoadedGame)
            {
                previousForecast = null;
            }
            else
            {
                previousForecast = m_weatherForecast;
            }
            
            // Cleared before lookup so a map with no forecast ends up with none. The map's own
            // forecast wins; otherwise the forecast on the zone's map is used.
            m_weatherForecast = null;
            if (GameState.Instance.CurrentMap != null)
            {
                MapGameData currentMapData = GameState.Instance.CurrentMap;
                if (!DataObject.IsNullOrEmpty(currentMapData.WeatherForecast))
                {
                    m_weatherForecast = currentMapData.WeatherForecast;
                }
                else
                {
                    ZoneGameData zone = ZoneManager.GetZoneDataForMap(currentMapData);
                    if (zone != null)
                    {
                        MapGameData zoneMapData = zone.ZoneMap;
                        if (!DataObject.IsNullOrEmpty(zoneMapData))
                        {
                            m_weatherForecast = zoneMapData.WeatherForecast;
                        }
                    }
                }
            }
            
            if (DataObject.IsNullOrEmpty(m_weatherForecast))
            {
                // The design warning is shown only outside the world map and when a ZoneManager
                // instance exists.
                if (!WorldMapGlobal.Instance.IsWorldMapActive && ZoneManager.Instance)
                {
                    UIDebug.LogOnScreenWarning("This scene is missing a weather forecast. The weather forecast should be set on the Zone. It can also be overriden at the scene-level.", UIDebug.Department.Design, 10f);
                }
                
                // With no forecast the weather sounds are silenced and no pattern is chosen;
                // OnyxUpdate also does nothing while the forecast is empty.
                ResetAudio();
                
                return;
            }
            
            // Moving between maps that share a forecast keeps the current condition and timers and
            // only snaps the settings to it; a different forecast draws a new pattern instantly.
            if (m_weatherForecast == previousForecast)
            {
                RestartCurrentWeatherCondition();
            }
            else if (GameState.LoadedGame)
            {
                RestartCurrentWeatherCondition();
            }
            else
            {
                PickRandomWeatherPattern(true);
            }
        }

        private void OnLevelUnloaded(MapGameData nextMap)
        {
            if (m_weatherAudioManager != null)
            {
                m_weatherAudioManager.OnLevelUnloaded(nextMap.AudioData);
            }
        }

        /// <summary>
        /// Both timers advance by frame time. When the pattern timer passes its duration, a new
        /// pattern is drawn, which also draws a new condition and resets the condition timer, so
        /// the condition check below does not fire again in that frame.
        /// </summary>
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();
            
            if (DataObject.IsNullOrEmpty(m_weatherForecast))
            {
                return;
            }
            
            if (GameState.IsLoading)
            {
                return;
            }
            
            m_weatherPatternTimer += Time.deltaTime;
            if (m_weatherPatternTimer > m_weatherPatternDuration)
            {
                PickRandomWeatherPattern(false);
            }
            
            m_weatherConditionTimer += Time.deltaTime;
            if (m_weatherConditionTimer > m_weatherConditionDuration)
            {
                PickRandomWeatherCondition(false);
            }
            
            m_weatherAnimationManager.Update();
            m_weatherSettingsManager.Update();
            m_currentWeather.Update();
            m_weatherAudioManager.Update();
        }
        
        /// <summary>
        /// Converts the active pattern into its position in the forecast's pattern list for saving.
        /// The index stays -1 when there is no forecast or the pattern is not in the list, for
        /// example one started through StartWeatherPattern.
        /// </summary>
        public virtual void PreSave()
        {
            m_weatherPatternIndex = -1;
            
            if (!DataObject.IsNullOrEmpty(m_weatherForecast))
            {
                for (int index = 0; index < m_weatherForecast.WeatherPatterns.Length; ++index)
                {
                    if (m_weatherPattern == m_weatherForecast.WeatherPatterns[index].WeatherPattern)
                    {
                        m_weatherPatternIndex = index;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reverses PreSave after loading: an override pattern takes priority, otherwise the saved
        /// index is looked up in the forecast, and -1 or an empty forecast leaves no active
        /// pattern.
        /// </summary>
        public virtual void PostLoad()
        {
            if (DataObject.IsNullOrEmpty(m_overrideWeatherPattern))
            {
                if (m_weatherPatternIndex == -1 || DataObject.IsNullOrEmpty(m_weatherForecast))
                {
                    m_weatherPattern = null;
                }
                else
                {
                    m_weatherPattern = m_weatherForecast.WeatherPatterns[m_weatherPatternIndex].WeatherPattern;
                }
            }
            else
            {
                m_weatherPattern = m_overrideWeatherPattern.WeatherPattern;
            }
        }

        /// <summary>
        /// Adds hoursPassed times 60 to both timers; for example 2 hours adds 120 to each, so
        /// either one whose duration is below its new timer value is replaced on the next
        /// OnyxUpdate.
        /// </summary>
        public void AdvanceTime(float hoursPassed)
        {
            float minutesPassed = hoursPassed * 60f;
            m_weatherConditionTimer += minutesPassed;
            m_weatherPatternTimer += minutesPassed;
        }

        /// <summary>
        /// The pattern stays active, because the timer never passes the duration, until
        /// EndWeatherPattern or another pick replaces it.
        /// </summary>
        public void StartWeatherPattern(WeatherPatternGameData weatherPattern, bool isTransitionInstant)
        {
            // I give float.MaxValue instead of -1, because weatherPatternDuration is a float.
            SetWeatherPattern(weatherPattern, isTransitionInstant, float.MaxValue);
        }

        public void EndWeatherPattern(bool isTransitionInstant)
        {
            PickRandomWeatherPattern(isTransitionInstant);
        }

        /// <summary>
        /// Calling this again with the active override pattern only restarts its timer with the new
        /// duration and keeps the current condition; a different pattern becomes the override and
        /// draws a new condition.
        /// </summary>
        public void SetWeatherPattern(WeatherPatternGameData weatherPattern, bool isTransitionInstant, float duration)
        {
            if (m_overrideWeatherPattern == weatherPattern)
            {
                m_weatherPatternDuration = duration;
                m_weatherPatternTimer = 0;
            }
            else
            {
                m_overrideWeatherPattern = weatherPattern;
                BeginWeatherPattern(weatherPattern.WeatherPattern, duration, isTransitionInstant);
            }
        }

        /// <summary>
        /// Clears any override so the drawn pattern is the one PreSave can find in the forecast.
        /// The forecast must be set, as its pattern list is read directly.
        /// </summary>
        public void PickRandomWeatherPattern(bool instant)
        {
            m_overrideWeatherPattern = null;
            
            int index = GetRandomIndex(GetWeatherPatternProbability, m_weatherForecast.WeatherPatterns.Length);
            RandomWeatherPattern weatherPattern = m_weatherForecast.WeatherPatterns[index];
            float duration = GetRandomDuration(weatherPattern.RandomDuration);
            BeginWeatherPattern(weatherPattern.WeatherPattern, duration, instant);
        }

        /// <summary>
        /// The new forecast takes effect through a gradual transition into a freshly drawn pattern
        /// and condition.
        /// </summary>
        public void SetWeatherForecast(WeatherForecastGameData weatherForecast)
        {
            m_weatherForecast = weatherForecast;
            PickRandomWeatherPattern(false);
        }

        /// <summary>
        /// Installs a specific forecast, pattern and condition together; the pattern timer is given
        /// the condition's duration, and the transition is always instant.
        /// </summary>
        public void SetWeatherCondition(WeatherForecastGameData owningForecast, WeatherPattern owningPattern, WeatherConditionGameData condition, float duration)
        {
            m_weatherForecast = owningForecast;
            m_overrideWeatherPattern = null;
            m_weatherPattern = owningPattern;
            m_weatherPatternDuration = duration;
            m_weatherPatternTimer = 0;
            BeginWeatherCondition(condition, duration, true);
        }

        private void BeginWeatherPattern(WeatherPattern weatherPattern, float duration, bool isTransitionInstant)
        {
            m_weatherPattern = weatherPattern;
            m_weatherPatternDuration = duration;
            m_weatherPatternTimer = 0;
            
            PickRandomWeatherCondition(isTransitionInstant);
        }

        /// <summary>
        /// Does nothing when no pattern is active, so the condition timer keeps running and this is
        /// retried on every later frame until a pattern is set.
        /// </summary>
        private void PickRandomWeatherCondition(bool isTransitionInstant)
        {
            if (m_weatherPattern != null)
            {
                int index = GetRandomIndex(GetWeatherConditionProbability, m_weatherPattern.WeatherConditions.Length);
                RandomWeatherCondition weatherCondition = m_weatherPattern.WeatherConditions[index];
                float duration = GetRandomDuration(weatherCondition.RandomDuration);
                BeginWeatherCondition(weatherCondition.WeatherCondition, duration, isTransitionInstant);
            }
        }

        private void BeginWeatherCondition(WeatherConditionGameData weatherCondition, float duration, bool isTransitionInstant)
        {
            // The old condition is kept so listeners of OnWeatherConditionChange receive both the
            // previous and the new condition.
            WeatherConditionGameData previousCondition = m_weatherCondition;
            m_weatherCondition = weatherCondition;
            m_weatherConditionDuration = duration;
            m_weatherConditionTimer = 0;

            if (isTransitionInstant)
            {
                m_weatherSettingsManager.TransitionToWeatherConditionImmediately(weatherCondition);
            }
            else
            {
                m_weatherSettingsManager.TransitionToWeatherConditionGradually(weatherCondition, 1f);
            }
            
            // Raised after the settings transition has been requested, for both instant and
            // gradual changes.
            OnWeatherConditionChange.Trigger(previousCondition, m_weatherCondition);
        }
        
        /// <summary>
        /// Reapplies the stored condition instantly without drawing a new one or touching any
        /// timer, and raises no change event.
        /// </summary>
        private void RestartCurrentWeatherCondition()
        {
            m_weatherSettingsManager.TransitionToWeatherConditionImmediately(m_weatherCondition);
        }
        
        public void RegisterWeatherEffects(WeatherEffects weatherEffects)
        {
            m_weatherEffects = weatherEffects;
        }

        public void UnregisterWeatherEffects()
        {
            m_weatherEffects = null;
        }

        public void ResetAudio()
        {
            // Requires both the weather audio and global audio singletons; each of the eight
            // weather sound events is then deactivated.
            if ((WeatherAudioManager.Instance != null) && (GlobalAudioManager.Instance != null))
            {
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Rain, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Hail, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Snow, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Dust, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.DepthFog, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.VolumeFog, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Ash, WeatherAudioManager.EventAction.Deactivate);
                WeatherAudioManager.Instance.ExecuteEvent(WeatherAudioManager.EventType.Wind, WeatherAudioManager.EventAction.Deactivate);
            }
        }
        
        /// <summary>
        /// Snaps to the current condition first so the rain override below is applied on top of
        /// freshly reset settings.
        /// </summary>
        public void DebugTransitionToRain(float strength)
        {
            m_weatherSettingsManager.TransitionToWeatherConditionImmediately(m_weatherCondition);
            m_weatherSettingsManager.CurrentSettings.Precipitation.Type = PrecipitationType.Rain;
            m_weatherSettingsManager.CurrentSettings.Precipitation.StrengthType = WeatherStrengthType.Custom;
            m_weatherSettingsManager.CurrentSettings.Precipitation.Strength = strength;
        }

        private int GetWeatherPatternProbability(int index)
        {
            return m_weatherForecast.WeatherPatterns[index].RandomDuration.Probability;
        }

        private int GetWeatherConditionProbability(int index)
        {
            return m_weatherPattern.WeatherConditions[index].RandomDuration.Probability;
        }

        /// <summary>
        /// Weighted pick: sum the weights, draw an integer from zero up to but not including the
        /// sum, then return the first index whose running total exceeds it. With weights 3, 1, 6
        /// the sum is 10; draws 0 to 2 give index 0, 3 gives index 1, and 4 to 9 give index 2.
        /// </summary>
        private int GetRandomIndex(GetProbability getProbability, int length)
        {
            int randomSum = 0;
            for (int index = 0; index < length; ++index)
            {
                randomSum += getProbability(index);
            }

            int randomValue = UnityEngine.Random.Range(0, randomSum);
            int weightSum = 0;
            for (int index = 0; index < length; ++index)
            {
                weightSum += getProbability(index);
                if (randomValue < weightSum)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Uses Unity's float Range, so the result can be any value from MinDuration to
        /// MaxDuration; for example 30 and 90 give a duration anywhere in that span.
        /// </summary>
        private float GetRandomDuration(RandomDuration randomDuration)
        {
            return UnityEngine.Random.Range(randomDuration.MinDuration, randomDuration.MaxDuration);
        }
        
        /// <summary>
        /// When effects are registered they are toggled and remembered. Otherwise the remembered
        /// object is toggled and forgotten. Audio is reset and the component's enabled flag is set
        /// either way, which also starts or stops OnyxUpdate.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            if (m_weatherEffects != null)
            {
                m_debugWeatherEffects = m_weatherEffects;
                m_weatherEffects.gameObject.SetActive(isEnabled);
            }
            else if (m_debugWeatherEffects != null)
            {
                m_debugWeatherEffects.gameObject.SetActive(isEnabled);
                m_debugWeatherEffects = null;
            }
            ResetAudio();
            enabled = isEnabled;
        }

        /// <summary>
        /// Fields are marked NonSerialized so that only Save and LoadVersion1 persist them.
        /// Defaulting the references to Empty instances gives a fresh manager the same state a load
        /// of empty Guids would produce.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            [System.NonSerialized]
            public int m_weatherPatternIndex;
            [System.NonSerialized]
            public float m_weatherPatternDuration;
            [System.NonSerialized]
            public float m_weatherPatternTimer;
            [System.NonSerialized]
            public float m_weatherConditionDuration;
            [System.NonSerialized]
            public float m_weatherConditionTimer;
            [System.NonSerialized]
            public WeatherForecastGameData m_weatherForecast = WeatherForecastGameData.Empty;
            [System.NonSerialized]
            public WeatherPatternGameData m_overrideWeatherPattern = WeatherPatternGameData.Empty;
            [System.NonSerialized]
            public WeatherConditionGameData m_weatherCondition = WeatherConditionGameData.Empty;

            public PersistentData()
            {
            }
        }
    }
}
