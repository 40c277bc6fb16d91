/*
 * Serializable handle that stores a GUID and resolves it lazily to a CityMapZoneGameData, then
 * forwards the zone's fields through its component. Resolution happens on the first read of Data
 * or CityMapZoneComponent and is kept afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.GameData
{
    [System.Serializable]
    public class CityMapZoneGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Holds the same GUID as CityMapZoneGameData.DataTypeID; GetDataTypes returns this
        /// single-entry array.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("d4f32d0b-ffce-4dc3-9068-b0dae3a018b2") };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        private CityMapZoneGameData m_data;
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public CityMapZoneGameData Data
        {
            get
            {
                if (m_data != null) { return m_data; }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// A missing or wrongly typed object is replaced by the shared Empty placeholder, so m_data
        /// is set after this call; during play the ID is also reset to Guid.Empty, while outside
        /// play mode the stored ID is left as it is.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as CityMapZoneGameData;

            if (m_data == null)
            {
                m_data = CityMapZoneGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        /// <summary>
        /// Resolves on first use like Data, and every forwarder below goes through this check, so
        /// reading any of them can trigger AssignReference.
        /// </summary>
        public CityMapZoneComponent CityMapZoneComponent { get { if (m_data != null) { return m_data.CityMapZoneComponent; } AssignReference(); return m_data.CityMapZoneComponent; } }

        public CityGameData City { get { return CityMapZoneComponent.City; } }
        public Guid CityID { get { return CityMapZoneComponent.CityID; } }
        public int DisplayName { get { return CityMapZoneComponent.DisplayName; } }
        public string GetDisplayName() { return CityMapZoneComponent.GetDisplayName(); }
        public string GetDisplayName(Gender gender) { return CityMapZoneComponent.GetDisplayName(gender); }
        public MapGameData MainMap { get { return CityMapZoneComponent.MainMap; } }
        public Guid MainMapID { get { return CityMapZoneComponent.MainMapID; } }
        public ZoneGameData GameZone { get { return CityMapZoneComponent.GameZone; } }
        public Guid GameZoneID { get { return CityMapZoneComponent.GameZoneID; } }
        public List<MapGameData> Maps { get { return CityMapZoneComponent.Maps; } }
    }
}
