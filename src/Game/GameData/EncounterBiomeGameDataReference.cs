using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	/// <summary>
	/// This class makes it possible to reference instances of EncounterBiomeGameData
	/// </summary>
	[Serializable]
	public class EncounterBiomeGameDataReference : GameDataReference
	{
        private EncounterBiomeGameData m_data;

        /// <summary>
        /// Instantiates an instance of EncounterBiomeGameDataReference.
        /// </summary>
		public EncounterBiomeGameDataReference()
		{ }

        /// <summary>
        /// Returns a list of data types that are assignable to the variable that uses this reference.
        /// </summary>
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Return the referenced GameDataObject
        /// </summary>
        /// <returns></returns>
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Gets a reference to the data of type EncounterBiomeGameData.
        /// </summary>
        public EncounterBiomeGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Assigns the reference
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as EncounterBiomeGameData;
            if (m_data == null)
            {
                m_data = EncounterBiomeGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets a reference to the EncounterBiomeComponent
        /// </summary>
        public EncounterBiomeComponent EncounterBiomeComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.EncounterBiomeComponent;
                }

                AssignReference();
                return m_data.EncounterBiomeComponent;
            }
        }

        /// <summary>
        /// The list of maps assigned to this encounter biome.
        /// </summary>
        public List<MapGameData> Maps
        {
            get { return EncounterBiomeComponent.Maps; }
        }
		
        #region Base Reference
        private static Guid[] s_dataTypeIDs = new Guid[] 
        {
			new Guid("3ed9cd92-50d1-4042-897a-712e8ebbbd75") 
        };
        #endregion
	}
}
