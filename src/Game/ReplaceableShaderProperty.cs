/*
 * Maps ShaderProperty values to shader property names by index, and tests whether a material marks
 * itself as replaceable for a given property through its _ReplaceableID integer.
 */
using UnityEngine;

namespace Game
{
    public static class ReplaceableShaderProperty
    {
        public enum ShaderProperty
        {
            None,
            LayerMap

            //_note
            //_remember to update the array below for new shader properties
        }

        /// <summary>
        /// Indexed by the enum's integer value, so entries must stay in enum order: None maps to an
        /// empty string at 0, LayerMap to "_LayerMap" at 1.
        /// </summary>
        public static readonly string[] s_shaderPropertyNames = new string[]
        {
            string.Empty,
            "_LayerMap"
        };

        public static string GetShaderPropertyName(ShaderProperty property)
        {
            // A value beyond the array's length throws IndexOutOfRangeException.
            return s_shaderPropertyNames[(int)property];
        }

        public static bool IsShaderPropertyTagged(Material material, ShaderProperty property)
        {
            //_note
            //_no property means untagged
            if (property == ShaderProperty.None)
            {
                return false;
            }

            // A material without _ReplaceableID counts as untagged; otherwise the stored integer
            // must equal the enum value, such as 1 for LayerMap.
            if (material.HasProperty("_ReplaceableID"))
            {
                int id = material.GetInt("_ReplaceableID");
                return id == (int)property;
            }

            return false;
        }
    }
}
