/*
 * City record that reads its fields from CityComponent and works out which maps belong to the
 * city. It finds them by scanning the world map's city map zones for zones whose City is this
 * object. GetMapsInCity builds that list on its first call and returns the same cached read-only
 * view afterwards. AssignComponentLinks must run before the generated accessors.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Onyx;

namespace Game.GameData
{
    public class CityGameData : GameDataObject, IDisplayName
    {
        private static CityGameData s_empty = null;
        /// <summary>
        /// Filled once by GetMapsInCity and never rebuilt, so zones or maps that change after the
        /// first call are not reflected.
        /// </summary>
        private List<MapGameData> m_mapsInCity;
        /// <summary>
        /// Read-only view over m_mapsInCity, handed to callers so they cannot alter the cached
        /// list.
        /// </summary>
        private ReadOnlyCollection<MapGameData> m_mapsInCityReadOnly;

        public static CityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new CityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public const string DataTypeID = "a40dc301-77e9-4e77-9db4-5f60b31c8427";
        public const string BundleName = "worldmap";

        public CityComponent CityComponent { get; private set; }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public int DisplayName { get { return CityComponent.DisplayName; } }
        public string GetDisplayName() { return CityComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return CityComponent.GetDisplayName(gender); }
        public CityAlmanacDataGameData AlmanacData { get { return CityComponent.AlmanacData; } }
        public System.Guid AlmanacDataID { get { return CityComponent.AlmanacDataID; } }
        public Game.ConditionalScript OnSupplyButton { get { return CityComponent.OnSupplyButton; } }
        public bool HasShipyard { get { return CityComponent.HasShipyard; } }
        public CityType Type { get { return CityComponent.Type; } }
        //
        // END: GENERATED Component Accessor Properties
        //******

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            CityComponent = GetComponent(typeof(CityComponent)) as CityComponent;
            if (CityComponent == null)
            {
                CityComponent = GameData.CityComponent.Empty;
            }
        }

        /// <summary>
        /// On the first call, appends the maps of every zone whose City is this very object, in
        /// zone order. A map listed by two matching zones appears twice. If no zone matches, the
        /// result is an empty collection rather than null.
        /// </summary>
        public IList<MapGameData> GetMapsInCity()
        {
            if (m_mapsInCity == null)
            {
                m_mapsInCity = m_mapsInCity ?? new List<MapGameData>();
                m_mapsInCity.Clear();

                foreach (CityMapZoneGameData cityMapZone in WorldMap.GetAllCityMapZones())
                {
                    // The == comparison here uses whatever equality the record type defines, and
                    // matches only the zones that point back to this city.
                    if (cityMapZone.City == this)
                    {
                        m_mapsInCity.AddRange(cityMapZone.GetMapsInZone());
                    }
                }

                m_mapsInCityReadOnly = new ReadOnlyCollection<MapGameData>(m_mapsInCity);
            }

            return m_mapsInCityReadOnly;
        }

        /// <summary>
        /// Supplies the name used through IDisplayName; it is the display name in the requested
        /// gender.
        /// </summary>
        public string GetName(Gender gender)
        {
            return GetDisplayName(gender);
        }
    }
}
