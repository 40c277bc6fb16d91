/*
 * Wraps the scene audio settings of a game data object: weather audio, acoustic environments,
 * ambient and music tracks, dynamic music states and sound banks. AssignComponentLinks looks up
 * the AudioSceneComponent and falls back to AudioSceneComponent.Empty when the object has none.
 * Every forwarding property reads through that component.
 */
using System;


using Onyx;

namespace Game.GameData
{
    public class AudioSceneGameData : GameDataObject
    {
        public const string DataTypeID = "62d9cdbe-615a-480e-bdfc-72ea513c5d2b";
        public const string BundleName = "audio";

        /// <summary>
        /// Created on first access, initialized as an empty game data object, then returned on
        /// every later access. Every caller that falls back to Empty therefore shares this one
        /// instance.
        /// </summary>
        private static AudioSceneGameData s_empty;
        public static AudioSceneGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AudioSceneGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Assigned only in AssignComponentLinks, because the setter is private. Until that has run
        /// the property is null, and the forwarding properties below cannot be read.
        /// </summary>
        public AudioSceneComponent AudioSceneComponent { get; private set; }

        public WeatherAudioGameData WeatherAudio { get { return AudioSceneComponent.WeatherAudio; } }
        public Guid WeatherAudioID { get { return AudioSceneComponent.WeatherAudioID; } }
        public GroundMaterialType DefaultGroundMaterial { get { return AudioSceneComponent.DefaultGroundMaterial; } }
        public AcousticEnvironmentConditional[] AcousticEnvironments { get { return AudioSceneComponent.AcousticEnvironments; } }
        public SoundEventConditional[] AmbientTracks { get { return AudioSceneComponent.AmbientTracks; } }
        public AmbientMusicTrackItem[] EnvironmentMusicTracks { get { return AudioSceneComponent.EnvironmentMusicTracks; } }
        public DynamicAmbientMusicStateItem[] DynamicAmbientMusicStates { get { return AudioSceneComponent.DynamicAmbientMusicStates; } }
        public CombatMusicTrackItem[] CombatMusicTracks { get { return AudioSceneComponent.CombatMusicTracks; } }
        public DynamicCombatMusicStateItem[] DynamicCombatMusicStates { get { return AudioSceneComponent.DynamicCombatMusicStates; } }
        public SoundBankItem[] SoundBanks { get { return AudioSceneComponent.SoundBanks; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            AudioSceneComponent = GetComponent(typeof(AudioSceneComponent)) as AudioSceneComponent;
            // A missing component, or one that fails the as cast, is replaced by the Empty
            // component, so the forwarding properties read empty values rather than a null
            // component.
            if (AudioSceneComponent == null)
            {
                AudioSceneComponent = Game.GameData.AudioSceneComponent.Empty;
            }
        }
    }
}
