/*
 * Describes an encounter on the world map as game data, read from one attached encounter
 * component, with a serializable reference type that resolves such an encounter by GUID. Beyond
 * plain data, it computes the level shown to the player from the encounter level, the
 * level-scaling option and the cached player level. It then turns that level into difficulty
 * icons, which feed both a level string of sprite tags and a tooltip. Further members supply a
 * name, sprite and tree-list label for the implemented interfaces, preferring an arena component's
 * display name when one is attached. The reference falls back to the shared empty encounter and
 * mirrors the data properties.
 */
using System;
using OEIFormats.FlowCharts;

namespace Game.GameData {
	public class WorldMapEncounterGameData : Onyx.GameDataObject, IAbilityTooltipContent, ITreeListContent, IDisplayName, IIcon {
		public const string DataTypeID = "23cef4f9-02d0-468c-ada2-89fbc9d87f2e";
		public const string BundleName = "worldmap";

        private static WorldMapEncounterGameData s_empty;
        /// <summary>
        /// Created on first access and then shared. Every failed reference lookup yields this same
        /// instance.
        /// </summary>
        public static WorldMapEncounterGameData Empty {
            get {
                if ( s_empty == null ) {
                    s_empty = new WorldMapEncounterGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public WorldMapEncounterComponent WorldMapEncounterComponent { get; private set; }
        /// <summary>
        /// The int properties return the stored values as they are. The matching Get methods return
        /// strings from the component, with or without a gender argument.
        /// </summary>
        public int PopUpTitle { get { return WorldMapEncounterComponent.PopUpTitle; } }
        public string GetPopUpTitle() { return WorldMapEncounterComponent.GetPopUpTitle(); }
        public string GetPopUpTitle( Gender gender ) { return WorldMapEncounterComponent.GetPopUpTitle( gender ); }
        public int PopUpText { get { return WorldMapEncounterComponent.PopUpText; } }
        public string GetPopUpText() { return WorldMapEncounterComponent.GetPopUpText(); }
        public string GetPopUpText( Gender gender ) { return WorldMapEncounterComponent.GetPopUpText( gender ); }
        public int MapIconName { get { return WorldMapEncounterComponent.MapIconName; } }
        public string GetMapIconName() { return WorldMapEncounterComponent.GetMapIconName(); }
        public string GetMapIconName( Gender gender ) { return WorldMapEncounterComponent.GetMapIconName( gender ); }
        public ConversationReference ScriptedInteraction { get { return WorldMapEncounterComponent.ScriptedInteraction; } }
        public int EncounterConversationStartID { get { return WorldMapEncounterComponent.EncounterConversationStartID; } }
        public Game.ConditionalScript PreEncounterScripts { get { return WorldMapEncounterComponent.PreEncounterScripts; } }
        public OEIFormats.FlowCharts.ConditionalExpression ValidityConditions { get { return WorldMapEncounterComponent.ValidityConditions; } }
        /// <summary>
        /// Biome, override map and ship spawn each come in a data-object form and a Guid form, both
        /// read from the component.
        /// </summary>
        public EncounterBiomeGameData Biome { get { return WorldMapEncounterComponent.Biome; } }
        public Guid BiomeID { get { return WorldMapEncounterComponent.BiomeID; } }
        public MapGameData OverrideMap { get { return WorldMapEncounterComponent.OverrideMap; } }
        public Guid OverrideMapID { get { return WorldMapEncounterComponent.OverrideMapID; } }
        public WorldMapEncounterSpawn[] CreatureSpawns { get { return WorldMapEncounterComponent.CreatureSpawns; } }
        public ShipGameData ShipSpawn { get { return WorldMapEncounterComponent.ShipSpawn; } }
        public Guid ShipSpawnID { get { return WorldMapEncounterComponent.ShipSpawnID; } }
        public string AudioEvent { get { return WorldMapEncounterComponent.AudioEvent; } }
        public bool OnceOnly { get { return WorldMapEncounterComponent.OnceOnly; } }
        public int EncounterLevel { get { return WorldMapEncounterComponent.EncounterLevel; } }
        public WorldMapEncounterType EncounterType { get { return WorldMapEncounterComponent.EncounterType; } }
        public int SailorTalesReward { get { return WorldMapEncounterComponent.SailorTalesReward; } }
        public bool IsHostile { get { return WorldMapEncounterComponent.IsHostile; } }
        public bool IsCritPath { get { return WorldMapEncounterComponent.IsCritPath; } }
        public string ScriptedMusicForSI { get { return WorldMapEncounterComponent.ScriptedMusicForSI; } }
        public bool CombatEndsWhenAllAreDead { get { return WorldMapEncounterComponent.CombatEndsWhenAllAreDead; } }

        public override void AssignComponentLinks() {
            base.AssignComponentLinks();
            // A missing encounter component becomes null through the as cast and is replaced by
            // the empty component, so every pass-through property has an object to read once links
            // are assigned.
            WorldMapEncounterComponent = GetComponent( typeof( WorldMapEncounterComponent ) ) as WorldMapEncounterComponent;
            if ( WorldMapEncounterComponent == null ) {
                WorldMapEncounterComponent = Game.GameData.WorldMapEncounterComponent.Empty;
            }
        }

        /// <summary>
        /// Starts from EncounterLevel and adds an adjustment chosen by the scaling option.
        /// Critical-path encounters get the main adjustment under any setting other than None.
        /// Other encounters get the side-content adjustment only under All. Every remaining case
        /// adds 0. Both adjustments come from the global combat settings, given the cached player
        /// level and the encounter level.
        /// </summary>
        public int GetEncounterDisplayLevel() {
            int playerDeltaAdjust = 0;
                
            if ( GameState.Option.LevelScaling != LevelScalingOption.None && IsCritPath ) {
                playerDeltaAdjust = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPlayerLevel( GameState.Instance.CachedPlayerLevel, EncounterLevel );
            } else if ( GameState.Option.LevelScaling == LevelScalingOption.All ) {  //If scaling is -All-
                playerDeltaAdjust = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetSideContentLevelAdjustmentBasedOnPlayerLevel( GameState.Instance.CachedPlayerLevel, EncounterLevel );
            }

            // With LevelScaleUpOnly, a negative adjustment is clamped to 0, so the shown level can
            // rise but never drop below EncounterLevel. For example, level 8 with an adjustment of
            // -2 gives 8 with the flag and 6 without it, while an adjustment of +3 gives 11 either
            // way.
            return EncounterLevel + ( GameState.Instance.LevelScaleUpOnly ? UnityEngine.Mathf.Max( 0, playerDeltaAdjust ) : playerDeltaAdjust );

        }

        /// <summary>
        /// Repeats one sprite tag NumIcons times; for example, NumIcons 3 yields three identical
        /// tags in a row. Zero icons, or no difficulty info, yield an empty string.
        /// </summary>
        public string GetEncounterLevelString() {
            LevelDifficultyIcons icons = GetDifficultyInfo();
            if ( icons != null ) {
                string str = string.Empty;
                for ( int i = 0; i < icons.NumIcons; i++ ) {
                    str += TextTagging.CreateSpriteTag( icons.IconName );
                }
                return str;
            }
            return string.Empty;
        }

        /// <summary>
        /// Compares the player character's own stats level with the scaled display level, so the
        /// icons depend on both the player and level scaling. Returns null when the stats check
        /// fails, which both callers turn into an empty string.
        /// </summary>
        public LevelDifficultyIcons GetDifficultyInfo() {
            CharacterStats stats = ComponentUtils.GetComponent<CharacterStats>( GameState.PlayerCharacter );
            if ( stats ) {
                // The display level is recomputed here on every call, so a change to the scaling
                // options or the cached player level shows up at the next call.
                return GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetDifficultyIcons( stats.Level, GetEncounterDisplayLevel() );
            }

            return null;
        }

        /// <summary>
        /// owner and advancedMode are not read; the tooltip depends only on the difficulty info.
        /// </summary>
        public string GetTooltipContent( UnityEngine.GameObject owner, bool advancedMode ) {
            LevelDifficultyIcons icons = GetDifficultyInfo();
            if ( icons != null ) {
                return icons.GetEncounterTooltipString();
            }
        
            return string.Empty;
        }

        /// <summary>
        /// The gender argument is not used; the name is the map icon name from the overload without
        /// gender.
        /// </summary>
        public string GetName( Gender gender ) {
            return GetMapIconName();
        }

        /// <summary>
        /// No icon is provided; this returns SpriteKey.Empty on every call.
        /// </summary>
        public SpriteKey GetSpriteIcon() {
            return SpriteKey.Empty;
        }

        /// <summary>
        /// The arena component is looked up on each call rather than cached. When present, its
        /// display name takes precedence over the map icon name.
        /// </summary>
        public string GetTreeListDisplayName() {
            ArenaEncounterComponent arena = GetComponent( typeof( ArenaEncounterComponent ) ) as ArenaEncounterComponent;
            if ( arena != null ) { return arena.GetDisplayName(); }
            return GetMapIconName();
        }
	}

	[Serializable]
    public class WorldMapEncounterGameDataReference : Onyx.GameDataReference {

		private WorldMapEncounterGameData m_data;

        /// <summary>
        /// Static and shared by all instances, holding the single encounter type ID from the data
        /// class constant.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] {
            new Guid(WorldMapEncounterGameData.DataTypeID),
        };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public WorldMapEncounterGameData Data {
            get {
                if ( m_data == null ) {
                    AssignReference();
                }
                return m_data;
            }
        }

        public override void AssignReference() {
            base.AssignReference();
            // The as cast returns null for an unknown ID and for an object of another type alike,
            // and both cases store the empty encounter.
            m_data = ResourceManager.GetGameDataObject( ID ) as WorldMapEncounterGameData;
            if ( m_data == null ) {
                m_data = WorldMapEncounterGameData.Empty;
                // clear out invalid references while playing
                if ( UnityEngine.Application.isPlaying ) {
                    // Cleared only while playing; outside play mode the unresolved ID is kept in
                    // the serialized field.
                    ID = Guid.Empty;
                }
            }
        }

        public WorldMapEncounterComponent WorldMapEncounterComponent {
            get {
                // After AssignReference, m_data holds at least the empty encounter, so the second
                // read never dereferences a null m_data.
                if ( m_data != null ) { return m_data.WorldMapEncounterComponent; }
                AssignReference();
                return m_data.WorldMapEncounterComponent;
            }
        }
        /// <summary>
        /// Every pass-through below goes through the component property, so any of them can trigger
        /// the first lookup. After a failed lookup, they read from the empty encounter's component.
        /// </summary>
        public int PopUpTitle { get { return WorldMapEncounterComponent.PopUpTitle; } }
        public string GetPopUpTitle() { return WorldMapEncounterComponent.GetPopUpTitle(); }
        public string GetPopUpTitle( Gender gender ) { return WorldMapEncounterComponent.GetPopUpTitle( gender ); }
        public int PopUpText { get { return WorldMapEncounterComponent.PopUpText; } }
        public string GetPopUpText() { return WorldMapEncounterComponent.GetPopUpText(); }
        public string GetPopUpText( Gender gender ) { return WorldMapEncounterComponent.GetPopUpText( gender ); }
        public int MapIconName { get { return WorldMapEncounterComponent.MapIconName; } }
        public string GetMapIconName() { return WorldMapEncounterComponent.GetMapIconName(); }
        public string GetMapIconName( Gender gender ) { return WorldMapEncounterComponent.GetMapIconName( gender ); }
        public ConversationReference ScriptedInteraction { get { return WorldMapEncounterComponent.ScriptedInteraction; } }
        public int EncounterConversationStartID { get { return WorldMapEncounterComponent.EncounterConversationStartID; } }
        public Game.ConditionalScript PreEncounterScripts { get { return WorldMapEncounterComponent.PreEncounterScripts; } }
        public OEIFormats.FlowCharts.ConditionalExpression ValidityConditions { get { return WorldMapEncounterComponent.ValidityConditions; } }
        public EncounterBiomeGameData Biome { get { return WorldMapEncounterComponent.Biome; } }
        public Guid BiomeID { get { return WorldMapEncounterComponent.BiomeID; } }
        public MapGameData OverrideMap { get { return WorldMapEncounterComponent.OverrideMap; } }
        public Guid OverrideMapID { get { return WorldMapEncounterComponent.OverrideMapID; } }
        public WorldMapEncounterSpawn[] CreatureSpawns { get { return WorldMapEncounterComponent.CreatureSpawns; } }
        public ShipGameData ShipSpawn { get { return WorldMapEncounterComponent.ShipSpawn; } }
        public Guid ShipSpawnID { get { return WorldMapEncounterComponent.ShipSpawnID; } }
        public string AudioEvent { get { return WorldMapEncounterComponent.AudioEvent; } }
        public bool OnceOnly { get { return WorldMapEncounterComponent.OnceOnly; } }
        public int EncounterLevel { get { return WorldMapEncounterComponent.EncounterLevel; } }
        public WorldMapEncounterType EncounterType { get { return WorldMapEncounterComponent.EncounterType; } }
        public int SailorTalesReward { get { return WorldMapEncounterComponent.SailorTalesReward; } }
        public bool IsHostile { get { return WorldMapEncounterComponent.IsHostile; } }
        public bool IsCritPath { get { return WorldMapEncounterComponent.IsCritPath; } }
        public string ScriptedMusicForSI { get { return WorldMapEncounterComponent.ScriptedMusicForSI; } }
        public bool CombatEndsWhenAllAreDead { get { return WorldMapEncounterComponent.CombatEndsWhenAllAreDead; } }
	}
}
