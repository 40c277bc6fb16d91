/*
 * Finds the bones of a character's skeleton that effects and attachments go on (hands, head,
 * weapon and effect bones), by name, searching the character and the equipment mapped onto it.
 * Found bones are cached until the mapping changes.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class AnimationBoneMapper : OnyxBehavior
    {
        private readonly Dictionary<EffectAttachType, Transform> m_bones = new Dictionary<EffectAttachType, Transform>();
        private readonly List<GameObject> m_equipment = new List<GameObject>();

        public void AddEquipmentMapping(GameObject equipment)
        {
            if (equipment != null && !m_equipment.Contains(equipment)) m_equipment.Add(equipment);
            m_bones.Clear();
        }

        public void ClearEquipmentMapping(GameObject equipment)
        {
            m_equipment.Remove(equipment);
            m_bones.Clear();
        }

        public void ClearAll()
        {
            m_equipment.Clear();
            m_bones.Clear();
        }

        public Transform GetBone(EffectAttachType type)
        {
            Transform bone;
            if (m_bones.TryGetValue(type, out bone) && bone != null) return bone;
            if (type == EffectAttachType.Root) return transform;
            bone = Find(transform, type.ToString());
            for (int i = 0; bone == null && i < m_equipment.Count; i++) if (m_equipment[i] != null) bone = Find(m_equipment[i].transform, type.ToString());
            m_bones[type] = bone;
            return bone;
        }

        /// <summary>The bone on one piece of equipment (say, the muzzle of the weapon that fires).</summary>
        public Transform GetBone(GameObject equipment, EffectAttachType type, bool fallBackToCharacter)
        {
            Transform bone = equipment != null ? Find(equipment.transform, type.ToString()) : null;
            return bone != null || !fallBackToCharacter ? bone : GetBone(type);
        }

        private static Transform Find(Transform root, string boneName)
        {
            foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
                if (string.Equals(child.name, boneName, System.StringComparison.OrdinalIgnoreCase)) return child;
            return null;
        }
    }
}
