/*
 * Keeps the world-map state that must outlive saves and scene loads: encounter trigger counts and
 * encounters seen, the player's last land and ship poses with the transit mode, city-road traverse
 * and failed-roll counters, player-chosen feature names, each area map's revealed stage, and a few
 * flags. All of it lives in one PersistentData object that forwarding properties reach, so Clear()
 * resets everything at once. Save writes one binary layout, and Load picks one of nine readers by
 * version, each of which clears state first. PostLoad then patches fields that old layouts lacked,
 * and the runtime helpers read and update the same data.
 */
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;
using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// A SingletonBehavior component that also implements both persistence interfaces. Every piece
    /// of persisted state sits in m_persistentWorldMapGlobal, and the members below reach it
    /// through forwarding properties.
    /// </summary>
    [Serializable]
    public class WorldMapGlobal : SingletonBehavior<WorldMapGlobal>,
        IPersistentData,
        IPersistentDataJson
    {
        /// <summary>
        /// The layout number that Save writes today. Load's switch must have a case for every value
        /// from 1 up to this one. If you change Save, you also need a new LoadVersionN that reads
        /// exactly the fields Save writes, in the same order, and this constant must be raised to
        /// match.
        /// </summary>
        public const int SaveVersion = 9;

        /// <summary>
        /// A fixed identifier that GetTypeID returns for every instance. It is a constant, not
        /// something generated per run.
        /// </summary>
        public static readonly Guid TypeID = new Guid("7cba2af0-1594-4905-8cb5-23037950fc11");

        /// <summary>
        /// This is virtual, so a subclass can report its own identifier. The base version returns
        /// TypeID.
        /// </summary>
        public virtual Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// Reports the layout number that Save writes. Load must be able to dispatch on this value.
        /// </summary>
        public virtual int GetSaveVersion()
        {
            return WorldMapGlobal.SaveVersion;
        }

        /// <summary>
        /// The version that was last passed to Load. PostLoad uses it to rebuild fields that older
        /// layouts did not store. It is 0 until Load runs.
        /// </summary>
        [NonSerialized]
        int m_loadVersion;

        /// <summary>
        /// The single container for all persisted world-map state. The properties below forward to
        /// it. Each loader resets it in place through Clear rather than swapping in a new object.
        /// </summary>
        [HideInInspector]
        PersistentData m_persistentWorldMapGlobal = new PersistentData();

        /// <summary>
        /// A plain data holder. Every field is marked NonSerialized, so the engine's and the
        /// runtime's serializers skip them all. Save/SaveJson and the loaders are the only code
        /// that writes or reads this state.
        /// </summary>
        [Serializable]
        class PersistentData
        {
            /// <summary>
            /// How many times each encounter trigger has fired, keyed by the trigger's Guid. A
            /// missing key is read as zero by GetTriggerHitCount.
            /// </summary>
            [NonSerialized]
            public Dictionary<Guid, int> EncounterTriggerCounts = new Dictionary<Guid, int>();

            /// <summary>
            /// Encounter IDs recorded by NotifySeenEncounter, which adds an ID only if it is
            /// absent. Lookups use List.Contains, which is a linear scan.
            /// </summary>
            [NonSerialized]
            public List<Guid> EncountersSeen = new List<Guid>();

            /// <summary>
            /// The land figure's last world position. PreSave and UpdateStoredPlayerState copy it
            /// from LandVisualChild.
            /// </summary>
            [NonSerialized]
            public Vector3 m_playerLastLocation = new Vector3(0, 0, 0);

            /// <summary>
            /// The land figure's yaw in degrees, taken from the y Euler angle only. Pitch and roll
            /// are not kept.
            /// </summary>
            [NonSerialized]
            public float m_playerLastAngle = 0;
            /// <summary>
            /// The ship's last world position, taken from WaterVisualChild. Saves with layouts 1 to
            /// 3 do not contain it, so PostLoad rebuilds it for them.
            /// </summary>
            [NonSerialized]
            public Vector3 m_playerShipLastLocation = new Vector3(0, 0, 0);

            /// <summary>
            /// The ship's yaw in degrees. It has the same source and the same PostLoad handling as
            /// the ship position.
            /// </summary>
            [NonSerialized]
            public float m_playerShipLastAngle = 0;

            /// <summary>
            /// Selects which stored pose GetPlayerCurrentPosition and GetPlayerCurrentAngle return.
            /// Sailing selects the ship pose, and any other mode selects the land pose.
            /// </summary>
            [NonSerialized]
            public Game.GameData.WorldMapTransitMode m_playerLastTransitMode = WorldMapTransitMode.Sailing;


            /// <summary>
            /// A public counter. Every layout persists it as a single int right after the transit
            /// mode.
            /// </summary>
            [NonSerialized]
            public int UnchartedLocationsDiscovered;

            // cityMapGameData.ID
            [NonSerialized]
            public Dictionary<Guid, int> CityRoadTraverseCounts = new Dictionary<Guid, int>();

            /// <summary>
            /// Consecutive failed random-encounter rolls per city-map road, keyed by the road's
            /// UniqueID. IsRandomEncounterTime reads it, and IncrementEncounterFailedCount and
            /// ResetEncounterFailedCount maintain it. Only layout 9 saves it, so older saves load
            /// with it empty.
            /// </summary>
            [NonSerialized]
            public Dictionary<Guid, int> CityMapRoadFailedEncounters = new Dictionary<Guid, int>();

            // CityMapRoadWorldMap game data ID
            [NonSerialized]
            public Guid PlayerLastCityMapRoad = new Guid("00000000-0000-0000-0000-000000000000");

            /// <summary>
            /// The position along the last city-map road. Every layout stores this float, although
            /// layouts before 8 discard the road ID itself.
            /// </summary>
            [NonSerialized]
            public float PlayerLastCityMapRoadLocation;

            /// <summary>
            /// Starts as MapGameData.Empty rather than null. Every loader also falls back to Empty
            /// when the stored ID does not resolve.
            /// </summary>
            [NonSerialized]
            public MapGameData LoadedWorldMapFromScene = MapGameData.Empty;

            /// <summary>
            /// A persisted flag that is reset to false by Clear. Every layout stores it.
            /// </summary>
            [NonSerialized]
            public bool AllowTravel;

            /// <summary>
            /// Names the player typed, keyed by the feature's game data object. Saves store the
            /// feature's ID, and the loaders resolve it back through ResourceManager. Only layouts
            /// 5 and later contain this map.
            /// </summary>
            [NonSerialized]
            public Dictionary<PlayerNamedFeatureGameData, string> PlayerEnteredNames = new Dictionary<PlayerNamedFeatureGameData, string>();

            /// <summary>
            /// The revealed stage index for each world map. A missing entry reads as stage 0.
            /// IncreaseAreaMapStage only ever raises a stage, and the debug helper is the only code
            /// here that lowers one. Only layouts 6 and later contain this map.
            /// </summary>
            [NonSerialized]
            public Dictionary<WorldMapGameData, int> AreaMapStage = new Dictionary<WorldMapGameData, int>();

            /// <summary>
            /// Defaults to true, both here and in Clear. Saves older than layout 6 do not contain
            /// this flag, so they load with it on.
            /// </summary>
            [NonSerialized]
            public bool FollowCam = true;

            /// <summary>
            /// Puts every field back to the same value as its initializer. The collections are
            /// emptied in place rather than replaced, so any reference already taken through the
            /// properties still points into this container.
            /// </summary>
            public void Clear()
            {

                // Collections are cleared in place. The Vector3 and scalar fields below are
                // overwritten with their initial values.
                EncounterTriggerCounts.Clear();
                EncountersSeen.Clear();

                m_playerLastLocation = new Vector3(0, 0, 0);

                m_playerLastAngle = 0;
                m_playerShipLastLocation = new Vector3(0, 0, 0);

                m_playerShipLastAngle = 0;

                m_playerLastTransitMode = WorldMapTransitMode.Sailing;


                UnchartedLocationsDiscovered = 0;

                // cityMapGameData.ID
                CityRoadTraverseCounts.Clear();

                CityMapRoadFailedEncounters.Clear();

                // CityMapRoadWorldMap game data ID
                PlayerLastCityMapRoad = new Guid("00000000-0000-0000-0000-000000000000");

                PlayerLastCityMapRoadLocation = 0;

                // Uses the same Empty sentinel as the initializer, not null, so readers of
                // LoadedWorldMapFromScene see one consistent value after a reset.
                LoadedWorldMapFromScene = MapGameData.Empty;

                AllowTravel = false;

                PlayerEnteredNames.Clear();
                AreaMapStage.Clear();
                // Goes back to true, not false, which matches the field initializer above.
                FollowCam = true;


            }
        }
        #region properties

        /// <summary>
        /// The forwarding properties. They let the rest of the class use short names while the data
        /// stays in the container. The private ones keep the collections internal to this class.
        /// Assigning through a setter replaces the container's reference; it does not copy entries.
        /// </summary>
        private Dictionary<Guid, int> EncounterTriggerCounts
        {
            get { return m_persistentWorldMapGlobal.EncounterTriggerCounts; }
            set { m_persistentWorldMapGlobal.EncounterTriggerCounts = value; }
        }

        private List<Guid> EncountersSeen
        {
            get { return m_persistentWorldMapGlobal.EncountersSeen; }
            set { m_persistentWorldMapGlobal.EncountersSeen = value; }
        }

        /// <summary>
        /// Looks like a field but is a property over the container. Writes from PreSave, PostLoad
        /// and UpdateStoredPlayerState therefore land in the persisted state.
        /// </summary>
        private Vector3 m_playerLastLocation
        {
            get { return m_persistentWorldMapGlobal.m_playerLastLocation; }
            set { m_persistentWorldMapGlobal.m_playerLastLocation = value; }
        }

        private float m_playerLastAngle
        {
            get { return m_persistentWorldMapGlobal.m_playerLastAngle; }
            set { m_persistentWorldMapGlobal.m_playerLastAngle = value; }
        }
        private Vector3 m_playerShipLastLocation
        {
            get { return m_persistentWorldMapGlobal.m_playerShipLastLocation; }
            set { m_persistentWorldMapGlobal.m_playerShipLastLocation = value; }
        }

        private float m_playerShipLastAngle
        {
            get { return m_persistentWorldMapGlobal.m_playerShipLastAngle; }
            set { m_persistentWorldMapGlobal.m_playerShipLastAngle = value; }
        }

        private Game.GameData.WorldMapTransitMode m_playerLastTransitMode
        {
            get { return m_persistentWorldMapGlobal.m_playerLastTransitMode; }
            set { m_persistentWorldMapGlobal.m_playerLastTransitMode = value; }
        }


        /// <summary>
        /// A public read/write counter. It has no checks, so callers may set any value, including a
        /// negative one.
        /// </summary>
        public int UnchartedLocationsDiscovered
        {
            get { return m_persistentWorldMapGlobal.UnchartedLocationsDiscovered; }
            set { m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = value; }
        }

        private Dictionary<Guid, int> CityRoadTraverseCounts
        {
            get { return m_persistentWorldMapGlobal.CityRoadTraverseCounts; }
            set { m_persistentWorldMapGlobal.CityRoadTraverseCounts = value; }
        }

        private Dictionary<Guid, int> CityMapRoadFailedEncounters
        {
            get { return m_persistentWorldMapGlobal.CityMapRoadFailedEncounters; }
            set { m_persistentWorldMapGlobal.CityMapRoadFailedEncounters = value; }
        }

        /// <summary>
        /// The ID of the last city-map road as a raw Guid. It is not resolved against game data on
        /// load.
        /// </summary>
        public Guid PlayerLastCityMapRoad
        {
            get { return m_persistentWorldMapGlobal.PlayerLastCityMapRoad; }
            set { m_persistentWorldMapGlobal.PlayerLastCityMapRoad = value; }
        }

        public float PlayerLastCityMapRoadLocation
        {
            get { return m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation; }
            set { m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = value; }
        }

        /// <summary>
        /// Public and settable. Assigning null is allowed here, and both save paths handle a null
        /// value.
        /// </summary>
        public MapGameData LoadedWorldMapFromScene
        {
            get { return m_persistentWorldMapGlobal.LoadedWorldMapFromScene; }
            set { m_persistentWorldMapGlobal.LoadedWorldMapFromScene = value; }
        }

        public bool AllowTravel
        {
            get { return m_persistentWorldMapGlobal.AllowTravel; }
            set { m_persistentWorldMapGlobal.AllowTravel = value; }
        }

        private Dictionary<PlayerNamedFeatureGameData, string> PlayerEnteredNames
        {
            get { return m_persistentWorldMapGlobal.PlayerEnteredNames; }
            set { m_persistentWorldMapGlobal.PlayerEnteredNames = value; }
        }

        /// <summary>
        /// Public, including its setter. Outside code can therefore change entries directly without
        /// the never-lower rule in IncreaseAreaMapStage.
        /// </summary>
        public Dictionary<WorldMapGameData, int> AreaMapStage
        {
            get { return m_persistentWorldMapGlobal.AreaMapStage; }
            set { m_persistentWorldMapGlobal.AreaMapStage = value; }
        }

        /// <summary>
        /// The camera-follow flag. It is persisted from layout 6 onward.
        /// </summary>
        public bool FollowCam
        {
            get { return m_persistentWorldMapGlobal.FollowCam; }
            set { m_persistentWorldMapGlobal.FollowCam = value; }
        }

        #endregion // Properties

        #region save/load

        /// <summary>
        /// Always returns true, so this object is saved even when every collection is empty.
        /// </summary>
        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes the layout-9 binary form, which only LoadVersion9 reads, in exactly this order.
        /// Each dictionary is written as a count, then all of its keys, then all of its values. The
        /// reader pairs them by position, which works because a Dictionary enumerates Keys and
        /// Values in the same order when nothing changes in between. Dictionaries keyed by objects
        /// store each key's ID instead of the object.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.EncounterTriggerCounts.Count);
            // Enumerates the keys through the property and the count through the container. Both
            // refer to the same dictionary instance, so the count matches the number of keys
            // written.
            foreach (Guid key in EncounterTriggerCounts.Keys)
            {
                PersistentUtils.WriteGuid(writer, key);
            }
            foreach (int val in EncounterTriggerCounts.Values)
            {
                PersistentUtils.WriteInt(writer, val);
            }

            // A list rather than a map, so it is written as a count followed by each Guid in list
            // order.
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.EncountersSeen.Count);
            for (int i = 0; i < m_persistentWorldMapGlobal.EncountersSeen.Count; ++i)
            {
                PersistentUtils.WriteGuid(writer, m_persistentWorldMapGlobal.EncountersSeen[i]);
            }

            // Land pose, then ship pose, then transit mode. Layouts 1 to 3 had no ship pose
            // between the land angle and the mode.
            PersistentUtils.WriteVector3(writer, m_persistentWorldMapGlobal.m_playerLastLocation);
            PersistentUtils.WriteFloat(writer, m_persistentWorldMapGlobal.m_playerLastAngle);
            PersistentUtils.WriteVector3(writer, m_persistentWorldMapGlobal.m_playerShipLastLocation);
            PersistentUtils.WriteFloat(writer, m_persistentWorldMapGlobal.m_playerShipLastAngle);
            PersistentUtils.WriteEnum(writer, m_persistentWorldMapGlobal.m_playerLastTransitMode);

            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.UnchartedLocationsDiscovered);

            // City road traverse counts: a count, then the Guid keys, then the int values. Before
            // layout 8 this slot held int keys.
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.CityRoadTraverseCounts.Count);
            foreach (Guid key in CityRoadTraverseCounts.Keys)
            {
                PersistentUtils.WriteGuid(writer, key);
            }
            foreach (int val in CityRoadTraverseCounts.Values)
            {
                PersistentUtils.WriteInt(writer, val);
            }

            // The failed-encounter counters. Layout 9 added this block between the traverse counts
            // and the last road ID, which is the only difference between LoadVersion9 and
            // LoadVersion8.
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.CityMapRoadFailedEncounters.Count);
            foreach (Guid key in CityMapRoadFailedEncounters.Keys)
            {
                PersistentUtils.WriteGuid(writer, key);
            }
            foreach (int val in CityMapRoadFailedEncounters.Values)
            {
                PersistentUtils.WriteInt(writer, val);
            }

            // Before layout 8, a single int stood in this position. The older loaders read that
            // int and discard it.
            PersistentUtils.WriteGuid(writer, m_persistentWorldMapGlobal.PlayerLastCityMapRoad);

            PersistentUtils.WriteFloat(writer, m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation);

            // A null map still writes a Guid (Guid.Empty), so every save has the same field
            // sequence and the reader stays aligned. On load, an ID that does not resolve becomes
            // MapGameData.Empty.
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene != null)
            {
                PersistentUtils.WriteGuid(writer, m_persistentWorldMapGlobal.LoadedWorldMapFromScene.ID);
            }
            else
            {
                PersistentUtils.WriteGuid(writer, Guid.Empty);
            }

            PersistentUtils.WriteBool(writer, m_persistentWorldMapGlobal.AllowTravel);

            // Feature names: a count, then each feature's ID, then each name string in the same
            // order.
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.PlayerEnteredNames.Count);
            foreach (PlayerNamedFeatureGameData key in PlayerEnteredNames.Keys)
            {
                PersistentUtils.WriteGuid(writer, key.ID);
            }
            foreach (string val in PlayerEnteredNames.Values)
            {
                PersistentUtils.WriteString(writer, val);
            }

            // Area map stages: a count, then each map's ID, then each stage int.
            PersistentUtils.WriteInt(writer, m_persistentWorldMapGlobal.AreaMapStage.Count);
            foreach (WorldMapGameData key in AreaMapStage.Keys)
            {
                PersistentUtils.WriteGuid(writer, key.ID);
            }
            foreach (int val in AreaMapStage.Values)
            {
                PersistentUtils.WriteInt(writer, val);
            }

            // The last field of the layout. Any new field must be written after it and read by a
            // new loader version.
            PersistentUtils.WriteBool(writer, m_persistentWorldMapGlobal.FollowCam);
        }

        /// <summary>
        /// Writes the same fields as Save, in the same order, as named JSON members. A
        /// WriteJsonComma call sits between sections, and the final member has no trailing comma.
        /// Dictionaries become arrays of key/value pairs whose values are passed as strings. Each
        /// collection suppresses the comma before its first element, so an empty collection yields
        /// an empty array.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            // nameof on the private property yields "EncounterTriggerCounts", so renaming the
            // property changes the JSON member name.
            PersistentUtils.WriteJsonArrayBegin(writer, nameof(EncounterTriggerCounts));
            {
                // The first flag skips the separator before the first pair, which places commas
                // only between pairs.
                bool first = true;
                foreach (Guid key in EncounterTriggerCounts.Keys)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonKeyValuePair(writer, key, EncounterTriggerCounts[key].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }
            PersistentUtils.WriteJsonComma(writer);

            // A plain array of Guid strings, not key/value pairs.
            PersistentUtils.WriteJsonArrayBegin(writer, nameof(EncountersSeen));
            {
                // The index plays the role of the first flag here: no comma goes before element 0.
                for (int i = 0; i < m_persistentWorldMapGlobal.EncountersSeen.Count; ++i)
                {
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonArrayValue(writer, m_persistentWorldMapGlobal.EncountersSeen[i].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }

            PersistentUtils.WriteJsonComma(writer);
            // nameof on a member access yields only the last identifier, so this member is named
            // m_playerLastLocation in the output.
            PersistentUtils.WriteJsonVector3(writer, nameof(m_persistentWorldMapGlobal.m_playerLastLocation), m_persistentWorldMapGlobal.m_playerLastLocation);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonFloat(writer, nameof(m_persistentWorldMapGlobal.m_playerLastAngle), m_persistentWorldMapGlobal.m_playerLastAngle);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonVector3(writer, nameof(m_persistentWorldMapGlobal.m_playerShipLastLocation), m_persistentWorldMapGlobal.m_playerShipLastLocation);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonFloat(writer, nameof(m_persistentWorldMapGlobal.m_playerShipLastAngle), m_persistentWorldMapGlobal.m_playerShipLastAngle);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonEnum(writer, nameof(m_persistentWorldMapGlobal.m_playerLastTransitMode), m_persistentWorldMapGlobal.m_playerLastTransitMode);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonInt(writer, nameof(m_persistentWorldMapGlobal.UnchartedLocationsDiscovered), m_persistentWorldMapGlobal.UnchartedLocationsDiscovered);
            PersistentUtils.WriteJsonComma(writer);

            // Written with the same pattern as the trigger counts, keyed by road Guid.
            PersistentUtils.WriteJsonArrayBegin(writer, nameof(CityRoadTraverseCounts));
            {
                bool first = true;
                foreach (Guid key in CityRoadTraverseCounts.Keys)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonKeyValuePair(writer, key, CityRoadTraverseCounts[key].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, nameof(CityMapRoadFailedEncounters));
            {
                bool first = true;
                foreach (Guid key in CityMapRoadFailedEncounters.Keys)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonKeyValuePair(writer, key, CityMapRoadFailedEncounters[key].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonGuid(writer, nameof(m_persistentWorldMapGlobal.PlayerLastCityMapRoad), m_persistentWorldMapGlobal.PlayerLastCityMapRoad);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonFloat(writer, nameof(m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation), m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation);
            PersistentUtils.WriteJsonComma(writer);

            // Mirrors the binary null handling by writing Guid.Empty when no map is set.
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene != null)
            {
                PersistentUtils.WriteJsonGuid(writer, nameof(m_persistentWorldMapGlobal.LoadedWorldMapFromScene), m_persistentWorldMapGlobal.LoadedWorldMapFromScene.ID);
            }
            else
            {
                PersistentUtils.WriteJsonGuid(writer, nameof(m_persistentWorldMapGlobal.LoadedWorldMapFromScene), Guid.Empty);
            }
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonBool(writer, nameof(m_persistentWorldMapGlobal.AllowTravel), m_persistentWorldMapGlobal.AllowTravel);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, nameof(PlayerEnteredNames));
            {
                bool first = true;
                // Each pair uses the feature's ID as its key, because the object itself is the
                // dictionary key.
                foreach (PlayerNamedFeatureGameData key in PlayerEnteredNames.Keys)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, PlayerEnteredNames[key].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }
            PersistentUtils.WriteJsonComma(writer);


            PersistentUtils.WriteJsonArrayBegin(writer, nameof(AreaMapStage));
            {
                bool first = true;
                // Keyed by each world map's ID, with the stage written as a string.
                foreach (WorldMapGameData key in AreaMapStage.Keys)
                {
                    if (first)
                    {
                        first = false;
                    }
                    else
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }
                    PersistentUtils.WriteJsonKeyValuePair(writer, key.ID, AreaMapStage[key].ToString());
                }
                PersistentUtils.WriteJsonArrayEnd(writer);
            }
            PersistentUtils.WriteJsonComma(writer);

            // No comma follows this member, because it closes the member list.
            PersistentUtils.WriteJsonBool(writer, nameof(m_persistentWorldMapGlobal.FollowCam), m_persistentWorldMapGlobal.FollowCam);

        }

        /// <summary>
        /// Stores the version for PostLoad and registers this object with SaveLoadManager. It then
        /// dispatches to the reader for that layout. A version outside 1 to 9 throws after
        /// registration but before any state is cleared. Each reader begins with Clear, so fields a
        /// layout lacks keep their defaults.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            // Each case maps one saved layout to its reader. Several layouts share identical
            // readers, but each still has its own method and case.
            switch (m_loadVersion)
            {
                case 9:
                    LoadVersion9(reader);
                    break;
                case 8:
                    LoadVersion8(reader);
                    break;
                case 7:
                    LoadVersion7(reader);
                    break;
                case 6:
                    LoadVersion6(reader);
                    break;
                case 5:
                    LoadVersion5(reader);
                    break;
                case 4:
                    LoadVersion4(reader);
                    break;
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
                    throw new Exception("Invalid version number " + version.ToString() + " passed into WorldMapGlobal.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Reads the layout that Save currently writes, field for field. Keys and values are
        /// buffered in parallel lists and joined by index, matching Save's order of keys first,
        /// then values.
        /// </summary>
        void LoadVersion9(BinaryReader reader)
        {
            // Resetting first means nothing from an earlier session or load survives into this
            // one.
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            // Dictionary.Add throws on a repeated key. A save that lists one trigger twice
            // therefore aborts the load partway through, after Clear has already run.
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            // Same order as Save: land pose, ship pose, then transit mode.
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            // The same count/keys/values pattern, keyed by road Guid.
            CityRoadTraverseCounts.Clear();
            int numCityCounts = PersistentUtils.ReadInt(reader);
            List<Guid> emcounterKeys = new List<Guid>();
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                emcounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> emcounterValues = new List<int>();
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                emcounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                CityRoadTraverseCounts.Add(emcounterKeys[idx], emcounterValues[idx]);
            }

            // The block that only layout 9 contains. It is read between the traverse counts and
            // the road ID.
            CityMapRoadFailedEncounters.Clear();
            int numCityMapRoadEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> emcmrcounterKeys = new List<Guid>();
            for (int idx = 0; idx < numCityMapRoadEncounters; ++idx)
            {
                emcmrcounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> emcmrcounterValues = new List<int>();
            for (int idx = 0; idx < numCityMapRoadEncounters; ++idx)
            {
                emcmrcounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numCityMapRoadEncounters; ++idx)
            {
                CityMapRoadFailedEncounters.Add(emcmrcounterKeys[idx], emcmrcounterValues[idx]);
            }

            // The road ID is kept as a raw Guid, and its position follows it.
            m_persistentWorldMapGlobal.PlayerLastCityMapRoad = PersistentUtils.ReadGuid(reader);
            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            // Resolves the stored ID through ResourceManager. If the lookup yields null or an
            // object that is not a MapGameData, the as-cast gives null and the field falls back to
            // MapGameData.Empty, the same as the Clear default.
            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);

            /// player entered names
            PlayerEnteredNames.Clear();
            // The name count, then feature IDs, then strings, as Save writes them.
            int numPlayerEnteredNames = PersistentUtils.ReadInt(reader);
            List<PlayerNamedFeatureGameData> emPlayerEnteredKeys = new List<PlayerNamedFeatureGameData>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                // An ID that does not resolve becomes PlayerNamedFeatureGameData.Empty instead of
                // a null key, which a Dictionary would reject.
                emPlayerEnteredKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PlayerNamedFeatureGameData);
                if (emPlayerEnteredKeys[idx] == null)
                {
                    emPlayerEnteredKeys[idx] = PlayerNamedFeatureGameData.Empty;
                }
            }
            List<string> emPlayerEnteredValues = new List<string>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredValues.Add(PersistentUtils.ReadString(reader));
            }

            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                // Uses the indexer rather than Add, so repeated keys overwrite each other. For
                // example, if two IDs fail to resolve with names A then B, both map to Empty and
                // only B is kept.
                PlayerEnteredNames[emPlayerEnteredKeys[idx]] = emPlayerEnteredValues[idx];
            }

            /// area map stage
            AreaMapStage.Clear();
            int numAreaMapStages = PersistentUtils.ReadInt(reader);
            List<WorldMapGameData> areaMapKeys = new List<WorldMapGameData>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                // Area map keys use the same fallback to an Empty object.
                areaMapKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapGameData);
                if (areaMapKeys[idx] == null)
                {
                    areaMapKeys[idx] = WorldMapGameData.Empty;
                }
            }
            List<int> areaMapValues = new List<int>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                // Indexer insertion again, so duplicate or collapsed keys keep the stage that was
                // read last.
                AreaMapStage[areaMapKeys[idx]] = areaMapValues[idx];
            }

            // The final field of layout 9, which is also FollowCam's only source for layouts 6 and
            // later.
            m_persistentWorldMapGlobal.FollowCam = PersistentUtils.ReadBool(reader);
        }



        /// <summary>
        /// The same as layout 9 except that the failed-encounter block is missing. After reading
        /// the traverse counts, it goes straight to the road ID, so CityMapRoadFailedEncounters
        /// stays empty from Clear.
        /// </summary>
        void LoadVersion8(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            CityRoadTraverseCounts.Clear();
            int numCityCounts = PersistentUtils.ReadInt(reader);
            List<Guid> emcounterKeys = new List<Guid>();
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                emcounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> emcounterValues = new List<int>();
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                emcounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                CityRoadTraverseCounts.Add(emcounterKeys[idx], emcounterValues[idx]);
            }

            // The road Guid comes right after the traverse counts in this layout.
            m_persistentWorldMapGlobal.PlayerLastCityMapRoad = PersistentUtils.ReadGuid(reader);
            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);

            /// player entered names
            PlayerEnteredNames.Clear();
            int numPlayerEnteredNames = PersistentUtils.ReadInt(reader);
            List<PlayerNamedFeatureGameData> emPlayerEnteredKeys = new List<PlayerNamedFeatureGameData>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PlayerNamedFeatureGameData);
                if (emPlayerEnteredKeys[idx] == null)
                {
                    emPlayerEnteredKeys[idx] = PlayerNamedFeatureGameData.Empty;
                }
            }
            List<string> emPlayerEnteredValues = new List<string>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredValues.Add(PersistentUtils.ReadString(reader));
            }

            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                PlayerEnteredNames[emPlayerEnteredKeys[idx]] = emPlayerEnteredValues[idx];
            }

            /// area map stage
            AreaMapStage.Clear();
            int numAreaMapStages = PersistentUtils.ReadInt(reader);
            List<WorldMapGameData> areaMapKeys = new List<WorldMapGameData>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapGameData);
                if (areaMapKeys[idx] == null)
                {
                    areaMapKeys[idx] = WorldMapGameData.Empty;
                }
            }
            List<int> areaMapValues = new List<int>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                AreaMapStage[areaMapKeys[idx]] = areaMapValues[idx];
            }

            m_persistentWorldMapGlobal.FollowCam = PersistentUtils.ReadBool(reader);
        }
            

        /// <summary>
        /// Matches layout 8 up to the uncharted count. After that, the old city-count block had int
        /// keys and int values, which are read only to move the reader forward. A single int sits
        /// where later layouts store the road Guid. CityRoadTraverseCounts and
        /// PlayerLastCityMapRoad keep their Clear defaults, while the road position float is still
        /// read.
        /// </summary>
        void LoadVersion7(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            // Two loops of numCityCounts ints each, the old keys and then the old values. Both are
            // consumed and dropped.
            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            // A discarded int in the position that later layouts use for the road Guid.
            PersistentUtils.ReadInt(reader);

            // The road position that survives from these older layouts, even though the road ID
            // does not.
            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);

            /// player entered names
            PlayerEnteredNames.Clear();
            int numPlayerEnteredNames = PersistentUtils.ReadInt(reader);
            List<PlayerNamedFeatureGameData> emPlayerEnteredKeys = new List<PlayerNamedFeatureGameData>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PlayerNamedFeatureGameData);
                if (emPlayerEnteredKeys[idx] == null)
                {
                    emPlayerEnteredKeys[idx] = PlayerNamedFeatureGameData.Empty;
                }
            }
            List<string> emPlayerEnteredValues = new List<string>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredValues.Add(PersistentUtils.ReadString(reader));
            }

            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                PlayerEnteredNames[emPlayerEnteredKeys[idx]] = emPlayerEnteredValues[idx];
            }

            /// area map stage
            AreaMapStage.Clear();
            int numAreaMapStages = PersistentUtils.ReadInt(reader);
            List<WorldMapGameData> areaMapKeys = new List<WorldMapGameData>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapGameData);
                if (areaMapKeys[idx] == null)
                {
                    areaMapKeys[idx] = WorldMapGameData.Empty;
                }
            }
            List<int> areaMapValues = new List<int>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                AreaMapStage[areaMapKeys[idx]] = areaMapValues[idx];
            }

            m_persistentWorldMapGlobal.FollowCam = PersistentUtils.ReadBool(reader);
        }



        /// <summary>
        /// Reads exactly the same layout as version 7: city counts discarded, road position kept,
        /// and names, area stages and FollowCam restored.
        /// </summary>
        void LoadVersion6(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);

            /// player entered names
            PlayerEnteredNames.Clear();
            int numPlayerEnteredNames = PersistentUtils.ReadInt(reader);
            List<PlayerNamedFeatureGameData> emPlayerEnteredKeys = new List<PlayerNamedFeatureGameData>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PlayerNamedFeatureGameData);
                if (emPlayerEnteredKeys[idx] == null)
                {
                    emPlayerEnteredKeys[idx] = PlayerNamedFeatureGameData.Empty;
                }
            }
            List<string> emPlayerEnteredValues = new List<string>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredValues.Add(PersistentUtils.ReadString(reader));
            }

            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                PlayerEnteredNames[emPlayerEnteredKeys[idx]] = emPlayerEnteredValues[idx];
            }

            /// area map stage
            AreaMapStage.Clear();
            int numAreaMapStages = PersistentUtils.ReadInt(reader);
            List<WorldMapGameData> areaMapKeys = new List<WorldMapGameData>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as WorldMapGameData);
                if (areaMapKeys[idx] == null)
                {
                    areaMapKeys[idx] = WorldMapGameData.Empty;
                }
            }
            List<int> areaMapValues = new List<int>();
            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                areaMapValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numAreaMapStages; ++idx)
            {
                AreaMapStage[areaMapKeys[idx]] = areaMapValues[idx];
            }

            m_persistentWorldMapGlobal.FollowCam = PersistentUtils.ReadBool(reader);
        }
            
        /// <summary>
        /// Layout 6 without the trailing area stages and FollowCam. It ends after the
        /// player-entered names, which leaves AreaMapStage empty and FollowCam true from Clear.
        /// </summary>
        void LoadVersion5(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);

            /// player entered names
            PlayerEnteredNames.Clear();
            int numPlayerEnteredNames = PersistentUtils.ReadInt(reader);
            List<PlayerNamedFeatureGameData> emPlayerEnteredKeys = new List<PlayerNamedFeatureGameData>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as PlayerNamedFeatureGameData);
                if (emPlayerEnteredKeys[idx] == null)
                {
                    emPlayerEnteredKeys[idx] = PlayerNamedFeatureGameData.Empty;
                }
            }
            List<string> emPlayerEnteredValues = new List<string>();
            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                emPlayerEnteredValues.Add(PersistentUtils.ReadString(reader));
            }

            for (int idx = 0; idx < numPlayerEnteredNames; ++idx)
            {
                PlayerEnteredNames[emPlayerEnteredKeys[idx]] = emPlayerEnteredValues[idx];
            }
        }

        /// <summary>
        /// Ends after AllowTravel, so player names, area stages and FollowCam keep their Clear
        /// defaults. It is the oldest layout that stores a ship pose, so PostLoad leaves its ship
        /// fields alone.
        /// </summary>
        void LoadVersion4(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerShipLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerShipLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Like layout 4 but without a ship pose: the transit mode follows the land angle directly.
        /// The ship fields stay zero here, and PostLoad then fills them because the version is
        /// below 4.
        /// </summary>
        void LoadVersion3(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Reads the same layout as version 3.
        /// </summary>
        void LoadVersion2(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            EncounterTriggerCounts.Clear();

            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Layout 2, preceded by a block that is read and thrown away. That block holds two counted
        /// float arrays, four single floats and one int. Everything after it matches layout 2.
        /// </summary>
        void LoadVersion1(BinaryReader reader)
        {
            m_persistentWorldMapGlobal.Clear();

            /// time of day color adjustments
            int numVerts1 = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numVerts1; ++idx)
            {
                PersistentUtils.ReadFloat(reader);
            }
            int numVerts2 = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numVerts2; ++idx)
            {
                PersistentUtils.ReadFloat(reader);
            }

            // These four lone floats and the int after them are also skipped. They are read only
            // to reach the encounter data.
            PersistentUtils.ReadFloat(reader);
            PersistentUtils.ReadFloat(reader);
            PersistentUtils.ReadFloat(reader);

            PersistentUtils.ReadFloat(reader);

            PersistentUtils.ReadInt(reader);

            // From here on the reads match LoadVersion2 exactly.
            EncounterTriggerCounts.Clear();
            int numEncounters = PersistentUtils.ReadInt(reader);
            List<Guid> encounterKeys = new List<Guid>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterKeys.Add(PersistentUtils.ReadGuid(reader));
            }
            List<int> encounterValues = new List<int>();
            for (int idx = 0; idx < numEncounters; ++idx)
            {
                encounterValues.Add(PersistentUtils.ReadInt(reader));
            }

            for (int idx = 0; idx < numEncounters; ++idx)
            {
                EncounterTriggerCounts.Add(encounterKeys[idx], encounterValues[idx]);
            }

            EncountersSeen.Clear();
            int seenCount = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < seenCount; ++idx)
            {
                m_persistentWorldMapGlobal.EncountersSeen.Add(PersistentUtils.ReadGuid(reader));
            }
            m_persistentWorldMapGlobal.m_playerLastLocation = PersistentUtils.ReadVector3(reader);
            m_persistentWorldMapGlobal.m_playerLastAngle = PersistentUtils.ReadFloat(reader);
            m_persistentWorldMapGlobal.m_playerLastTransitMode = (WorldMapTransitMode)PersistentUtils.ReadEnum(reader, typeof(WorldMapTransitMode));

            m_persistentWorldMapGlobal.UnchartedLocationsDiscovered = PersistentUtils.ReadInt(reader);

            int numCityCounts = PersistentUtils.ReadInt(reader);
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }
            for (int idx = 0; idx < numCityCounts; ++idx)
            {
                PersistentUtils.ReadInt(reader);
            }

            PersistentUtils.ReadInt(reader);

            m_persistentWorldMapGlobal.PlayerLastCityMapRoadLocation = PersistentUtils.ReadFloat(reader);

            m_persistentWorldMapGlobal.LoadedWorldMapFromScene = ResourceManager.GetGameDataObject(
                PersistentUtils.ReadGuid(reader)) as MapGameData;
            if (m_persistentWorldMapGlobal.LoadedWorldMapFromScene == null)
            {
                m_persistentWorldMapGlobal.LoadedWorldMapFromScene = MapGameData.Empty;
            }

            m_persistentWorldMapGlobal.AllowTravel = PersistentUtils.ReadBool(reader);
        }

        #endregion // save/load

        /// <summary>
        /// A runtime-only flag. Save, SaveJson and Clear never touch it, so a load leaves its
        /// current value unchanged.
        /// </summary>
        public bool IsWorldMapActive { get; set; }

        /// <summary>
        /// Copies the live world-map player's poses and transit mode into persisted state before
        /// saving. If the controller or its player is missing, whatever the last update or load
        /// stored is saved unchanged.
        /// </summary>
        public void PreSave()
        {
            // Store the current state of the world map player (if it exists) so that we can load in that state
            // without needing to actually load the world map player.
            if (WorldMapController.Instance && WorldMapController.Instance.Player)
            {
                // Only the yaw is kept for each figure. Both the land and the water figure are
                // recorded whichever mode is active.
                m_playerLastLocation = WorldMapController.Instance.Player.LandVisualChild.transform.position;
                m_playerLastAngle = WorldMapController.Instance.Player.LandVisualChild.transform.rotation.eulerAngles.y;

                m_playerShipLastLocation = WorldMapController.Instance.Player.WaterVisualChild.transform.position;
                m_playerShipLastAngle = WorldMapController.Instance.Player.WaterVisualChild.transform.rotation.eulerAngles.y;

                m_playerLastTransitMode = WorldMapController.Instance.Player.CurrentTransitMode;
            }
        }

        /// <summary>
        /// Rebuilds the ship pose for saves from layouts 1 to 3, which stored only one pose. If
        /// that save's mode was Sailing, the land pose is copied into the ship fields, so
        /// GetPlayerCurrentPosition, which reads the ship pose while Sailing, still returns the
        /// saved spot. Otherwise the ship pose is zeroed. m_loadVersion is 0 before any Load, which
        /// also meets this check.
        /// </summary>
        public void PostLoad()
        {
            if(m_loadVersion < 4)
            {
                // Add in the data we didn't load since we didn't save it
                if(PlayerLastTransitMode == WorldMapTransitMode.Sailing)
                {
                    m_playerShipLastLocation = PlayerLastLocation;
                    m_playerShipLastAngle = PlayerLastAngle;
                }
                else
                {
                    m_playerShipLastLocation = Vector3.zero;
                    m_playerShipLastAngle = 0f;
                }
            }
        }

        /// <summary>
        /// Returns the ship yaw while the stored mode is Sailing and the land yaw in every other
        /// mode.
        /// </summary>
        public float GetPlayerCurrentAngle()
        {
            if (PlayerLastTransitMode == WorldMapTransitMode.Sailing)
            {
                return PlayerShipLastAngle;
            }
            else
            {
                return PlayerLastAngle;
            }
        }

        /// <summary>
        /// Uses the same mode test as GetPlayerCurrentAngle. Both return the pose as of the last
        /// PreSave, UpdateStoredPlayerState or load, not the live transform.
        /// </summary>
        public Vector3 GetPlayerCurrentPosition()
        {
            if (PlayerLastTransitMode == WorldMapTransitMode.Sailing)
            {
                return PlayerShipLastLocation;
            }
            else
            {
                return PlayerLastLocation;
            }
        }

        /// <summary>
        /// Read-only views of the stored pose. Writes go through the private forwarding properties.
        /// </summary>
        public WorldMapTransitMode PlayerLastTransitMode { get { return m_playerLastTransitMode; } }
        public Vector3 PlayerShipLastLocation { get { return m_playerShipLastLocation; } }
        public float PlayerShipLastAngle { get { return m_playerShipLastAngle; } }
        public Vector3 PlayerLastLocation { get { return m_playerLastLocation; } }
        public float PlayerLastAngle { get { return m_playerLastAngle; } }

        /// <summary>
        /// This updates the stored player state to the player's current state.
        /// It should be called when the player changes their state seen on
        /// the world map, such as transitioning between on land and at sea.
        /// </summary>
        public void UpdateStoredPlayerState()
        {
            // Requires WorldMapPlayer.Instance to be set, because its members are read without a
            // check. The same fields are captured as in PreSave, and only yaw is kept.
            var player = WorldMapPlayer.Instance;
            m_playerLastLocation = player.LandVisualChild.transform.position;
            m_playerLastAngle = player.LandVisualChild.transform.rotation.eulerAngles.y;

            m_playerShipLastLocation = player.WaterVisualChild.transform.position;
            m_playerShipLastAngle = player.WaterVisualChild.transform.rotation.eulerAngles.y;

            // Storing the mode together with both poses keeps GetPlayerCurrentPosition and
            // GetPlayerCurrentAngle selecting the pose that matches it.
            m_playerLastTransitMode = player.CurrentTransitMode;
        }

        /// <summary>
        /// TryGetValue leaves stage at 0 for a map with no entry, so an unseen map reports stage 0.
        /// </summary>
        public int GetAreaMapStage(WorldMapGameData worldMap)
        {
            int stage = 0;
            AreaMapStage.TryGetValue(worldMap, out stage);

            return stage;
        }

        /// <summary>
        /// Raises the stored stage to the requested one but never lowers it, and returns the
        /// resulting stage. For example, with 2 stored, a request for 1 keeps 2 and returns 2,
        /// while a request for 3 stores and returns 3. Every call creates an entry if one is
        /// missing.
        /// </summary>
        public int IncreaseAreaMapStage(WorldMapGameData worldMap, int stage)
        {
            int currStage = 0;
            AreaMapStage.TryGetValue(worldMap, out currStage);

            AreaMapStage[worldMap] = Mathf.Max(stage, currStage);

            return AreaMapStage[worldMap];
        }

        /// <summary>
        /// Steps the map's stage up one at a time, storing each step, until that stage's Bounds
        /// contains the point or the last stage is reached. World x and z become the rect's x and
        /// y. For example, with four stages and the point only inside stage 2, starting at 0: stage
        /// 0 misses, so 1 is stored; stage 1 misses, so 2 is stored; stage 2 contains the point, so
        /// the loop stops.
        /// </summary>
        public void IncreaseAreaMapStageToInclude(
            WorldMapGameData worldMapGameData, Vector3 worldPos)
        {
            int currStage = GetAreaMapStage(worldMapGameData);
            // Indexing assumes AreaMapStages is not empty and that the stored stage is a valid
            // index into it.
            Rect stageRect = worldMapGameData.AreaMapStages[currStage].Bounds;

            Vector2 playerPosXZ = new Vector2(worldPos.x, worldPos.z);

            // All the work happens in the loop header. The condition tests the current stage's
            // bounds and stops at the last index. The step pre-increments currStage, stores it
            // through IncreaseAreaMapStage, and reloads the bounds. That call returns the new
            // value because it is one above the stored stage. A point outside every stage's bounds
            // ends at the last stage.
            for (;
                currStage < worldMapGameData.AreaMapStages.Length - 1 &&
                !stageRect.Contains(playerPosXZ);
                currStage = IncreaseAreaMapStage(worldMapGameData, ++currStage),
                stageRect = worldMapGameData.AreaMapStages[currStage].Bounds
                )
            {
                // do nothing
            }
        }

        /// <summary>
        /// A debug helper that lowers the stage by one, stopping at 0. It always writes the entry,
        /// so a map that had none gains stage 0.
        /// </summary>
        public void DEBUG_DescreaseAreaMapStage(WorldMapGameData worldMap)
        {
            int stage = 0;
            AreaMapStage.TryGetValue(worldMap, out stage);

            if (stage > 0)
            {
                stage -= 1;
            }

            AreaMapStage[worldMap] = stage;
        }

        /// <summary>
        /// A trigger that has never been incremented reads as 0.
        /// </summary>
        public int GetTriggerHitCount(Guid triggerGuid)
        {
            int count = 0;
            EncounterTriggerCounts.TryGetValue(triggerGuid, out count);

            return count;
        }

        /// <summary>
        /// The first hit stores 1, and each later hit adds 1.
        /// </summary>
        public void IncrementTriggerHitCount(Guid triggerGuid)
        {
            if (EncounterTriggerCounts.ContainsKey(triggerGuid))
            {
                EncounterTriggerCounts[triggerGuid] += 1;
            }
            else
            {
                EncounterTriggerCounts[triggerGuid] = 1;
            }
        }

        /// <summary>
        /// A linear search over the list, which is fine at its small, duplicate-free size.
        /// </summary>
        public bool HasSeenEncounter(Guid gameDataId)
        {
            return EncountersSeen.Contains(gameDataId);
        }

        /// <summary>
        /// Appends only when the ID is absent. This keeps EncountersSeen free of duplicates, so the
        /// saved list never holds more entries than there are distinct encounters.
        /// </summary>
        public void NotifySeenEncounter(Guid gameDataId)
        {
            if (!EncountersSeen.Contains(gameDataId))
            {
                EncountersSeen.Add(gameDataId);
            }
        }

        /// <summary>
        /// Runs one world-map encounter. It validates the data, bails out during a scene
        /// transition, reports analytics when a manager exists, plays the trigger sound, and marks
        /// the encounter seen. It then runs the pre-encounter scripts if their condition holds.
        /// Finally it hands the encounter to RandomEncounterManager, either at once or after the
        /// player closes a pop-up.
        /// </summary>
        public void FireEncounter(WorldMapEncounterGameData encounterData)
        {
            // Null or empty encounter data throws before any state changes or sound plays.
            if (DataObject.IsNullOrEmpty(encounterData))
            {
                throw new ArgumentNullOrEmptyException("encounterData");
            }

            // While a map change is pending, nothing is recorded, scripted or played. The call
            // only shows an on-screen warning and returns.
            if (GameState.HasPendingMap)
            {
                UIDebug.LogOnScreenWarning("Cannot WorldMapGlobal.FireEncounter during a scene transition.", UIDebug.Department.Programming, 10.0f);
                return; // Don't fire this encounter if we're in the process of loading
            }

            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.WorldMapEncounter(encounterData);
            }

            UIAudioManager.Instance.PlayWorldMapEncounterTrigger(encounterData);

            // The encounter is marked seen before the scripts and the pop-up, so HasSeenEncounter
            // is already true while they run and stays true even if activation is deferred.
            NotifySeenEncounter(encounterData.ID);

            // Execute the pre-encounter script, if any.
            if (ScriptManager.EvaluateExpression(encounterData.PreEncounterScripts.Conditional))
            {
                ScriptManager.ExecuteScripts(encounterData.PreEncounterScripts.Scripts);
            }

          
            // Do we have a message box to show?
            if (encounterData.PopUpTitle >= 0 || encounterData.PopUpText >= 0)
            {
                // The box is shown if either the title or the text value is 0 or more. Both must
                // be negative to skip it. Activation then waits for OnDialogEnd, whatever result
                // the player picks.
                var box = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, encounterData.GetPopUpTitle(), encounterData.GetPopUpText());
                box.OnDialogEnd +=
                    delegate(UIMessageBox.Result result, UIMessageBox sender)
                   {
                       FireEncounterPostMessageBox(encounterData);
                    };
            }
            else
            {
                FireEncounterPostMessageBox(encounterData);
            }
        }

        /// <summary>
        /// Needs no instance state. It reaches RandomEncounterManager through that type's
        /// SingletonBehavior instance.
        /// </summary>
        private static void FireEncounterPostMessageBox(WorldMapEncounterGameData encounterData)
        {
            Onyx.SingletonBehavior<RandomEncounterManager>.Instance.ActivateEncounter(encounterData);
        }

        #region player named features

        /// <summary>
        /// Looks up the feature object itself, so the answer depends on reference equality of the
        /// key, or on whatever equality the type defines.
        /// </summary>
        public bool HasPlayerNamedFeature(PlayerNamedFeatureGameData feature)
        {
            return PlayerEnteredNames.ContainsKey(feature);
        }

        /// <summary>
        /// Returns false with name set to null when the feature has not been named.
        /// </summary>
        public bool TryGetFeatureName(PlayerNamedFeatureGameData feature, out string name)
        {
            return PlayerEnteredNames.TryGetValue(feature, out name);
        }

        /// <summary>
        /// The achievement stat counts a feature only the first time it gets a name; renaming a
        /// named feature does not count again. The name is stored before OnFeatureNameChanged
        /// fires, so listeners that call TryGetFeatureName see the new value.
        /// </summary>
        public void SetFeatureName(PlayerNamedFeatureGameData feature, string name)
        {
            if (!HasPlayerNamedFeature(feature))
            {
                AchievementTracker.Instance.IncrementTrackedStat(TrackedAchievementStat.NumBaseGameIslandsNamed);
            }
            PlayerEnteredNames[feature] = name;
            OnFeatureNameChanged.Trigger(feature, name);
        }

        /// <summary>
        /// Raised by SetFeatureName with the feature and its new name, on first naming and on every
        /// rename.
        /// </summary>
        public readonly OnyxEvent<PlayerNamedFeatureGameData, string> OnFeatureNameChanged = new OnyxEvent<PlayerNamedFeatureGameData, string>();

        #endregion

        /// <summary>
        /// Returns true when the Chance roll on the road's ChanceOfRandomEncounter succeeds. If it
        /// fails, the call still returns true once the road's run of failed rolls is long enough,
        /// treating the chance as a per-roll probability p. This method never changes the failure
        /// count; the caller must call IncrementEncounterFailedCount or ResetEncounterFailedCount.
        /// </summary>
        public bool IsRandomEncounterTime(UICityMapRoad path)
        {
            if (OEIRandom.Chance(path.ChanceOfRandomEncounter))
            {
                return true;
            }

            // log base (1 - p) of 0.5 is the number of rolls after which at least one success
            // reaches a 50% chance. For p = 0.2 it is about 3.11, so the threshold is 2.11 and
            // three failures force an encounter. For p = 0.25 it is about 2.41, so two failures
            // force one. For p = 0.5 it is 1, so the threshold is 0 and the fallback always
            // returns true.
            var numGeneratorsNecessary = (Mathf.Log(0.5f, 1.0f - path.ChanceOfRandomEncounter));
            int numSequentionalFailures = 0;
            // A road with no entry counts as zero failures.
            CityMapRoadFailedEncounters.TryGetValue(path.UniqueID, out numSequentionalFailures);
            return numSequentionalFailures >= numGeneratorsNecessary - 1;

        }

        /// <summary>
        /// Creates the entry at 1 when it is missing, and otherwise adds 1.
        /// </summary>
        public void IncrementEncounterFailedCount(UICityMapRoad path)
        {
            int count = 0;
            CityMapRoadFailedEncounters.TryGetValue(path.UniqueID, out count);

            CityMapRoadFailedEncounters[path.UniqueID] = count + 1;
        }

        /// <summary>
        /// Only zeroes an entry that exists. A road that has never been counted gets no entry,
        /// which reads as 0 anyway.
        /// </summary>
        public void ResetEncounterFailedCount(UICityMapRoad path)
        {
            if (CityMapRoadFailedEncounters.ContainsKey(path.UniqueID))
            {
                CityMapRoadFailedEncounters[path.UniqueID] = 0;
            }
        }

        /// <summary>
        /// A road that has never been traversed reads as 0.
        /// </summary>
        public int GetTraverseCount(UICityMapRoad path)
        {
            int count = 0;
            CityRoadTraverseCounts.TryGetValue(path.UniqueID, out count);

            return count;
        }

        /// <summary>
        /// The first traversal adds the entry at 1, and each later one adds 1. The result matches
        /// what the indexer-based pattern in IncrementEncounterFailedCount would give.
        /// </summary>
        public void IncrementTraverseCount(UICityMapRoad path)
        {
            int count;
            if (CityRoadTraverseCounts.TryGetValue(path.UniqueID, out count))
            {
                CityRoadTraverseCounts[path.UniqueID] = count + 1;
            }
            else
            {
                CityRoadTraverseCounts.Add(path.UniqueID, 1);
            }
        }

    }
}
