/*
 * Keeps a character's appearance state on an Onyx behaviour: an extra scale multiplier that is
 * saved, a regenerate request flag, and a map of effect mesh names. Save/SaveJson write the
 * multiplier and Load reads it back; Load accepts only version 1 and registers the object with
 * SaveLoadManager before reading. OnyxUpdate and OnyxLateUpdate call Regenerate while
 * m_shouldRegenerate is set, and the base Generate clears it, so an override that skips
 * base.Generate keeps the request set. A static coroutine swaps renderer textures for HD versions
 * found under ResourceManager's HD paths, waiting a frame after each load attempt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [Serializable]
    public class BaseAppearance : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID; changing it changes what every instance reports to the
        /// persistence interfaces.
        /// </summary>
        public static readonly System.Guid TypeID = new Guid("8bb57bd8-632c-4085-81d5-2c1c10aac56c");
        /// <summary>
        /// Returned by GetSaveVersion; Load handles only case 1, so raising this needs a matching
        /// case and a new LoadVersion method.
        /// </summary>
        public const int SaveVersion = 1;

        //
        // Members
        //

        [System.NonSerialized]
        private int m_loadVersion = 0;
        /// <summary>
        /// May stay null; GetVFXMeshName treats a null map and a missing key alike.
        /// </summary>
        protected Dictionary<GameData.EffectMeshType, string> m_vfxMeshes;

        // Appearance stuff
        protected bool m_hasAppearanceGenerated = false;
        /// <summary>
        /// Polled in both update phases; the base Generate resets it.
        /// </summary>
        protected bool m_shouldRegenerate = false;

        /// <summary>
        /// Backing store for m_extraScaleMultiplier, which starts at 1.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentBaseAppearance = new PersistentData();
        /// <summary>
        /// -1 means unset; GetDefaultLayer then falls back to the "Dynamics" layer.
        /// </summary>
        [HideInInspector]
        public int CharacterLayer = -1;


        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Reads and writes go through m_persistentBaseAppearance, so the runtime value is the same
        /// field that Save writes.
        /// </summary>
        protected float m_extraScaleMultiplier
        {
            get { return m_persistentBaseAppearance.m_extraScaleMultiplier; }
            set { m_persistentBaseAppearance.m_extraScaleMultiplier = value; }
        }

        //
        // Save / Load
        //

        public virtual void PreSave()
        {
        }

        public virtual void PostLoad()
        {
        }

        //------------------------------------------------------------------------

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes exactly one float; LoadVersion1 reads one float back, so the two must keep the
        /// same order and count.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            // Serialized Stuff

            // Last saved in version 1
            PersistentUtils.WriteFloat(writer, m_persistentBaseAppearance.m_extraScaleMultiplier);
        }

        /// <summary>
        /// The JSON form is written, but LoadJson reads nothing back from it.
        /// </summary>
        public virtual void SaveJson(StringBuilder sb)
        {
            // Serialized Stuff

            // Last saved in version 1
            PersistentUtils.WriteJsonFloat(sb, "m_extraScaleMultiplier", m_persistentBaseAppearance.m_extraScaleMultiplier);
        }

        //------------------------------------------------------------------------

        public virtual void Load(BinaryReader reader, int version)
        {
            // Registration happens before the version check, so an unknown version is registered
            // and then throws.
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, m_loadVersion);

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    // Any version other than 1, including 0 or a newer save, throws here instead
                    // of reading the stream.
                    throw new Exception("Invalid version number " + version + " passed into BaseAppearance.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Registers as version 1 without consuming jsonReader, so the multiplier keeps its
            // current value (1 on a fresh instance) and m_loadVersion is left unchanged.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        //------------------------------------------------------------------------

        private void LoadVersion1(BinaryReader reader)
        {
            // Last saved in version 1
            m_extraScaleMultiplier = PersistentUtils.ReadFloat(reader);
        }

        //------------------------------------------------------------------------

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            // Runs on every enable, not just the first.
            if (BigHeads.Enabled)
            {
                BigHeads.Apply(this.gameObject, null);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // A request set before Update generates here; one set later in the frame is picked up
            // in LateUpdate.
            if (m_shouldRegenerate)
            {
                Regenerate();
            }
        }

        protected override void OnyxLateUpdate()
        {
            base.OnyxLateUpdate();

            if (m_shouldRegenerate)
            {
                Regenerate();
            }
        }

        //------------------------------------------------------------------------

        public void Regenerate()
        {
            // Outside play mode this always generates; in play mode only after a first generation.
            // ForceRegenerate skips this check.
            if (m_hasAppearanceGenerated || !Application.isPlaying)
            {
                Generate();
            }
        }

        public void ForceRegenerate()
        {
            Generate();
        }

        protected virtual void Generate()
        {
            // Overrides should call this base so the flag is cleared and later Regenerate calls
            // are honoured.
            m_hasAppearanceGenerated = true;
            m_shouldRegenerate = false;
        }

        public virtual void DestroyAppearance()
        {
        }

        //-------------------------------------------------------------------------

        protected int GetDefaultLayer()
        {
            // Example: CharacterLayer left at -1 returns the "Dynamics" layer value; set to 8
            // returns 8.
            if (CharacterLayer == -1)
            {
                return LayerUtility.FindLayerValue("Dynamics");
            }

            return CharacterLayer;
        }

        public string GetVFXMeshName(GameData.EffectMeshType meshType)
        {
            string meshName = string.Empty;

            if (m_vfxMeshes != null)
            {
                // Found names return directly; a missing key falls through to the empty string.
                if (m_vfxMeshes.TryGetValue(meshType, out meshName))
                {
                    return meshName;
                }
            }
            return string.Empty;
        }

        //------------------------------------------------------------------------

        public void AddExtraScaleMultiplier(float scale)
        {
            // The multiplier compounds: 1 times 2 gives 2, then times 0.5 gives 1 again. A scale
            // of 0 leaves it at 0 for every later call.
            m_extraScaleMultiplier *= scale;
            RefreshScale();
        }

        public virtual float GetCharacterScale()
        {
            return m_extraScaleMultiplier;
        }

        //------------------------------------------------------------------------

        protected virtual void RefreshScale()
        {
            // Replaces the whole localScale with a uniform value, so any non-uniform scale set
            // elsewhere is lost.
            gameObject.transform.localScale = Vector3.one * GetCharacterScale();
        }

        /// <summary>
        /// Goes through all renderers of the game object and its children and replaces the textures of their materials
        /// with HD textures found in the HD texture paths. Materials that receive an HD texture are cloned before the
        /// texture is set, and the original material is destroyed.
        /// </summary>
        /// <param name="gameObject">the game object whose renderers are processed</param>
        /// <returns></returns>
        public static IEnumerator ReplaceTexturesWithHDTexturesRoutine(GameObject gameObject, bool createNewMaterials)
        {
            // Uses the default includeInactive=false, so renderers on inactive children are
            // skipped.
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
            if (renderers == null)
            {
                yield break;
            }

            for (int rendererIndex = 0; rendererIndex < renderers.Length; ++rendererIndex)
            {
                if (renderers[rendererIndex] == null)
                {
                    continue;
                }

                Material[] materials = null;

                // In edit mode sharedMaterials avoids instancing; in play mode .materials gives
                // this renderer its own copies.
                if (Application.isEditor && !Application.isPlaying)
                {
                    materials = renderers[rendererIndex].sharedMaterials;
                }
                else
                {
                    materials = renderers[rendererIndex].materials;
                }

                for (int materialIndex = 0; materialIndex < materials.Length; ++materialIndex)
                {
                    Material m = materials[materialIndex];
                    for (int textureIndex = 0; textureIndex < s_textureNames.Length; ++textureIndex)
                    {
                        string textureName = s_textureNames[textureIndex];
                        // Only texture slots that the material's shader defines are examined.
                        if (m.HasProperty(textureName))
                        {
                            Texture texture = null;
                            Texture hdTexture = null;
                            texture = m.GetTexture(textureName);
                            if (texture)
                            {
                                string originalTextureName = GameUtilities.RemoveClone(texture.name);
                                // Textures already named _hd, or starting with "fx_", are left as
                                // they are; continue moves on to the next slot name.
                                if (originalTextureName.EndsWith("_hd", StringComparison.OrdinalIgnoreCase) || originalTextureName.StartsWith("fx_"))
                                {
                                    continue;
                                }

                                // Example: "Body_E" becomes "Body_E_hd.tif" and "Body" becomes
                                // "Body_hd.png".
                                string hdTexturePathSuffix = (originalTextureName + (originalTextureName.EndsWith("_E") ? s_tif : s_png));

                                // Paths are tried in order; the first that loads a texture wins.
                                foreach (var hdTexturePath in ResourceManager.AllHdTexturePaths)
                                {
                                    var hdTexturePath2 = hdTexturePath.Path + hdTexturePathSuffix;
                                    hdTexture = ResourceManager.LoadAsset(hdTexturePath2, hdTexturePath.Hint, false, RootObjectContainer.ContainerType.LocalScene) as Texture;

                                    // Waits one frame after every load attempt, so the renderer
                                    // may be destroyed in the meantime.
                                    yield return null;
                                    // Checked after the yield because destruction can only have
                                    // happened during the wait.
                                    if (renderers[rendererIndex] == null)
                                    {
                                        // renderer or the gameobject it is on was destroyed
                                        // so stop searching the HD texture paths
                                        break;
                                    }
                                    if (hdTexture)
                                    {
                                        break;
                                    }
                                }

                                if (hdTexture)
                                {
                                    // Clones the material and releases the old one, so the HD
                                    // texture is set only on the clone.
                                    m = new Material(m);
                                    if (Application.isPlaying)
                                    {
                                        // Play mode defers destruction; the editor branch destroys
                                        // immediately.
                                        ResourceManager.DestroyMaterial(materials[materialIndex]);
                                    }
                                    else
                                    {
                                        ResourceManager.DestroyMaterialImmediate(materials[materialIndex]);
                                    }

                                    // The clone goes back into the array so later slots of this
                                    // material and the write-back below use it.
                                    materials[materialIndex] = m;
                                    m.SetTexture(textureName, hdTexture);
                                }
                            }
                        }
                    }

                    // The array is written back after each material, not once per renderer.
                    if (Application.isEditor && !Application.isPlaying)
                    {
                        renderers[rendererIndex].sharedMaterials = materials;
                    }
                    else
                    {
                        // Exits the material loop for this renderer; the outer loop moves on to
                        // the next one.
                        if (renderers[rendererIndex] == null)
                        {
                            // renderer or the gameobject it is on was destroyed
                            // so bail here without doing any further processing
                            break;
                        }
                        renderers[rendererIndex].materials = materials;
                    }

                    // make sure the material cache is updated if any changes were made
                    MaterialCache.Invalidate(renderers[rendererIndex]);
                }
            }
        }

        //------------------------------------------------------------------------

        private static readonly string[] s_textureNames = { "_MainTex", "_MetallicGlossMap", "_OcclusionMap", "_BumpMap", "_EmissiveMap", "_TintMap", "_AlphaTex" };
        /// <summary>
        /// Appended to names not ending in "_E".
        /// </summary>
        private const string s_png = "_hd.png";
        /// <summary>
        /// Appended to names ending in "_E".
        /// </summary>
        private const string s_tif = "_hd.tif";


        [Serializable]
        private class PersistentData
        {
            /// <summary>
            /// Kept out of Unity serialization, so the value reaches disk only through Save and
            /// SaveJson.
            /// </summary>
            [NonSerialized]
            public float m_extraScaleMultiplier = 1f;
        }
    }
}
