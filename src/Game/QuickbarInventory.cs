/*
 * Quickbar inventory for a character. It decides which items may go into quick slots, takes the
 * slot count from the character's stats, and sets up consumables' abilities when they are stored
 * or loaded. It saves no data of its own: Save and Load wrap the base inventory's data together
 * with the base version number. CacheComponents must run before GetMaxItems or CanAddItem, because
 * both read the CharacterStats it fetches.
 */
using System;
using System.Text;
using System.IO;
using UnityEngine;
using Game;
using Onyx;

namespace Game
{
    /// <summary>
    /// Inventory that is used specifically for the quickbar. Handles equipping items so that they can be used.
    /// </summary>
    [System.Serializable]
    public class QuickbarInventory : BaseInventory
    {
        [NonSerialized]
        int m_loadVersion;

        CharacterStats m_stats;

        [Serializable]
        class PersistentData
        {
        }

        public QuickbarInventory()
        {

        }

        public static readonly System.Guid TypeID = new System.Guid("8f55766a-ab8a-43cd-b449-fea905e0317a");

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public const int SaveVersion = 1;

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Writes the base class's save version ahead of the base data, so LoadVersion1 can pass
        /// that version to base.Load.
        /// </summary>
        public override void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        /// <summary>
        /// The version here is this class's own version; the base version is read from the stream
        /// in LoadVersion1.
        /// </summary>
        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;

            switch (version)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into QuickbarInventory.");
            }
        }
        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {

        }

        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);

            base.Load(reader, version);
        }

        /// <summary>
        /// The slot count comes from the owner's CharacterStats cached by CacheComponents.
        /// </summary>
        public override OnyxInt GetMaxItems()
        {
            return m_stats.MaxQuickSlots;
        }

        public override void CacheComponents()
        {
            base.CacheComponents();

            m_stats = GetComponent<CharacterStats>();
        }

        /// <summary>
        /// After the base class stores the item, a Consumable gets its ability set up on this
        /// GameObject.
        /// </summary>
        protected override void SetItemStored(Item baseItem)
        {
            base.SetItemStored(baseItem);

            Consumable consumableItem = baseItem as Consumable;
            if (consumableItem != null)
            {
                consumableItem.SetUpAbility(gameObject);
            }
        }

        /// <summary>
        /// Returning 0 rejects the item. Consumables are refused if the skill is too low, if an
        /// effect disables them, or if they are food. Equippables are refused unless they meet the
        /// class restriction and are grimoires. All other items, and any item that passes these
        /// checks, go to the base rule.
        /// </summary>
        public override OnyxInt CanAddItem(Item item, bool isSwap = false)
        {
            Consumable asConsumable = item as Consumable;
            if (asConsumable != null)
            {
                if (!asConsumable.SkillIsEnough(m_stats))
                {
                    return 0;
                }
                if(asConsumable.IsDisabledByEffect(m_stats))
                {
                    return 0;
                }

                if(asConsumable.IsFoodItem)
                {
                    return 0;
                }
            }
            Equippable asEquippable = item as Equippable;
            if(asEquippable != null)
            {
                if(!asEquippable.MeetsClassRestriction(m_stats) || !asEquippable.IsGrimoire)
                {
                    return 0;
                }
            }

            return base.CanAddItem(item, isSwap);
        }

        /// <summary>
        /// After the base load, repeats for each consumable in ItemList the ability setup that
        /// SetItemStored performs.
        /// </summary>
        public override void PostLoad()
        {
            base.PostLoad();

            for (int i = ItemList.Count - 1; i >= 0; --i)
            {
                Consumable asConsumable = ItemList[i] as Consumable;
                if (asConsumable != null)
                {
                    asConsumable.SetUpAbility(gameObject);
                }
            }
        }
    }
}
