/*
 * Configures a ship model asset: one FBXModelData whose per-submesh settings drive material
 * overrides, texture overrides on tagged shader properties, upgrade types and visibility rules.
 * Every per-renderer operation finds its settings by exact, case-sensitive equality between the
 * renderer's name and a SubMeshSettings.MeshName, with no stripping. SetCustomMaterialForType
 * swaps materials whose names start with a configured base material's file name for newly loaded
 * ones. It reapplies texture overrides to the new materials and can record each swap in a caller's
 * SwappedMaterial buffer. ToggleMeshVisibility disables renderers while blocking or for a
 * mismatched movement type, and deactivates their listed bones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu]
    public class ShipModelVisualData : ScriptableObject
    {
        /// <summary>
        /// The only model entry; GetModelData always returns it, even when its Model is empty.
        /// </summary>
        public FBXModelData ModelData = new FBXModelData();

        [Serializable]
        public class FBXModelData
        {
            [AssetByName(typeof(GameObject))]
            public string Model;
            public bool ClearOutModel;

            [HideInInspector]
            public string UnityAssetGuidString;

            [Space(10)]
            public List<SubMeshSettings> SubMeshes = new List<SubMeshSettings>();

            [HideInInspector]
            public string OriginalModelPath;

            [HideInInspector]
            public string OriginalModelName;
        }

        [Serializable]
        public class TextureOverrideSettings
        {
            /// <summary>
            /// Selects the shader property that receives OverrideTexture; it is applied only to
            /// materials tagged for that same property.
            /// </summary>
            public ReplaceableShaderProperty.ShaderProperty ShaderProperty;
            public Texture OverrideTexture;
        }

        [Serializable]
        public class SubMeshSettings
        {
            [HideInInspector]
            public string MeshName;
            public Material MaterialOverride;
            public List<TextureOverrideSettings> OverrideTextures = new List<TextureOverrideSettings>();
            public ShipUpgradeType UpgradeType;
            /// <summary>
            /// Child transform names deactivated by ToggleMeshVisibility whenever this submesh's
            /// renderer ends up disabled.
            /// </summary>
            public List<string> AssociatedBones = new List<string>();

            /// <summary>
            /// Checked first: while blocking, this submesh is hidden regardless of movement type.
            /// </summary>
            public bool HideWhenBlocking;
            /// <summary>
            /// When set, the submesh is hidden unless the current movement type equals
            /// MovementVisibilityType.
            /// </summary>
            public bool ToggleForMovenentType;
            public ShipMovementType MovementVisibilityType;
        }

        public string GetModel()
        {
            var modelData = GetModelData();

            return modelData.Model;
        }

        public ShipUpgradeType GetUpgradeTypeForSubMesh(Renderer subMesh)
        {
            var subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(subMesh);

            if (subMeshSettingsOverride == null)
            {
                return ShipUpgradeType.None;
            }

            return subMeshSettingsOverride.UpgradeType;
        }

        public Material GetMaterialOverrideForSubMesh(Renderer subMesh)
        {
            var subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(subMesh);

            return subMeshSettingsOverride == null ? null : subMeshSettingsOverride.MaterialOverride;
        }

        public List<TextureOverrideSettings> GetTextureOverrideSettingsForSubMesh(Renderer subMesh)
        {
            var subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(subMesh);

            return subMeshSettingsOverride == null ? null : subMeshSettingsOverride.OverrideTextures;
        }

        /// <summary>
        /// Throws on a null renderer. Returns null unless some MeshName equals the renderer name
        /// exactly, including case and any "(Clone)" suffix; the first match wins.
        /// </summary>
        public SubMeshSettings GetSubMeshSettingsOverrideForSubMesh(Renderer subMesh)
        {
            if (subMesh == null)
            {
                throw (new ArgumentNullException("subMesh"));
            }

            var modelData = GetModelData();

            for (int i = 0; i < modelData.SubMeshes.Count; i++)
            {
                if (modelData.SubMeshes[i].MeshName == subMesh.name)
                {
                    return (modelData.SubMeshes[i]);
                }
            }

            return null;
        }

        /// <summary>
        /// At runtime each skinned renderer's current instance is destroyed before the override is
        /// assigned, while MeshRenderers are only reassigned; edit mode writes sharedMaterial.
        /// </summary>
        public void SetOverrideMaterialsForMesh(GameObject model)
        {
            if (model == null)
            {
                throw (new ArgumentNullException("model"));
            }

            var skinnedMeshRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialOverrideForSubMesh(skinnedMeshRenderers[i]);

                if (materialOverride)
                {
                    if (!Application.isEditor || Application.isPlaying)
                    {
                        ResourceManager.DestroyMaterialImmediate(skinnedMeshRenderers[i].material, false);
                        skinnedMeshRenderers[i].material = materialOverride;
                    }
                    else
                    {
                        skinnedMeshRenderers[i].sharedMaterial = materialOverride;
                    }
                    MaterialCache.Invalidate(skinnedMeshRenderers[i]);
                }
            }

            var meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
            for (var i = 0; i < meshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialOverrideForSubMesh(meshRenderers[i]);

                if (materialOverride)
                {
                    if (!Application.isEditor || Application.isPlaying)
                    {
                        meshRenderers[i].material = materialOverride;
                    }
                    else
                    {
                        meshRenderers[i].sharedMaterial = materialOverride;
                    }
                    MaterialCache.Invalidate(meshRenderers[i]);
                }
            }
        }

        /// <summary>
        /// Edits each renderer's instance materials in place. A texture is set only when the
        /// material both has the named property and carries the matching _ReplaceableID.
        /// </summary>
        public void SetOverrideTexturesForMaterials(GameObject model)
        {
            if (model == null)
            {
                throw (new ArgumentNullException("model"));
            }

            var renderers = model.GetComponentsInChildren<Renderer>();
            foreach (var renderer in renderers)
            {
                var overrideTextures = GetTextureOverrideSettingsForSubMesh(renderer);
                if(overrideTextures != null)
                {
                    for(var i = 0; i < overrideTextures.Count; ++i)
                    {
                        var textureOverride = overrideTextures[i];
                        for(var j = 0; j < renderer.materials.Length; ++j)
                        {
                            var mat = renderer.materials[j];
                            // For None the name is empty, and IsShaderPropertyTagged returns
                            // false, so nothing is set.
                            var shaderPropName = ReplaceableShaderProperty.GetShaderPropertyName(textureOverride.ShaderProperty);
                            if (mat.HasProperty(shaderPropName) && ReplaceableShaderProperty.IsShaderPropertyTagged(mat, textureOverride.ShaderProperty))
                            {
                                mat.SetTexture(shaderPropName, textureOverride.OverrideTexture);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Within each renderer, a material is replaced only if its name starts with some entry's
        /// base file name, that entry's NewMaterial is non-empty and the load succeeds; all other
        /// materials stay.
        /// </summary>
        public void SetCustomMaterialForType(GameObject model, List<SwappedMaterial> buffer, ShipUpgradeType upgradeType, ShipUpgradeMaterialData[] materialData)
        {
            if (model == null)
            {
                throw (new ArgumentNullException("model"));
            }

            Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                var overrideTextures = GetTextureOverrideSettingsForSubMesh(r);
                Material[] materialsArray = r.materials;
                bool changeMat = false;
                for (int counter = 0; counter < materialsArray.Length; ++counter)
                {
                    Material mat = materialsArray[counter];
                    // The first matching entry in materialData wins; materialData must be
                    // non-null.
                    ShipUpgradeMaterialData upgradeMaterial = GetUpgradeMaterial(materialData, mat);
                    if (upgradeMaterial != null && !String.IsNullOrEmpty(upgradeMaterial.NewMaterial))
                    {
                        Material newMat = ResourceManager.LoadAsset(upgradeMaterial.NewMaterial, AssetBundleHint.Ships) as Material;
                        if (newMat)
                        {
                            //including the material instance id in the name mitigates name collisions
                            int parenIndex = newMat.name.IndexOf('(');
                            // Example: a loaded "Hull (Instance)" replacing a material with
                            // instance id 1234 becomes "Hull 1234 (Instance)", and a name without
                            // "(" becomes "Name 1234". The base name stays at the front, so later
                            // prefix lookups still match.
                            if (parenIndex >= 0)
                            {
                                newMat.name = newMat.name.Substring(0, parenIndex) + mat.GetInstanceID().ToString() + " " + newMat.name.Substring(parenIndex);
                            }
                            else
                            {
                                newMat.name = newMat.name + " " + mat.GetInstanceID().ToString();
                            }

                            if (buffer != null)
                            {
                                // buffer is optional; when given, it gets one entry per swap with
                                // the old material first.
                                buffer.Add(new SwappedMaterial(mat, newMat));
                            }

                            materialsArray[counter] = newMat;
                            changeMat = true;

                            // This submesh's texture overrides go onto the newly loaded material,
                            // using the same tag check as SetOverrideTexturesForMaterials.
                            if(overrideTextures != null)
                            {
                                for(var i = 0; i < overrideTextures.Count; ++i)
                                {
                                    var textureOverride = overrideTextures[i];
                                    var shaderPropName = ReplaceableShaderProperty.GetShaderPropertyName(textureOverride.ShaderProperty);
                                    if (newMat.HasProperty(shaderPropName) && ReplaceableShaderProperty.IsShaderPropertyTagged(newMat, textureOverride.ShaderProperty))
                                    {
                                        newMat.SetTexture(shaderPropName, textureOverride.OverrideTexture);
                                    }
                                }
                            }
                        }
                    }
                }

                // The edited array is written back only if something changed, because modifying
                // materialsArray alone does not alter the renderer.
                if (changeMat)
                {
                    r.materials = materialsArray;
                    MaterialCache.Invalidate(r);
                }
            }
        }

        /// <summary>
        /// Only ever disables: renderers and bones are never re-enabled here, so a later call
        /// cannot restore what an earlier one hid.
        /// </summary>
        public void ToggleMeshVisibility(GameObject model, bool isBlocking, ShipMovementType movementType)
        {
            if (model == null)
            {
                throw (new ArgumentNullException("model"));
            }

            Renderer[] renderers = model.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                var subMeshSettings = GetSubMeshSettingsOverrideForSubMesh(r);
                if (subMeshSettings != null)
                {
                    if (isBlocking && subMeshSettings.HideWhenBlocking == true)
                    {
                        r.enabled = false;
                    }
                    else if (subMeshSettings.ToggleForMovenentType == true && subMeshSettings.MovementVisibilityType != movementType)
                    {
                        r.enabled = false;
                    }

                    // Also true for renderers that were already disabled before this call, so
                    // their bones are deactivated as well.
                    if (r.enabled == false)
                    {
                        for (int i = 0; i < subMeshSettings.AssociatedBones.Count; ++i)
                        {
                            // Bones are looked up by name under the whole model; names that are
                            // not found are skipped.
                            var child = GameUtilities.FindChild(model.transform, subMeshSettings.AssociatedBones[i]);
                            if (child != null)
                            {
                                child.gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }

        private FBXModelData GetModelData()
        {
            FBXModelData modelData = ModelData;

            if (string.IsNullOrEmpty(modelData.Model))
            {
                if (UIDebug.Instance)
                {
                }
            }

            return modelData;
        }

        private void ValidateModelData(FBXModelData modelData)
        {
        }

        /// <summary>
        /// Example: BaseMaterial "Materials/Hull.mat" gives "Hull", which case-insensitively
        /// matches "Hull", "Hull (Instance)" and also "HullTrim"; the first entry in array order
        /// wins.
        /// </summary>
        private ShipUpgradeMaterialData GetUpgradeMaterial(ShipUpgradeMaterialData[] materialData, Material mat)
        {
            for (int i = 0; i < materialData.Length; ++i)
            {
                var fileName = Path.GetFileNameWithoutExtension(materialData[i].BaseMaterial);
                if (mat.name.StartsWith(fileName, StringComparison.OrdinalIgnoreCase))
                {
                    return materialData[i];
                }
            }

            return null;
        }
    }
}
