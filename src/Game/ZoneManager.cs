/*
 * Keeps, for each map of a zone, a root GameObject and a tracked list of the objects parented
 * under it. It switches which map's root is active and passes path queries through to a zone
 * graph. Before a save, PreSave turns each root's tracked objects that carry a Persistence
 * component into two parallel lists: map keys, and object lists. Save and SaveJson write those
 * lists, Load reads them back, and PostLoad reparents each loaded object to the root for its key.
 * Preactivate first pulls each root's untracked transform children into its tracked list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using Onyx;
using Game.GameData;
using Newtonsoft.Json;

namespace Game
{
    [Serializable]
    public class ZoneManager : SingletonBehavior<ZoneManager>, IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// GetSaveVersion reports this value. Load accepts only version 1 and throws for any other
        /// version.
        /// </summary>
        public const int SaveVersion = 1;

        /// <summary>
        /// Holds the version passed to the most recent Load. NonSerialized keeps it out of Unity's
        /// serialized state.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion = 0;

        /// <summary>
        /// GetTypeID returns this value, so it identifies this type in save data.
        /// </summary>
        public static readonly Guid TypeID = new Guid("9506d56c-13ee-4f66-af4d-32ac4937b01d");

        /// <summary>
        /// Static, so it is shared by every instance. ToggleZoneDebug flips it, and ShowZoneDebug
        /// ORs it with the per-instance DebugZoneGraph flag.
        /// </summary>
        private static bool s_debugZoneGraph = false;

        public ZoneGameDataReference Zone;

        /// <summary>
        /// OnyxAwake forces this to false, so a value set in the inspector does not survive awake.
        /// </summary>
        public bool DebugZoneGraph = false;

        [HideInInspector]
        private PersistentData m_persistentZoneManager = new PersistentData();

        /// <summary>
        /// Caches the current map. None means unknown, and GetActiveMap then rebuilds it from which
        /// root is active.
        /// </summary>
        private MapType ActiveScene = MapType.None;

        /// <summary>
        /// Both lists are NonSerialized, so Unity does not keep them. Their contents come only from
        /// PreSave or LoadVersion1.
        /// </summary>
        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public List<MapType> m_dynamicChildrenKeys = new List<MapType>();

            [NonSerialized]
            public List<GameObjectList> m_dynamicChildrenValues = new List<GameObjectList>();
        }

        [Serializable]
        public class ReferencedZoneObject
        {
            public MapType MapLocation;
            public Vector3 Position;
            public string CachedDebugName;
            public string InstanceIDGuidString;
        }

        /// <summary>
        /// One entry per map. Root is the transform parent of every object AddZoneObject tracks,
        /// and RootMap is the map that root stands for.
        /// </summary>
        [Serializable]
        class ZoneRoot
        {
            public List<ZoneObject> ZoneObjectChildren = new List<ZoneObject>();
            public MapType RootMap;
            public GameObject Root;

            /// <summary>
            /// Removes only the first entry holding obj and does nothing if there is none. The
            /// object's transform parent is left unchanged.
            /// </summary>
            public void RemoveZoneObject( GameObject obj )
            {
                for( int i = 0; i < ZoneObjectChildren.Count; ++i )
                {
                    if( ZoneObjectChildren[i].GameObj == obj )
                    {
                        ZoneObjectChildren.RemoveAt( i );
                        break;
                    }
                }
            }

            /// <summary>
            /// The index must be in range, or List.RemoveAt throws ArgumentOutOfRangeException.
            /// </summary>
            public void RemoveZoneObject( int index )
            {
                ZoneObjectChildren.RemoveAt( index );
            }

            /// <summary>
            /// Appends without checking for an existing entry, so callers check first.
            /// VerifyZoneRootChildren uses HasTrackedChild, and ParentGameObjectToZoneMap adds only
            /// when the object's current root differs.
            /// </summary>
            public void AddZoneObject( GameObject obj )
            {
                ZoneObject newObj = new ZoneObject();
                newObj.GameObj = obj;
                newObj.CurrentMap = RootMap;

                ZoneObjectChildren.Add( newObj );

                // Reparents only when needed. Assigning transform.parent keeps the object's world
                // position.
                if( obj.transform.parent != Root.transform )
                {
                    obj.transform.parent = Root.transform;
                }

            }

            /// <summary>
            /// A linear scan of the tracked entries, comparing with Unity's GameObject equality.
            /// </summary>
            public bool HasTrackedChild( GameObject obj )
            {
                for( int i = 0; i < ZoneObjectChildren.Count; ++i )
                {
                    if( ZoneObjectChildren[i].GameObj == obj )
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        [Serializable]
        class ZoneObject
        {
            public GameObject GameObj;
            public MapType CurrentMap;
        }

        /// <summary>
        /// Serialized, so roots and their tracked children are set up in the scene rather than
        /// built at runtime.
        /// </summary>
        [SerializeField]
        List<ZoneRoot> ZoneRoots = new List<ZoneRoot>();

        [SerializeField]
        List<ReferencedZoneObject> ReferencedZoneObjects = new List<ReferencedZoneObject>();

        [SerializeField]
        private Game.ZoneGraph m_zoneGraph = new Game.ZoneGraph();

        private static List<ZoneGameData> s_allZones;
        /// <summary>
        /// Loaded lazily on first access and then cached in a static field. Zone data that appears
        /// after the first call is not picked up.
        /// </summary>
        public static List<ZoneGameData> AllZones
        {
            get
            {
                if( s_allZones == null )
                {
                    s_allZones = new List<ZoneGameData>();
                    ResourceManager.GetGameDataObjects<ZoneGameData>( s_allZones );
                }
                return s_allZones;
            }
        }

        public static void ToggleZoneDebug()
        {
            s_debugZoneGraph = !s_debugZoneGraph;
        }

        /// <summary>
        /// Returns the first zone whose MapsInZone contains a map with the same MapType, or null if
        /// no zone does. map must be non-null because its MapType is read in the loop.
        /// </summary>
        public static ZoneGameData GetZoneDataForMap( MapGameData map )
        {
            for( int i = 0; i < ZoneManager.AllZones.Count; ++i )
            {
                List<MapGameData> allZoneMaps = ZoneManager.AllZones[i].MapsInZone;
                for( int j = 0; j < allZoneMaps.Count; ++j )
                {
                    if( allZoneMaps[j].MapType == map.MapType )
                    {
                        return ZoneManager.AllZones[i];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Clears the instance debug flag and moves the manager to the world origin.
        /// </summary>
        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            this.DebugZoneGraph = false;
            gameObject.transform.position = Vector3.zero;
        }

        /// <summary>
        /// Unity editor callback. The graph is drawn when either the instance flag or the static
        /// flag is set.
        /// </summary>
        public void OnDrawGizmos() 
        {
            if( ShowZoneDebug() )
            {
                m_zoneGraph.DrawEditorDebug();
            }
        }

        private bool ShowZoneDebug()
        {
            return DebugZoneGraph || s_debugZoneGraph;
        }

        /// <summary>
        /// Verifies children before MarkAsInstance, so any untracked children are already in the
        /// lists at that point.
        /// </summary>
        protected override void Preactivate()
        {
            base.Preactivate();
            VerifyZoneRootChildren();
            MarkAsInstance();
        }

        #region Interface IPersistentData
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return ZoneManager.SaveVersion;
        }

        /// <summary>
        /// Wraps the list held in m_persistentZoneManager, so the list can be replaced as well as
        /// read.
        /// </summary>
        private List<MapType> m_dynamicChildrenKeys
        {
            get { return m_persistentZoneManager.m_dynamicChildrenKeys; }
            set { m_persistentZoneManager.m_dynamicChildrenKeys = value; }
        }

        private List<GameObjectList> m_dynamicChildrenValues
        {
            get { return m_persistentZoneManager.m_dynamicChildrenValues; }
            set { m_persistentZoneManager.m_dynamicChildrenValues = value; }
        }
        
        /// <summary>
        /// Whether this object should be saved.
        /// </summary>
        /// <returns>True by default.</returns>
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Saves this object.  PreSave should be called before this.
        /// </summary>
        /// <param name="writer">Writer to save object info to.</param>
        public virtual void Save( BinaryWriter writer )
        { 
            // Binary layout: key count, then each key as an enum. After that comes the value
            // count, then for each value its save version, its type guid and its own data.
            // LoadVersion1 reads back in exactly this order.
            PersistentUtils.WriteInt( writer, m_persistentZoneManager.m_dynamicChildrenKeys.Count );
            for( int i = 0; i < m_persistentZoneManager.m_dynamicChildrenKeys.Count; ++i )
            {
                PersistentUtils.WriteEnum( writer, m_persistentZoneManager.m_dynamicChildrenKeys[i] );
            }

            PersistentUtils.WriteInt( writer, m_persistentZoneManager.m_dynamicChildrenValues.Count );
            for( int i = 0; i < m_persistentZoneManager.m_dynamicChildrenValues.Count; ++i )
            {
                // Version and guid come before each list's data so LoadVersion1 can create the
                // right type and load it with the matching version.
                PersistentUtils.WriteInt( writer, m_persistentZoneManager.m_dynamicChildrenValues[i].GetSaveVersion() );
                PersistentUtils.WriteGuid( writer, m_persistentZoneManager.m_dynamicChildrenValues[i].GetTypeID() );
                m_persistentZoneManager.m_dynamicChildrenValues[i].PreSave();
                m_persistentZoneManager.m_dynamicChildrenValues[i].Save( writer );
            }
        }

        /// <summary>
        /// Saves this object's JSON representation.  PreSave should be called before this.
        /// </summary>
        /// <param name="writer">Writer to save object json info to.</param>
        public virtual void SaveJson( StringBuilder writer )
        {
            // Writes two named arrays. A comma goes in front of every element except the first, so
            // a list of three keys gives a, b, c. Keys are written as their enum names.
            PersistentUtils.WriteJsonArrayBegin( writer, "m_dynamicChildrenKeys" );
            for( int i = 0; i < m_persistentZoneManager.m_dynamicChildrenKeys.Count; ++i )
            {
                if ( i != 0 )
                {
                    PersistentUtils.WriteJsonComma( writer );
                }
                PersistentUtils.WriteJsonArrayValue( writer, m_persistentZoneManager.m_dynamicChildrenKeys[i].ToString() );
            }
            PersistentUtils.WriteJsonArrayEnd( writer );
            // Separates the keys array from the values array.
            PersistentUtils.WriteJsonComma( writer );

            PersistentUtils.WriteJsonArrayBegin( writer, "m_dynamicChildrenValues" );
            for( int i = 0; i < m_persistentZoneManager.m_dynamicChildrenValues.Count; ++i )
            {
                if ( i != 0 )
                {
                    PersistentUtils.WriteJsonComma( writer );
                }
                // Each value's JSON is wrapped in its own object, after that value's PreSave.
                PersistentUtils.WriteJsonObjectBegin( writer );
                m_persistentZoneManager.m_dynamicChildrenValues[i].PreSave();
                m_persistentZoneManager.m_dynamicChildrenValues[i].SaveJson( writer );
                PersistentUtils.WriteJsonObjectEnd( writer );
            }
            PersistentUtils.WriteJsonArrayEnd( writer );
        }

        /// <summary>
        /// Loads this object's instance data which was created from the Save( BinaryWriter writer ) function.
        /// </summary>
        /// <param name="reader">Reader that's used for loading info.</param>
        /// <param name="version">This version that's retrieved from the save information.</param>
        public virtual void Load( BinaryReader reader, int version )
        {
            // The object is registered before the version check, so an unsupported version such as
            // 2 throws only after registration has happened.
            m_loadVersion = version;

            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, version );
            switch( m_loadVersion )
            {
            case 1:
                LoadVersion1( reader );
                break;
            default:
                throw new System.Exception( ("Invalid version number " + version + " passed into ZoneManager.") );
            }
        }

        /// <summary>
        /// Loads this object's instance data from JSON.
        /// </summary>
        /// <param name="jsonReader">Reader to load object json info from.</param>
        public virtual void LoadJson( JsonTextReader jsonReader )
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded( this, SaveVersion );
        }

        /// <summary>
        /// Mirrors the order Save writes in. Both lists are cleared first so a repeated load
        /// replaces their contents instead of appending.
        /// </summary>
        private void LoadVersion1( BinaryReader reader )
        {
            m_dynamicChildrenKeys.Clear();
            int listSize = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < listSize; ++i )
            {
                m_persistentZoneManager.m_dynamicChildrenKeys.Add( ( MapType )PersistentUtils.ReadEnum( reader, typeof( MapType ) ) );
            }

            m_dynamicChildrenValues.Clear();
            listSize = PersistentUtils.ReadInt( reader );
            for( int i = 0; i < listSize; ++i )
            {
                //Read Version
                int version = PersistentUtils.ReadInt( reader );

                //Read Type
                Guid objectGuid = PersistentUtils.ReadGuid( reader );

                //Get type from static list
                Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid( objectGuid );

                //Actual Reading of Data
                GameObjectList obj = Activator.CreateInstance( type ) as GameObjectList;
                // The guid must resolve to a GameObjectList type with a public parameterless
                // constructor. Each list reads its own data using the version stored just before
                // it.
                obj.Load( reader, version );
                m_persistentZoneManager.m_dynamicChildrenValues.Add( obj );
            }
        }

        #endregion

        #region Persistence Zone Manager
        /// <summary>
        /// Rebuilds both lists from scratch with one entry per ZoneRoot, in ZoneRoots order, even
        /// when a root contributes nothing. For example, with roots A and B, where A tracks three
        /// objects and only one has Persistence, the keys become [A, B] and the values become
        /// [[that object], []].
        /// </summary>
        public virtual void PreSave()
        {
            m_dynamicChildrenKeys.Clear();
            m_dynamicChildrenValues.Clear();

            for( int z = 0; z < ZoneRoots.Count; ++z )
            {
                GameObjectList list = new GameObjectList();
                List<ZoneObject> zoneObjects = ZoneRoots[z].ZoneObjectChildren;
                for( int i = 0; i < zoneObjects.Count; ++i )
                {
                    if( zoneObjects[i] != null )
                    {
                        GameObject obj = zoneObjects[i].GameObj;
                        // Unity's overloaded equality makes destroyed objects compare equal to
                        // null, so those entries are skipped.
                        if( obj != null )
                        {
                            Persistence persObj = obj.GetComponent<Persistence>();
                            if (persObj != null)
                            {
                                list.GameObjects.Add(obj);
                            }
                        }
                    }
                }

                // Adding the key and the value together keeps the two lists index-aligned.
                m_dynamicChildrenKeys.Add( ZoneRoots[z].RootMap );
                m_dynamicChildrenValues.Add( list );
            }
        }

        /// <summary>
        /// Pairs keys[i] with values[i], so the values list must be at least as long as the keys
        /// list. Null entries are skipped, and every other object is moved to the root for its
        /// saved map.
        /// </summary>
        public virtual void PostLoad()
        {
            for( int i = 0; i < m_dynamicChildrenKeys.Count; ++i )
            {
                MapType map = m_dynamicChildrenKeys[i];
                List<Onyx.SavedGameObject> dynamics = m_dynamicChildrenValues[i].GameObjects;

                for( int j = 0; j < dynamics.Count; ++j )
                {
                    GameObject obj = (GameObject)dynamics[j];
                    if( obj != null )
                    {
                        ParentGameObjectToZoneMap( obj, map );
                    }
                }
            }
        }
        #endregion

        public List<MapGameData> GetZoneMaps()
        {
            return Zone.Data.MapsInZone;
        }

        /// <summary>
        /// Reports whether any root's tracked list contains obj, regardless of where it sits in the
        /// transform hierarchy.
        /// </summary>
        public bool IsZoneManaged( GameObject obj )
        {
            return ( GetZoneRootOfGameObject( obj ) != null );
        }

        /// <summary>
        /// Answers with the containing root's RootMap rather than the entry's CurrentMap. Throws
        /// ArgumentException for an object no root tracks.
        /// </summary>
        public MapType GetZoneObjectCurrentMap( GameObject obj )
        {
            ZoneRoot containingRoot = GetZoneRootOfGameObject( obj );
            if( containingRoot == null )
            {
                throw new ArgumentException( "Object is not a zone object.", "obj" );
            }
            return containingRoot.RootMap;
        }

        /// <summary>
        /// Asks the zone graph for the path object closest to the given position on the given map.
        /// </summary>
        public Guid GetClosestPathNode( MapType startingMap, Vector3 startingPosition, Guid to )
        {
            return m_zoneGraph.GetClosestPathObject( startingMap, startingPosition );
        }

        public Guid GetNextPathObject( Guid from, Guid to )
        {
            return m_zoneGraph.GetNextPathObject( from, to );
        }

        public float GetDistanceBetween( Guid from, Guid to )
        {
            return m_zoneGraph.GetDistanceBetweenPathObjects( from, to );
        }

        /// <summary>
        /// The graph is queried with the guid's string form.
        /// </summary>
        public MapType GetMapOfPathObject( Guid pathObjectGuid )
        {
            return m_zoneGraph.GetMapTypeOfPathObject( pathObjectGuid.ToString() );
        }

        public string GetNameOfPathObject( Guid pathObjectGuid )
        {
            return m_zoneGraph.GetNameOfPathObject( pathObjectGuid.ToString() );
        }
        
        /// <summary>
        /// Does nothing when obj is already tracked by the target root. If parentMap has no root,
        /// obj is removed from its old root and left untracked, with its transform parent
        /// unchanged. If obj is untracked and the root exists, it is added and reparented.
        /// </summary>
        public void ParentGameObjectToZoneMap( GameObject obj, MapType parentMap )
        {
            ZoneRoot containingRoot = GetZoneRootOfGameObject( obj );
            ZoneRoot parentRoot = GetZoneRootForMap( parentMap );
            if( containingRoot != parentRoot )
            {
                if( containingRoot != null )
                {
                    containingRoot.RemoveZoneObject( obj );
                }

                if( parentRoot != null )
                {
                    parentRoot.AddZoneObject( obj );
                }
            }
        }

        /// <summary>
        /// Scans every root's tracked list and returns the first root that holds obj, or null if
        /// none does.
        /// </summary>
        private ZoneRoot GetZoneRootOfGameObject( GameObject obj )
        {
            // Find the root that contains the object.
            for( int z = 0; z < ZoneRoots.Count; ++z )
            {
                for( int i = 0; i < ZoneRoots[z].ZoneObjectChildren.Count; ++i )
                {                    
                    if( ZoneRoots[z].ZoneObjectChildren[i].GameObj == obj )
                    {                        
                        return ZoneRoots[z];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the first root whose RootMap equals parentMap, or null if there is none.
        /// </summary>
        private ZoneRoot GetZoneRootForMap( MapType parentMap )
        {
            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                if( ZoneRoots[i].RootMap == parentMap )
                {
                    return ZoneRoots[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Deactivates every root matching the cached map, then clears the cache. If the cache is
        /// already None, this affects only roots whose RootMap is None.
        /// </summary>
        public void DeactivateCurrentZoneRoot()
        {
            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                if( ZoneRoots[i].RootMap == this.ActiveScene )
                {
                    ZoneRoots[i].Root.SetActive( false );
                }
            }

            this.ActiveScene = MapType.None;
        }

        /// <summary>
        /// Activates every root whose map matches and deactivates all the others, then caches the
        /// map.
        /// </summary>
        public void SetActiveMap( MapType activeMapType )
        {
            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                ZoneRoots[i].Root.SetActive( ZoneRoots[i].RootMap == activeMapType );
            }

            this.ActiveScene = activeMapType;
        }

        /// <summary>
        /// Compares each root's enum name with the given name using EqualOrdinal. If several roots
        /// match, the cache ends on the last one. If none match, every root is inactive and the
        /// cache stays None.
        /// </summary>
        public void SetActiveMap( string activeMapName )
        {
            this.ActiveScene = MapType.None;
            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                bool isActiveMap = ZoneRoots[i].RootMap.ToString().EqualOrdinal( activeMapName, true );
                
                ZoneRoots[i].Root.SetActive( isActiveMap );

                if( isActiveMap )
                {
                    this.ActiveScene = ZoneRoots[i].RootMap;
                }
            }
        }

        /// <summary>
        /// Uses the cached map when there is one. Otherwise it adopts the first root whose Root has
        /// activeSelf set, and returns None if no root is active.
        /// </summary>
        public MapType GetActiveMap()
        {
            if( ActiveScene != MapType.None )
            {
                return this.ActiveScene;
            }

            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                bool isSceneActive = ZoneRoots[i].Root.gameObject.activeSelf;
                if( isSceneActive )
                {
                    this.ActiveScene = ZoneRoots[i].RootMap;
                    break;
                }
            }

            return this.ActiveScene;
        }

        /// <summary>
        /// Returns false without looking at any maps when Zone.IsNullOrEmpty() is true. Otherwise
        /// it returns true as soon as one map in the zone has the given type.
        /// </summary>
        public bool ZoneContainsMap( MapType mapType )
        {
            if( !Zone.IsNullOrEmpty() )
            {
                for( int i = 0; i < this.Zone.Data.MapsInZone.Count; ++i )
                {
                    if( this.Zone.Data.MapsInZone[i].MapType == mapType )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Matches only the root objects themselves, not their tracked children.
        /// </summary>
        public bool IsZoneRoot( GameObject obj )
        {
            for( int i = 0; i < ZoneRoots.Count; ++i )
            {
                if( obj == ZoneRoots[i].Root )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null when no root exists for the map.
        /// </summary>
        public GameObject GetZoneRootGameObject( MapType map )
        {
            ZoneRoot zoneRoot = GetZoneRootForMap( map );
            if( zoneRoot != null )
            {
                return zoneRoot.Root;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Walks each root's direct transform children from last to first and tracks any that are
        /// not yet tracked. AddZoneObject leaves their parent as is because they are already
        /// children of Root. The pruning pass sits inside the child loop, so it runs once per
        /// child, and not at all for a root with no transform children.
        /// </summary>
        void VerifyZoneRootChildren()
        {
            foreach( var root in ZoneRoots )
            {
                for( int i = root.Root.transform.childCount-1;  i >= 0; --i )
                {
                    Transform child = root.Root.transform.GetChild( i );
                    if( child != root.Root.transform && !root.HasTrackedChild( child.gameObject ) )
                    {                      
                        root.AddZoneObject( child.gameObject );
                    }

                    // Goes backwards because RemoveAt shifts later entries down, so walking from
                    // the end keeps the remaining indexes valid.
                    for( int j = root.ZoneObjectChildren.Count - 1; j >= 0; --j )
                    {
                        if( root.ZoneObjectChildren[j].GameObj == null )
                        {
                            root.RemoveZoneObject( j );
                        }
                    }
                }
            }
        }
    }
}
