/*
 * Binds a serialized ID to an AudioManagerSettingsGameData object on first use and exposes that
 * object's audio components and many of their individual settings. Data calls AssignReference only
 * when m_data is still null, then caches the result. Each component getter repeats that check, and
 * each flattened setting reads through a component getter, so reading any property on an
 * unresolved reference triggers the lookup. When no object of the expected type exists for ID, the
 * shared Empty instance is used instead, and in play mode ID is also cleared to Guid.Empty.
 */
using System;



using UnityEngine;


using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AudioManagerSettingsGameDataReference : GameDataReference
    {
        /// <summary>
        /// This is the only data type ID this reference accepts. It is kept in one static array, so
        /// GetDataTypes returns the same array object for every instance and every call instead of
        /// allocating a new one.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("5c9837cb-ede6-46a0-a189-4762044059df") };

        /// <summary>
        /// Holds the resolved object. It is null until AssignReference runs; after that it holds
        /// either the looked-up object or the Empty fallback.
        /// </summary>
        private AudioManagerSettingsGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Sends base-class access through the same lazy path as Data, so the base class triggers
        /// resolution rather than reading an unresolved field.
        /// </summary>
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Returns the cached object if there is one. Otherwise it resolves once and returns
        /// whatever AssignReference stored, which is Empty when the lookup fails.
        /// </summary>
        public AudioManagerSettingsGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                // The lookup is deferred to this first read, so a deserialized reference costs
                // nothing until something reads it.
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Looks up ID in ResourceManager and keeps the result only if it is an
        /// AudioManagerSettingsGameData. An unknown ID and an ID pointing at a different type both
        /// end in the Empty fallback.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast yields null for an object of the wrong type, so a type mismatch is
            // handled the same way as a missing entry.
            m_data = ResourceManager.GetGameDataObject(ID) as AudioManagerSettingsGameData;
            if (m_data == null)
            {
                m_data = AudioManagerSettingsGameData.Empty;
                // ID is cleared only while the application is playing. At runtime, later code then
                // sees Guid.Empty for an unresolved reference. Outside play mode, for example in
                // the editor, the stored ID is left as it was.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Each component getter repeats the lazy pattern from Data: a cached m_data is read
        /// directly, otherwise AssignReference fills it first and the component is read from the
        /// result, which may be the Empty object.
        /// </summary>
        public AudioManagerSettingsComponent AudioManagerSettingsComponent { get { if (m_data != null) return m_data.AudioManagerSettingsComponent; AssignReference(); return m_data.AudioManagerSettingsComponent; } }
        public WeaponAudioComponent WeaponAudioComponent { get { if (m_data != null) return m_data.WeaponAudioComponent; AssignReference(); return m_data.WeaponAudioComponent; } }
        public AbilityAudioComponent AbilityAudioComponent { get { if (m_data != null) return m_data.AbilityAudioComponent; AssignReference(); return m_data.AbilityAudioComponent; } }
        public StatusEffectsAudioComponent StatusEffectsAudioComponent { get { if (m_data != null) return m_data.StatusEffectsAudioComponent; AssignReference(); return m_data.StatusEffectsAudioComponent; } }
        public GameStateAudioComponent GameStateAudioComponent { get { if (m_data != null) return m_data.GameStateAudioComponent; AssignReference(); return m_data.GameStateAudioComponent; } }
        public ItemAudioComponent ItemAudioComponent { get { if (m_data != null) return m_data.ItemAudioComponent; AssignReference(); return m_data.ItemAudioComponent; } }
        public UIAudioComponent UIAudioComponent { get { if (m_data != null) return m_data.UIAudioComponent; AssignReference(); return m_data.UIAudioComponent; } }
        public CameraEffectsAudioComponent CameraEffectsAudioComponent { get { if (m_data != null) return m_data.CameraEffectsAudioComponent; AssignReference(); return m_data.CameraEffectsAudioComponent; } }
        public PositionalAudioComponent PositionalAudioComponent { get { if (m_data != null) return m_data.PositionalAudioComponent; AssignReference(); return m_data.PositionalAudioComponent; } }
        public VisualEffectsAudioComponent VisualEffectsAudioComponent { get { if (m_data != null) return m_data.VisualEffectsAudioComponent; AssignReference(); return m_data.VisualEffectsAudioComponent; } }
        public WeatherAudioSettingsComponent WeatherAudioSettingsComponent { get { if (m_data != null) return m_data.WeatherAudioSettingsComponent; AssignReference(); return m_data.WeatherAudioSettingsComponent; } }
        public FoleySettingsAudioComponent FoleySettingsAudioComponent { get { if (m_data != null) return m_data.FoleySettingsAudioComponent; AssignReference(); return m_data.FoleySettingsAudioComponent; } }
        public DynamicMusicSettingsAudioComponent DynamicMusicSettingsAudioComponent { get { if (m_data != null) return m_data.DynamicMusicSettingsAudioComponent; AssignReference(); return m_data.DynamicMusicSettingsAudioComponent; } }
    
        /// <summary>
        /// Each flattened property from here on forwards one field from a component getter, so it
        /// inherits that getter's lazy resolution. These properties use no cache of their own and
        /// read the component again on every access.
        /// </summary>
        public string ResumeAllEvent { get { return AudioManagerSettingsComponent.ResumeAllEvent; } }
        public string MixActivateState { get { return AudioManagerSettingsComponent.MixActivateState; } }
        public string MixDeactivateState { get { return AudioManagerSettingsComponent.MixDeactivateState; } }
        public string GlobalMusicEvent { get { return AudioManagerSettingsComponent.GlobalMusicEvent; } }
        public string GlobalMusicStateGroup { get { return AudioManagerSettingsComponent.GlobalMusicStateGroup; } }
        public string GlobalSoundBank { get { return AudioManagerSettingsComponent.GlobalSoundBank; } }
        public string GlobalMusicBank { get { return AudioManagerSettingsComponent.GlobalMusicBank; } }
        public string StopAllEmittersEvent { get { return AudioManagerSettingsComponent.StopAllEmittersEvent; } }
        /// <summary>
        /// SharedWeaponSoundBank, the weapon and shield event lists, StackHitAudioEvents and the
        /// two equip delay bounds all come from the weapon audio component. The minimum and maximum
        /// are passed through as stored.
        /// </summary>
        public string SharedWeaponSoundBank { get { return WeaponAudioComponent.SharedWeaponSoundBank; } }
        public WeaponAudioEventListStructure[] WeaponAudioEventLists { get { return WeaponAudioComponent.WeaponAudioEventLists; } }
        public ShieldAudioItem[] ShieldAudioEventLists { get { return WeaponAudioComponent.ShieldAudioEventLists; } }
        public bool StackHitAudioEvents { get { return WeaponAudioComponent.StackHitAudioEvents; } }
        public float EquipDelayMinimum { get { return WeaponAudioComponent.EquipDelayMinimum; } }
        public float EquipDelayMaximum { get { return WeaponAudioComponent.EquipDelayMaximum; } }
        /// <summary>
        /// Ability and status effect settings each come from their own component. Each supplies one
        /// shared sound bank name plus one parameter name.
        /// </summary>
        public string SharedAbilitySoundBank { get { return AbilityAudioComponent.SharedAbilitySoundBank; } }
        public string CastTimeParam { get { return AbilityAudioComponent.CastTimeParam; } }
        public string SharedStatusEffectSoundBank { get { return StatusEffectsAudioComponent.SharedStatusEffectSoundBank; } }
        public string SlogZoneParam { get { return StatusEffectsAudioComponent.SlogZoneParam; } }
        /// <summary>
        /// MainMenuState through FadeGeneralAudioState come from the game-state component. Most are
        /// toggle states. StealthState, the two weather states and the two fade states use the enum
        /// state type, and WindowState uses its own window state type.
        /// </summary>
        public AudioToggleStateData MainMenuState { get { return GameStateAudioComponent.MainMenuState; } }
        public AudioToggleStateData LoadingState { get { return GameStateAudioComponent.LoadingState; } }
        public AudioToggleStateData PauseState { get { return GameStateAudioComponent.PauseState; } }
        public AudioToggleStateData WorldMapState { get { return GameStateAudioComponent.WorldMapState; } }
        public AudioToggleStateData CombatState { get { return GameStateAudioComponent.CombatState; } }
        public AudioEnumStateData StealthState { get { return GameStateAudioComponent.StealthState; } }
        public AudioToggleStateData SoulVisionState { get { return GameStateAudioComponent.SoulVisionState; } }
        public AudioToggleStateData DeathState { get { return GameStateAudioComponent.DeathState; } }
        public AudioToggleStateData ScriptedInteractionState { get { return GameStateAudioComponent.ScriptedInteractionState; } }
        public AudioToggleStateData ConversationState { get { return GameStateAudioComponent.ConversationState; } }
        public AudioToggleStateData BarkStringState { get { return GameStateAudioComponent.BarkStringState; } }
        public AudioToggleStateData DayNightState { get { return GameStateAudioComponent.DayNightState; } }
        public AudioToggleStateData FatigueWhispersState { get { return GameStateAudioComponent.FatigueWhispersState; } }
        public AudioToggleStateData InteriorSceneState { get { return GameStateAudioComponent.InteriorSceneState; } }
        public AudioWindowStateData WindowState { get { return GameStateAudioComponent.WindowState; } }
        public AudioEnumStateData WeatherPrecipitationState { get { return GameStateAudioComponent.WeatherPrecipitationState; } }
        public AudioEnumStateData WeatherAirConditionState { get { return GameStateAudioComponent.WeatherAirConditionState; } }
        public AudioEnumStateData FadeMusicState { get { return GameStateAudioComponent.FadeMusicState; } }
        public AudioEnumStateData FadeGeneralAudioState { get { return GameStateAudioComponent.FadeGeneralAudioState; } }
        public string TimeOfDayParam { get { return GameStateAudioComponent.TimeOfDayParam; } }
        public string CombatParam { get { return GameStateAudioComponent.CombatParam; } }
        public string SharedItemSoundBank { get { return ItemAudioComponent.SharedItemSoundBank; } }
        /// <summary>
        /// The inventory event list is exposed in two forms, as the resolved object and as its ID,
        /// and both are read from the item component.
        /// </summary>
        public InventoryItemAudioEventListGameData InventoryAudioEventList { get { return ItemAudioComponent.InventoryAudioEventList; } }
        public Guid InventoryAudioEventListID { get { return ItemAudioComponent.InventoryAudioEventListID; } }
        public string UISoundBank { get { return UIAudioComponent.UISoundBank; } }
        
        /// <summary>
        /// UIAudioEventList through MovieAudioEventList are read from the UI component.
        /// </summary>
        public UIAudioItem[] UIAudioEventList { get { return UIAudioComponent.UIAudioEventList; } }
        public StealthUIAudioItem[] StealthUIAudioEventList { get { return UIAudioComponent.StealthUIAudioEventList; } }
        public QuestUIAudioItem[] QuestUIAudioEventList { get { return UIAudioComponent.QuestUIAudioEventList; } }
        public CraftingUIAudioItem[] CraftingUIAudioEventList { get { return UIAudioComponent.CraftingUIAudioEventList; } }
        public StrongholdAudioItem[] StrongholdUIAudioEventList { get { return UIAudioComponent.StrongholdUIAudioEventList; } }
        public WindowAudioItem[] WindowAudioEventLists { get { return UIAudioComponent.WindowAudioEventLists; } }
        public MainMenuAudioEventListStructure MainMenuAudioEventList { get { return UIAudioComponent.MainMenuAudioEventList; } }
        public ScriptedInteractionAudioEventListStructure ScriptedInteractionAudioEventList { get { return UIAudioComponent.ScriptedInteractionAudioEventList; } }
        public WorldMapAudioEventListStructure WorldMapAudioEventList { get { return UIAudioComponent.WorldMapAudioEventList; } }
        public MovieAudioEventListStructure MovieAudioEventList { get { return UIAudioComponent.MovieAudioEventList; } }
        /// <summary>
        /// These two lists are read from the camera effects component, not the UI component listed
        /// just above.
        /// </summary>
        public FatigueWhispersAudioEventListStructure FatigueWhispersAudioEventList { get { return CameraEffectsAudioComponent.FatigueWhispersAudioEventList; } }
        public SoulVisionAudioEventListStructure SoulVisionAudioEventList { get { return CameraEffectsAudioComponent.SoulVisionAudioEventList; } }
        /// <summary>
        /// The occlusion fade rates, panning parameter and listener smoothing rate all come from
        /// the positional audio component.
        /// </summary>
        public float OcclusionFadeInRate { get { return PositionalAudioComponent.OcclusionFadeInRate; } }
        public float OcclusionFadeOutRate { get { return PositionalAudioComponent.OcclusionFadeOutRate; } }
        public string PanningParam { get { return PositionalAudioComponent.PanningParam; } }
        public float ListenerPositionSmoothingRate { get { return PositionalAudioComponent.ListenerPositionSmoothingRate; } }
        public string SharedVisualEffectSoundBank { get { return VisualEffectsAudioComponent.SharedVisualEffectSoundBank; } }
    
        /// <summary>
        /// Lightning delays come from the weather settings component. Ground material mappings,
        /// movement type, gender and racial animation data all come from the foley component.
        /// </summary>
        public LightningAudioDelayItem[] LightningAudioDelays { get { return WeatherAudioSettingsComponent.LightningAudioDelays; } }
        public GroundMaterialMappingItem[] GroundMaterialMappings { get { return FoleySettingsAudioComponent.GroundMaterialMappings; } }
        public string MovementType { get { return FoleySettingsAudioComponent.MovementType; } }
        public string Gender { get { return FoleySettingsAudioComponent.Gender; } }
        public RaceAnimationAudioData[] RacialAnimationAudioData { get { return FoleySettingsAudioComponent.RacialAnimationAudioData; } }
    
        /// <summary>
        /// The stealth entry and exit times are both read from the dynamic music settings
        /// component.
        /// </summary>
        public float InStealthRequiredTime { get { return DynamicMusicSettingsAudioComponent.InStealthRequiredTime; } }
        public float OutStealthRequiredTime { get { return DynamicMusicSettingsAudioComponent.OutStealthRequiredTime; } }
    }
}
