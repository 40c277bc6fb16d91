/*
 * Builds a character's visible model under a child object named ModelVisuals and keeps it in
 * Model. Preactivate calls Generate, which rebuilds that child from ModelVisualData: it loads the
 * gender-neutral model, hides meshes, applies override materials, adds transparent copies of hair
 * renderers and sets layers. Generate then applies scale, collects VFX sub-meshes, ensures an
 * Animator and may swap in HD textures. In the editor, OnyxValidate marks the object for
 * regeneration. SetVisualStateMaterials later swaps materials on the built Model, and both paths
 * can fire a callback afterwards.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    [System.Serializable]
    [ExecuteInEditMode]
    public class GenericAppearance : BaseAppearance
    {
        public static readonly System.Guid TypeID = new System.Guid("6029c6c3-fe32-4c56-bc95-3a8a352927d8");
        public const int SaveVersion = 1;
        [System.NonSerialized]
        private int m_loadVersion = 0;

        public delegate void OnGenerate();
        /// <summary>
        /// CreateMeshObject and DestroyAppearance both find the generated child by this name, so
        /// renaming it here changes what gets replaced or removed.
        /// </summary>
        public const string ModelTransformName = "ModelVisuals";

        public CharacterModelVisualData ModelVisualData;
        /// <summary>
        /// Generate passes this as a non-null bool?, so it is always applied to skinned renderers
        /// built from Generate.
        /// </summary>
        public bool UpdateMeshWhenOffscreen = false;
        /// <summary>
        /// Combined with m_extraScaleMultiplier in RefreshScale; e.g. 1.2 and 0.5 give a uniform
        /// scale of 0.6.
        /// </summary>
        public float ScaleMultiplier = 1;

        /// <summary>
        /// Invoked at the end of Generate, and after SetVisualStateMaterials only when the material
        /// change was valid; a null value means no call.
        /// </summary>
        public OnGenerate OnPostGenerate;
        public OnGenerate OnPostChangeMaterials;

        /// <summary>
        /// HD textures are also loaded for paperdoll objects whatever this flag says.
        /// </summary>
        public bool UseHDTextures = false;

        /// <summary>
        /// Lets the artist force an update of the character in the editor. Use this if something is weird with the character
        /// and it no longer looks right. This will 'lock' the character down and save it from regenerating every frame, annoying
        /// the artist to death. Once they set this bool, it will regenerate it once, and release the lock and uncheck the box.
        /// </summary>
        public bool RegenerateAppearance;

        [HideInInspector]
        public int layer = -1;



        [System.Serializable]
        private class PersistentData
        {
        }

        public GenericAppearance()
        {
        }

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1: LoadVersion1(reader); break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GenericAppearance.");
            }
        }


        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int elementSize = PersistentUtils.ReadInt(reader);
            base.Load(reader, elementSize);
        }

        public GameObject Model { get; private set; } // The visual data for the character, the mesh, skeleton whatever

        protected override void OnyxValidate()
        {
            base.OnyxValidate();

            // && binds tighter than ||, so this reads as (not playing and in a valid scene) or
            // RegenerateAppearance; clearing the flag here makes the checkbox act only once.
            if (!Application.isPlaying && this.gameObject.scene.IsValid() || RegenerateAppearance)
            {
                m_shouldRegenerate = true;
                RegenerateAppearance = false;
            }
        }

        protected override void Preactivate()
        {
            base.Preactivate();
            // Every Preactivate rebuilds the whole model.
            Generate();
        }

        private static GameObject CreateMeshObject(Transform parent)
        {
            GameObject retVal = null;
            // An existing ModelVisuals child is destroyed immediately, so a rebuild replaces it
            // instead of stacking copies; after that modelTransform is always null, so a new
            // object is always created.
            Transform modelTransform = parent.Find(ModelTransformName);
            if (modelTransform != null)
            {
                ResourceManager.DestroyGameObjectImmediate(modelTransform.gameObject);
                modelTransform = null;
            }

            if (modelTransform == null)
            {
                retVal = ResourceManager.CreateEmptyGameObject(ModelTransformName);
                // DontSave keeps the generated child from being written into the scene.
                retVal.hideFlags = HideFlags.DontSave;
                modelTransform = retVal.transform;
                retVal.transform.parent = parent;
                retVal.transform.localPosition = Vector3.zero;
                retVal.transform.localRotation = Quaternion.identity;
                retVal.transform.localScale = Vector3.one;
            }
            retVal = modelTransform.gameObject;

            // InitializeModel overwrites this layer with its own layer argument right after the
            // call returns.
            retVal.layer = LayerUtility.FindLayerValue("Dynamics");

            return retVal;
        }

        public static GameObject InitializeModel(GameObject character, CharacterModelVisualData modelVisualData, int layer, bool? updateWhenOffscreen)
        {
            bool isPaperDoll = Paperdoll.IsObjectPaperdoll(character);

            // We create an empty GameObject as a child named "ModelVisuals" to attach the meshes to.
            GameObject meshAttachment = CreateMeshObject(character.transform);
            meshAttachment.layer = layer;

            // Only the gender-neutral model is used, matching the Neuter gender passed to the
            // later calls.
            string model = modelVisualData.GetGenderNeutralModel();

            // The as cast gives null when the asset is missing or is not a GameObject, which leads
            // to the warning branch and a null result.
            GameObject meshObject = ResourceManager.LoadAsset(model, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.LocalScene) as GameObject;
            if (meshObject)
            {
                meshObject.hideFlags = HideFlags.DontSave;
                meshObject.transform.parent = meshAttachment.transform;
                meshObject.transform.localPosition = Vector3.zero;
                meshObject.transform.localRotation = Quaternion.identity;
                meshObject.transform.localScale = Vector3.one;

                modelVisualData.HideMeshes(character, meshAttachment, GameData.Gender.Neuter, isPaperDoll);
                modelVisualData.SetOverrideMaterialsForMesh(meshObject, isPaperDoll);                    // order dependent - hidemesh changes will get stomped

                SkinnedMeshRenderer[] meshes = meshObject.GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int i = 0; i < meshes.Length; i++)
                {
                    // A null argument leaves each renderer's offscreen setting as it is in the
                    // asset.
                    if (updateWhenOffscreen != null)
                    {
                        meshes[i].updateWhenOffscreen = updateWhenOffscreen.Value;
                    }
                    meshes[i].skinnedMotionVectors = false;
                    meshes[i].motionVectorGenerationMode = MotionVectorGenerationMode.ForceNoMotion;


                    Material material = meshes[i].sharedMaterial;

                    // The copy is created as a child of the original renderer's object and gets a
                    // new Material cloned from the shared one, so the original keeps its opaque
                    // hair material; the renderer array was gathered before this loop, so the new
                    // copies are never visited again here.
                    if (material != null && material.shader != null && material.shader.name == "Game/Hair")
                    {
                        SkinnedMeshRenderer meshCopy = UnityEngine.Object.Instantiate<SkinnedMeshRenderer>(meshes[i], meshes[i].gameObject.transform);
                        meshCopy.gameObject.name += " XP";

                        Material m = new Material(material);
                        m.shader = ResourceManager.LoadShader("Game/Internal/HairTransparent");
                        meshCopy.material = m;
                        MaterialCache.Invalidate(meshCopy);
                    }
                }

                // Static MeshRenderers get the same hair treatment; the SkinnedMeshRenderer copies
                // made above are not MeshRenderers, so they are not duplicated a second time.
                MeshRenderer[] meshRenderers = meshObject.GetComponentsInChildren<MeshRenderer>();
                for (int i = 0; i < meshRenderers.Length; i++)
                {
                    Material material = meshRenderers[i].sharedMaterial;

                    if (material != null && material.shader != null && material.shader.name == "Game/Hair")
                    {
                        MeshRenderer meshCopy = UnityEngine.Object.Instantiate<MeshRenderer>(meshRenderers[i], meshRenderers[i].gameObject.transform);
                        meshCopy.gameObject.name += " XP";

                        Material m = new Material(material);
                        m.shader = ResourceManager.LoadShader("Game/Internal/HairTransparent");
                        meshCopy.material = m;
                        MaterialCache.Invalidate(meshCopy);
                    }
                }

                LayerUtility.SetLayerRecursiveIfDefault(meshObject, layer);
                // Override layers are set after the recursive layer pass, so their values are the
                // ones that remain.
                modelVisualData.SetOverrideLayers(meshObject, GameData.Gender.Neuter, isPaperDoll);

                return meshObject;
            }
            else
            {
                // Generate stores this null in Model and skips RefreshScale.
                UIDebug.LogOnceOnlyWarning("Failed to load model '" + model + "' for GameObject '" + character.name + "'.", character, UIDebug.Department.Art, 10.0f);
                return null;
            }
        }

        protected override void Generate()
        {
            base.Generate();
            // Scale is reset before building; when the model fails to load, RefreshScale is not
            // called and the object stays at scale one.
            this.gameObject.transform.localScale = Vector3.one;

            if (ModelVisualData != null)
            {
                Model = InitializeModel(gameObject, ModelVisualData, GetDefaultLayer(), UpdateMeshWhenOffscreen);
                if (Model != null)
                {
                    RefreshScale();
                }

                bool isPaperdoll = Paperdoll.IsObjectPaperdoll(gameObject);

                m_vfxMeshes = ModelVisualData.GetVFXSubMeshes(GameData.Gender.Neuter, isPaperdoll);
            }

            // When no Animator exists, a hidden, unsaved one is added, with its culling mode taken
            // from AnimationPlayer.s_cullUpdateTransforms.
            var animator = GetComponent<Animator>();
            if (animator == null)
            {
                animator = ResourceManager.AddComponent<Animator>(gameObject);
                animator.hideFlags = HideFlags.DontSave;
                animator.cullingMode = AnimationPlayer.s_cullUpdateTransforms ? AnimatorCullingMode.CullUpdateTransforms : AnimatorCullingMode.AlwaysAnimate;
            }

            if (animator)
            {
                // The mode passes through AlwaysAnimate and is then set back, so the final setting
                // is the one read here.
                var culling = animator.cullingMode;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
                animator.cullingMode = culling;
            }

            bool loadHD = Paperdoll.IsObjectPaperdoll(gameObject) || UseHDTextures;
            if (loadHD)
            {
                // The HD texture routine is handed to CoroutineUtils.ExecuteAll rather than
                // started as a coroutine on this object.
                var routine = ReplaceTexturesWithHDTexturesRoutine(gameObject, true);
                CoroutineUtils.ExecuteAll(routine);
            }

            if (OnPostGenerate != null)
            {
                OnPostGenerate();
            }
        }

        public override void DestroyAppearance()
        {
            // Removes the generated child but leaves the Model property pointing at the destroyed
            // object.
            Transform modelVisuals = gameObject.transform.Find(ModelTransformName);
            if (modelVisuals != null)
            {
                ResourceManager.DestroyGameObjectImmediate(modelVisuals.gameObject);
            }
        }

        public void SetVisualStateMaterials(GameData.VisualStateNameGameData stateName)
        {
            if (ModelVisualData != null)
            {
                bool isPaperdoll = Paperdoll.IsObjectPaperdoll(this.gameObject);
                // Model may be null if Generate has not run or the load failed;
                // OnPostChangeMaterials fires only when this call reports a valid change.
                bool changeValid = ModelVisualData.SetOVSMaterialsForMesh(Model, stateName, isPaperdoll);

                if (changeValid && OnPostChangeMaterials != null)
                {
                    OnPostChangeMaterials();
                }
            }
        }

        protected override void RefreshScale()
        {
            // Overwrites the scale Generate reset to one; with both multipliers at 1 the scale
            // stays (1,1,1).
            gameObject.transform.localScale = Vector3.one * ScaleMultiplier * m_extraScaleMultiplier;
        }
    }
}
