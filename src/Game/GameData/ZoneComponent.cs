/*
 * Game data component describing a zone: a display-name string id in the Maps table, a main map
 * and the list of maps in the zone. Parse fills in only the ids (DisplayName, ZoneMapID,
 * MapsInZoneIDs). UpdateReferences must run afterward to turn those GUIDs into MapGameData objects
 * through the supplied provider. Unresolved or empty GUIDs become MapGameData.Empty, so ZoneMap is
 * never null after that call. MapsInZone also keeps one entry per id, in the same order.
 * InitEmptyComponent sets the placeholder state used by the shared Empty instance.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;

namespace Game.GameData
{
    public class ZoneComponent : GameDataComponent
    {
        public ZoneComponent()
        {
        }

        private static ZoneComponent s_empty;
        public static ZoneComponent Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ZoneComponent();
                    s_empty.InitEmptyComponent();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// -1 after InitEmptyComponent; otherwise the value parsed from JSON, or 0 if the JSON
        /// lacked it.
        /// </summary>
        public int DisplayName
        {
            get;
            private set;
        }

        public StringTableType DisplayNameStringTable
        {
            get
            {
                // Fixed to the Maps table, the same table both GetDisplayName overloads read from.
                return StringTableType.Maps;
            }
        }

        public string GetDisplayName()
        {
            return StringTableManager.GetText(StringTableType.Maps, DisplayName);
        }

        public string GetDisplayName(Gender gender)
        {
            return StringTableManager.GetText(StringTableType.Maps, DisplayName, gender);
        }

        public MapGameData ZoneMap
        {
            get;
            private set;
        }

        public Guid ZoneMapID
        {
            get;
            private set;
        }

        public List<MapGameData> MapsInZone
        {
            get;
            private set;
        }

        public List<Guid> MapsInZoneIDs
        {
            get;
            private set;
        }

        public override void UpdateReferences(IGameDataProvider gameDataManager)
        {
            // A GUID that is unknown or names a non-map object gives null here and falls back to
            // MapGameData.Empty.
            ZoneMap = gameDataManager.GetGameDataObject(ZoneMapID) as MapGameData;
            if (ZoneMap == null)
            {
                ZoneMap = MapGameData.Empty;
            }
            // A fresh list is built on every call, so repeated calls replace entries rather than
            // add to them. If MapsInZoneIDs is null, the list stays empty.
            MapsInZone = new List<MapGameData>();
            if (MapsInZoneIDs != null)
            {
                for (int i = 0; i < MapsInZoneIDs.Count; i++)
                {
                    // For example, ids [A, Guid.Empty, B] with B unknown give [mapA, Empty,
                    // Empty], keeping each index aligned with MapsInZoneIDs.
                    if (MapsInZoneIDs[i] != Guid.Empty)
                    {
                        MapGameData gameDataObject = gameDataManager.GetGameDataObject(MapsInZoneIDs[i]) as MapGameData;
                        if (gameDataObject != null)
                        {
                            MapsInZone.Add(gameDataObject);
                        }
                        else
                        {
                            MapsInZone.Add(MapGameData.Empty);
                        }
                    }
                    else
                    {
                        MapsInZone.Add(MapGameData.Empty);
                    }
                }
            }
        }

        protected override void InitEmptyComponent()
        {
            ZoneMap = MapGameData.Empty;
            MapsInZone = new List<MapGameData>();
            // -1 marks a missing display name; ZoneMapID and MapsInZoneIDs keep their defaults of
            // Guid.Empty and null.
            DisplayName = -1;
        }

        public override void Parse(JsonTextReader jsonReader)
        {
            while (jsonReader.Read())
            {
                if (jsonReader.TokenType == JsonToken.PropertyName)
                {
                    string propertyName = jsonReader.Value as string;
                    if (propertyName.Equals("DisplayName"))
                    {
                        DisplayName = jsonReader.ReadAsInt32().Value;
                    }
                    else if (propertyName.Equals("ZoneMapID"))
                    {
                        // The Guid constructor throws on a null or malformed string.
                        ZoneMapID = new Guid(jsonReader.ReadAsString());
                    }
                    else if (propertyName.Equals("MapsInZoneIDs"))
                    {
                        // The parsed list replaces any earlier value; references are only resolved
                        // later in UpdateReferences.
                        MapsInZoneIDs = GameDataObject.ParseGuidArray(jsonReader);
                    }
                }
                else if (jsonReader.TokenType == JsonToken.EndObject)
                {
                    // Reading stops at the first EndObject, which ends this component's object.
                    break;
                }
            }
        }
    }
}
