/*
 * Serializable GUID reference that resolves to a MapGameData on first use and mirrors that map's
 * properties, so callers can read map settings without fetching the data object themselves. Data,
 * WorldMapLocationComponent and MapDataComponent all resolve through AssignReference, which caches
 * the found map or MapGameData.Empty in m_data. Every forwarding property goes through
 * MapDataComponent and so triggers that resolution if needed. When the ID does not name a map,
 * reads return the empty map's values instead of failing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class MapGameDataReference : GameDataReference
    {
        private MapGameData m_data;

        /// <summary>
        /// Lists the one data type accepted by this reference; built once and shared by all
        /// instances.
        /// </summary>
        static Guid[] s_dataTypeIDs = { new Guid(MapGameData.DataTypeID) };

        public MapGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        /// <summary>
        /// Cached after the first read; later reads skip the lookup until AssignReference is called
        /// again.
        /// </summary>
        public MapGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // A missing ID and an ID naming some other kind of data both yield null here.
            m_data = ResourceManager.GetGameDataObject(ID) as MapGameData;
            if (m_data == null)
            {
                m_data = MapGameData.Empty;

                if (Application.isPlaying)
                {
                    // In play mode the unresolved reference is reset to Guid.Empty; edit mode
                    // keeps the stored ID.
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Location data that MapGameData inherits from WorldMapLocationGameData, resolved the same
        /// lazy way as Data.
        /// </summary>
        public WorldMapLocationComponent WorldMapLocationComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.WorldMapLocationComponent;
                }

                this.AssignReference();
                return m_data.WorldMapLocationComponent;
            }
        }


        /// <summary>
        /// Every map property below is read through this getter, so the first property read
        /// performs the lookup.
        /// </summary>
        public MapDataComponent MapDataComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.MapDataComponent;
                }
                AssignReference();
                return m_data.MapDataComponent;
            }
        }

        /// <summary>
        /// These properties mirror MapGameData's forwarding properties one for one, each reading
        /// the component directly rather than going through the MapGameData wrapper.
        /// </summary>
        public MapType MapType { get { return this.MapDataComponent.MapType; } }
        public string SceneName { get { return this.MapDataComponent.SceneName; } }
        public string Path { get { return this.MapDataComponent.Path; } }
        public List<MapGameData> ScenesToPreload { get { return this.MapDataComponent.ScenesToPreload; } }
        public LoadScreenGameData LoadScreen { get { return this.MapDataComponent.LoadScreen; } }
        public Guid LoadScreenID { get { return this.MapDataComponent.LoadScreenID; } }
        public string DiscordImageKey { get { return this.MapDataComponent.DiscordImageKey; } }
        public bool GrantsExplorationXp { get { return this.MapDataComponent.GrantsExplorationXp; } }
        public AudioSceneGameData AudioData { get { return this.MapDataComponent.AudioData; } }
        public Guid AudioDataID { get { return this.MapDataComponent.AudioDataID; } }
        public WeatherForecastGameData WeatherForecast { get { return this.MapDataComponent.WeatherForecast; } }
        public Guid WeatherForecastID { get { return this.MapDataComponent.WeatherForecastID; } }
        public bool CanCamp { get { return this.MapDataComponent.CanCamp; } }
        public bool CanAccessStash { get { return this.MapDataComponent.CanAccessStash; } }
        public bool Interior { get { return this.MapDataComponent.Interior; } }
        public bool IsWellLit { get { return this.MapDataComponent.IsWellLit; } }
        public bool IsSeaMap { get { return this.MapDataComponent.IsSeaMap; } }
        public bool IsRandomEncounterMap { get { return this.MapDataComponent.IsRandomEncounterMap; } }
        public bool IsCritPathArea { get { return this.MapDataComponent.IsCritPathArea; } }
        public bool HasShipCrew { get { return this.MapDataComponent.HasShipCrew; } }
        public bool ShowOnCityMap { get { return this.MapDataComponent.ShowOnCityMap; } }
        public int CityMapOverrideName { get { return this.MapDataComponent.CityMapOverrideName; } }
        public GameDifficulty StoryTimeSpawnSetting { get { return this.MapDataComponent.StoryTimeSpawnSetting; } }
        public CharacterLevelScalingTableGameData OverridePlayerLevelBasedScalingTable { get { return this.MapDataComponent.OverridePlayerLevelBasedScalingTable; } }
        public Guid OverridePlayerLevelBasedScalingTableID { get { return this.MapDataComponent.OverridePlayerLevelBasedScalingTableID; } }
        public PartySizeLevelScalingTableGameData OverridePartySizeBasedScalingTable { get { return this.MapDataComponent.OverridePartySizeBasedScalingTable; } }
        public Guid OverridePartySizeBasedScalingTableID { get { return this.MapDataComponent.OverridePartySizeBasedScalingTableID; } }
        public int ExpectedPlayerLevel { get { return this.MapDataComponent.ExpectedPlayerLevel; } }
        public int ExpectedPartySize { get { return this.MapDataComponent.ExpectedPartySize; } }
        public List<MapGameData> AdditiveSceneLayers { get { return this.MapDataComponent.AdditiveSceneLayers; } }
        public bool IncludedInBeta { get { return this.MapDataComponent.IncludedInBeta; } }
        public bool CanStartDLC { get { return this.MapDataComponent.CanStartDLC; } }
        public SceneFadeColorType SceneTransitionFadeColor { get { return this.MapDataComponent.SceneTransitionFadeColor; } }

        /// <summary>
        /// Both overloads pass straight to the component; the gender overload lets the component
        /// choose gender-specific text.
        /// </summary>
        public string GetCityMapOverrideName() { return this.MapDataComponent.GetCityMapOverrideName(); }
        public string GetCityMapOverrideName(Gender gender) { return this.MapDataComponent.GetCityMapOverrideName(gender); }
    }
}
