/*
 * Resolves a serialized ID to an AudioSceneGameData object the first time it is read and caches
 * the result in m_data. AssignReference looks the ID up in ResourceManager. If no object of that
 * type is found, it substitutes AudioSceneGameData.Empty and, in play mode only, clears ID. The
 * component getter and the convenience properties all read through this lazy resolution.
 */
using System;

using UnityEngine;

using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class AudioSceneGameDataReference : GameDataReference
    {
        /// <summary>
        /// Built from AudioSceneGameData.DataTypeID, so the accepted type always matches that
        /// class's constant.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(AudioSceneGameData.DataTypeID) };

        private AudioSceneGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public AudioSceneGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // A result of a different type becomes null through the as cast and is treated like a
            // missing entry.
            m_data = ResourceManager.GetGameDataObject(ID) as AudioSceneGameData;
            if (m_data == null)
            {
                m_data = AudioSceneGameData.Empty;
                // ID is reset only in play mode. Outside play mode the authored ID stays in place
                // even though Empty is being used.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// This is the only component getter. Every convenience property below goes through it, so
        /// any of them can trigger the first lookup.
        /// </summary>
        public AudioSceneComponent AudioSceneComponent { get { if (m_data != null) return m_data.AudioSceneComponent; AssignReference(); return m_data.AudioSceneComponent; } }
    
        // Convenience properties below here.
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
    }
}
