/*
 * Kept on a character while status effects replace its materials: remembers each renderer's own
 * materials, so replacements can be stacked and taken off in any order. With none of the Replace*
 * flags set a replacement swaps in its whole material; otherwise only the flagged maps (colour,
 * normal, emissive) and tint are taken from it into a copy of the character's material.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    public class MaterialReplacementCache : MonoBehaviour
    {
        private readonly Dictionary<Renderer, Material[]> m_originals = new Dictionary<Renderer, Material[]>();
        private readonly List<MaterialReplacementGameData> m_active = new List<MaterialReplacementGameData>();

        /// <summary>The object's cache, added when it has none yet; null for no object.</summary>
        public static MaterialReplacementCache Get(GameObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            return obj.GetOrAddComponent<MaterialReplacementCache>();
        }

        public void Replace(MaterialReplacementGameData data)
        {
            m_active.Add(data);
            Apply();
        }

        public void Restore(MaterialReplacementGameData data)
        {
            if (m_active.Remove(data))
            {
                Apply();
            }
        }

        private void Apply()
        {
            foreach (Renderer renderer in GetComponentsInChildren<Renderer>(true))
            {
                if (!m_originals.ContainsKey(renderer))
                {
                    m_originals[renderer] = renderer.sharedMaterials;
                }
            }
            foreach (KeyValuePair<Renderer, Material[]> pair in m_originals)
            {
                if (pair.Key == null)
                {
                    continue;
                }
                Material[] materials = (Material[])pair.Value.Clone();
                foreach (MaterialReplacementGameData data in m_active)
                {
                    for (int i = 0; i < materials.Length; i++)
                    {
                        materials[i] = Replaced(materials[i], data);
                    }
                }
                pair.Key.sharedMaterials = materials;
            }
        }

        private static Material Replaced(Material original, MaterialReplacementGameData data)
        {
            Material replacement = data.LoadedMaterial;
            if (replacement == null || original == null)
            {
                return original;
            }
            if (!data.ReplaceColor && !data.ReplaceNormal && !data.ReplaceEmissive && !data.ReplaceTint)
            {
                return replacement;
            }
            Material result = new Material(original);
            if (data.ReplaceColor) result.SetTexture("_MainTex", replacement.GetTexture("_MainTex"));
            if (data.ReplaceNormal) result.SetTexture("_BumpMap", replacement.GetTexture("_BumpMap"));
            if (data.ReplaceEmissive) result.SetTexture("_EmissionMap", replacement.GetTexture("_EmissionMap"));
            if (data.ReplaceTint) result.SetColor("_Color", replacement.GetColor("_Color"));
            return result;
        }
    }
}
