using System;
using System.Collections.Generic;
using UnityEngine;
using Game.GameData;

namespace Game.GameData
{
    public class MapGameData : WorldMapLocationGameData, IEquatable<MapGameData>, IDisplayName
    {
        public const string DataTypeID = "c9be807c-96ed-40f6-bb0d-30ede3b0d75c";
        public const string BundleName = "worldmap";

        private static MapGameData s_empty;

        /// <summary>
        /// Null until AssignComponentLinks runs; afterwards it holds either the attached component
        /// or the empty one.
        /// </summary>
        public MapDataComponent MapDataComponent { get; private set; }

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

        public MapGameData() { }

        /// <summary>
        /// Shared fallback, created once on first access and reused by references that fail to
        /// resolve.
        /// </summary>
        public static MapGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MapGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the MapDataComponent for this object
            this.MapDataComponent = GetComponent(typeof(MapDataComponent)) as MapDataComponent;
            if (this.MapDataComponent == null)
            {
                // A map without a MapDataComponent gets the shared empty component rather than
                // null.
                this.MapDataComponent = Game.GameData.MapDataComponent.Empty;
            }
        }

        public string GetCityMapOverrideName() {
            return this.MapDataComponent.GetCityMapOverrideName();
        }

        public string GetCityMapOverrideName(Gender gender) {
            return this.MapDataComponent.GetCityMapOverrideName(gender);
        }

        /// <summary>
        /// The hash is the MapType value, matching Equals, which also compares only MapType; every
        /// map of the same type lands in the same hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return (int)MapType;
        }

        public override bool Equals(object obj)
        {
            MapGameData dataObject = obj as MapGameData;
            // Null and non-map objects compare unequal; maps go to the typed Equals.
            return dataObject != null && this.Equals(dataObject);
        }

        public bool IsWorldMap()
        {
            // Both free world map types count: the regular one and the backer beta one.
            return MapType == MapType.FreeWorldMap || MapType == MapType.FreeWorldMapBackerBeta;
        }

        public bool ShouldRestorePersistentDataOnTransition()
        {
            // Persistent data is restored on every transition except into random encounter maps
            // and sea maps; either flag turns it off.
            return !IsRandomEncounterMap && !IsSeaMap;
        }

        public LevelDifficultyIcons GetDifficultyInfo()
        {
            CharacterStats playerStats = ComponentUtils.GetComponent<CharacterStats>(GameState.PlayerCharacter);
            // Returns null when the player character has no CharacterStats. Otherwise the combat
            // settings map the player's level and this map's ExpectedPlayerLevel to icons.
            return playerStats == null ? null : GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetDifficultyIcons(playerStats.Level, ExpectedPlayerLevel);
        }

        #region IEquatable implementation
        public bool Equals(MapGameData other)
        {
            // Two maps are equal when their MapType values match, even if scene names or other
            // fields differ; for example, two maps both of type FreeWorldMap compare equal.
            return other.MapType == MapType;
        }
        #endregion

        public override string ToString()
        {
            // The string form is the scene name rather than the type name.
            return SceneName;
        }

        #region Localization
        public string GetName(Gender gender)
        {
            // IDisplayName implementation; uses the GetDisplayName overload that this class
            // inherits.
            return GetDisplayName(gender);
        }
        #endregion
    }
}
