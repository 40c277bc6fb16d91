/*
 * Presents several member inventories as one inventory without copying their items. A lookup maps
 * each tracked item to the member that holds it, so that RemoveItem and AddItem can route calls to
 * that member. AddInventory subscribes to each member's add and remove events and re-raises them
 * as this inventory's own; RemoveInventory undoes both the subscription and that member's lookup
 * entries. Enumeration walks this object's own item list first and then each member in list order.
 * Persistence writes and reads only the base inventory data, prefixed by the base save version.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using UnityEngine;
using Onyx;
using System.IO;
using Newtonsoft.Json;
using System.Text;

namespace Game
{
    /// <summary>
    /// Inventory type that allows us to combine multiple inventories into one giant inventory without copying the items.
    /// </summary>
    [System.Serializable]
    public class CombinedInventory : BaseInventory, IEnumerable<Item>
    {
        //----------------------
        /// Constants
        //----------------------

        public static readonly System.Guid TypeID = new System.Guid( "eaf2d37d-e7e5-4ade-8953-28f49b6770c0" );
        /// <summary>
        /// Load accepts only this value; any other version throws.
        /// </summary>
        public const int SaveVersion = 1;

        //----------------------
        // Member Data
        //----------------------

        [System.NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// Maps each tracked item to the member inventory holding it. AddInventory fills it for
        /// items that pass its condition, and AddItem fills it when a member takes a new item.
        /// RemoveInventory empties it per member. Items that reach a member by any other route are
        /// forwarded as events only and are never entered here.
        /// </summary>
        Dictionary<Item, BaseInventory> m_InventoryLookup = new Dictionary<Item, BaseInventory>();
        /// <summary>
        /// Members in insertion order, which sets both the member AddItem tries first and the
        /// enumeration order; AddInventory refuses duplicates.
        /// </summary>
        public List<BaseInventory> CombinedInventories = new List<BaseInventory>();
        /// <summary>
        /// The first non-null inventory ever passed to AddInventory; RemoveItem falls back to it
        /// for untracked items. It is cleared, not reassigned to another member, when that member
        /// is removed.
        /// </summary>
        private BaseInventory m_DefaultInventory = null;
        private string m_groupName = null;

        #region Persistent Data

        /// <summary>
        /// This class should be in sync with the non-persistent data above. Any modifications here should be reflected in the save and load functions.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
        }

        #endregion

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save( BinaryWriter writer )
        {
            // The base version is written ahead of the base data so LoadVersion1 can read it back
            // and hand it to base.Load; the two must stay in this order.
            Onyx.PersistentUtils.WriteInt( writer, base.GetSaveVersion() );
            base.Save( writer );
        }

        public override void SaveJson( StringBuilder writer )
        {
            base.SaveJson( writer );
        }

        public override void Load( BinaryReader reader, int version )
        {
            m_loadVersion = version;
            switch ( m_loadVersion )
            {
                case SaveVersion:
                    LoadVersion1( reader );
                    break;

                default:
                    throw new System.Exception( "Invalid version number " + version + " passed into CombinedInventory." );
            }
        }

        /// <summary>
        /// Reads nothing from the JSON reader, so nothing written by SaveJson is restored here.
        /// </summary>
        public override void LoadJson( JsonTextReader jsonReader )
        {
        }

        private void LoadVersion1( BinaryReader reader )
        {
            int baseInventoryVersion = Onyx.PersistentUtils.ReadInt( reader );
            base.Load( reader, baseInventoryVersion );
        }

        public string GetName()
        {
            return m_groupName;
        }

        /// <summary>
        /// True as soon as any member allows infinite stacking; false when there are no members.
        /// </summary>
        public override bool InfiniteStacking
        {
            get
            {
                foreach ( BaseInventory iter in CombinedInventories )
                {
                    if ( iter.InfiniteStacking )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reports no limit, whatever the members' own limits are.
        /// </summary>
        public override OnyxInt GetMaxItems()
        {
            return OnyxInt.PositiveInfinity;
        }

        #region IEnumerable

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator( this );
        }

        public override IEnumerator<Item> GetEnumerator()
        {
            return new Enumerator( this );
        }

        /// <summary>
        /// For m_currentInventory, -1 means this combined object's own ItemList and 0 and up index
        /// CombinedInventories. Example: with an empty own list and members A with two items, B
        /// with none and C with one, it yields A[0], A[1], C[0].
        /// </summary>
        public sealed class Enumerator : IEnumerator<Item>
        {
            private CombinedInventory m_inventory;
            private int m_currentInventory = -1;
            private int m_currentItem = -1;

            object IEnumerator.Current
            {
                get { return Current; }
            }

            /// <summary>
            /// Returns null once enumeration has run past the last member, because GetInventory
            /// then yields null.
            /// </summary>
            public Item Current
            {
                get
                {
                    BaseInventory inventory = GetInventory( m_currentInventory );
                    if ( inventory != null && inventory.ItemList.Count > m_currentItem )
                    {
                        return inventory.ItemList[ m_currentItem ];
                    }

                    return null;
                }
            }

            /// <summary>
            /// Maps negative indices to the combined inventory itself, valid indices to members,
            /// and anything past the end to null, which MoveNext treats as finished.
            /// </summary>
            private BaseInventory GetInventory( int index )
            {
                if ( index < 0 )
                {
                    return m_inventory;
                }
                else if ( index < m_inventory.CombinedInventories.Count )
                {
                    return m_inventory.CombinedInventories[ index ];
                }

                return null;
            }

            public Enumerator( CombinedInventory inventory )
            {
                m_inventory = inventory;
            }

            public bool MoveNext()
            {
                BaseInventory inventory = GetInventory( m_currentInventory );
                if ( inventory != null )
                {
                    // Steps to the next item. The loop below moves on to the next member whenever
                    // the current list is used up, skipping empty members and resetting the item
                    // index to 0.
                    ++m_currentItem;

                    // Find next inventory with items in it.
                    while ( inventory != null && m_currentItem >= inventory.ItemList.Count )
                    {
                        ++m_currentInventory;
                        inventory = GetInventory( m_currentInventory );
                        m_currentItem = 0;
                    }

                    // False once the index has run past the last member; later calls also return
                    // false because GetInventory keeps returning null.
                    return inventory != null;
                }

                return false;
            }

            /// <summary>
            /// Reset the enumeration.
            /// </summary>
            public void Reset()
            {
                // Returns to the pre-start position, so the next MoveNext begins again at this
                // object's own list.
                m_currentInventory = -1;
                m_currentItem = -1;
            }

            public void Dispose()
            {
            }
        }

        #endregion



        protected override void OnyxDestroy()
        {
            // Unsubscribes from every member before the base teardown, so members no longer call
            // back into this object.
            ClearInventories();

            base.OnyxDestroy();
        }

        public void Initialize( string groupName, BaseInventory primaryInventory )
        {
            // Unlike the list overload, this one drops any existing members first.
            ClearInventories();
            m_groupName = groupName;

            AddInventory( primaryInventory, null );
        }

        public void Initialize( string groupName, IList<BaseInventory> inventories )
        {
            // Existing members are kept, and inventories already present are skipped by
            // AddInventory.
            m_groupName = groupName;

            for ( int iter = 0; iter < inventories.Count; ++iter )
            {
                AddInventory( inventories[ iter ], null );
            }
        }

        /// <summary>
        /// Add an inventory to this combined inventory.
        /// </summary>
        /// <param name="inventory"></param>
        public void AddInventory( BaseInventory inventory )
        {
            AddInventory( inventory, null );
        }

        public void AddInventory( BaseInventory inventory, System.Predicate<Item> condition )
        {
            if ( inventory == null )
            {
                return;
            }

            // This is set before the duplicate check, so the first non-null inventory passed in
            // becomes the default even if it is already a member.
            if ( m_DefaultInventory == null )
            {
                m_DefaultInventory = inventory;
            }

            // An already-added inventory is ignored, so its events are not subscribed twice and
            // its items are not registered again.
            if ( CombinedInventories.Contains( inventory ) )
            {
                return;
            }

            // Listen to the inventory so we can forward the events (to avoid having to loop over each BaseInventory here to add/remove an EventHandlers)
            inventory.OnAdded.Subscribe( OnItemAddedToMember );
            inventory.OnRemoved.Subscribe( OnItemRemovedFromMember );

            // Add the inventory into the inventory list
            CombinedInventories.Add( inventory );

            // Each non-null item that passes the condition is registered once and announced
            // through NotifyItemAdded. An item already tracked under another member only triggers
            // a warning and stays mapped to that first member. Items that fail the condition stay
            // in the member and are still enumerated and counted, but are not in the lookup.
            Item item = null;
            for ( int index = 0; index < inventory.ItemList.Count; ++index )
            {
                item = inventory.ItemList[ index ];
                if ( item == null || item == null )
                {
                    Debug.LogWarning( "CombinedInventory.Initialize() - Found null inventory item" );
                    continue;
                }

                if ( condition != null && !condition( item ) )
                {
                    continue;
                }

                if ( m_InventoryLookup.ContainsKey( item ) )
                {
                    Debug.LogWarning( "CombinedInventory: Inventory Item: " + item + " is already in the combined list." );
                }
                else
                {
                    m_InventoryLookup.Add( item, inventory );

                    NotifyItemAdded( item );
                }
            }
        }

        public void ClearInventories()
        {
            // Runs backwards because RemoveInventory removes from CombinedInventories, which would
            // shift later indices during a forward loop.
            for ( int inventoryIter = CombinedInventories.Count - 1; inventoryIter >= 0; --inventoryIter )
            {
                RemoveInventory( CombinedInventories[ inventoryIter ] );
            }
        }

        public void RemoveInventory( BaseInventory inventory )
        {
            // remove the bubble up events.
            inventory.OnAdded.UnsubscribeSafe( OnItemAddedToMember );
            inventory.OnRemoved.UnsubscribeSafe( OnItemRemovedFromMember );


            // Iterates over a copied array because removing from a Dictionary while enumerating it
            // throws.
            foreach ( KeyValuePair<Item, BaseInventory> iter in m_InventoryLookup.ToArray() )
            {
                if ( iter.Value == inventory )
                {
                    m_InventoryLookup.Remove( iter.Key );
                }
            }

            CombinedInventories.Remove( inventory );

            if ( m_DefaultInventory == inventory )
            {
                m_DefaultInventory = null;
            }
        }

        /// <summary>
        /// Re-raises a member's event with that member as sender, so listeners on the combined
        /// inventory see which member changed; the lookup is not updated here.
        /// </summary>
        void OnItemAddedToMember( BaseInventory sender, Item item )
        {
            OnAdded.Trigger( sender, item );
        }

        void OnItemRemovedFromMember( BaseInventory sender, Item item, bool original )
        {
            OnRemoved.Trigger( sender, item, original );
        }

        public override int Count
        {
            get
            {
                // Sums the member counts, skipping empty members, then adds the items held by the
                // combined inventory itself. Example: members holding 3 and 0 items plus 1 item in
                // the base give 4.
                int count = 0;
                for ( int iter = 0; iter < CombinedInventories.Count; ++iter )
                {
                    if ( !CombinedInventories[ iter ].IsEmpty() )
                    {
                        count += CombinedInventories[ iter ].Count;
                    }
                }

                return count + base.Count;
            }
        }

        public override Item RemoveItem( Item item, OnyxInt quantity )
        {
            // Items missing from the lookup are routed to the default inventory after a warning.
            BaseInventory inventory = FindInventoryForItem( item );
            if ( inventory == null )
            {
                Debug.LogWarning( "CombinedInventory.TakeItem - Unable to find inventory to take item: " + item );
                inventory = m_DefaultInventory;
            }

            // Take the item out
            Item removed = base.RemoveItem( item, quantity );
            return inventory != null ? inventory.RemoveItem( item, quantity ) : removed;
        }

        public override Item AddItem( Item newItem, int forceSlot, StackBehavior stackBehavior )
        {
            if ( newItem == null )
            {
                return null;
            }

            BaseInventory inventory = FindInventoryForItem( newItem );

            // If the item is already in an inventory just leave it there (this implies we're modifying, not adding the item).
            if ( inventory == null )
            {
                // Offers the item to each member in order, passing on whatever each one hands
                // back; forceSlot is not passed to the members.
                foreach ( BaseInventory iter in CombinedInventories )
                {
                    Item oldItem = newItem;

                    // add the item to the next inventory.
                    newItem = iter.AddItem( newItem, stackBehavior );

                    // Record this inventory as having the item.
                    if ( newItem != oldItem )
                    {
                        // A different return value means this member took the offered object, so
                        // that object is mapped to this member.
                        m_InventoryLookup.Add( oldItem, iter );
                    }

                    // If that inventory filled the stack then return
                    if ( newItem == null )
                    {
                        break;
                    }
                }
                // Null when some member took everything; otherwise the remainder that no member
                // accepted.
                return newItem;
            }

            return inventory.AddItem( newItem, stackBehavior );
        }

        /// <summary>
        /// Asks every member in order, lowering the remaining count by the size of each returned
        /// stack and merging the returned stacks into one. Example: asking for 5 where A returns a
        /// stack of 3 leaves 2 to request from B. Returns null when no member returned anything.
        /// </summary>
        public override Item RemoveItems( ItemGameData itemData, OnyxInt itemsToRemove )
        {
            Item retVal = null;

            foreach ( BaseInventory inventory in CombinedInventories )
            {
                Item returnedItems = inventory.RemoveItems( itemData, itemsToRemove );
                if ( returnedItems != null )
                {
                    itemsToRemove -= returnedItems.StackSize;

                    if ( retVal == null )
                    {
                        retVal = returnedItems;
                    }
                    else
                    {
                        Item.MergeStacks( ref retVal, returnedItems );
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Overridden with an empty body, so the base behaviour does not run for this inventory.
        /// </summary>
        protected override void SetItemStored( Item baseItem )
        {
        }

        /// <summary>
        /// Null when the item is not in the lookup; callers then fall back to the default inventory
        /// or offer the item to every member.
        /// </summary>
        private BaseInventory FindInventoryForItem( Item itemToFind )
        {
            BaseInventory retVal = null;
            m_InventoryLookup.TryGetValue( itemToFind, out retVal );

            return retVal;
        }
    }
}
