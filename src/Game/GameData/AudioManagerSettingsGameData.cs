/*
 * Holds the audio manager's settings spread across thirteen components grouped by area, such as
 * weapons, abilities, game state, UI, weather and foley. AssignComponentLinks fetches each
 * component by type and substitutes that type's Empty instance when it is absent. The long list of
 * read-only properties then forwards single values straight from the matching component. This
 * class keeps no values of its own: each property read goes back to its component, so components
 * must be linked before any property is read.
 */
using System;
using Onyx;

namespace Game.GameData
{
    public class AudioManagerSettingsGameData : 
        GameDataObject
    {
    	/// <summary>
    	/// Kept as a string because a Guid cannot be const.
    	/// </summary>
    	public const string DataTypeID = "5c9837cb-ede6-46a0-a189-4762044059df";

        public const string BundleName = "audio";

        /// <summary>
        /// Shared fallback instance, created on the first read of Empty.
        /// </summary>
        private static AudioManagerSettingsGameData s_empty = null;

        public AudioManagerSettingsGameData() : base() { }

        public static AudioManagerSettingsGameData Empty
        {
            get
            {
                // The first read creates and initializes the instance; every later read returns
                // the same object, so all callers share one Empty.
                if (s_empty == null)
                {
                    s_empty = new AudioManagerSettingsGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Each component property is set only in AssignComponentLinks through its private setter
        /// and is null until then. After linking, each holds the found component or that component
        /// type's Empty.
        /// </summary>
        public AudioManagerSettingsComponent AudioManagerSettingsComponent { get; private set; }
        public WeaponAudioComponent WeaponAudioComponent { get; private set; }
        public AbilityAudioComponent AbilityAudioComponent { get; private set; }
        public StatusEffectsAudioComponent StatusEffectsAudioComponent { get; private set; }
        public GameStateAudioComponent GameStateAudioComponent { get; private set; }
        public ItemAudioComponent ItemAudioComponent { get; private set; }
        public UIAudioComponent UIAudioComponent { get; private set; }
        public CameraEffectsAudioComponent CameraEffectsAudioComponent { get; private set; }
        public PositionalAudioComponent PositionalAudioComponent { get; private set; }
        public VisualEffectsAudioComponent VisualEffectsAudioComponent { get; private set; }
        public WeatherAudioSettingsComponent WeatherAudioSettingsComponent { get; private set; }
        public FoleySettingsAudioComponent FoleySettingsAudioComponent { get; private set; }
        public DynamicMusicSettingsAudioComponent DynamicMusicSettingsAudioComponent { get; private set; }
        
        /// <summary>
        /// General manager events, states and sound banks come from AudioManagerSettingsComponent.
        /// Reading any of these before AssignComponentLinks throws NullReferenceException because
        /// the component property is still null.
        /// </summary>
        public string ResumeAllEvent { get { return this.AudioManagerSettingsComponent.ResumeAllEvent; } }
        public string MixActivateState { get { return this.AudioManagerSettingsComponent.MixActivateState; } }
        public string MixDeactivateState { get { return this.AudioManagerSettingsComponent.MixDeactivateState; } }
        public string GlobalMusicEvent { get { return this.AudioManagerSettingsComponent.GlobalMusicEvent; } }
        public string GlobalMusicStateGroup { get { return this.AudioManagerSettingsComponent.GlobalMusicStateGroup; } }
        public string GlobalSoundBank { get { return this.AudioManagerSettingsComponent.GlobalSoundBank; } }
        public string GlobalMusicBank { get { return this.AudioManagerSettingsComponent.GlobalMusicBank; } }
        public string StopAllEmittersEvent { get { return this.AudioManagerSettingsComponent.StopAllEmittersEvent; } }
        /// <summary>
        /// All weapon values, including the shield lists, hit-event stacking and the equip delay
        /// pair, read WeaponAudioComponent.
        /// </summary>
        public string SharedWeaponSoundBank { get { return this.WeaponAudioComponent.SharedWeaponSoundBank; } }
        public WeaponAudioEventListStructure[] WeaponAudioEventLists { get { return this.WeaponAudioComponent.WeaponAudioEventLists; } }
        public ShieldAudioItem[] ShieldAudioEventLists { get { return this.WeaponAudioComponent.ShieldAudioEventLists; } }
        public bool StackHitAudioEvents { get { return this.WeaponAudioComponent.StackHitAudioEvents; } }
        public float EquipDelayMinimum { get { return this.WeaponAudioComponent.EquipDelayMinimum; } }
        public float EquipDelayMaximum { get { return this.WeaponAudioComponent.EquipDelayMaximum; } }
        /// <summary>
        /// Ability and status-effect entries each read their own component, so a missing
        /// AbilityAudioComponent does not change the status-effect values, which keep their own
        /// fallback.
        /// </summary>
        public string SharedAbilitySoundBank { get { return this.AbilityAudioComponent.SharedAbilitySoundBank; } }
        public string CastTimeParam { get { return this.AbilityAudioComponent.CastTimeParam; } }
        public string SharedStatusEffectSoundBank { get { return this.StatusEffectsAudioComponent.SharedStatusEffectSoundBank; } }
        public string SlogZoneParam { get { return this.StatusEffectsAudioComponent.SlogZoneParam; } }
        /// <summary>
        /// All game-state entries come from GameStateAudioComponent. Thirteen are
        /// AudioToggleStateData, while StealthState, the two weather states and the two fade states
        /// are AudioEnumStateData and WindowState is AudioWindowStateData. TimeOfDayParam and
        /// CombatParam come from the same component.
        /// </summary>
        public AudioToggleStateData MainMenuState { get { return this.GameStateAudioComponent.MainMenuState; } }
        public AudioToggleStateData LoadingState { get { return this.GameStateAudioComponent.LoadingState; } }
        public AudioToggleStateData PauseState { get { return this.GameStateAudioComponent.PauseState; } }
        public AudioToggleStateData WorldMapState { get { return this.GameStateAudioComponent.WorldMapState; } }
        public AudioToggleStateData CombatState { get { return this.GameStateAudioComponent.CombatState; } }
        public AudioEnumStateData StealthState { get { return this.GameStateAudioComponent.StealthState; } }
        public AudioToggleStateData SoulVisionState { get { return this.GameStateAudioComponent.SoulVisionState; } }
        public AudioToggleStateData DeathState { get { return this.GameStateAudioComponent.DeathState; } }
        public AudioToggleStateData ScriptedInteractionState { get { return this.GameStateAudioComponent.ScriptedInteractionState; } }
        public AudioToggleStateData ConversationState { get { return this.GameStateAudioComponent.ConversationState; } }
        public AudioToggleStateData BarkStringState { get { return this.GameStateAudioComponent.BarkStringState; } }
        public AudioToggleStateData DayNightState { get { return this.GameStateAudioComponent.DayNightState; } }
        public AudioToggleStateData FatigueWhispersState { get { return this.GameStateAudioComponent.FatigueWhispersState; } }
        public AudioToggleStateData InteriorSceneState { get { return this.GameStateAudioComponent.InteriorSceneState; } }
        public AudioWindowStateData WindowState { get { return this.GameStateAudioComponent.WindowState; } }
        public AudioEnumStateData WeatherPrecipitationState { get { return this.GameStateAudioComponent.WeatherPrecipitationState; } }
        public AudioEnumStateData WeatherAirConditionState { get { return this.GameStateAudioComponent.WeatherAirConditionState; } }
        public AudioEnumStateData FadeMusicState { get { return this.GameStateAudioComponent.FadeMusicState; } }
        public AudioEnumStateData FadeGeneralAudioState { get { return this.GameStateAudioComponent.FadeGeneralAudioState; } }
        public string TimeOfDayParam { get { return this.GameStateAudioComponent.TimeOfDayParam; } }
        public string CombatParam { get { return this.GameStateAudioComponent.CombatParam; } }
        /// <summary>
        /// The inventory event list is exposed both as an InventoryItemAudioEventListGameData and
        /// as its Guid; both read ItemAudioComponent.
        /// </summary>
        public string SharedItemSoundBank { get { return this.ItemAudioComponent.SharedItemSoundBank; } }
        public InventoryItemAudioEventListGameData InventoryAudioEventList { get { return this.ItemAudioComponent.InventoryAudioEventList; } }
        public Guid InventoryAudioEventListID { get { return this.ItemAudioComponent.InventoryAudioEventListID; } }
        /// <summary>
        /// The UI lists and structures are taken from UIAudioComponent, except the fatigue whispers
        /// and soul vision structures below, which come from CameraEffectsAudioComponent.
        /// </summary>
        public string UISoundBank { get { return this.UIAudioComponent.UISoundBank; } }
        public UIAudioItem[] UIAudioEventList { get { return this.UIAudioComponent.UIAudioEventList; } }
        public StealthUIAudioItem[] StealthUIAudioEventList { get { return this.UIAudioComponent.StealthUIAudioEventList; } }
        public QuestUIAudioItem[] QuestUIAudioEventList { get { return this.UIAudioComponent.QuestUIAudioEventList; } }
        public CraftingUIAudioItem[] CraftingUIAudioEventList { get { return this.UIAudioComponent.CraftingUIAudioEventList; } }
        public StrongholdAudioItem[] StrongholdUIAudioEventList { get { return this.UIAudioComponent.StrongholdUIAudioEventList; } }
        public WindowAudioItem[] WindowAudioEventLists { get { return this.UIAudioComponent.WindowAudioEventLists; } }
        public MainMenuAudioEventListStructure MainMenuAudioEventList { get { return this.UIAudioComponent.MainMenuAudioEventList; } }
        public ScriptedInteractionAudioEventListStructure ScriptedInteractionAudioEventList { get { return this.UIAudioComponent.ScriptedInteractionAudioEventList; } }
        public WorldMapAudioEventListStructure WorldMapAudioEventList { get { return this.UIAudioComponent.WorldMapAudioEventList; } }
        public MovieAudioEventListStructure MovieAudioEventList { get { return this.UIAudioComponent.MovieAudioEventList; } }
        public FatigueWhispersAudioEventListStructure FatigueWhispersAudioEventList { get { return this.CameraEffectsAudioComponent.FatigueWhispersAudioEventList; } }
        public SoulVisionAudioEventListStructure SoulVisionAudioEventList { get { return this.CameraEffectsAudioComponent.SoulVisionAudioEventList; } }
        /// <summary>
        /// Occlusion fade rates, the panning parameter and the listener smoothing rate all read
        /// PositionalAudioComponent.
        /// </summary>
        public float OcclusionFadeInRate { get { return this.PositionalAudioComponent.OcclusionFadeInRate; } }
        public float OcclusionFadeOutRate { get { return this.PositionalAudioComponent.OcclusionFadeOutRate; } }
        public string PanningParam { get { return this.PositionalAudioComponent.PanningParam; } }
        public float ListenerPositionSmoothingRate { get { return this.PositionalAudioComponent.ListenerPositionSmoothingRate; } }
        public string SharedVisualEffectSoundBank { get { return this.VisualEffectsAudioComponent.SharedVisualEffectSoundBank; } }
        /// <summary>
        /// Lightning delays read WeatherAudioSettingsComponent, while the ground-material mappings,
        /// movement type, gender string and racial animation data read FoleySettingsAudioComponent.
        /// </summary>
        public LightningAudioDelayItem[] LightningAudioDelays { get { return this.WeatherAudioSettingsComponent.LightningAudioDelays; } }
        public GroundMaterialMappingItem[] GroundMaterialMappings { get { return this.FoleySettingsAudioComponent.GroundMaterialMappings; } }
        public string MovementType { get { return this.FoleySettingsAudioComponent.MovementType; } }
        public string Gender { get { return this.FoleySettingsAudioComponent.Gender; } }
        public RaceAnimationAudioData[] RacialAnimationAudioData { get { return this.FoleySettingsAudioComponent.RacialAnimationAudioData; } }
        /// <summary>
        /// Both stealth timing values read DynamicMusicSettingsAudioComponent.
        /// </summary>
        public float InStealthRequiredTime { get { return this.DynamicMusicSettingsAudioComponent.InStealthRequiredTime; } }
        public float OutStealthRequiredTime { get { return this.DynamicMusicSettingsAudioComponent.OutStealthRequiredTime; } }
        
        /// <summary>
        /// base.AssignComponentLinks runs first, then thirteen lookups that follow the same
        /// pattern. Adding a component means adding its property, a lookup with an Empty fallback
        /// here, and any properties that forward from it.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // GetComponent is asked for the exact Type. The as-cast gives null both when nothing
            // is found and when the result is another type, and either case falls back to Empty,
            // so the forwarding properties then read the Empty component's values instead of a
            // null.
            AudioManagerSettingsComponent = GetComponent(typeof(AudioManagerSettingsComponent)) as AudioManagerSettingsComponent;
            if (AudioManagerSettingsComponent == null)
            {
                AudioManagerSettingsComponent = AudioManagerSettingsComponent.Empty;
            }
            // A null result for one component only swaps in that component's Empty; the lookups
            // after it still run.
            WeaponAudioComponent = GetComponent(typeof(WeaponAudioComponent)) as WeaponAudioComponent;
            if (WeaponAudioComponent == null)
            {
                WeaponAudioComponent = WeaponAudioComponent.Empty;
            }
            AbilityAudioComponent = GetComponent(typeof(AbilityAudioComponent)) as AbilityAudioComponent;
            if (AbilityAudioComponent == null)
            {
                AbilityAudioComponent = AbilityAudioComponent.Empty;
            }
            StatusEffectsAudioComponent = GetComponent(typeof(StatusEffectsAudioComponent)) as StatusEffectsAudioComponent;
            if (StatusEffectsAudioComponent == null)
            {
                StatusEffectsAudioComponent = StatusEffectsAudioComponent.Empty;
            }
            // GameStateAudioComponent backs nineteen state properties plus two parameter strings,
            // so its Empty fallback supplies all twenty-one when the component is absent.
            GameStateAudioComponent = GetComponent(typeof(GameStateAudioComponent)) as GameStateAudioComponent;
            if (GameStateAudioComponent == null)
            {
                GameStateAudioComponent = GameStateAudioComponent.Empty;
            }
            ItemAudioComponent = GetComponent(typeof(ItemAudioComponent)) as ItemAudioComponent;
            if (ItemAudioComponent == null)
            {
                ItemAudioComponent = ItemAudioComponent.Empty;
            }
            // This fallback covers the UI sound bank and all ten UI lists and structures.
            UIAudioComponent = GetComponent(typeof(UIAudioComponent)) as UIAudioComponent;
            if (UIAudioComponent == null)
            {
                UIAudioComponent = UIAudioComponent.Empty;
            }
            // CameraEffectsAudioComponent supplies only the fatigue whispers and soul vision
            // structures.
            CameraEffectsAudioComponent = GetComponent(typeof(CameraEffectsAudioComponent)) as CameraEffectsAudioComponent;
            if (CameraEffectsAudioComponent == null)
            {
                CameraEffectsAudioComponent = CameraEffectsAudioComponent.Empty;
            }
            PositionalAudioComponent = GetComponent(typeof(PositionalAudioComponent)) as PositionalAudioComponent;
            if (PositionalAudioComponent == null)
            {
                PositionalAudioComponent = PositionalAudioComponent.Empty;
            }
            VisualEffectsAudioComponent = GetComponent(typeof(VisualEffectsAudioComponent)) as VisualEffectsAudioComponent;
            if (VisualEffectsAudioComponent == null)
            {
                VisualEffectsAudioComponent = VisualEffectsAudioComponent.Empty;
            }
            WeatherAudioSettingsComponent = GetComponent(typeof(WeatherAudioSettingsComponent)) as WeatherAudioSettingsComponent;
            if (WeatherAudioSettingsComponent == null)
            {
                WeatherAudioSettingsComponent = WeatherAudioSettingsComponent.Empty;
            }
            // The foley component backs four properties: ground mappings, movement type, the
            // gender string and racial animation data.
            FoleySettingsAudioComponent = GetComponent(typeof(FoleySettingsAudioComponent)) as FoleySettingsAudioComponent;
            if (FoleySettingsAudioComponent == null)
            {
                FoleySettingsAudioComponent = FoleySettingsAudioComponent.Empty;
            }
            DynamicMusicSettingsAudioComponent = GetComponent(typeof(DynamicMusicSettingsAudioComponent)) as DynamicMusicSettingsAudioComponent;
            if (DynamicMusicSettingsAudioComponent == null)
            {
                DynamicMusicSettingsAudioComponent = DynamicMusicSettingsAudioComponent.Empty;
            }
        }
    }
}
