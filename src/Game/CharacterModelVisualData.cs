/*
 * Holds per-asset settings for a character model: which model name to use for each gender and
 * detail level, plus per-submesh settings for material overrides, state-dependent materials, VFX
 * tags, hiding and layer changes. Every query first resolves one FBXModelData through
 * GetModelData. It prefers a female override when the gender is Female and that override names a
 * model. It falls back from low-poly to full detail when the chosen low-poly entry has no model.
 * Submesh lookups compare a renderer's name with each SubMeshSettings.MeshName after stripping the
 * male and female prefixes and "(Clone)", and retry without " XP" if that fails. The Set, Hide and
 * layer methods walk a spawned model's renderers and apply whatever settings that lookup returns.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    [CreateAssetMenu]
    public class CharacterModelVisualData : ScriptableObject
    {
        /// <summary>
        /// Default full-detail entry; GetGenderNeutralModel reads it directly, and GetModelData
        /// uses it whenever no female override or low-poly entry applies.
        /// </summary>
        public FBXModelData ModelData = new FBXModelData();
        /// <summary>
        /// Used in place of ModelData for Female only when its Model is non-empty (see
        /// HasValidFemaleOverrideModel).
        /// </summary>
        [Space(10)]
        public FBXModelData FemaleOverrideModelData = new FBXModelData();
        /// <summary>
        /// Chosen when useLowPoly is true; if its Model is empty, GetModelData recurses with
        /// useLowPoly false, so full-detail data answers instead.
        /// </summary>
        public FBXModelData LowPolyModelData = new FBXModelData();
        /// <summary>
        /// Chosen for Female with useLowPoly only when its own Model is non-empty; otherwise the
        /// low-poly default is considered next.
        /// </summary>
        public FBXModelData LowPolyFemaleOverrideModelData = new FBXModelData();
        [Space(10)]
        public CharacterModelVisualData PartialModelVisualData;

        [Space(10)]
        public bool HidesHair;
        public bool HidesFacialHair;
        public bool PartialHair;
        public bool MoveEars;

        public float OverrideScale;

        [Space(10)]
        public List<CharacterSubMeshType> HidesSubMeshTypes;

        [Space(10)]
        public Texture CharacterCreationThumbnail;

        public VisualEffectModifiersGameDataReference VFXModifiers;

        /// <summary>
        /// Both prefixes are stripped from renderer names and configured mesh names before
        /// comparing, so "M_HUM_Boots" and "F_HUM_Boots" both reduce to "Boots" and match the same
        /// settings entry.
        /// </summary>
        private const string DefaultMaleModelPrefix = "M_HUM_";
        private const string DefaultFemaleModelPrefix = "F_HUM_";

        /// <summary>
        /// Skips gender and low-poly resolution entirely, so it returns the full-detail default
        /// even when that is empty.
        /// </summary>
        public string GetGenderNeutralModel()
        {
            return ModelData.Model;
        }

        /// <summary>
        /// This and the next three getters resolve the entry through GetModelData and return one
        /// field of it.
        /// </summary>
        public string GetModel(Gender gender, bool useLowPoly)
        {
            var modelData = GetModelData(gender, useLowPoly);

            return modelData.Model;
        }

        public string GetOriginalModelName(Gender gender, bool useLowPoly)
        {
            var modelData = GetModelData(gender, useLowPoly);

            return modelData.OriginalModelName;
        }

        public string GetOriginalModelPath(Gender gender, bool useLowPoly)
        {
            var modelData = GetModelData(gender, useLowPoly);

            return modelData.OriginalModelPath;
        }

        public string GetModelSuffix(Gender gender, bool useLowPoly)
        {
            var modelData = GetModelData(gender, useLowPoly);

            return modelData.ModelSuffix;
        }

        /// <summary>
        /// A submesh with no matching settings entry reports CharacterSubMeshType.None rather than
        /// null.
        /// </summary>
        public CharacterSubMeshType GetSubMeshTypeForSubMesh(Gender gender, SkinnedMeshRenderer subMesh, bool useLowPoly)
        {
            var subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(gender, subMesh, useLowPoly);

            if (subMeshSettingsOverride == null)
            {
                return CharacterSubMeshType.None;
            }

            return subMeshSettingsOverride.SubMeshType;
        }

        /// <summary>
        /// Returns null both when no entry matches and when the matched entry has no
        /// MaterialOverride; callers treat both as nothing to apply.
        /// </summary>
        public Material GetMaterialOverrideForSubMesh(Gender gender, Renderer subMesh, bool useLowPoly)
        {
            var subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(gender, subMesh, useLowPoly);

            return subMeshSettingsOverride == null ? null : subMeshSettingsOverride.MaterialOverride;
        }

        /// <summary>
        /// Scans the matched entry's OVSMaterials in list order and returns the first material
        /// whose StateName resolves to stateName; null if the entry, its list or a match is
        /// missing.
        /// </summary>
        public Material GetMaterialStateForSubMesh(Gender gender, Renderer subMesh, VisualStateNameGameData stateName, bool useLowPoly)
        {
            SubMeshSettings subMeshSettingsOverride = GetSubMeshSettingsOverrideForSubMesh(gender, subMesh, useLowPoly);

            if (subMeshSettingsOverride != null && subMeshSettingsOverride.OVSMaterials != null)
            {
                for (int i = 0; i < subMeshSettingsOverride.OVSMaterials.Count; i++)
                {
                    if (subMeshSettingsOverride.OVSMaterials[i].StateName.Data == stateName)
                    {
                        return subMeshSettingsOverride.OVSMaterials[i].MaterialOverride;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Matching is case-insensitive and order-dependent: the first SubMeshes entry whose
        /// prefix-stripped name equals the cleaned renderer name wins.
        /// </summary>
        public SubMeshSettings GetSubMeshSettingsOverrideForSubMesh(Gender gender, Renderer subMesh, bool useLowPoly)
        {
            var modelData = GetModelData(gender, useLowPoly);
            // Example: a renderer named "M_HUM_Boots XP(Clone)" becomes "Boots XP" after this line
            // and the Replace below. If no entry reduces to "Boots XP", the second pass retries
            // with "Boots".
            var subMeshName = GetMeshNameWithoutPrefix(subMesh.name);
            // Unity appends "(Clone)" to instantiated objects; removing it lets spawned renderers
            // match names stored in the asset.
            subMeshName = subMeshName.Replace("(Clone)", string.Empty);

            for (int i = 0; i < modelData.SubMeshes.Count; i++)
            {
                if (GetMeshNameWithoutPrefix(modelData.SubMeshes[i].MeshName).Equals(subMeshName, StringComparison.OrdinalIgnoreCase))
                {
                    return (modelData.SubMeshes[i]);
                }
            }

            // The second pass runs only for names containing " XP"; every occurrence is removed,
            // and then the same case-insensitive scan is repeated.
            if (subMeshName.Contains(" XP"))
            {
                subMeshName = subMeshName.Replace(" XP", string.Empty);

                for (int i = 0; i < modelData.SubMeshes.Count; i++)
                {
                    if (GetMeshNameWithoutPrefix(modelData.SubMeshes[i].MeshName).Equals(subMeshName, StringComparison.OrdinalIgnoreCase))
                    {
                        return (modelData.SubMeshes[i]);
                    }
                }
            }

            // Null here is what the material getters, HideMeshes and SetOverrideLayers test for.
            return null;
        }

        /// <summary>
        /// Always resolves with Gender.Neuter, so female override data is never consulted here;
        /// only renderers whose entry has a MaterialOverride are touched.
        /// </summary>
        public void SetOverrideMaterialsForMesh(GameObject model, bool useLowPoly)
        {
            var skinnedMeshRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialOverrideForSubMesh(Gender.Neuter, skinnedMeshRenderers[i], useLowPoly);

                if (materialOverride)
                {
                    // True in a built player or in editor play mode, where the renderer's instance
                    // material is replaced. In edit mode only sharedMaterial is assigned, which
                    // avoids the instance that reading .material would create.
                    if (!Application.isEditor || Application.isPlaying)
                    {
                        // The current instance is handed to ResourceManager.DestroyMaterial before
                        // the override is assigned.
                        ResourceManager.DestroyMaterial(skinnedMeshRenderers[i].material);
                        skinnedMeshRenderers[i].material = materialOverride;
                    }
                    else
                    {
                        skinnedMeshRenderers[i].sharedMaterial = materialOverride;
                    }
                    // Clears cached material data for this renderer after the swap.
                    MaterialCache.Invalidate(skinnedMeshRenderers[i]);
                }
            }

            // MeshRenderers follow the same runtime and edit-mode split, but no material is
            // destroyed before assignment.
            var meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
            for (var i = 0; i < meshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialOverrideForSubMesh(Gender.Neuter, meshRenderers[i], useLowPoly);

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

        //returns true if any material was changed.
        public bool SetOVSMaterialsForMesh(GameObject model, VisualStateNameGameData stateName, bool useLowPoly)
        {
            // A null model yields false. Otherwise the method mirrors SetOverrideMaterialsForMesh,
            // using each renderer's state material for stateName under Gender.Neuter resolution.
            if (model == null)
            {
                return false;
            }

            bool hadStateMaterials = false;

            // True in a built player or in editor play mode; false only in edit mode, where
            // sharedMaterial is assigned instead.
            bool isEditorInAwake = !Application.isEditor || Application.isPlaying;

            var skinnedMeshRenderers = model.GetComponentsInChildren<SkinnedMeshRenderer>();
            for (var i = 0; i < skinnedMeshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialStateForSubMesh(Gender.Neuter, skinnedMeshRenderers[i], stateName, useLowPoly);

                if (materialOverride)
                {
                    if (isEditorInAwake)
                    {
                        // For skinned renderers the current instance goes to
                        // ResourceManager.DestroyMaterialImmediate before the state material is
                        // assigned.
                        ResourceManager.DestroyMaterialImmediate(skinnedMeshRenderers[i].material, false);
                        skinnedMeshRenderers[i].material = materialOverride;
                    }
                    else
                    {
                        skinnedMeshRenderers[i].sharedMaterial = materialOverride;
                    }

                    MaterialCache.Invalidate(skinnedMeshRenderers[i]);
                    // Set for any renderer that received a state material, even if it equals the
                    // one already assigned.
                    hadStateMaterials = true;
                }
            }
            var meshRenderers = model.GetComponentsInChildren<MeshRenderer>();
            for (var i = 0; i < meshRenderers.Length; i++)
            {
                var materialOverride = GetMaterialStateForSubMesh(Gender.Neuter, meshRenderers[i], stateName, useLowPoly);

                if (materialOverride)
                {
                    if (isEditorInAwake)
                    {
                        meshRenderers[i].material = materialOverride;
                    }
                    else
                    {
                        meshRenderers[i].sharedMaterial = materialOverride;
                    }

                    MaterialCache.Invalidate(meshRenderers[i]);
                    hadStateMaterials = true;
                }
            }

            return hadStateMaterials;
        }

        /// <summary>
        /// Maps each VFX tag to the configured MeshName, unstripped. Each non-None tag must appear
        /// on at most one submesh, since Dictionary.Add throws on a duplicate key.
        /// </summary>
        public Dictionary<EffectMeshType, string> GetVFXSubMeshes(Gender gender, bool useLowPoly)
        {
            Dictionary<EffectMeshType, string> vfxSubMeshes = DictionaryHelper.CreateWithEnumKey<EffectMeshType, string>();

            var modelData = GetModelData(gender, useLowPoly);
            for (var i = 0; i < modelData.SubMeshes.Count; i++)
            {
                var subMeshSettings = modelData.SubMeshes[i];

                if (subMeshSettings.VFXMeshTag != EffectMeshType.None)
                {
                    vfxSubMeshes.Add(subMeshSettings.VFXMeshTag, subMeshSettings.MeshName);
                }
            }

            return vfxSubMeshes;
        }

        /// <summary>
        /// Acts only on entries marked Hidden; renderers with no entry or with Hidden false are
        /// left as they are and never re-enabled.
        /// </summary>
        public void HideMeshes(GameObject owner, GameObject model, Gender gender, bool useLowPoly)
        {
            // GetOrAddComponent ensures owner has an AlphaControl, so hiding normally goes through
            // HideMesh; the renderer.enabled branch runs only if the returned component evaluates
            // false.
            var alphaControl = owner.GetOrAddComponent<AlphaControl>();
            var renderers = model.GetComponentsInChildren<Renderer>();

            foreach (var renderer in renderers)
            {
                var subMeshSettings = GetSubMeshSettingsOverrideForSubMesh(gender, renderer, useLowPoly);
                if (subMeshSettings != null)
                {
                    if (subMeshSettings.Hidden)
                    {
                        if (alphaControl)
                        {
                            alphaControl.HideMesh(renderer);
                        }
                        else
                        {
                            renderer.enabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs an error and skips any renderer without a settings entry. Emissive entries move
        /// their GameObject to the TransparentFX layer; others keep their layer.
        /// </summary>
        public void SetOverrideLayers(GameObject model, Gender gender, bool useLowPoly)
        {
            var renderers = model.GetComponentsInChildren<Renderer>();
            foreach (var subMesh in renderers)
            {
                var subMeshSettings = GetSubMeshSettingsOverrideForSubMesh(gender, subMesh, useLowPoly);
                if (subMeshSettings == null)
                {
                    Debug.LogError("No SubMeshSettings found on mesh: " + subMesh.name + " on GameObject: " + model.name);
                    continue;
                }

                if (subMeshSettings.IsEmissive)
                {
                    subMesh.gameObject.layer = LayerUtility.FindLayerValue("TransparentFX");
                }
            }
        }

        /// <summary>
        /// Example: Female, useLowPoly true, with both low-poly Models empty. The low-poly default
        /// is chosen, found empty, and the call recurses with useLowPoly false. That call picks
        /// FemaleOverrideModelData if its Model is set, else ModelData.
        /// </summary>
        private FBXModelData GetModelData(Gender gender, bool useLowPoly)
        {
            var modelData = useLowPoly ? LowPolyModelData : ModelData;

            if (gender == Gender.Female && HasValidFemaleOverrideModel(useLowPoly))
            {
                modelData = useLowPoly ? LowPolyFemaleOverrideModelData : FemaleOverrideModelData;
            }

            // Only the low-poly case falls back; an empty full-detail entry is returned unchanged,
            // and the recursive call cannot recurse again.
            if (string.IsNullOrEmpty(modelData.Model))
            {
                if (UIDebug.Instance)
                {
                }

                if (useLowPoly == true)
                {
                    return GetModelData(gender, false);
                }
            }

            return modelData;
        }

        /// <summary>
        /// Checks only the override that matches the requested detail level.
        /// </summary>
        private bool HasValidFemaleOverrideModel(bool useLowPoly)
        {
            {
                if (useLowPoly == true)
                {
                    return !string.IsNullOrEmpty(LowPolyFemaleOverrideModelData.Model);
                }

                return !string.IsNullOrEmpty(FemaleOverrideModelData.Model);
            }
        }

        /// <summary>
        /// Replace removes every occurrence of each prefix, not just a leading one.
        /// </summary>
        private string GetMeshNameWithoutPrefix(string meshName)
        {
            return (meshName.Replace(DefaultMaleModelPrefix, string.Empty).Replace(DefaultFemaleModelPrefix, string.Empty));
        }

        private void ValidateModelData(FBXModelData modelData)
        {
        }

        /// <summary>
        /// One entry of a submesh's OVSMaterials list, pairing a visual state with the material
        /// used in that state.
        /// </summary>
        [Serializable]
        public class MaterialState
        {
            public VisualStateNameGameDataReference StateName;
            public Material MaterialOverride;
        }

        /// <summary>
        /// This file reads only Model, SubMeshes, OriginalModelPath, OriginalModelName and
        /// ModelSuffix.
        /// </summary>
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

            [HideInInspector]
            public string ModelSuffix;

            [HideInInspector]
            public string ModelBaseFolder;
        }

        /// <summary>
        /// MeshName is compared after prefix stripping and case-insensitively.
        /// </summary>
        [Serializable]
        public class SubMeshSettings
        {
            [HideInInspector]
            public string MeshName;
            public Material MaterialOverride;
            public List<MaterialState> OVSMaterials;
            public CharacterSubMeshType SubMeshType;
            public List<Subrace> SpecificToSubRaces;
            public EffectMeshType VFXMeshTag;
            public bool Hidden;
            public bool IsEmissive;

            /// <summary>
            /// Requires SpecificToSubRaces to be non-null; true only when the subrace is listed, so
            /// an empty list matches nothing.
            /// </summary>
            public bool IsMeshValidForSubrace(Subrace subrace)
            {
                return SpecificToSubRaces.Contains(subrace);
            }
        }
    }
}
