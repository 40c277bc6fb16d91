/*
 * Answers which ground a character stands on, for its footstep sounds: the ground material the
 * loaded level's audio data names as its default (taken on each level load and whenever the game
 * data is reloaded). GameAudioManager owns the one instance.
 */
using UnityEngine;

namespace Game.GameData
{
    public class FootstepMapLoader
    {
        private GroundMaterialType m_levelMaterial = GroundMaterialType.Default;

        public static FootstepMapLoader Instance { get; private set; }

        public FootstepMapLoader()
        {
            Instance = this;
        }

        public void PreloadDefaultData()
        {
            m_levelMaterial = GroundMaterialType.Default;
        }

        public void UpdateDefaultData()
        {
            OnLevelLoaded();
        }

        public void OnLevelLoaded()
        {
            MapGameData map = GameState.Instance != null ? GameState.Instance.CurrentMap : null;
            m_levelMaterial = map != null && map.AudioData != null ? map.AudioData.DefaultGroundMaterial : GroundMaterialType.Default;
        }

        public GroundMaterialType GetMaterialAtPoint(Vector3 point)
        {
            return m_levelMaterial;
        }
    }
}
