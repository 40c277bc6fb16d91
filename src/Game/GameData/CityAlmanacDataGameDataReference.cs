/*
 * Serializable pointer to a city almanac record, held as a Guid ID and resolved lazily through
 * ResourceManager into m_data. Data and the CityAlmanacDataComponent accessor resolve it on first
 * use. Every other generated accessor goes through that component property. A failed lookup gives
 * CityAlmanacDataGameData.Empty, and during play it also clears ID.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class CityAlmanacDataGameDataReference : GameDataReference
    {
        /// <summary>
        /// Cached target: null before resolution, and never null after it, since a failed lookup
        /// stores Empty.
        /// </summary>
        private CityAlmanacDataGameData m_data;

        /// <summary>
        /// Only the almanac record's own DataTypeID is accepted.
        /// </summary>
        private static Guid[] s_dataTypeIDs = {
            new Guid(CityAlmanacDataGameData.DataTypeID),
        };

        public CityAlmanacDataGameDataReference()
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
        /// Resolves once. After m_data is set, including to Empty, a changed ID is not noticed
        /// until AssignReference is called again.
        /// </summary>
        public CityAlmanacDataGameData Data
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

            // The as cast makes a record of another type count as missing.
            m_data = ResourceManager.GetGameDataObject(ID) as CityAlmanacDataGameData;
            if (m_data == null)
            {
                m_data = CityAlmanacDataGameData.Empty;
                // In play mode the unresolved id is dropped; in the editor it is kept so it stays
                // visible and editable.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        //******
        // GENERATED Component Accessor Properties
        // You should not modify any of the following code, as it will get regenerated.
        //
        public CityAlmanacDataComponent CityAlmanacDataComponent { get { if (m_data != null) { return m_data.CityAlmanacDataComponent; } else { AssignReference(); return m_data.CityAlmanacDataComponent; } } }
        /// <summary>
        /// These accessors read through CityAlmanacDataComponent, so each one works on an
        /// unresolved reference by resolving it first.
        /// </summary>
        public int Name { get { return CityAlmanacDataComponent.Name; } }
        public string GetName() { return CityAlmanacDataComponent.GetName(); }
        public string GetName(Gender gender) { return CityAlmanacDataComponent.GetName(gender); }
        public int Classification { get { return CityAlmanacDataComponent.Classification; } }
        public string GetClassification() { return CityAlmanacDataComponent.GetClassification(); }
        public string GetClassification(Gender gender) { return CityAlmanacDataComponent.GetClassification(gender); }
        public int Population { get { return CityAlmanacDataComponent.Population; } }
        public int GovenmentType { get { return CityAlmanacDataComponent.GovenmentType; } }
        public string GetGovenmentType() { return CityAlmanacDataComponent.GetGovenmentType(); }
        public string GetGovenmentType(Gender gender) { return CityAlmanacDataComponent.GetGovenmentType(gender); }
        public CyclopediaDatabaseString[] Religions { get { return CityAlmanacDataComponent.Religions; } }
        public CityAlmanacRatioEntry[] Races { get { return CityAlmanacDataComponent.Races; } }
        public int Imports { get { return CityAlmanacDataComponent.Imports; } }
        public string GetImports() { return CityAlmanacDataComponent.GetImports(); }
        public string GetImports(Gender gender) { return CityAlmanacDataComponent.GetImports(gender); }
        public int Exports { get { return CityAlmanacDataComponent.Exports; } }
        public string GetExports() { return CityAlmanacDataComponent.GetExports(); }
        public string GetExports(Gender gender) { return CityAlmanacDataComponent.GetExports(gender); }
        public CityAlmanacRulerStructure[] Ruler { get { return CityAlmanacDataComponent.Ruler; } }
        //
        // END: GENERATED Component Accessor Properties
        //******
    }
}
