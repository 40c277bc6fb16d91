/*
 * A lootable container. When it is opened outside combat, it generates items from a loot list
 * straight into the player's stash, shows a tooltip for each item, then fades out and destroys
 * itself. Opening sets a flag that makes the container unusable during the short delay before
 * destruction. On awake it can also build a mesh for its collider through a coroutine. Saving adds
 * only a version number in front of the base data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    [AddComponentMenu("Toolbox/AutoLootContainer")]
    public class AutoLootContainer : OCL
    {
        #region Type Metadata
        public static readonly Guid TypeID = new Guid("078703dd-1f5c-4201-8a6e-339707b7a463");
        public override Guid GetTypeID()
        {
            return TypeID;
        }
        #endregion

        #region Save and Load
        [NonSerialized]
        private int m_loadVersion;
        public const int SaveVersion = 1;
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

        [Serializable]
        private class PersistentData
        {
        }

        public override void Load(BinaryReader reader, Int32 version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into AutoLootContainer.");
            }
        }
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            Int32 idToLoadMeFrom = PersistentUtils.ReadInt(reader);
            base.Load(reader, idToLoadMeFrom);
        }
        #endregion

        /// <summary>
        /// When set, OnyxAwake starts a coroutine that creates a mesh for this object's collider.
        /// </summary>
        public bool GenerateLootMesh;
        public bool FadeOnLoot = true;

        [TooltipAttribute("Loot list to use to generate items when this is looted.")]
        public LootListGameDataReference LootList = new LootListGameDataReference();

        /// <summary>
        /// Set once Open succeeds and never cleared, so IsUsable stays false until the object is
        /// destroyed.
        /// </summary>
        private bool m_isDestroying = false;
        public override bool IsUsable
        {
            get
            {
                // The container is unusable while it is being destroyed or during combat, whatever
                // the base class reports.
                return !m_isDestroying && !GameState.InCombat && base.IsUsable;
            }
        }

        public override bool Open(GameObject user, bool ignoreLock)
        {
            // If the base open fails, the container is left as it is: no loot, no fade and no
            // destruction.
            if (!base.Open(user, ignoreLock))
            {
                return false;
            }

            if (!LootList.IsNullOrEmpty())
            {
                // The seed is taken from this object's transform through TransformUtils.
                GenerateLoot(LootList.Data, gameObject, user, TransformUtils.GetGenericRandomSeed(this.transform));
            }

            if (FadeOnLoot)
            {
                AlphaControl alphaControl = ResourceManager.GetOrAddComponent<AlphaControl>(gameObject);
                alphaControl.FadeOut(0.5f, AlphaControl.FadeType.Misc);
            }

            m_isDestroying = true;
            // Destruction is scheduled 0.6 seconds out, just after the 0.5 second fade ends, so
            // the fade can finish first.
            ResourceManager.DestroyGameObject(gameObject, 0.6f);

            return true;
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (GenerateLootMesh)
            {
                // This needs to be done in a way that doesn't require the player to initially loiter about the object.
                StartCoroutine(GameUtilities.CreateMeshForCollider(gameObject));
            }
        }

        public static void GenerateLoot(LootListGameData lootList, GameObject container, GameObject user, int seed)
        {
            // Items always go into the player character's stash inventory.
            StashInventory inventory = GameState.PlayerCharacter.Inventory.StashInventory;
            List<Item> itemsGenerated = new List<Item>();
            lootList.Evaluate(itemsGenerated, seed, true);

            int stackOffsetIndex = 0;
            for (int i = 0; i < itemsGenerated.Count; i++)
            {
                inventory.AddItemAndLog(itemsGenerated[i]);
                // The offset index counts up once per item, giving 0, 1 and 2 for three items, so
                // each tooltip receives its position in this batch.
                UILootTooltipManager.Instance.ShowTip(itemsGenerated[i].ItemData, container, itemsGenerated[i].StackSize, stackOffsetIndex++);
            }
        }
    }
}
