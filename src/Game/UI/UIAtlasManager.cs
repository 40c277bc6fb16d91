/*
 * Keeps each dynamic icon atlas type as a list whose first entry is the built-in atlas and whose
 * later entries are mod atlases in load order. Sprite lookups scan that list from the end, so the
 * last-loaded mod that defines a name supplies it. Circle-clipped and desaturated copies are
 * cloned on first request and cached per base atlas. A mod atlas's copies are destroyed along with
 * it whenever the mod atlases are reloaded. The reload routine runs once at awake and again on
 * every mod reload event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIAtlasManager : SingletonBehavior<UIAtlasManager>
    {
        public UIAtlas Common;
        public UIAtlas CommonTinted;
        public UIAtlas Inventory;
        public UIAtlas InventoryTop;
        public UIAtlas ActionBar;
        public UIAtlas FreeWorldMap;
        public UIAtlas Ship;
        public UIAtlas ShipTinted;
        public UIAtlas Grimoire;
        public UIAtlas CityMap;
        public UIAtlas ItemIcons;
        public UIAtlas AbilityIcons;
        public UIAtlas GameSystemIcons;
        public UIAtlas WorldMapStampOutlines;

        [Tooltip("Mask texture to use for circle clipping.")]
        public Texture CircleClipTexture;

        /// <summary>
        /// Maps a base atlas to its circle-clipped clone; filled only by GetCircleClippedAtlas.
        /// </summary>
        private Dictionary<UIAtlas, UIAtlas> m_circleClippedAtlases = new Dictionary<UIAtlas, UIAtlas>();
        private Dictionary<UIAtlas, UIAtlas> m_desaturatedAtlases = new Dictionary<UIAtlas, UIAtlas>();
        /// <summary>
        /// Index 0 of each list is the inspector-assigned atlas, which reload never removes;
        /// indices from 1 on are mod atlases.
        /// </summary>
        private Dictionary<DynamicAtlasType, List<UIAtlas>> m_dynamicAtlases = DictionaryHelper.CreateWithEnumKey<DynamicAtlasType, List<UIAtlas>>();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // The base atlases go in before the first reload so they sit at index 0, which reload
            // skips and lookups use as the fallback.
            m_dynamicAtlases.Add(DynamicAtlasType.SpellAbilityIcons, new List<UIAtlas> { AbilityIcons });
            m_dynamicAtlases.Add(DynamicAtlasType.ItemIcons, new List<UIAtlas> { ItemIcons });

            ModManager.OnReloadMods.Subscribe(this.ReloadModAtlasesRoutine);

            CoroutineUtils.ExecuteAll(this.ReloadModAtlasesRoutine());
        }

        protected override void OnyxDestroy()
        {
            // Each cached circle-clipped clone has its own instantiated material, so the material
            // is destroyed as well as the clone's object.
            foreach (UIAtlas circleClippedAtlas in m_circleClippedAtlases.Values)
            {
                ResourceManager.DestroyMaterial(circleClippedAtlas.spriteMaterial);
                ResourceManager.DestroyGameObject(circleClippedAtlas.gameObject);
            }
            foreach (UIAtlas desaturatedAtlas in m_desaturatedAtlases.Values)
            {
                ResourceManager.DestroyMaterial(desaturatedAtlas.spriteMaterial);
                ResourceManager.DestroyGameObject(desaturatedAtlas.gameObject);
            }

            // Unsubscribes the same method group that OnyxAwake subscribed, so later reload events
            // no longer reach this manager.
            ModManager.OnReloadMods.Unsubscribe(this.ReloadModAtlasesRoutine);

            base.OnyxDestroy();
        }

        /* ---------------
         * Atlas Retrieval
         * --------------- */

        public UIAtlas GetAtlas(AtlasType atlasType)
        {
            // Only these values map to an atlas; None yields null and any other value throws
            // NotImplementedException.
            switch (atlasType)
            {
                case AtlasType.None:
                    return null;
                case AtlasType.FreeWorldMap:
                    return FreeWorldMap;
                case AtlasType.WorldMapStampOutlines:
                    return WorldMapStampOutlines;
                case AtlasType.Ship:
                    return Ship;
                case AtlasType.Common:
                    return Common;
                default:
                    throw new NotImplementedException();
            }
        }

        public UIAtlas GetCircleClippedAtlas(UIAtlas baseAtlas)
        {
            // A material that already exposes _MaskTex is treated as clip-capable, so a clipped
            // clone passed back in returns itself instead of being derived again.
            if (baseAtlas.spriteMaterial.HasProperty("_MaskTex"))
            {
                return baseAtlas;
            }

            UIAtlas derived;

            // Each base atlas is cloned at most once; later calls return the cached clone.
            if (!m_circleClippedAtlases.TryGetValue(baseAtlas, out derived))
            {
                derived = this.CreateDerivedAtlas(baseAtlas, "CircleClipped");

                // The cloned atlas still references the base atlas's material asset, so a new
                // material instance is made first, keeping the base atlas's look unchanged.
                Material sharedMaterial = ResourceManager.InstantiateObject<Material>(derived.spriteMaterial, RootObjectContainer.ContainerType.LocalScene);
                // Highlight support is kept: a base shader whose name contains "Highlight" maps to
                // the highlight clip shader, and any other shader maps to the plain clip shader.
                sharedMaterial.shader = ResourceManager.LoadShader(
                    sharedMaterial.shader.name.Contains("Highlight")
                    ? "UI/Unlit/Unlit - Transparent Highlight Clip Colored"
                    : "UI/Unlit/Unlit - Transparent Clip Colored");
                sharedMaterial.SetTexture("_MaskTex", this.CircleClipTexture);
                sharedMaterial.name = baseAtlas.spriteMaterial.name + "CircleClipped (Derived)";

                derived.spriteMaterial = sharedMaterial;

                m_circleClippedAtlases[baseAtlas] = derived;
            }

            return derived;
        }

        public UIAtlas GetDesaturatedAtlas(UIAtlas baseAtlas)
        {
            // Saturation already below 1 counts as desaturated, so the 0.2 clone made below
            // returns itself if passed back in.
            if (baseAtlas.spriteMaterial.GetFloat("_Saturation") < 1f)
            {
                return baseAtlas;
            }

            UIAtlas derived;

            if (!m_desaturatedAtlases.TryGetValue(baseAtlas, out derived))
            {
                derived = this.CreateDerivedAtlas(baseAtlas, "Desaturated");

                Material sharedMaterial = ResourceManager.InstantiateObject<Material>(derived.spriteMaterial, RootObjectContainer.ContainerType.LocalScene);
                sharedMaterial.SetFloat("_Saturation", 0.2f);
                sharedMaterial.SetFloat("_SaturationMinV", 0f);
                sharedMaterial.name = baseAtlas.spriteMaterial.name + "Desaturated (Derived)";

                derived.spriteMaterial = sharedMaterial;

                m_desaturatedAtlases[baseAtlas] = derived;
            }

            return derived;
        }

        /// <summary>
        /// Clones the whole atlas object under the manager; DontSave keeps the clone out of saved
        /// scenes, and the name becomes base name plus tag, e.g. "ItemIconsDesaturated (Derived)".
        /// </summary>
        private UIAtlas CreateDerivedAtlas(UIAtlas baseAtlas, string tag)
        {
            UIAtlas derived = Instantiate(baseAtlas.gameObject, this.transform).GetComponent<UIAtlas>();
            derived.gameObject.hideFlags = HideFlags.DontSave;
            derived.gameObject.name = baseAtlas.name + tag + " (Derived)";

            return derived;
        }

        /// <summary>
        /// Called before a mod atlas is destroyed, so the clones built from it are released too.
        /// </summary>
        private void DestroyDerivedAtlases(UIAtlas atlas)
        {
            UIAtlas derived;
            if (m_circleClippedAtlases.TryGetValue(atlas, out derived))
            {
                ResourceManager.DestroyMaterial(derived.spriteMaterial);
                ResourceManager.DestroyGameObject(derived.gameObject);
                m_circleClippedAtlases.Remove(atlas);
            }
            if (m_desaturatedAtlases.TryGetValue(atlas, out derived))
            {
                ResourceManager.DestroyMaterial(derived.spriteMaterial);
                ResourceManager.DestroyGameObject(derived.gameObject);
                m_desaturatedAtlases.Remove(atlas);
            }
        }

        /* ----------------------
         * Dynamic Atlas Handling
         * ---------------------- */
        public SpriteKey GetKeyForDynamicSprite(DynamicAtlasType atlasKey, string spriteKey)
        {
            return new SpriteKey(this.GetBaseAtlasForSprite(atlasKey, spriteKey), spriteKey);
        }

        public UIAtlas GetBaseAtlasForSprite(DynamicAtlasType atlasKey, string spriteKey)
        {
            // The indexer throws for a type that has no list; only SpellAbilityIcons and ItemIcons
            // are added in OnyxAwake.
            List<UIAtlas> atlases = m_dynamicAtlases[atlasKey];

            // Stops at index 1, so the base atlas is never checked and is returned whether or not
            // it has the sprite. Example: with [base, modA, modB] and the name in both mods, modB
            // wins; with the name in neither, base is returned.
            for (int i = atlases.Count - 1; i >= 1; i--)
            {
                if (atlases[i].GetSprite(spriteKey) != null)
                {
                    return atlases[i];
                }
            }

            return atlases[0];
        }

        public IEnumerator ReloadModAtlasesRoutine()
        {
            // Destroy currently loaded mod atlases.
            foreach (KeyValuePair<DynamicAtlasType, List<UIAtlas>> kv in m_dynamicAtlases)
            {
                // Starting at 1 leaves the built-in atlas at index 0 in place.
                for (int i = 1; i < kv.Value.Count; i++)
                {
                    UIAtlas atlas = kv.Value[i];

                    this.DestroyDerivedAtlases(atlas);

                    // Mod atlases own the texture and material that TryLoadDynamicAtlas created
                    // for them, so all three are destroyed.
                    ResourceManager.DestroyTexture(atlas.spriteMaterial.mainTexture);
                    ResourceManager.DestroyMaterial(atlas.spriteMaterial);
                    ResourceManager.DestroyGameObject(atlas.gameObject);
                }

                // With only the base atlas present, the count is 0 and nothing is removed.
                kv.Value.RemoveRange(1, kv.Value.Count - 1);

                // Yields once per atlas type, so each step runs in a separate frame when this runs
                // as a coroutine.
                yield return null;
            }

            // Load mods:
            // Note that mods currently override any of the lower-priority mods.
            foreach (string modDirectory in ModManager.GetAbsoluteModPaths(ModLoadType.DoesNotAffectGameplay))
            {
                // The path has no extension; TryLoadDynamicAtlas adds .png and .txt, and a mod
                // lacking either file is skipped.
                this.TryLoadDynamicAtlas(DynamicAtlasType.SpellAbilityIcons, FileUtility.CombinePath(modDirectory, "atlases/SpellAbilityIcons"));
                yield return null;

                this.TryLoadDynamicAtlas(DynamicAtlasType.ItemIcons, FileUtility.CombinePath(modDirectory, "atlases/ItemIcons"));
                yield return null;
            }
        }

        public bool TryLoadDynamicAtlas(DynamicAtlasType key, string path)
        {
            // For example, ".../atlases/ItemIcons" becomes ".../atlases/ItemIcons.png" and
            // ".../atlases/ItemIcons.txt".
            string imagePath = Path.ChangeExtension(path, ".png");
            string mapPath = Path.ChangeExtension(path, ".txt");

            if (!File.Exists(imagePath) || !File.Exists(mapPath))
            {
                return false;
            }

            // Create atlas game object:
            GameObject gameObject = new GameObject(path.Substring(ResourceManager.GetOverrideDirectory().Length), typeof(UIAtlas));
            gameObject.transform.SetParent(this.transform, false);
            UIAtlas atlas = gameObject.GetComponent<UIAtlas>();

            // Load map:
            try
            {
                // Each non-empty line must be "NAME = X Y W H" with integers split by single
                // spaces. For example, "Fireball = 0 64 32 32" gives a 32 by 32 rect at (0, 64). A
                // whitespace-only line, an extra '=' or a non-integer throws and is caught below.
                string[] rows = File.ReadAllLines(mapPath);
                foreach (string row in rows)
                {
                    if (string.IsNullOrEmpty(row))
                    {
                        continue;
                    }

                    UIAtlas.Sprite sprite = new UIAtlas.Sprite();
                    string[] spriteData = row.Split('=');
                    if (spriteData.Length == 2)
                    {
                        string[] rectData = spriteData[1].Trim().Split(' ');
                        sprite.name = spriteData[0].Trim();
                        if (rectData.Length == 4)
                        {
                            // Inner and outer are the same rect, so the sprite has no border
                            // region.
                            sprite.inner = sprite.outer = new Rect(int.Parse(rectData[0]), int.Parse(rectData[1]), int.Parse(rectData[2]), int.Parse(rectData[3]));
                        }
                        else
                        {
                            throw new FormatException("Expected line of format 'NAME = X Y W H'");
                        }
                    }
                    else
                    {
                        throw new FormatException("Expected line of format 'NAME = X Y W H'");
                    }

                    atlas.spriteList.Add(sprite);
                }
            }
            catch (Exception e)
            {
                // On any parse failure the partly filled atlas is discarded, so nothing is
                // registered and no texture is loaded.
                ResourceManager.DestroyGameObject(gameObject);

                Debug.LogError("Failed to load atlas texture '" + imagePath + "'. See the following exception.");
                Debug.LogException(e);
                return false;
            }

            // Load image:
            Texture texture = ResourceManager.LoadTextureFromPathRaw(imagePath);

            // Texture loading happens only after the map has parsed cleanly.
            if (texture == null)
            {
                ResourceManager.DestroyGameObject(gameObject);

                Debug.LogError("Failed to load atlas texture '" + imagePath + "'.");
                return false;
            }

            // This material belongs to the mod atlas and is destroyed with it on reload.
            atlas.spriteMaterial = new Material(ResourceManager.LoadShader("UI/Unlit/Unlit - Transparent Highlight Colored"));
            atlas.spriteMaterial.mainTexture = texture;

            // Added at the end, so this atlas takes precedence over earlier atlases of the same
            // type in GetBaseAtlasForSprite.
            m_dynamicAtlases[key].Add(atlas);
            return true;
        }
    }
}
