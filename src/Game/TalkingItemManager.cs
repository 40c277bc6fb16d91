/*
 * Singleton that maps each Equippable to the spawned GameObject carrying its TalkingItem, and
 * carries that map across saves. CreateTalkingItemObject loads the prefab named in the game data,
 * parents it to the cross-scene root, sets up its TalkingItem and InstanceID, and records the pair
 * in TalkingItems. Before a save, PreSave flattens the map into two parallel GUID lists, which
 * Save writes and LoadVersion2 reads in the same order. After a version 2 load, PostLoad pairs
 * them back by index, finding, respawning or destroying objects as needed. Static helpers search
 * all talking-item game data by script name or GUID.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Onyx;
using Game.GameData;
using System;
using System.Text;
using Newtonsoft.Json;
using System.IO;

namespace Game
{
    [Serializable]
    public class TalkingItemManager : SingletonBehavior<TalkingItemManager>, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID; SaveLoadManager resolves types from such ids when reading saves,
        /// so this value has to stay fixed.
        /// </summary>
        public static readonly Guid TypeID = new Guid( "cb511650-3802-4a10-8832-9bd1d59021ad" );
        /// <summary>
        /// The current format writes two GUID lists. Load still accepts version 1, whose first
        /// section holds fully serialized equippables rather than GUIDs.
        /// </summary>
        public const int SaveVersion = 2;
        [NonSerialized]
        private int m_loadVersion;
        /// <summary>
        /// Entry i of the first list is an equippable's unique id, and entry i of the second is the
        /// instance id of that item's world object. PreSave and the load readers fill both lists;
        /// PostLoad and a game state reset empty them.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public List<Guid> m_serializedTalkingItemEquippables = new List<Guid>();
            [NonSerialized]
            public List<Guid> m_talkingItemObjects = new List<Guid>();

        }
        [HideInInspector]
        private PersistentData m_persistentTalkingItemManager = new PersistentData();
        // we're serializing both the object and the talking item object.  
        // the persistent object that is serialized can be handled by the serialization, and the object
        // will remain around by ref.
        // the second part of the id is for TalkingItemObjects, which is often pulled off the active scene.
        // you might not be able to get a ref from the directly serialized miscobjects list.
        // we can remerge them here on load.
        public Dictionary<Equippable, GameObject> TalkingItems = new Dictionary<Equippable, GameObject>();

        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual Int32 GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// Public and settable; assigning replaces the list held inside PersistentData, which Save
        /// and PostLoad then use.
        /// </summary>
        public List<Guid> m_serializedTalkingItemEquippables
        {
            get
            {
                return m_persistentTalkingItemManager.m_serializedTalkingItemEquippables;
            }
            set
            {
                m_persistentTalkingItemManager.m_serializedTalkingItemEquippables = value;
            }
        }

        private List<Guid> m_talkingItemObjects
        {
            get
            {
                return m_persistentTalkingItemManager.m_talkingItemObjects;
            }
            set
            {
                m_persistentTalkingItemManager.m_talkingItemObjects = value;
            }
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes each list as a count followed by that many GUIDs, equippables first. LoadVersion2
        /// reads in this exact order, so both layouts must change together.
        /// </summary>
        public virtual void Save( BinaryWriter writer )
        {
            PersistentUtils.WriteInt( writer, m_persistentTalkingItemManager.m_serializedTalkingItemEquippables.Count );
            for( int i = 0; i < m_persistentTalkingItemManager.m_serializedTalkingItemEquippables.Count; ++i )
            {
                PersistentUtils.WriteGuid( writer, m_persistentTalkingItemManager.m_serializedTalkingItemEquippables[i] );
            }

            PersistentUtils.WriteInt( writer, m_persistentTalkingItemManager.m_talkingItemObjects.Count );
            for( int i = 0; i < m_persistentTalkingItemManager.m_talkingItemObjects.Count; ++i )
            {
                PersistentUtils.WriteGuid( writer, m_persistentTalkingItemManager.m_talkingItemObjects[i] );
            }
        }

        /// <summary>
        /// Emits two named arrays of GUID strings joined by one comma, putting commas only between
        /// elements. For ids a, b and c the first array holds a, b, c with no comma before a or
        /// after c; an empty list writes an empty array.
        /// </summary>
        public virtual void SaveJson( StringBuilder writer )
        {
            PersistentUtils.WriteJsonArrayBegin( writer, "m_serializedTalkingItemEquippables" );
            for( int i = 0; i < m_persistentTalkingItemManager.m_serializedTalkingItemEquippables.Count; ++i )
            {
                if( i != 0 )
                {
                    PersistentUtils.WriteJsonComma( writer );
                }
                PersistentUtils.WriteJsonArrayValue( writer, m_persistentTalkingItemManager.m_serializedTalkingItemEquippables[i].ToString() );
            }
            PersistentUtils.WriteJsonArrayEnd( writer );
            PersistentUtils.WriteJsonComma( writer );
            PersistentUtils.WriteJsonArrayBegin( writer, "m_talkingItemObjects" );
            for( int i = 0; i < m_persistentTalkingItemManager.m_talkingItemObjects.Count; ++i )
            {
                if( i != 0 )
                {
                    PersistentUtils.WriteJsonComma( writer );
                }
                PersistentUtils.WriteJsonArrayValue( writer, m_persistentTalkingItemManager.m_talkingItemObjects[i].ToString() );
            }
            PersistentUtils.WriteJsonArrayEnd( writer );
        }

        /// <summary>
        /// Registers itself, then dispatches on version; anything other than 1 or 2 throws.
        /// PostLoad later reads the stored m_loadVersion to decide whether to rebuild the map.
        /// </summary>
        public virtual void Load( BinaryReader reader, Int32 version )
        {
            // store off the version number anyways, for clients to look at later.
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );

            switch( m_loadVersion )
            {
                case( 2 ):
                    {
                        LoadVersion2( reader );
                    }
                    break;
                case( 1 ):
                    {
                        LoadVersion1( reader );
                    }
                    break;
                default:
                    throw new System.Exception( "Invalid version number " + version + " passed into TalkingItemManager." );
            }
        }

        /// <summary>
        /// Reads nothing from jsonReader and registers at version 1. Because m_loadVersion keeps
        /// its earlier value, which is 0 unless a binary Load has run, PostLoad skips the rebuild
        /// in that case.
        /// </summary>
        public virtual void LoadJson( Newtonsoft.Json.JsonTextReader jsonReader )
        {
            // Do not set m_loadVersion because we are not restoring an older save formed into a newer save
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, 1 );
        }

        /// <summary>
        /// Clears each list before reading so a second load does not append to earlier data; a
        /// count of zero leaves that list empty.
        /// </summary>
        private void LoadVersion2( BinaryReader reader )
        {
            m_serializedTalkingItemEquippables.Clear();
            int countOfEquippableTalkingItems = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < countOfEquippableTalkingItems; ++i )
            {
                m_persistentTalkingItemManager.m_serializedTalkingItemEquippables.Add( PersistentUtils.ReadGuid( reader ) );
            }

            m_talkingItemObjects.Clear();
            int countOfTalkingItemObjects = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < countOfTalkingItemObjects; ++i )
            {
                m_persistentTalkingItemManager.m_talkingItemObjects.Add( PersistentUtils.ReadGuid( reader ) );
            }
        }

        /// <summary>
        /// In this older layout, each equippable entry is a version and a type GUID followed by the
        /// object's own data. An instance of the resolved type is created and loads those bytes so
        /// the reader moves past them to the object list. No GUIDs are added to
        /// m_serializedTalkingItemEquippables, and PostLoad returns early for version 1.
        /// </summary>
        private void LoadVersion1( BinaryReader reader )
        {
            m_serializedTalkingItemEquippables.Clear();
            int countOfEquippableTalkingItems = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < countOfEquippableTalkingItems; ++i )
            {
                int itemVersion = PersistentUtils.ReadInt( reader );
                Guid itemTypeId = PersistentUtils.ReadGuid( reader );

                Type equippableObjectType = SaveLoadManager.GetObjectTypeForIPersistentGuid( itemTypeId );
                Equippable countedObject = Activator.CreateInstance( equippableObjectType ) as Equippable;
                countedObject.Load( reader, itemVersion );
            }

            m_talkingItemObjects.Clear();
            int countOfTalkingItemObjects = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < countOfTalkingItemObjects; ++i )
            {
                m_persistentTalkingItemManager.m_talkingItemObjects.Add( PersistentUtils.ReadGuid( reader ) );
            }
        }

        /// <summary>
        /// Paired with the Unsubscribe in OnyxDestroy so the reset handler lives only as long as
        /// this manager.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            GameState.OnReset.Subscribe( OnGameStateReset );
        }

        /// <summary>
        /// Drops all mappings and pending GUIDs for every resetStyle; it only clears references and
        /// does not destroy the spawned GameObjects.
        /// </summary>
        private void OnGameStateReset( GameState.ResetStyle resetStyle )
        {
            TalkingItems.Clear();

            m_serializedTalkingItemEquippables.Clear();
            m_talkingItemObjects.Clear();
        }

        /// <summary>
        /// Returns null when the game data names no prefab or the asset fails to load; a non-null
        /// result means the pair is already in TalkingItems.
        /// </summary>
        public TalkingItem AddTalkingItem( Equippable equippable, GameData.TalkingItemComponent gameData )
        {
            return CreateTalkingItemObject( equippable, gameData );
        }

        /// <summary>
        /// Destroys with DestroyGameObjectImmediate, unlike OnyxDestroy and PostLoad, which use
        /// DestroyGameObject. An equippable with no entry is ignored.
        /// </summary>
        public void DestroyTalkingItem( Equippable equippable )
        {
            // Did we spawn a misc object for this equippable?
            GameObject talkingItem = null;
            if( TalkingItems.TryGetValue( equippable, out talkingItem ) )
            {
                // Destroy that misc object
                ResourceManager.DestroyGameObjectImmediate( talkingItem );
                TalkingItems.Remove( equippable );
            }
        }

        /// <summary>
        /// Returns null when the equippable has no spawned object.
        /// </summary>
        public GameObject GetTalkingItemObject( Equippable equippable )
        {
            GameObject obj = null;
            TalkingItems.TryGetValue( equippable, out obj );

            return obj;
        }

        // Returns the GameObject representing the item that the character equipped
        public GameObject GetTalkingItemEquippedBy( GameObject character )
        {
            // Linear scan in dictionary order; if several items share that owner, the first one
            // the enumeration reaches is returned.
            foreach( Equippable equippable in TalkingItems.Keys )
            {
                if( equippable.EquippedOwner == character )
                    return TalkingItems[equippable];
            }

            return null;
        }

        /// <summary>
        /// Destroys every spawned object before clearing the map, then removes the reset handler
        /// added in OnyxAwake.
        /// </summary>
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            foreach( GameObject gameObject in TalkingItems.Values )
            {
                ResourceManager.DestroyGameObject( gameObject );
            }

            TalkingItems.Clear();

            GameState.OnReset.Unsubscribe( OnGameStateReset );
        }

        /// <summary>
        /// Spawns and registers the world object for one equippable. Each early exit returns null
        /// and records nothing.
        /// </summary>
        private TalkingItem CreateTalkingItemObject( Equippable equippable, GameData.TalkingItemComponent gameData )
        {
            // With no prefab name, no object is created and null is returned.
            if( string.IsNullOrEmpty( gameData.TalkingItemPrefab ) )
                return null;

            // create the GameObject
            GameObject itemObject = ResourceManager.LoadAsset( gameData.TalkingItemPrefab, 
                                                               AssetBundleHint.Items, 
                                                               true, 
                                                               RootObjectContainer.ContainerType.LocalScene ) as GameObject;
            if( itemObject == null )
                return null;

            // Parent it
            RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.CrossScene ).ParentGameObjectToRootContainer( itemObject );
            // Resetting position after reparenting places the object at the container's origin.
            itemObject.transform.localPosition = Vector3.zero;

            // Setup the talking item component with the init data
            TalkingItem itemComponent = ResourceManager.GetOrAddComponent<TalkingItem>( itemObject );
            // Initialize links the component back to the equippable, which its combat filtering
            // and Owner rely on.
            if( itemComponent )
            {
                itemComponent.Initialize( equippable, gameData );
            }

            InstanceID spawnedID = ResourceManager.GetOrAddComponent<InstanceID>( itemObject );

            if( spawnedID )
            {
                // Assigns the fixed TalkingItemGuid from game data, so this item's object gets the
                // same instance id each time it spawns; PostLoad finds objects through
                // InstanceID.GetObjectByID.
                InstanceID.AssignGUID( spawnedID, gameData.TalkingItemGuid );
            }

            // Dictionary.Add throws if this equippable is already mapped, so an equippable can be
            // added only once until DestroyTalkingItem removes it.
            TalkingItems.Add( equippable, itemObject );

            // Looks the component up again instead of returning itemComponent; both come from the
            // same object.
            return itemObject.GetComponent<TalkingItem>();
        }

        /// <summary>
        /// Both lists are filled in one pass over the map, so index i in each refers to the same
        /// pair; PostLoad relies on that pairing.
        /// </summary>
        public void PreSave()
        {
            // Clear prev save data
            m_serializedTalkingItemEquippables.Clear();
            m_talkingItemObjects.Clear();

            // we need to pack this into the save as we go too, so first, build the serialized ids for all counted items
            foreach( KeyValuePair<Equippable,GameObject> tuple in TalkingItems )
            {
                m_serializedTalkingItemEquippables.Add( tuple.Key.GetUniqueID() );
                m_talkingItemObjects.Add( InstanceID.GetObjectID( tuple.Value ) );
            }
        }

        /// <summary>
        /// For each saved pair, it finds the world object by instance id and the equippable by
        /// unique id. If the equippable is gone, the object is destroyed. If the object is missing,
        /// it tries the game data's ItemGuidString, and failing that spawns a fresh object with
        /// AddTalkingItem. Surviving pairs go back into TalkingItems under the cross-scene root.
        /// </summary>
        public void PostLoad()
        {
            if( m_loadVersion != 2 )  // old save, nothing to fix up.
                return;

            // fixup our relationship with talking item gameobjects on a load.
            int count = m_serializedTalkingItemEquippables.Count;
            // Pairing by index needs equal lengths. On a mismatch nothing is rebuilt, and the
            // lists stay filled because the clearing at the end is skipped.
            if( count != m_talkingItemObjects.Count )
            {
                Debug.LogError( "Count mismatch between equippables and item objects" );
                return;
            }
            for( int index = 0; index < count; ++index )
            {
                // lookup our talking item world object.
                GameObject itemObject = InstanceID.GetObjectByID( m_talkingItemObjects[index] );

                // lookup our equippable object.
                Equippable equip = OnyxObject.FindObjectByID( m_serializedTalkingItemEquippables[index] ) as Equippable;
                if( equip == null )  // remove talking item's miscobj
                {
                    ResourceManager.DestroyGameObject( itemObject );
                    continue;
                }

                // Create a new talking item if necessary
                if( itemObject == null )
                {
                    GameData.TalkingItemComponent gameData = equip.EquippableGameData.GetComponent<GameData.TalkingItemComponent>();

                    if( gameData != null )
                    {
                        // try to reload
                        itemObject = InstanceID.GetObjectByID( new Guid( gameData.ItemGuidString ) );
                        if( itemObject == null )
                        {
                            // not found, create it anew
                            equip.TalkingItem = AddTalkingItem( equip, gameData );
                            if( equip.TalkingItem != null )
                                equip.TalkingItem.Item = equip;
                            continue;
                        }
                    }
                }

                // Reached with a null object when the equippable has no TalkingItemComponent, in
                // which case the pair is dropped.
                if( itemObject == null )
                    continue;

                // readd our talking item to our list.
                TalkingItems.Add( equip, itemObject );

                // parent to root object world as necessary
                itemObject.transform.parent = RootObjectContainer.GetRootObjectContainer( RootObjectContainer.ContainerType.CrossScene ).transform;
                // Resetting position after reparenting places the object at the container's
                // origin.
                itemObject.transform.localPosition = Vector3.zero;
            }

            // clear our lists, we're done with loading these lists of guids.
            m_serializedTalkingItemEquippables.Clear();
            m_talkingItemObjects.Clear();
        }

        // static methods
        public static void GetTalkingItemNames( List<string> buffer )
        {
            // Appends to buffer without clearing it, one ScriptName per talking item, in the order
            // CustomGameDataLookup returns them.
            IList<EquippableGameData> talkingItems = CustomGameDataLookup.GetAllTalkingItems();
            for( int i = 0; i < talkingItems.Count; ++i )
            {
                GameData.TalkingItemComponent talkingItem = talkingItems[i].GetComponent<GameData.TalkingItemComponent>();
                buffer.Add( talkingItem.ScriptName );
            }
        }

        /// <summary>
        /// Same walk as GetTalkingItemNames but collects TalkingItemGuid values; buffer is appended
        /// to, not cleared.
        /// </summary>
        public static void GetTalkingItemGuids( List<Guid> buffer )
        {
            IList<EquippableGameData> talkingItems = CustomGameDataLookup.GetAllTalkingItems();
            for( int i = 0; i < talkingItems.Count; ++i )
            {
                GameData.TalkingItemComponent talkingItem = talkingItems[i].GetComponent<GameData.TalkingItemComponent>();
                buffer.Add( talkingItem.TalkingItemGuid );
            }
        }

        /// <summary>
        /// Linear search for an exact, case-sensitive ScriptName match; returns the first match, or
        /// null if none matches.
        /// </summary>
        public static GameData.TalkingItemComponent Parse( string name )
        {
            IList<EquippableGameData> talkingItems = CustomGameDataLookup.GetAllTalkingItems();
            for( int i = 0; i < talkingItems.Count; ++i )
            {
                GameData.TalkingItemComponent talkingItem = talkingItems[i].GetComponent<GameData.TalkingItemComponent>();
                if( talkingItem.ScriptName == name )
                    return talkingItem;
            }

            return null;
        }

        /// <summary>
        /// Reverse of the GUID lookup; returns string.Empty rather than null when no item has that
        /// GUID.
        /// </summary>
        public static string GetTalkingItemName( Guid guid )
        {
            IList<EquippableGameData> talkingItems = CustomGameDataLookup.GetAllTalkingItems();
            for( int i = 0; i < talkingItems.Count; ++i )
            {
                GameData.TalkingItemComponent talkingItem = talkingItems[i].GetComponent<GameData.TalkingItemComponent>();
                if( talkingItem.TalkingItemGuid == guid )
                    return talkingItem.ScriptName;
            }

            return string.Empty;
        }
    }
}
