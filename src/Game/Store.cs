/*
 * Runs a vendor's stock: a primary inventory of generated and always-stocked items, plus extra
 * inventories shown beside it. When the UI opens the store, NotifyOpenedInUI sets defaults,
 * regenerates stock from loot lists when the timer has run out or the lists changed, fills loot,
 * and wraps all inventories in a CombinedInventory. GetStoreInventory returns that wrapper until
 * NotifyClosedInUI destroys it. Regeneration state lives in one PersistentData object that Save
 * writes and Load reads back in the same field order, with each older save version handled by its
 * own reader. PostLoad records the loaded version so OnyxStart can upgrade stores from older
 * saves.
 */
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Onyx;
using Game.GameData;
using Newtonsoft.Json;

namespace Game
{
    /// <summary>
    /// The RequireComponent attribute guarantees a Vendor on the same object, which
    /// CacheComponents, the multiplier getters and NotifyOpenedInUI read.
    /// </summary>
    [Serializable]
    [RequireComponent(typeof(Vendor))]
    public class Store
        : OnyxBehavior
        , Onyx.IPersistentData
        , Onyx.IPersistentDataJson
    {
        /// <summary>
        /// Load dispatches on this value; a save written by this code carries 3, and Load accepts
        /// only 1, 2 and 3.
        /// </summary>
        public const int SaveVersion = 3;

        /// <summary>
        /// When left empty, InitializeDefaultValues and OnyxAwake add an InfiniteStackingInventory
        /// to the same object and use that instead.
        /// </summary>
        [Tooltip("The inventory where the store will put its generated items.")]
        [SerializeField]
        private BaseInventory PrimaryInventory;

        /// <summary>
        /// Each item in this list is added to the primary inventory with an infinite count when
        /// default values are initialized.
        /// </summary>
        [Tooltip("List of items this store always has in stock.")]
        [SerializeField]
        private ItemListGameDataReference m_unlimitedItems = new ItemListGameDataReference();

        /// <summary>
        /// Only their object IDs are kept, in AdditionalInventories, so the inventories are found
        /// again by ID after a load.
        /// </summary>
        [Tooltip("Additional inventories whose contents will appear in the store.")]
        [SerializeField]
        private BaseInventory[] StartingAdditionalInventories;

        /// <summary>
        /// Copied by ID into RegenerationLists at initialization, and used again by
        /// SanitizeRegenerationLists to rebuild that list.
        /// </summary>
        [Tooltip("List of loot lists used to regenerate store inventory.")]
        [SerializeField]
        private LootListGameDataReference[] StartingRegenerationLists;

        /// <summary>
        /// Compared against the world time elapsed since LastGenerateTimestamp in
        /// CheckRegenerateItems.
        /// </summary>
        [Tooltip("Minimum time between inventory regenerations.")]
        public int RegenerationHours = 12;

        /// <summary>
        /// Holds the version passed to the latest Load until PostLoad copies it into
        /// m_loadedVersion.
        /// </summary>
        [NonSerialized] private int m_loadVersion = 0;

        /// <summary>
        /// Starts at 1, so a store that was never loaded from a save counts as older than version 2
        /// and gets an infinite item limit in OnyxStart.
        /// </summary>
        private int m_loadedVersion = 1;

        public static readonly Guid TypeID = new Guid("e0a5ed62-affc-4d34-8a08-d57cc6f35be7");
        public virtual Guid GetTypeID() { return TypeID; }
        public virtual int GetSaveVersion() { return SaveVersion; }

        #region IPersistData
        #region PersistentData

        /// <summary>
        /// Holds all state that Save and Load persist; the fields are marked NonSerialized, so they
        /// travel only through the explicit Save and Load calls.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public GameDateTime LastGenerateTimestamp;

            [NonSerialized]
            public int NumberOfTimesRegenerated;

            /// <summary>
            /// Object IDs of inventories whose contents are shown with the primary inventory.
            /// </summary>
            [NonSerialized]
            public List<Guid> AdditionalInventories = new List<Guid>();

            /// <summary>
            /// Loot list IDs; an empty Guid in here makes SanitizeRegenerationLists reset the whole
            /// list.
            /// </summary>
            [NonSerialized]
            public List<Guid> RegenerationLists =  new List<Guid>();

            /// <summary>
            /// Set when loot lists are added, removed or cleared, so the next opening regenerates
            /// stock even if the timer has not run out; RegenerateItems clears it.
            /// </summary>
            [NonSerialized]
            public bool RegenerationListsDirty = false;
        }

        [HideInInspector]
        private PersistentData m_persistentStore = new PersistentData();

        #endregion

        private GameDateTime LastGenerateTimestamp { get { return m_persistentStore.LastGenerateTimestamp; } set { m_persistentStore.LastGenerateTimestamp = value; } }
        private int NumberOfTimesRegenerated { get { return m_persistentStore.NumberOfTimesRegenerated; } set { m_persistentStore.NumberOfTimesRegenerated = value; } }
        private List<Guid> AdditionalInventories { get { return m_persistentStore.AdditionalInventories; } set { m_persistentStore.AdditionalInventories = value; } }
        protected List<Guid> RegenerationLists { get { return m_persistentStore.RegenerationLists; } set { m_persistentStore.RegenerationLists = value; } }
        private bool RegenerationListsDirty { get { return m_persistentStore.RegenerationListsDirty; } set { m_persistentStore.RegenerationListsDirty = value; } }

        public virtual void PreSave()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes the timestamp's version before the timestamp itself, then count-prefixed Guid
        /// lists; LoadVersion3 must read in exactly this order.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentStore.LastGenerateTimestamp.GetSaveVersion());
            m_persistentStore.LastGenerateTimestamp.PreSave();
            m_persistentStore.LastGenerateTimestamp.Save(writer);
            PersistentUtils.WriteInt(writer, m_persistentStore.NumberOfTimesRegenerated);
            PersistentUtils.WriteInt(writer, m_persistentStore.AdditionalInventories.Count);
            for (int i = 0; i < m_persistentStore.AdditionalInventories.Count; i++)
            {
                PersistentUtils.WriteGuid(writer, m_persistentStore.AdditionalInventories[i]);
            }
            PersistentUtils.WriteInt(writer, m_persistentStore.RegenerationLists.Count);
            for (int i = 0; i < m_persistentStore.RegenerationLists.Count; i++)
            {
                PersistentUtils.WriteGuid(writer, m_persistentStore.RegenerationLists[i]);
            }
            PersistentUtils.WriteBool(writer, m_persistentStore.RegenerationListsDirty);
        }

        /// <summary>
        /// Writes fields separated by JSON commas; inside each array a comma goes before every
        /// value except the first.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            m_persistentStore.LastGenerateTimestamp.PreSave();
            m_persistentStore.LastGenerateTimestamp.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "NumberOfTimesRegenerated", m_persistentStore.NumberOfTimesRegenerated);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "AdditionalInventories");
            for (int i = 0; i < m_persistentStore.AdditionalInventories.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentStore.AdditionalInventories[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonArrayBegin(writer, "RegenerationLists");
            for (int i = 0; i < m_persistentStore.RegenerationLists.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentStore.RegenerationLists[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "RegenerationListsDirty", m_persistentStore.RegenerationListsDirty);
        }

        /// <summary>
        /// Registers the object with SaveLoadManager before reading; an unknown version throws, so
        /// a save from a newer format stops the load.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion3(reader);
                    break;

                case 2:
                    LoadVersion2(reader);
                    break;

                case 1:
                    LoadVersion1(reader);
                    break;

                default:
                    throw new Exception("Invalid version number " + version + " passed into Store.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        #region Load

        /// <summary>
        /// Reads the fields in the order Save writes them, clearing both lists first so loaded IDs
        /// replace the ones added during initialization.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            int dataTimestampVersionNumber = PersistentUtils.ReadInt(reader);
            m_persistentStore.LastGenerateTimestamp.Load(reader, dataTimestampVersionNumber);

            m_persistentStore.NumberOfTimesRegenerated = PersistentUtils.ReadInt(reader);

            AdditionalInventories.Clear();
            int additionalInventoriesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < additionalInventoriesCount; i++)
            {
                m_persistentStore.AdditionalInventories.Add(PersistentUtils.ReadGuid(reader));
            }

            RegenerationLists.Clear();
            int regenerationListsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < regenerationListsCount; i++)
            {
                m_persistentStore.RegenerationLists.Add(PersistentUtils.ReadGuid(reader));
            }

            m_persistentStore.RegenerationListsDirty = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Saves of version 2 begin with an extra int that is read and discarded; the rest matches
        /// the version 3 layout.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            PersistentUtils.ReadInt(reader);
            int dataTimestampVersionNumber = PersistentUtils.ReadInt(reader);
            m_persistentStore.LastGenerateTimestamp.Load(reader, dataTimestampVersionNumber);

            m_persistentStore.NumberOfTimesRegenerated = PersistentUtils.ReadInt(reader);

            AdditionalInventories.Clear();
            int additionalInventoriesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < additionalInventoriesCount; i++)
            {
                m_persistentStore.AdditionalInventories.Add(PersistentUtils.ReadGuid(reader));
            }

            RegenerationLists.Clear();
            int regenerationListsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < regenerationListsCount; i++)
            {
                m_persistentStore.RegenerationLists.Add(PersistentUtils.ReadGuid(reader));
            }

            m_persistentStore.RegenerationListsDirty = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Same layout as version 2: a leading int is discarded, then the same fields follow.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            PersistentUtils.ReadInt(reader);

            int dataTimestampVersionNumber = PersistentUtils.ReadInt(reader);
            m_persistentStore.LastGenerateTimestamp.Load(reader, dataTimestampVersionNumber);

            m_persistentStore.NumberOfTimesRegenerated = PersistentUtils.ReadInt(reader);

            AdditionalInventories.Clear();
            int additionalInventoriesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < additionalInventoriesCount; i++)
            {
                m_persistentStore.AdditionalInventories.Add(PersistentUtils.ReadGuid(reader));
            }

            RegenerationLists.Clear();
            int regenerationListsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < regenerationListsCount; i++)
            {
                m_persistentStore.RegenerationLists.Add(PersistentUtils.ReadGuid(reader));
            }

            m_persistentStore.RegenerationListsDirty = PersistentUtils.ReadBool(reader);
        }

        #endregion
        #endregion

        /// <summary>
        /// Runs before saved data is applied, so the lists filled here are replaced by Load when a
        /// save exists.
        /// </summary>
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            if (StartingAdditionalInventories != null)
            {
                for (int i = 0; i < StartingAdditionalInventories.Length; i++)
                {
                    // Unity's overloaded bool check treats a destroyed or unassigned inventory as
                    // false, so missing references are logged rather than stored.
                    if (StartingAdditionalInventories[i])
                    {
                        AdditionalInventories.Add(InstanceID.GetObjectID(StartingAdditionalInventories[i].gameObject));
                    }
                    else
                    {
                        Debug.LogError("Could not find StartingAdditionalInventory on " + gameObject.name);
                    }
                }
                MarkAdditionalInventories();
            }

            if (StartingRegenerationLists != null)
            {
                for (int i = 0; i < StartingRegenerationLists.Length; i++)
                {
                    RegenerationLists.Add(StartingRegenerationLists[i].ID);
                }
            }

            if (PrimaryInventory == null)
            {
                // A primary inventory that was not assigned is created here with no item limit,
                // because the unlimited items below are added with an infinite count.
                PrimaryInventory = ResourceManager.GetOrAddComponent<InfiniteStackingInventory>(gameObject);
                PrimaryInventory.SetMaxItems(OnyxInt.PositiveInfinity);
            }

            foreach (ItemGameData item in m_unlimitedItems.Data.Items)
            {
                // An infinite count keeps these items in stock however many are bought.
                PrimaryInventory.AddItems(item, OnyxInt.PositiveInfinity, -1, true);
            }
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            m_vendor = GetComponent<Vendor>();
        }

        /// <summary>
        /// Marks the primary inventory as a store so the rest of the game treats its items as
        /// merchandise.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            if (PrimaryInventory == null)
            {
                PrimaryInventory = ResourceManager.GetOrAddComponent<InfiniteStackingInventory>(gameObject);
            }
            PrimaryInventory.IsStore = true;
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // For a store loaded from a version 1 save, or not loaded at all, the item limit is
            // raised to infinite; stores from version 2 or later saves keep their saved limit.
            if (m_loadedVersion < 2)
            {
                PrimaryInventory.SetMaxItems(OnyxInt.PositiveInfinity);
            }
        }

        /// <summary>
        /// Must run after Load so the version gets recorded and the restored additional inventories
        /// are flagged as store inventories.
        /// </summary>
        public void PostLoad()
        {
            m_loadedVersion = m_loadVersion;
            MarkAdditionalInventories();
        }

        private void MarkAdditionalInventories()
        {
            foreach (Guid id in AdditionalInventories)
            {
                // IDs whose objects cannot be found are skipped without an error here.
                BaseInventory inventory = ComponentUtils.GetComponent<BaseInventory>(InstanceID.GetObjectByID(id));
                if (inventory != null) inventory.IsStore = true;
            }
        }

        /// <summary>
        /// The order matters: stock is regenerated and loot filled before consolidation, and the
        /// combined view is built last so it holds the final contents.
        /// </summary>
        public void NotifyOpenedInUI()
        {
            EnsureDefaultValuesSet();

            CheckRegenerateItems();
            CheckPopulateLoot();

            PrimaryInventory.Consolidate();

            // The combined inventory uses the vendor's name and the primary inventory as its base;
            // additional inventories are added after it, filtered by Item.IsOriginal.
            m_combinedInventory = ResourceManager.GetOrAddComponent<CombinedInventory>(gameObject);
            m_combinedInventory.Initialize(m_vendor.GetName(), PrimaryInventory);
            m_combinedInventory.IsStore = true;
            foreach (Guid inventoryID in AdditionalInventories)
            {
                BaseInventory additionalInventory = ComponentUtils.GetComponent<BaseInventory>(InstanceID.GetObjectByID(inventoryID));
                if (additionalInventory == null)
                {
                    // A missing inventory is logged and left out, so the store still opens with
                    // the others.
                    Debug.LogError("Failed to find AdditionalInventory '" + inventoryID + "' on store '" + name + "'.", this);
                    continue;
                }
                m_combinedInventory.AddInventory(additionalInventory, Item.IsOriginal);
            }
        }

        /// <summary>
        /// Destroying the wrapper makes GetStoreInventory fall back to the primary inventory.
        /// </summary>
        public void NotifyClosedInUI()
        {
            if (m_combinedInventory != null)
            {
                ResourceManager.DestroyComponent(m_combinedInventory);
                m_combinedInventory = null;
            }
        }

        /// <summary>
        /// Resolves each stored ID lazily; entries the resource manager cannot resolve come back as
        /// they are, and RegenerateItems skips null entries.
        /// </summary>
        public IEnumerable<LootListGameData> GetRegenerationLists()
        {
            for (int i = 0; i < RegenerationLists.Count; i++)
            {
                yield return ResourceManager.GetGameDataObject<LootListGameData>(RegenerationLists[i]);
            }
        }

        /// <summary>
        /// Duplicates are allowed, so the same list added twice is evaluated twice per
        /// regeneration.
        /// </summary>
        public void AddRegenerationLootList(LootListGameData list)
        {
            RegenerationLists.Add(list.ID);
            this.RegenerationListsDirty = true;
        }

        public void RemoveRegenerationLootList(LootListGameData list)
        {
            // Walks backwards so RemoveAt does not shift unchecked entries, removing every copy;
            // the dirty flag is set only if something was removed.
            for (int i = RegenerationLists.Count - 1; i >= 0; i--)
            {
                if (RegenerationLists[i] == list.ID)
                {
                    RegenerationLists.RemoveAt(i);
                    RegenerationListsDirty = true;
                }
            }
        }

        public void ClearRegenerationLootLists()
        {
            RegenerationLists.Clear();
            RegenerationListsDirty = true;
        }

        /// <summary>
        /// Reads the rates from the Vendor component on each call.
        /// </summary>
        public float GetSellMultiplier()
        {
            Vendor vendor = GetComponent<Vendor>();
            VendorRatesGameData rates = vendor.GetRates();
            return rates.SellMultiplier;
        }

        public float GetBuyMultiplier()
        {
            Vendor vendor = GetComponent<Vendor>();
            VendorRatesGameData rates = vendor.GetRates();
            return rates.BuyMultiplier;
        }

        // Set to 1.5 to make it less awful to sell something that isn't worth much, and to make it require some haggling
        // to buy back an item you sold.
        public const float DefaultSellMultiplier = 1.5f;
        public const float DefaultBuyMultiplier = 0.2f;

        private Vendor m_vendor;
        private CombinedInventory m_combinedInventory;

        /// <summary>
        /// Returns the combined view only while the store is open in the UI.
        /// </summary>
        public BaseInventory GetStoreInventory()
        {
            if (m_combinedInventory != null)
            {
                return m_combinedInventory;
            }
            else
            {
                return PrimaryInventory;
            }
        }

        /// <summary>
        /// Example: with RegenerationHours 12 and the last generation at hour 100, opening at hour
        /// 111.5 gives 11.5 hours and no regeneration, while hour 112 regenerates.
        /// </summary>
        private void CheckRegenerateItems()
        {
            bool regenerateItems = false;

            if (NumberOfTimesRegenerated == 0)
            {
                // first regeneration
                regenerateItems = true;
            }
            else if ((SingletonBehavior<WorldTime>.Instance.CurrentTime - LastGenerateTimestamp).TotalHours >= RegenerationHours)
            {
                // regeneration timer hit
                regenerateItems = true;
            }

            // Dirty lists alone regenerate stock without resetting the timestamp, so the timed
            // restock stays on its original schedule.
            if (regenerateItems || RegenerationListsDirty)
            {
                RegenerateItems();
                if (regenerateItems)
                {
                    LastGenerateTimestamp = new GameDateTime(SingletonBehavior<WorldTime>.Instance.CurrentTime);
                }
            }
        }

        /// <summary>
        /// Items are destroyed if they were generated, or if they are neither unique, ingredient,
        /// quest nor original; items meeting none of these stay across restocks.
        /// </summary>
        public void RegenerateItems()
        {
            BaseInventory inventory = PrimaryInventory;

            // destroy previously regenerated items, but not unique items
            for (int i = inventory.ItemList.Count - 1; i >= 0; i--)
            {
                Item item = inventory.ItemList[i];
                if (item.GeneratedItem || (!item.ItemData.IsUnique &&
                                          !item.ItemData.IsIngredient &&
                                          !item.ItemData.IsQuestItem &&
                                          !item.Original))
                {
                    inventory.DestroyItem(item, item.StackSize);
                }
            }

            // regenerate all items in each list
            List<Item> items = new List<Item>();
            // The counter also feeds the random seed: starting from 0 with two lists, the lists
            // are evaluated with counts 1 and 2, adding 23 and 46 to the base seed, and the
            // counter ends at 3.
            NumberOfTimesRegenerated++;
            SanitizeRegenerationLists();
            foreach (LootListGameData lootList in GetRegenerationLists())
            {
                if (lootList != null)
                {
                    // Each list evaluation takes the items gathered so far and returns the
                    // extended list.
                    items = lootList.Evaluate(items, GetRandomSeed(), true);
                    NumberOfTimesRegenerated++;
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                // Flagging new items as generated lets the next regeneration remove them.
                items[i].GeneratedItem = true;
                inventory.AddItem(items[i]);
            }

            RegenerationListsDirty = false;
        }

        /// <summary>
        /// If any stored ID is empty, the whole list is replaced by the non-empty starting lists,
        /// dropping any lists added at runtime.
        /// </summary>
        private void SanitizeRegenerationLists()
        {
            bool changed = false;
            for (int i = 0; i < RegenerationLists.Count; i++)
            {
                if (RegenerationLists[i] == Guid.Empty)
                {
                    changed = true;
                    break;
                }
            }

            if (changed)
            {
                RegenerationLists.Clear();
                if (StartingRegenerationLists != null)
                {
                    for (int i = 0; i < StartingRegenerationLists.Length; i++)
                    {
                        if (StartingRegenerationLists[i].ID != Guid.Empty)
                        {
                            RegenerationLists.Add(StartingRegenerationLists[i].ID);
                        }
                    }
                }
            }
        }

        private void CheckPopulateLoot()
        {
            CheckInventory(PrimaryInventory);
            for (int i = 0; i < AdditionalInventories.Count; i++)
            {
                // A missing inventory is skipped here; NotifyOpenedInUI logs it afterwards.
                BaseInventory additionalInventory = Scripts.GetComponentByGuid<BaseInventory>(AdditionalInventories[i]);
                if (additionalInventory != null)
                {
                    CheckInventory(additionalInventory);
                }
            }
        }

        /// <summary>
        /// Loot fills the inventory once when it has no container, or when its container has not
        /// been interacted with; marking the container interacted stops later openings from
        /// refilling it.
        /// </summary>
        private void CheckInventory(BaseInventory inventory)
        {
            Container container = inventory.GetComponent<Container>();
            Loot loot = inventory.GetComponent<Loot>();
            if (loot != null)
            {
                if ((container == null) || (!container.HasInteracted))
                {
                    loot.PopulateInventory();
                }
                if (container)
                {
                    container.HasInteracted = true;
                }
            }
        }

        /// <summary>
        /// The base seed comes from the transform, and NumberOfTimesRegenerated makes each
        /// evaluation use a different seed.
        /// </summary>
        private int GetRandomSeed()
        {
            return TransformUtils.GetGenericRandomSeed(transform) + NumberOfTimesRegenerated * 23;
        }
    }
}
