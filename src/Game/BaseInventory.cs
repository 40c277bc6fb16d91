/*
 * Holds a game object's items and handles adding, stacking, splitting, removing, sorting and
 * saving them. All state lives in a nested PersistentData record reached through private
 * properties, so the binary save, the versioned loaders, PostLoad and gameplay code all share the
 * same fields. Items come in through AddItem, which may send them to the player's inventory,
 * merges them into existing stacks, splits overflow into new slots and returns whatever did not
 * fit. Items go out through RemoveItem, which splits off partial quantities. Every add and remove
 * raises OnAdded or OnRemoved, and OnyxAwake subscribes both so that OnChanged fires as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Unity serializes the persistent record and the starting items. Enumerating the inventory
    /// yields its stacks in list order, which is not necessarily UiSlot order.
    /// </summary>
    [Serializable]
    public class BaseInventory : OnyxBehavior, IPersistentData, IPersistentDataJson, IItemContainer, IEnumerable<Item>
    {
        /// <summary>
        /// Returned by GetSaveVersion and written with each save. Load accepts versions 1 to 3:
        /// version 2 added the MaxItems block and version 3 added the trailing chronological
        /// counter.
        /// </summary>
        public const int SaveVersion = 3;

        /// <summary>
        /// Holds the version seen by the last Load so that PostLoad can migrate the slot limit from
        /// saves older than version 2.
        /// </summary>
        [NonSerialized] private int m_loadVersion;

        /// <summary>
        /// If true, even enemy NPCs will get all pickups redirected to the player char inventory
        /// </summary>
        [HideInInspector]
        public bool OverrideRedirectToPlayer;

        /// <summary>
        /// Fires after every add and remove, because OnyxAwake subscribes handlers on OnAdded and
        /// OnRemoved that trigger it. NotifyChanged also fires it directly.
        /// </summary>
        public readonly OnyxEvent<BaseInventory> OnChanged = new OnyxEvent<BaseInventory>();
        /// <summary>
        /// Carries the stack that received the items. During a merge this is the existing target
        /// stack, not the item passed to AddItem.
        /// </summary>
        public readonly OnyxEvent<BaseInventory, Item> OnAdded = new OnyxEvent<BaseInventory, Item>();
        /// <summary>
        /// The bool carries the Original flag of the stack the removed quantity came from.
        /// </summary>
        public readonly OnyxEvent<BaseInventory, Item, bool> OnRemoved = new OnyxEvent<BaseInventory, Item, bool>();

        /// <summary>
        /// Holds every persisted value. The private properties below forward to it, so saving,
        /// loading and gameplay code all read the same data.
        /// </summary>
        [SerializeField] private BaseInventory.PersistentData m_persistentBaseInventory = new BaseInventory.PersistentData();

        /// <summary>
        /// List of items to automatically add to the inventory when spawned.
        /// </summary>
        [Tooltip("List of items to automatically add to the inventory when spawned.")]
        public List<InspectorItem> StartingItems = new List<InspectorItem>();

        /// <summary>
        /// Returned by GetTypeID. Items write a similar GUID when saved, and SaveLoadManager maps
        /// it back to a concrete type at load.
        /// </summary>
        public static readonly Guid TypeID = new Guid("27e5d4f2-a470-4f5e-b033-ec53f63ae164");

        /// <summary>
        /// Gates the inventory-full chatter in AddItem. It is static, so one setting applies to
        /// every inventory.
        /// </summary>
        protected static bool m_EnableInventoryVoiceCues = false;

        #region IPersistentData Interface

        /// <summary>
        /// Subclasses may override this to save under their own type identity.
        /// </summary>
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Reads and writes go straight to the persistent record's list. Assigning a new list
        /// replaces the record's list.
        /// </summary>
        private List<Item> m_Items
        {
            get { return m_persistentBaseInventory.m_Items; }
            set { m_persistentBaseInventory.m_Items = value; }
        }

        private OnyxInt MaxItems
        {
            get { return m_persistentBaseInventory.MaxItems; }
            set { m_persistentBaseInventory.MaxItems = value; }
        }
        private int OldMaxItems
        {
            get { return m_persistentBaseInventory.OldMaxItems; }
            set { m_persistentBaseInventory.OldMaxItems = value; }
        }
        private bool m_hasAddedStartingItems
        {
            get { return m_persistentBaseInventory.m_hasAddedStartingItems; }
            set { m_persistentBaseInventory.m_hasAddedStartingItems = value; }
        }


         private int m_chronologicalIndex 
         {
            get { return m_persistentBaseInventory.m_chronologicalIndex; }
            set { m_persistentBaseInventory.m_chronologicalIndex = value; }
         }

        public virtual void PreSave()
        {
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes, in order: the item count; for each item its save version, type GUID and its own
        /// data; then the MaxItems version and data, OldMaxItems, the starting-items flag and the
        /// chronological counter. LoadVersion3 reads exactly this sequence, so any change in order
        /// or content needs a new SaveVersion and a matching loader.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentBaseInventory.m_Items.Count);
            for (int i = 0; i < m_persistentBaseInventory.m_Items.Count; ++i)
            {
                // The version and GUID come before each item so the loader can build the right
                // subclass and call its Load with the matching version.
                PersistentUtils.WriteInt(writer, m_persistentBaseInventory.m_Items[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentBaseInventory.m_Items[i].GetTypeID());
                m_persistentBaseInventory.m_Items[i].PreSave();
                m_persistentBaseInventory.m_Items[i].Save(writer);
            }

            PersistentUtils.WriteInt(writer, m_persistentBaseInventory.MaxItems.GetSaveVersion());
            m_persistentBaseInventory.MaxItems.PreSave();
            m_persistentBaseInventory.MaxItems.Save(writer);
            PersistentUtils.WriteInt(writer, m_persistentBaseInventory.OldMaxItems);
            PersistentUtils.WriteBool(writer, m_persistentBaseInventory.m_hasAddedStartingItems);
            PersistentUtils.WriteInt(writer, m_persistentBaseInventory.m_chronologicalIndex);
        }

        /// <summary>
        /// Writes the same fields as Save, but in JSON form and without per-item versions or type
        /// GUIDs. A comma is written only between items, so the array is valid even when it is
        /// empty.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "m_Items");
            for (int i = 0; i < m_persistentBaseInventory.m_Items.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentBaseInventory.m_Items[i].PreSave();
                m_persistentBaseInventory.m_Items[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }

            PersistentUtils.WriteJsonArrayEnd(writer);
            // This separates the closed items array from the scalar fields that follow. No
            // enclosing object braces are written here.
            PersistentUtils.WriteJsonComma(writer);
            m_persistentBaseInventory.MaxItems.PreSave();
            m_persistentBaseInventory.MaxItems.SaveJson(writer);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "OldMaxItems", m_persistentBaseInventory.OldMaxItems);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "m_hasAddedStartingItems", m_persistentBaseInventory.m_hasAddedStartingItems);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "m_chronologicalIndex", m_persistentBaseInventory.m_chronologicalIndex);
        }

        /// <summary>
        /// Registers this object with SaveLoadManager, records the version, then dispatches to the
        /// matching loader. A version outside 1 to 3 throws before any data is read.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
            case 3:
                LoadVersion3(reader);
                break;
            case 2:
                LoadVersion2(reader);
                break;
            case 1:
                LoadVersion1(reader);
                break;
            default:
                throw new Exception("Invalid version number " + version + " passed into BaseInventory.");
            }
        }

        /// <summary>
        /// Registers this object as loaded at version 1 and reads no fields from jsonReader.
        /// m_loadVersion is not changed here.
        /// </summary>
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Mirrors Save. Each item is created by reflection from the type its GUID maps to, then
        /// loads itself using its own saved version. This lets items version their data
        /// independently of the inventory.
        /// </summary>
        private void LoadVersion3(BinaryReader reader)
        {
            // Clearing first means loading into an inventory that already holds items replaces
            // them instead of appending.
            m_Items.Clear();
            int count = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < count; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                // Activator needs the mapped type to have a public parameterless constructor. The
                // type must also derive from Item to survive the cast.
                Item item = Activator.CreateInstance(t) as Item;
                item.Load(reader, version);
                m_persistentBaseInventory.m_Items.Add(item);
            }

            int maxVersion = PersistentUtils.ReadInt(reader);
            m_persistentBaseInventory.MaxItems.Load(reader, maxVersion);
            m_persistentBaseInventory.OldMaxItems = PersistentUtils.ReadInt(reader);
            m_persistentBaseInventory.m_hasAddedStartingItems = PersistentUtils.ReadBool(reader);
            m_persistentBaseInventory.m_chronologicalIndex = PersistentUtils.ReadInt(reader);
        }

        /// <summary>
        /// The version 2 layout is identical to version 3 minus the trailing chronological counter,
        /// which keeps whatever value it had before the load.
        /// </summary>
        private void LoadVersion2(BinaryReader reader)
        {
            m_Items.Clear();
            int count = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < count; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                Item item = Activator.CreateInstance(t) as Item;
                item.Load(reader, version);
                m_persistentBaseInventory.m_Items.Add(item);
            }

            int maxVersion = PersistentUtils.ReadInt(reader);
            m_persistentBaseInventory.MaxItems.Load(reader, maxVersion);
            m_persistentBaseInventory.OldMaxItems = PersistentUtils.ReadInt(reader);
            m_persistentBaseInventory.m_hasAddedStartingItems = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// The version 1 layout has no MaxItems block at all. The slot limit comes only from
        /// OldMaxItems, which PostLoad then copies into MaxItems.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_Items.Clear();
            int count = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < count; ++i)
            {
                int version = PersistentUtils.ReadInt(reader);
                Type t = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
                Item item = Activator.CreateInstance(t) as Item;
                item.Load(reader, version);
                m_persistentBaseInventory.m_Items.Add(item);
            }

            m_persistentBaseInventory.OldMaxItems = PersistentUtils.ReadInt(reader);
            m_persistentBaseInventory.m_hasAddedStartingItems = PersistentUtils.ReadBool(reader);
        }
        #endregion

        #region Properties

        /// <summary>
        /// If true, inventory allows two items of differing StackSource to be combined, but only maintains one StackSource for the whole stack.
        /// </summary>
        public virtual bool InfiniteStacking { get { return false; } }

        /// <summary>
        /// Set in OnyxAwake from a CharacterStats on the same object. When present, its
        /// InventoryMaxSize replaces the stored MaxItems in GetMaxItems.
        /// </summary>
        public CharacterStats AttachedCharacter { get; private set; }

        /// <summary>
        /// true when this inventory is part of a shop's inventory
        /// </summary>
        public bool IsStore { get; set; }

        /// <summary>
        /// False when no PartyManager singleton exists. Otherwise true only for objects the manager
        /// reports as active party members.
        /// </summary>
        public bool IsPartyMember
        {
            get { return Onyx.SingletonBehavior<PartyManager>.Instance != null && Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(gameObject); }
        }

        /// <summary>
        /// True when a Player component sits on this object. The component lookup runs on every
        /// read.
        /// </summary>
        public bool IsPlayer
        {
            get { return ComponentUtils.GetComponentUnlikely<Player>(gameObject) != null; }
        }

        /// <summary>
        /// Party members other than the player, and any inventory with OverrideRedirectToPlayer
        /// set, hand redirectable items to the player character's inventory. Example: a companion
        /// receiving currency passes it to the player. The player's own inventory does not redirect
        /// through the first condition.
        /// </summary>
        protected virtual bool RedirectToPlayer
        {
            get {
                return (IsPartyMember && !IsPlayer) || OverrideRedirectToPlayer;
            }
        }

        /// <summary>
        /// The read-only view is created on first access and then reused. It wraps the list
        /// instance present at that moment and shows later adds and removes made to that same list.
        /// </summary>
        public ReadOnlyCollection<Item> ItemList
        {
            get
            {
                if (m_itemsReadonly == null)
                {
                    m_itemsReadonly = new ReadOnlyCollection<Item>(m_Items);
                }

                return m_itemsReadonly;
            }
        }

        private ReadOnlyCollection<Item> m_itemsReadonly;

        /// <summary>
        /// Counts stacks, not total quantity. GetItemCount sums the stack sizes.
        /// </summary>
        public virtual int Count
        {
            get { return m_Items.Count; }
        }
        #endregion

        #region Public Methods
        public virtual void MarkItemsAsSeen()
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].HasSeen = true;
            }
        }

        /// <summary>
        /// Marks a stack as seen when its FilterType shares at least one flag with
        /// acceptableFilters. Stacks with no item data are always marked.
        /// </summary>
        public virtual void MarkItemsAsSeen(ItemFilter acceptableFilters)
        {
            for (int i = 0; i < m_Items.Count; i++)
            {
                if (DataObject.IsNullOrEmpty(m_Items[i].ItemData) || (m_Items[i].ItemData.FilterType & acceptableFilters) != 0)
                {
                    m_Items[i].HasSeen = true;
                }
            }
        }

        /// <summary>
        /// A CharacterStats component takes priority over the stored MaxItems. Until OnyxAwake sets
        /// AttachedCharacter, the stored value is used.
        /// </summary>
        public virtual OnyxInt GetMaxItems()
        {
            if (AttachedCharacter)
            {
                return AttachedCharacter.InventoryMaxSize;
            }
            return MaxItems;
        }

        /// <summary>
        /// Stores the limit, but GetMaxItems ignores it while a CharacterStats is attached.
        /// </summary>
        public void SetMaxItems(OnyxInt max)
        {
            MaxItems = max;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return ((IEnumerable<Item>)this).GetEnumerator();
        }

        /// <summary>
        /// Yields stacks in list order. This matches UiSlot order only right after Sort or
        /// CompressSlots.
        /// </summary>
        public virtual IEnumerator<Item> GetEnumerator()
        {
            return m_Items.GetEnumerator();
        }

        /// <summary>
        /// Sorting comparison first compares categories
        /// then non-equippables, then sorts by value then name
        /// Note: Items must also be sorted by UI Slot to preserve displayed order
        /// </summary>
        public static int CompareItemsForShop(Item a, Item b)
        {
            // Nulls sort after every real item. The other comparers below follow the same rule.
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            // The tie-break chain is: filter category ascending, then consumable subtype, then
            // shields after other items, then higher single-item value first, then
            // case-insensitive name.
            int categorycmp = a.ItemData.FilterType - b.ItemData.FilterType;
            if (categorycmp != 0)
            {
                return categorycmp;
            }

            if (a is Consumable && b is Consumable)
            {
                categorycmp = ((Consumable)a).ConsumableType - ((Consumable)b).ConsumableType;
                if (categorycmp != 0)
                {
                    return categorycmp;
                }
            }

            ShieldComponent aComp = a.ItemData.GetComponent<ShieldComponent>();
            ShieldComponent bComp = b.ItemData.GetComponent<ShieldComponent>();
            if (aComp != null && bComp == null)
            {
                return 1;
            }
            if (bComp != null && aComp == null)
            {
                return -1;
            }

            // Subtracts a from b so the more valuable item comes first. Example: values 50 and 20
            // give 20 - 50 = -30, which places the 50 item ahead.
            categorycmp = (int)(b.GetSingleItemValue() - a.GetSingleItemValue());
            if (categorycmp != 0)
            {
                return categorycmp;
            }

            return string.Compare(a.GetName(), b.GetName(), StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Sorting comparison first compares categories
        /// then sorts by $ value then name
        /// </summary>
        public static int CompareItemsByItemType(Item a, Item b)
        {
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            int categorycmp = 0; 

            // Equippables come before all other items. When both or neither are equippable, the
            // shop ordering decides.
            Equippable eq_a = a as Equippable;
            Equippable eq_b = b as Equippable;
            if (eq_a == null && eq_b == null)
            {
                return CompareItemsForShop(a, b);
            }
            if (eq_a == null)
            {
                return 1;
            }
            if (eq_b == null)
            {
                return -1;
            }

            if (categorycmp != 0)
            {
                return categorycmp;
            }

            return CompareItemsForShop(a, b);
        }

        /// <summary>
        /// Swapping the arguments also moves nulls and non-equippables to the front instead of the
        /// back.
        /// </summary>
        public static int ReverseCompareItemsByEnchantment(Item a, Item b)
        {
            return CompareItemsByEnchantment(b, a);
        }

        /// <summary>
        /// Orders nulls last, then non-equippables last, then by ascending total item mod value.
        /// Ties fall back to the shop ordering.
        /// </summary>
        public static int CompareItemsByEnchantment(Item a, Item b)
        {
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            Equippable equippableA = a as Equippable;
            Equippable equippableB = b as Equippable;

            if (equippableA == null)
            {
                return 1;
            }

            if (equippableB == null)
            {
                return -1;
            }

            int mod = equippableA.GetTotalItemModValue().CompareTo(equippableB.GetTotalItemModValue());
            if (mod != 0)
            {
                return mod;
            }

            return CompareItemsForShop(a, b);
        }

        public static int ReverseCompareItemsBySellValue(Item a, Item b)
        {
            return CompareItemsBySellValue(b, a);
        }

        /// <summary>
        /// Orders by ascending default sell value of a single item, nulls last. Ties fall back to
        /// the shop ordering.
        /// </summary>
        public static int CompareItemsBySellValue(Item a, Item b)
        {
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            int value = a.GetSingleItemDefaultSellValue().CompareTo(b.GetSingleItemDefaultSellValue());
            if (value != 0)
            {
                return value;
            }

            return CompareItemsForShop(a, b);
        }

        public static int ReverseCompareItemsByTimeAcquired(Item a, Item b)
        {
            return CompareItemsByTimeAcquired(b, a);
        }

        /// <summary>
        /// Puts older acquisitions first by ChronologicalIndex. Only the sign of the difference is
        /// returned, and equal indices compare as equal with no further tie-break.
        /// </summary>
        public static int CompareItemsByTimeAcquired(Item a, Item b)
        {
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            int difference = a.ChronologicalIndex - b.ChronologicalIndex;
            if (difference > 0)
            {
                return 1;
            }

            if (difference < 0)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Compares names case-insensitively in the current culture, then falls back to the shop
        /// ordering.
        /// </summary>
        public static int CompareItemsByName(Item a, Item b)
        {
            if (a == null)
            {
                return 1;
            }

            if (b == null)
            {
                return -1;
            }

            int name = string.Compare(a.GetName(), b.GetName(), StringComparison.CurrentCultureIgnoreCase);
            if (name != 0)
            {
                return name;
            }

            return CompareItemsForShop(a, b);
        }

        /// <summary>
        /// Wraps any comparison with its arguments swapped. Example:
        /// ReverseComparison(CompareItemsByName) sorts names from Z to A.
        /// </summary>
        public static Comparison<Item> ReverseComparison(Comparison<Item> comparison)
        {
            return (a, b) => comparison(b, a);
        }

        /// <summary>
        /// After sorting, UiSlot is renumbered 0 to n-1. This makes the displayed grid match the
        /// new order and removes any gaps.
        /// </summary>
        public void Sort(Comparison<Item> comparison)
        {
            m_Items.Sort(comparison);
            for (int i = 0; i < m_Items.Count; i++)
            {
                m_Items[i].UiSlot = i; 
            }
        }

        /// <summary>
        /// Allocates a fresh item and marks it as stored here. It does not add the item to the list
        /// or raise any event; adding it is left to the caller.
        /// </summary>
        protected Item AllocatedStoredItem(ItemGameData itemType)
        {
            Item newItem = ItemManager.Allocate(itemType, false);
            SetItemStored(newItem);

            return newItem;
        }

        public bool IsEmpty()
        {
            return Count == 0;
        }

        /// <summary>
        /// Takes items off the front one at a time, raising OnRemoved (and through it OnChanged)
        /// for each. With deleteItems false the items are removed but not destroyed.
        /// </summary>
        public void ClearInventory(bool deleteItems = true)
        {
            while (m_Items.Count > 0)
            {
                Item item = m_Items[0];
                m_Items.Remove(item);
                NotifyItemRemoved(item, item.Original);

                if (deleteItems)
                {
                    item.Destroy();
                }
            }
        }

        /// <summary>
        /// Walks backward because RemoveItem shrinks the list underneath the loop. Each quest item
        /// is removed whole and given to the player's stash through AddItemAndLog; null entries are
        /// skipped.
        /// </summary>
        public void TransferQuestItemsToPlayer()
        {
            for (int i = ItemList.Count - 1; i >= 0; i--)
            {
                Item toRemove = ItemList[i];
                if (toRemove != null && toRemove.ItemData.IsQuestItem)
                {
                    Item removed = RemoveItem(toRemove);
                    GameState.PlayerCharacter.Inventory.StashInventory.AddItemAndLog(removed);
                }
            }
        }

        /// <summary>
        /// Returns the lowest slot index below GetMaxItems that no item uses, or -1 when all are
        /// taken. Example: items in slots 0, 1 and 3 give 2. With an unlimited maximum, a free
        /// index is found at Count at the latest. Cost grows with the slot count times the item
        /// count.
        /// </summary>
        public int FirstFreeSlot()
        {
            for (int i = 0; i < GetMaxItems(); ++i)
            {
                bool foundSlot = false;
                for (int j = 0; j < m_Items.Count; ++j)
                {
                    if (m_Items[j].UiSlot == i)
                    {
                        foundSlot = true;
                        break;
                    }
                }

                if (!foundSlot)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Returns -1 for an empty inventory, otherwise the highest UiSlot. This can exceed Count -
        /// 1 when the slots have gaps.
        /// </summary>
        public int LastUsedSlot()
        {
            int slot = -1;

            foreach (Item item in m_Items)
            {
                slot = Mathf.Max(item.UiSlot, slot);
            }

            return slot;
        }

        /// <summary>
        /// Counts free stack slots, not free quantity. An inventory at its limit can still accept
        /// items that merge into existing stacks.
        /// </summary>
        public OnyxInt GetFreeSpace()
        {
            return GetMaxItems() - Count;
        }

        /// <summary>
        /// Using &lt;= 0 also covers an inventory holding more stacks than its current limit.
        /// </summary>
        public bool IsFull
        {
            get { return GetFreeSpace() <= 0; }
        }
        
        /// <summary>
        /// Drops empty stacks, orders by UiSlot and renumbers from 0 while keeping relative order.
        /// Example: slots 0, 3 and 7 become 0, 1 and 2.
        /// </summary>
        public void CompressSlots()
        {
            RemoveEmpty();
            m_Items.Sort(Item.CompareUiSlot);
            for (int i = 0; i < m_Items.Count; ++i)
            {
                m_Items[i].UiSlot = i;
            }
        }

        /// <summary>
        /// Walks backward and tries to merge each stack into the first earlier stack whose combined
        /// size fits its MaxStackSize; under InfiniteStacking any size fits. MergeStacks decides
        /// whether the two are compatible. On success the later entry is removed, which leaves the
        /// lower indices visited next unchanged. Example: same-item stacks of 5 and 3 with a max of
        /// 10 become one stack of 8 at the earlier index.
        /// </summary>
        public void Consolidate()
        {
            for (int i = m_Items.Count - 1; i >= 0; --i)
            {
                Item itemToMerge = m_Items[i];
                for (int j = 0; j < i; ++j)
                {
                    Item potentialMergeTarget = m_Items[j];
                    if (InfiniteStacking || potentialMergeTarget.StackSize + itemToMerge.StackSize <= potentialMergeTarget.MaxStackSize)
                    {
                        // We know they can stack at this point because of the check above.
                        if (Item.MergeStacks(ref potentialMergeTarget, itemToMerge))
                        {
                            m_Items[j] = potentialMergeTarget;
                            m_Items.RemoveAt(i);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Matches by reference and returns that item's slot, or -1 when the item is not held here.
        /// </summary>
        public int GetUiSlotFor(Item item)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i] == item)
                {
                    return m_Items[i].UiSlot;
                }
            }

            return -1;
        }
        #endregion

        #region OnyxBehavior implementation

        public delegate void ItemAddedEventHandler(BaseInventory sender, Item item, OnyxInt qty);

        public delegate void ItemRemovedEventHandler(BaseInventory sender, Item item, OnyxInt qty, bool original);

        /// <summary>
        /// Preactivate is called after tables (ScriptableObjects) are initialized and before MonoBehaviour Awake is called.
        /// Normally this function is equivalent to Awake, but OnyxBehavior gives us finer control.
        /// </summary>
        protected override void Preactivate()
        {
            // Adds StartingItems only while the persisted flag is false, then sets the flag, so
            // they are not added twice. Each starting item is added as original with no forced
            // slot. A non-null return from AddItems is a leftover that did not fit, so it is
            // logged and destroyed.
            base.Preactivate();

            // Ensures a list exists before any starting item is added.
            if (m_Items == null)
            {
                m_Items = new List<Item>();
            }

            if (!m_hasAddedStartingItems)
            {
                for (int i = 0; i < StartingItems.Count; i++)
                {
                    if (!StartingItems[i].IsEmpty)
                    {
                        Item item = AddItems(StartingItems[i].Item.Data, StartingItems[i].StackSize, -1, true);
                        if (item != null)
                        {
                            Debug.LogError("Tried to initialize inventory of '" + gameObject.name + "' with item '" + StartingItems[i].Item.Data.DebugName + "' but there was no room.", this);
                            item.Destroy();
                        }
                    }
                }

                m_hasAddedStartingItems = true;
            }
        }

        /// <summary>
        /// Called first of all activation states.
        /// </summary>
        protected override void OnyxAwake()
        {
            //initialize a default value when this inventory doesnt save values
            if (MaxItems == 0)
            {
                MaxItems = OnyxInt.PositiveInfinity;
            }

            base.OnyxAwake();
            // Routes every add and remove on to OnChanged. Notifications raised before this point
            // fire only the specific event.
            OnRemoved.Subscribe(OnSelfItemRemoved);
            OnAdded.Subscribe(OnSelfItemAdded);
            // Cached here. From now on, GetMaxItems uses this character's limit.
            AttachedCharacter = GetComponent<CharacterStats>();
        }
        
        /// <summary>
        /// Resets the stored limit to unlimited.
        /// </summary>
        protected override void OnyxReset()
        {
            base.OnyxReset();
            MaxItems = OnyxInt.PositiveInfinity;
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
            //initialize a default value when this inventory doesnt save values
            if (MaxItems == 0)
            {
                MaxItems = OnyxInt.PositiveInfinity;
            }
        }

        /// <summary>
        /// Relies on m_loadVersion recorded by Load. After migrating the limit, it walks backward
        /// so RemoveAt does not skip entries, drops null slots, and points every remaining item
        /// back at this inventory.
        /// </summary>
        public virtual void PostLoad()
        {
            // In Version 2 the MaxItems OnyxInt was created, this fixes up the inventory for versions when the OnyxInt didn't exist.
            if (m_loadVersion < 2)
            {
                // Example: a version 1 save holding the default of 40 yields a slot limit of 40.
                MaxItems = OldMaxItems;
            }

            // Make sure all the loaded items are actually stored in the right place.
            for (int i = m_Items.Count - 1; i >= 0; --i)
            {
                Item item = m_Items[i];
                if (item == null)
                {
                    m_Items.RemoveAt(i);
                }
                else
                {
                    item.Location = Item.ItemLocation.Stored;
                    item.StoredInventory = this;
                }
            }
        }

        /// <summary>
        /// Clear all item references.
        /// </summary>
        protected override void OnyxDestroy()
        {
            // Destroys every held item, not only the references to them, then empties the list
            // before the base teardown runs.
            for (int i = m_Items.Count - 1; i >= 0; --i)
            {
                m_Items[i].Destroy();
            }

            m_Items.Clear();

            base.OnyxDestroy();
        }

        #endregion

        #region Protected/Private Methods

        /// <summary>
        /// Subscribed in OnyxAwake so that each removal also raises OnChanged.
        /// </summary>
        void OnSelfItemRemoved(BaseInventory sender, Item item, bool original)
        {
            NotifyChanged();
        }

        /// <summary>
        /// Subscribed in OnyxAwake so that each addition also raises OnChanged.
        /// </summary>
        void OnSelfItemAdded(BaseInventory sender, Item item)
        {
            NotifyChanged();
        }

        /// <summary>
        /// Null is ignored. For party members, PartyManager is told only after the OnRemoved
        /// listeners have run.
        /// </summary>
        public void NotifyItemRemoved(Item item, bool original)
        {
            if (item == null)
            {
                return;
            }

            OnRemoved.Trigger(this, item, original);

            if (IsPartyMember)
            {
                Onyx.SingletonBehavior<PartyManager>.Instance.NotifyPartyLostItem(item);
            }
        }

        /// <summary>
        /// Null is ignored. Party acquisition is reported separately, by CallObtainedScripts.
        /// </summary>
        public void NotifyItemAdded(Item item)
        {
            if (item == null)
            {
                return;
            }

            OnAdded.Trigger(this, item);
        }

        public void NotifyChanged()
        {
            OnChanged.Trigger(this);
        }

        /// <summary>
        /// If an item has a StackSize of 0, remove it from the array.
        /// </summary>
        protected void RemoveEmpty()
        {
            // Walks backward so RemoveAt does not skip entries. Null slots are dropped without a
            // Destroy call; zero-size stacks are destroyed first, then dropped.
            for (int i = m_Items.Count - 1; i >= 0; --i)
            {
                if (m_Items[i] == null)
                {
                    m_Items.RemoveAt(i);
                }
                else if (m_Items[i].StackSize == 0)
                {
                    m_Items[i].Destroy();
                    m_Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Stamps the item with the current counter value and advances the counter, so later
        /// acquisitions sort after earlier ones. Example: a counter at 7 stamps 7 and becomes 8.
        /// </summary>
        private void IncrementItemChronologicalIndex(Item item)
        {
            if (item.StackSize > 1 && item is Equippable) // Equippables with stack size still count as one purchase.
            {
                return;
            }

            item.ChronologicalIndex = m_chronologicalIndex++;
        }

        /// <summary>
        /// A null item counts as redirectable whenever this inventory redirects at all.
        /// </summary>
        bool DoesRedirectToPlayer(Item item)
        {
            return RedirectToPlayer && (item == null || IsRedirectItem(item.ItemData));
        }

        bool DoesRedirectToPlayer(ItemGameData item)
        {
            return RedirectToPlayer && IsRedirectItem(item);
        }

        /// <summary>
        /// Currency, ingredients that are not consumables, ship supplies, ship upgrades, ship crew,
        /// ships, food, drink and miscellaneous quest items all go to the player.
        /// </summary>
        public static bool IsRedirectItem(ItemGameData item)
        {
            if (item.IsCurrency || IsRedirectIngredient(item))
            {
                return true;
            }

            if (item.IsOfType(ItemType.ShipSupply) ||
                item.IsOfType(ItemType.ShipUpgrade) ||
                item.IsOfType(ItemType.ShipCrew) ||
                item.IsOfType(ItemType.Ship))
            {
                return true;
            }

            if (item.IsOfType(ItemType.Food) || item.IsOfType(ItemType.Drink) || item.IsOfType(ItemType.QuestMisc))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// An ingredient whose data is also ConsumableGameData stays in the character's own
        /// inventory.
        /// </summary>
        public static bool IsRedirectIngredient(ItemGameData item)
        {
            return item.IsIngredient && !(item is ConsumableGameData);
        }

        /// <summary>
        /// The order of steps matters. The item is marked stored and listed before its index is
        /// stamped, obtained scripts run and OnAdded fires, so listeners already find it in the
        /// list. Unlike IncrementItemChronologicalIndex, this always stamps, even for stacked
        /// equippables.
        /// </summary>
        void AddItemHelper(Item item)
        {
            SetItemStored(item);
            m_Items.Add(item);
            item.ChronologicalIndex = m_chronologicalIndex++;
            CallObtainedScripts(item);
            NotifyItemAdded(item);
        }

        /// <summary>
        /// Create a new ItemComponent with the ItemGameData newItem
        /// </summary>
        public Item AddItems(ItemGameData newItem, OnyxInt addCount)
        {
            return AddItems(newItem, addCount, -1, false);
        }

        public Item AddItems(ItemGameData newItem, OnyxInt addCount, int forceSlot)
        {
            return AddItems(newItem, addCount, forceSlot, false);
        }

        /// <summary>
        /// Allocates a new item of that data with addCount and the Original flag, then passes it to
        /// AddItem. The return value is the leftover that did not fit, or null, and it is handed to
        /// the caller.
        /// </summary>
        public Item AddItems(ItemGameData newItem, OnyxInt addCount, int forceSlot, bool original)
        {
            Item itemToAdd = ItemManager.Allocate(newItem, false);
            itemToAdd.StackSize = addCount;
            itemToAdd.Original = original;
            return AddItem(itemToAdd, forceSlot);
        }

        /// <summary>
        /// Returns how many units did not fit and destroys the leftover item. Example: adding 30
        /// when only 25 fit returns 5.
        /// </summary>
        public OnyxInt AddItemsDiscardLeftovers(ItemGameData newItem, OnyxInt addCount, bool original)
        {
            Item item = AddItems(newItem, addCount, -1, original);
            if (item != null)
            {
                OnyxInt leftover = item.StackSize;
                item.Destroy();
                item = null;
                return leftover;
            }

            return 0;
        }

        /// <summary>
        /// Add an existing item, merging with existing stacks if possible.
        /// </summary>
        /// <param name="item"> Item added to inventory </param>
        /// <returns> any leftover stack that could not fit in the inventory, null if no leftover</returns>
        public Item AddItem(Item item)
        {
            return AddItem(item, -1);
        }

        /// <summary>
        /// Add an existing item, merging with existing stacks if possible, to the discarded leftover is instead removed from this function and returned as a OnyxInt
        /// </summary>
        /// <param name="item"> Item added to inventory </param>
        /// <returns> size of the leftover stack that could not fit in the inventory, 0 if no leftover</returns>
        public OnyxInt AddItemDiscardLeftovers(Item item) 
        {
            Item leftoverItem = AddItem(item, -1);
            if (leftoverItem != null)
            {
                OnyxInt leftover = leftoverItem.StackSize;
                leftoverItem.Destroy();
                leftoverItem = null;
                return leftover;
            }
            return 0;
        }

        /// <summary>
        /// Add an existing item and force it into slot specified by forceSlot.
        /// </summary>
        public Item AddItem(Item newItem, int forceSlot)
        {
            return AddItem(newItem, forceSlot, StackBehavior.AllowStacking);
        }

        public Item AddItem(Item newItem, StackBehavior stackBehavior)
        {
            return AddItem(newItem, -1, stackBehavior);
        }

        /// <summary>
        /// Add an existing item and force it into slot specified by forceSlot.
        /// </summary>
        public virtual Item AddItem(Item newItem, int forceSlot, StackBehavior stackBehavior)
        {
            #region Make sure there is room to add item, or redirect to player
            // Guards run in this order: null, missing item data (logged), a non-positive stack
            // (destroyed), and an item already held (ignored, so a stack is never listed twice).
            // Each returns null.
            if (newItem == null)
            {
                return null;
            }

            if (DataObject.IsNullOrEmpty(newItem.ItemData))
            {
                Debug.LogWarning("Tried to add an item with empty ItemData to '" + GameUtilities.GetDebugNameAndType(this) + ".", this);
                return null;
            }

            if (newItem.StackSize <= 0)
            {
                newItem.Destroy();
                return null;
            }

            if (m_Items.Contains(newItem))
            {
                return null;
            }

            // This will return whatever the player's inventory has leftover.
            if (DoesRedirectToPlayer(newItem))
            {
                // The player's inventory applies its own limits. Its leftover is returned to the
                // caller unchanged.
                return GameState.PlayerCharacter.Inventory.AddItem(newItem);
            }
            #endregion

            // Empty stacks are cleared first so they neither count toward the slot limit nor act
            // as merge targets.
            RemoveEmpty();

            // For party members, analytics reports each original item once. Clearing Original
            // stops the same item from being reported again on a later transfer.
            if (IsPartyMember && newItem.Original)
            {
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.ItemAcquired(newItem);
                }
                
                newItem.Original = false;
            }

            OnyxInt maxStackSize = newItem.MaxStackSize;

            #region Infinite Stacking
            // When a item is created, we need to make sure it is not created as an infinite stack.
            if (!newItem.Created && InfiniteStacking
                    && Item.ItemsCanStack(newItem, newItem))
            {
                // A stackable item entering an InfiniteStacking inventory has no stack cap, unless
                // it is marked Created.
                maxStackSize = OnyxInt.PositiveInfinity;
            }
            #endregion

            #region Merging Stacks
            // Merging is skipped for unstackable items, and for forced slots unless ForceStacking
            // is requested. Compatible stacks are filled in list order. If a stack's free space is
            // smaller than the incoming quantity, that much is split off and merged and the loop
            // continues; otherwise everything merges and nothing is left over. Example: with a max
            // of 20, a stack of 15 and 12 incoming, the stack fills to 20 and 7 remain to place.
            if (maxStackSize > 1 && (forceSlot < 0 || stackBehavior == StackBehavior.ForceStacking))
            {
                if (stackBehavior == StackBehavior.AllowStacking
                        || stackBehavior == StackBehavior.ForceStacking)
                {
                    for (int i = 0; i < m_Items.Count; ++i)
                    {
                        Item potentialMergeTarget = m_Items[i];
                        if (Item.ItemsCanStack(potentialMergeTarget, newItem))
                        {
                            OnyxInt spaceInStack = maxStackSize - potentialMergeTarget.StackSize;
                            // The target's acquisition index is refreshed on every merge, so
                            // time-acquired sorting treats the stack as newest.
                            IncrementItemChronologicalIndex(potentialMergeTarget);
                            if (spaceInStack < newItem.StackSize)
                            {
                                // We have more to add, must add all we can to this stack.
                                NotifyItemAdded(potentialMergeTarget); // We must notify because leftovers might get redirected to the "player" (even if not really the player).
                                // This splits off a stack that we can fit into the target stack and keep going to add the rest.
                                Item stackToMerge = newItem.SplitStack(spaceInStack);
                                Item.MergeStacks(ref potentialMergeTarget, stackToMerge);
                            }
                            else
                            {
                                // We exhausted the stack.
                                NotifyItemAdded(potentialMergeTarget); // We must notify because leftovers might get redirected to the "player" (even if not really the player).
                                CallObtainedScripts(newItem);
                                Item.MergeStacks(ref potentialMergeTarget, newItem);
                                return null;
                            }
                        }
                    }
                }
            }
            #endregion

            #region Create Stacks If Exceeds Max Stack Size
            // While slots remain, full-size stacks are split off into new slots. Example: 45
            // incoming with a max of 20 and no merge target adds two stacks of 20 here and leaves
            // 5 for the final add.
            while (m_Items.Count < GetMaxItems() && newItem.StackSize > maxStackSize)
            {
                Item splitTarget = newItem.SplitStack(maxStackSize);
                SetItemStored(splitTarget);
                if (forceSlot >= 0)
                {
                    splitTarget.UiSlot = forceSlot;
                }
                else
                {
                    splitTarget.UiSlot = FirstFreeSlot();
                }

                AddItemHelper(splitTarget);
            }
            #endregion

            // When there is no free slot, or the item is still over the cap, the remainder is
            // returned whole as the leftover.
            if (m_Items.Count >= GetMaxItems() || newItem.StackSize > maxStackSize)
            {
                if (m_EnableInventoryVoiceCues && IsPartyMember)
                {
                    Onyx.SingletonBehavior<ChatterManager>.Instance.StartSoundSetChatter(ChatterEventType.InventoryFull, gameObject, false);
                }
                return newItem;
            }

            if (newItem.StackSize <= 0)
            {
                newItem.Destroy();
                return null;
            }

            // The remainder now fits in one stack and takes either the forced slot or the lowest
            // free one.
            newItem.UiSlot = forceSlot >= 0 ? forceSlot : FirstFreeSlot();
            AddItemHelper(newItem);
            return null;
        }

        /// <summary>
        /// Non-positive counts return null. Otherwise the search runs from the end and takes only
        /// from the first stack whose data ID matches. Example: with two stacks of 5 and 8
        /// requested, 5 come back from the later stack.
        /// </summary>
        public virtual Item RemoveItems(ItemGameData itemData, OnyxInt itemsToRemove)
        {
            if (itemsToRemove <= 0)
            {
                return null;
            }

            // When searching for an item to remove, search from the top of the inventory list to the bottom.
            // This way, when searching for an item goes horizontally (by row) across the inventory display.
            for (int i = m_Items.Count - 1; i >= 0 && itemsToRemove > 0; --i)
            {
                Item item = m_Items[i];
                if (item.ItemData.ID == itemData.ID)
                {
                    return RemoveItem(item, itemsToRemove);
                }
            }

            return null;
        }

        /// <summary>
        /// Removes the whole stack.
        /// </summary>
        public Item RemoveItem(Item item)
        {
            if (item == null)
            {
                return null;
            }

            return RemoveItem(item, item.StackSize);
        }

        /// <summary>
        /// A non-positive stack is destroyed and null returned, whether or not it is held here. A
        /// quantity at or above the stack size removes the held stack itself; a smaller quantity
        /// splits that many off and leaves the rest listed. Items not held here return null, and
        /// placeholder results are destroyed with null returned.
        /// </summary>
        public virtual Item RemoveItem(Item item, OnyxInt quantity)
        {
            if (item == null)
            {
                return null;
            }

            if (item.StackSize <= 0)
            {
                item.Destroy();
                return null;
            }

            Item removedItem = null;
            if (m_Items.Contains(item))
            {
                if (quantity >= item.StackSize)
                {
                    // Remove the item from the inventory, and return it.
                    m_Items.Remove(item);

                    NotifyItemRemoved(item, item.Original);

                    removedItem = item;
                }
                else
                {
                    // Remove some of the stack, and return it.
                    removedItem = item.SplitStack(quantity);
                    // The split piece is marked as stored here even though it is not in the list.
                    // The removal event carries the source stack's Original flag.
                    SetItemStored(removedItem);
                    NotifyItemRemoved(removedItem, item.Original);
                }
            }

            if (removedItem != null && removedItem.IsPlaceholder)
            {
                removedItem.Destroy();
                return null;
            }

            return removedItem;
        }

        /// <summary>
        /// Returns the shortfall: destroyCount minus what was actually removed and destroyed.
        /// Example: asking for 5 when the matching stack holds 3 destroys 3 and returns 2; with no
        /// match it returns 5.
        /// </summary>
        public OnyxInt DestroyItems(ItemGameData item, OnyxInt destroyCount)
        {
            Item newItem = RemoveItems(item, destroyCount);
            if (newItem != null)
            {
                OnyxInt destroyed = destroyCount - newItem.StackSize;
                newItem.Destroy();
                return destroyed;
            }

            return destroyCount;
        }

        /// <summary>
        /// item must not be null, because its StackSize is read before any check.
        /// </summary>
        public void DestroyItem(Item item)
        {
            DestroyItem(item, item.StackSize);
        }

        /// <summary>
        /// Swaps entries by reference without raising events, changing slots or marking the new
        /// item as stored. A null newItem deletes the entry. Returns currentItem when it was found,
        /// otherwise newItem.
        /// </summary>
        public Item ReplaceItem(Item currentItem, Item newItem)
        {
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i] == currentItem)
                {
                    if (newItem == null)
                    {
                        // This could be dangerous as we probably want to keep the ui slots contiguous.
                        m_Items.RemoveAt(i);
                    }
                    else
                    {
                        m_Items[i] = newItem;
                    }

                    return currentItem;
                }
            }

            return newItem;
        }

        /// <summary>
        /// Destroys the specified amount of items.
        /// </summary>
        /// <param name="item"> Item to destroy </param>
        /// <param name="destroyCount"> Number destroyed </param>
        /// <returns> Returns the difference between the specifd amount to destroy and the amount destroyed (0 if no error)</returns>
        public OnyxInt DestroyItem(Item item, OnyxInt destroyCount)
        {
            Item newItem = RemoveItem(item, destroyCount);
            if (newItem != null)
            {
                // Example: destroying 4 from a held stack of 10 splits off 4, destroys them and
                // returns 0.
                OnyxInt destroyed = destroyCount - newItem.StackSize;
                newItem.Destroy();
                return destroyed;
            }

            return destroyCount;
        }

        /// <summary>
        /// This will remove an item off the top of the inventory (ordered by UiSlot).
        /// </summary>
        /// <returns> %1 item in the inventory. </returns>
        public Item PopFirstItem()
        {
            // Compressing first makes index 0 the lowest slot. A single item is removed with a
            // removal event; from a larger stack, one unit is split off and the stack stays.
            CompressSlots();
            if (m_Items.Count > 0)
            {
                Item i = m_Items[0];
                if (i.StackSize == 1)
                {
                    return RemoveItem(i);
                }
                else
                {
                    return i.SplitStack(1);
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the quantity of the specified item that can be added to the inventory
        /// </summary>
        public virtual OnyxInt CanAddItem(Item item, bool isSwap = false)
        {
            // A null item reports no limit.
            if (item == null)
            {
                return OnyxInt.PositiveInfinity;
            }

            if (DoesRedirectToPlayer(item))
            {
                return GameState.PlayerCharacter.Inventory.CanAddItem(item, false);
            }

            // The answer is at most one new stack's worth; room left in existing stacks is not
            // counted. With isSwap the slot-count check is skipped.
            RemoveEmpty();
            if (!isSwap && m_Items.Count >= GetMaxItems())
            {
                return 0;
            }

            if (InfiniteStacking)
            {
                return OnyxInt.PositiveInfinity;
            }

            return item.MaxStackSize;
        }

        /// <summary>
        /// Acts only for party members. It fires the collected data event the first time an item is
        /// looted, triggers item-collected tutorials every time, records newly recruited ship crew
        /// once, notifies PartyManager, and gives perishable consumables a single spoil timer for
        /// the whole stack.
        /// </summary>
        protected void CallObtainedScripts(Item item)
        {
            if (IsPartyMember)
            {
                if (!item.LootedPreviously)
                {
                    item.LootedPreviously = true;
                    item.ItemData.CallDataEvent(DataScriptEvent.OnItemCollected, null);
                }

                TutorialManager.TutorialTrigger tutorialTrigger = new TutorialManager.TutorialTrigger(TutorialEventType.ItemCollected);
                tutorialTrigger.Item = item.ItemData;
                TutorialManager.STriggerTutorialsOfType(tutorialTrigger);

                ShipCrewMember shipCrew = item as ShipCrewMember;
                if (shipCrew != null)
                {
                    if (!Onyx.SingletonBehavior<ShipCrewManager>.Instance.CrewRecruited.Contains(shipCrew.CrewMemberData))
                    {
                        Onyx.SingletonBehavior<ShipCrewManager>.Instance.CrewRecruited.Add(shipCrew.CrewMemberData);
                    }
                }
                
                Onyx.SingletonBehavior<PartyManager>.Instance.NotifyPartyAcquiredItem(item);

                Consumable food = item as Consumable;
                // A negative SpoilHours adds no timer, and an existing timer list is left alone.
                // Example: SpoilHours of 48 at current time T gives every unit one timer ending at
                // T plus 48 hours.
                if (food != null && food.ConsumableGameData.SpoilHours >= 0)
                {
                    if (food.SpoilTimes == null)
                    {
                        food.SpoilTimes = new List<SpoilTimer>();
                    }

                    if (food.SpoilTimes.Count == 0)
                    {
                        food.SpoilTimes.Add(new SpoilTimer(item.StackSize, Onyx.SingletonBehavior<WorldTime>.Instance.CurrentTime + GameTimeInterval.FromHours(food.ConsumableGameData.SpoilHours)));
                    }
                }
            }
        }

        /// <summary>
        /// Sums stack sizes across all stacks and skips nulls. GetItemCount(itemType) counts a
        /// single kind.
        /// </summary>
        public OnyxInt GetItemCount()
        {
            OnyxInt count = 0;
            foreach (Item item in this)
            {
                if (item != null)
                {
                    count += item.StackSize;
                }
            }
            return count;
        }

        /// <summary>
        /// Matches items with ItemData.Equals, whereas RemoveItems matches by ID.
        /// </summary>
        public virtual OnyxInt GetItemCount(ItemGameData itemType)
        {
            OnyxInt count = 0;
            for (int i = 0; i < m_Items.Count; ++i)
            {
                if (m_Items[i] != null && m_Items[i].ItemData.Equals(itemType))
                {
                    count += m_Items[i].StackSize;
                }
            }
            return count;
        }

        /// <summary>
        /// Null entries are never passed to the predicate.
        /// </summary>
        public bool Contains(Predicate<Item> itemPredicate)
        {
            foreach (Item item in this)
            {
                if (item != null && itemPredicate(item))
                {
                    return true;
                }
            }
            return false;
        }

        public bool Contains(ItemGameData itemType)
        {
            return GetItemCount(itemType) > 0;
        }

        /// <summary>
        /// Runs LINQ Contains over this inventory's enumerator with the default equality comparer.
        /// </summary>
        public bool Contains(Item item)
        {
            return Enumerable.Contains(this, item);
        }

        /// <summary>
        /// Subclasses may extend this. An equippable with a renderer is reparented under this
        /// object, placed at its origin with no rotation.
        /// </summary>
        protected virtual void SetItemStored(Item baseItem)
        {
            baseItem.Location = Item.ItemLocation.Stored;
            baseItem.StoredInventory = this;

            Equippable equippable = baseItem as Equippable;
            if (equippable != null && equippable.ItemRenderer != null)
            {
                equippable.ItemRenderer.transform.parent = transform;
                equippable.ItemRenderer.transform.localPosition = Vector3.zero;
                equippable.ItemRenderer.transform.localRotation = Quaternion.identity;
            }
        }

        /// <summary>
        /// When enabled, each item is removed and added back so that AddItem's party-member
        /// handling applies to it. The loop walks backward over the shrinking list. Passing false
        /// does nothing.
        /// </summary>
        public void SetPartyMemberInventory(bool enabled)
        {
            if (enabled)
            {
                for (int i = m_Items.Count - 1; i >= 0; --i)
                {
                    // Only update item if in a different inventory
                    Item item = RemoveItem(m_Items[i]);
                    if (item != null)
                    {
                        int slot = item.UiSlot;
                        AddItem(item);
                        // Restored after the add because AddItem assigns the lowest free slot.
                        item.UiSlot = slot;
                    }
                }
            }
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
        #endregion

        /// <summary>
        /// Unity serializes only MaxItems. The other fields are NonSerialized and get their values
        /// from save data or from these defaults.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            public OnyxInt MaxItems = new OnyxInt();

            /// <summary>
            /// The slot limit used by saves older than version 2; PostLoad copies it into MaxItems
            /// for them.
            /// </summary>
            [System.NonSerialized] public int OldMaxItems = 40;

            [System.NonSerialized] public List<Item> m_Items = new List<Item>();

            [System.NonSerialized] public bool m_hasAddedStartingItems;

            /// <summary>
            /// The next acquisition stamp. Only version 3 saves store it.
            /// </summary>
            [System.NonSerialized] public int m_chronologicalIndex;
        }
    }
}
