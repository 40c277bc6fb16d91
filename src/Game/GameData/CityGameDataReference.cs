/*
 * Serializable pointer to a city record, held as a Guid ID and resolved lazily through
 * ResourceManager into m_data. Data and the CityComponent accessor resolve it on first use. The
 * generated value accessors go through that component property. A failed lookup gives
 * CityGameData.Empty, and during play it also clears ID.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class CityGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until resolved; after resolution never null, because a failed lookup stores Empty.
        /// </summary>
        private CityGameData m_data;

        private static Guid[] s_dataTypeIDs = {
            new Guid(CityGameData.DataTypeID),
        };

        public CityGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Resolves only when nothing is cached, so a changed ID takes effect only after another
        /// AssignReference call.
        /// </summary>
        public CityGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                // Data was cleared before saving, restore and return it.
                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();

            // The as cast treats a record of another type as not found.
            m_data = ResourceManager.GetGameDataObject(ID) as CityGameData;
            if (m_data == null)
            {
                m_data = CityGameData.Empty;
                if (Application.isPlaying)
                {
                    // Only during play is the unresolved id dropped; editor lookups keep it.
                    ID = Guid.Empty;
                }
            }
        }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public CityComponent CityComponent { get { if (m_data != null) { return m_data.CityComponent; } else { AssignReference(); return m_data.CityComponent; } } }
        /// <summary>
        /// Each accessor reads through CityComponent, which resolves the reference first if needed.
        /// </summary>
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
    }
}
