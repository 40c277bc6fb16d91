/*
 * Holds the settings for swapping an object's materials: which material asset to use, which
 * channels (color, normal, emissive, tint) to replace, and whether to search the skeleton. The
 * asset named by Material is loaded on demand and cached. Replace and Restore fetch the
 * MaterialReplacementCache of a given GameObject and pass this object to it, to apply or to undo.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    public class MaterialReplacementGameData : GameDataObject
    {
        public const string DataTypeID = "066672e1-b55e-423f-98b6-014ae3135408";
        public const string BundleName = "statuseffects";

        private static MaterialReplacementGameData s_empty;
        /// <summary>
        /// Cache for LoadedMaterial; stays null when no material path is set or loading yields no
        /// Material.
        /// </summary>
        private Material m_loadedMaterial;

        public MaterialReplacementComponent MaterialReplacementComponent { get; private set; }

        public string Material { get { return this.MaterialReplacementComponent.Material; } }
        public bool ReplaceColor { get { return this.MaterialReplacementComponent.ReplaceColor; } }
        public bool ReplaceNormal { get { return this.MaterialReplacementComponent.ReplaceNormal; } }
        public bool ReplaceEmissive { get { return this.MaterialReplacementComponent.ReplaceEmissive; } }
        public bool ReplaceTint { get { return this.MaterialReplacementComponent.ReplaceTint; } }
        public bool SearchSkeleton { get { return this.MaterialReplacementComponent.SearchSkeleton; } }

        public MaterialReplacementGameData() { }

        public static MaterialReplacementGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MaterialReplacementGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // find the MaterialReplacementComponent for this object
            this.MaterialReplacementComponent = this.GetComponent(typeof(MaterialReplacementComponent)) as MaterialReplacementComponent;
            if (this.MaterialReplacementComponent == null)
            {
                this.MaterialReplacementComponent = Game.GameData.MaterialReplacementComponent.Empty;
            }
        }

        /// <summary>
        /// On first read, loads the asset using the character bundle hint and the local scene
        /// container. With an empty path, or when the load returns nothing or a non-Material, the
        /// result is null and the load is tried again on the next read. Unity's null check also
        /// makes a destroyed material reload.
        /// </summary>
        public Material LoadedMaterial
        {
            get
            {
                if (m_loadedMaterial == null)
                {
                    m_loadedMaterial = !string.IsNullOrEmpty(Material) ? ResourceManager.LoadAsset(Material, AssetBundleHint.Characters, true, RootObjectContainer.ContainerType.LocalScene) as Material : null;
                }
                return m_loadedMaterial;
            }
        }

        public void Replace(GameObject obj)
        {
            // Gets the cache for this object and asks it to apply this replacement.
            MaterialReplacementCache cache = MaterialReplacementCache.Get(obj);
            cache.Replace(this);            
        }

        public void Restore(GameObject obj)
        {
            MaterialReplacementCache cache = MaterialReplacementCache.Get(obj);
            // Restore proceeds only when Get returns a live cache component; otherwise nothing
            // happens.
            if (cache)
            {
                cache.Restore(this);
            }
        }
    }
}
