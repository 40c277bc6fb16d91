/*
 * Wraps a city map zone record and forwards its component's fields, such as city, maps and game
 * zone. Every forwarder reads CityMapZoneComponent, which stays null until AssignComponentLinks
 * runs, so that call must come first. GetMapsInZone merges the linked game zone's maps with this
 * record's maps and main map, and GetName and GetDatabaseString choose between this record's name
 * and the zone's in a fixed order.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Game.GameData
{
    public class CityMapZoneGameData : Onyx.GameDataObject, IDisplayName
    {
        public const string DataTypeID = "d4f32d0b-ffce-4dc3-9068-b0dae3a018b2";
        public const string BundleName = "worldmap";

        static private CityMapZoneGameData s_empty;
        /// <summary>
        /// Built lazily on first access and then shared by every caller, so failed lookups can hand
        /// back a usable placeholder instead of null; new hides the base class Empty.
        /// </summary>
        new static public CityMapZoneGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CityMapZoneGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        public CityMapZoneComponent CityMapZoneComponent { get; private set; }
        public CityGameData City { get { return CityMapZoneComponent.City; } }
        public System.Guid CityID { get { return CityMapZoneComponent.CityID; } }
        public int DisplayName { get { return CityMapZoneComponent.DisplayName; } }

        public string GetDisplayName()
        {
            return CityMapZoneComponent.GetDisplayName();
        }

        public string GetDisplayName(Gender gender)
        {
            return CityMapZoneComponent.GetDisplayName(gender);
        }

        public MapGameData MainMap { get { return CityMapZoneComponent.MainMap; } }
        public System.Guid MainMapID { get { return CityMapZoneComponent.MainMapID; } }
        public ZoneGameData GameZone { get { return CityMapZoneComponent.GameZone; } }
        public System.Guid GameZoneID { get { return CityMapZoneComponent.GameZoneID; } }
        public List<MapGameData> Maps { get { return CityMapZoneComponent.Maps; } }

        /// <summary>
        /// Runs the base first, then falls back to the component type's Empty placeholder when the
        /// record has no such component, so the forwarders read from that placeholder rather than
        /// from null.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            CityMapZoneComponent = GetComponent(typeof(CityMapZoneComponent)) as CityMapZoneComponent;
            if (CityMapZoneComponent == null)
            {
                CityMapZoneComponent = Game.GameData.CityMapZoneComponent.Empty;
            }
        }

        /// <summary>
        /// Filled once by GetMapsInZone and never rebuilt, so later changes to the zone or map
        /// lists are not seen.
        /// </summary>
        private System.Collections.ObjectModel.ReadOnlyCollection<MapGameData> m_mapsInZone;

        // gets the all maps in the area (zone + cityzone)
        public IList<MapGameData> GetMapsInZone()
        {
            // The HashSet drops maps found in more than one source: zone maps {A, B}, Maps {B, C}
            // and MainMap A give three entries, A, B and C, in the set's order.
            if (m_mapsInZone == null)
            {
                var maps = new HashSet<MapGameData>();
                if (!IsNullOrEmpty(GameZone))
                {
                    maps.AddRange(GameZone.MapsInZone);
                }
                maps.AddRange(Maps);
                maps.Add(MainMap);

                m_mapsInZone = new System.Collections.ObjectModel.ReadOnlyCollection<MapGameData>(maps.ToList());
            }

            return m_mapsInZone;
        }

        /// <summary>
        /// The game zone's name wins whenever GameZone is set; this record's own name is used only
        /// without one.
        /// </summary>
        public string GetName(Gender gender)
        {
            if (!IsNullOrEmpty(GameZone))
            {
                return GameZone.GetDisplayName(gender);
            }
            return GetDisplayName(gender);
        }

        public DatabaseString GetDatabaseString()
        {
            // A DisplayName of zero or more uses this record's table, a negative one defers to the
            // game zone, and with neither, e.g. DisplayName -1 and no zone, the result is the Maps
            // table with index -1.
            if (CityMapZoneComponent.DisplayName >= 0)
            {
                return new DatabaseString(CityMapZoneComponent.DisplayNameStringTable, DisplayName);
            }
            else if (!IsNullOrEmpty(GameZone))
            {
                return new DatabaseString(GameZone.ZoneComponent.DisplayNameStringTable, GameZone.DisplayName);
            }
            return new DatabaseString(StringTableType.Maps, -1);
        }
    }
}
