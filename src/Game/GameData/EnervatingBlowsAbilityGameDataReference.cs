using UnityEngine;
using System;
using Onyx;

namespace Game.GameData
{
	/// <summary>
	/// This class makes it possible to reference instances of EnervatingBlowsAbilityGameData
	/// </summary>
	[Serializable]
	public class EnervatingBlowsAbilityGameDataReference : GameDataReference
	{
        private EnervatingBlowsAbilityGameData m_data;

        /// <summary>
        /// Instantiates an instance of EnervatingBlowsAbilityGameDataReference.
        /// </summary>
		public EnervatingBlowsAbilityGameDataReference()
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
        /// Gets a reference to the data of type EnervatingBlowsAbilityGameData.
        /// </summary>
        public EnervatingBlowsAbilityGameData Data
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
        public static implicit operator EnervatingBlowsAbilityGameData( EnervatingBlowsAbilityGameDataReference reference )
        {
            return reference.Data;  
        }

        /// <summary>
        /// Assigns the reference
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as EnervatingBlowsAbilityGameData;
            if (m_data == null)
            {
                m_data = EnervatingBlowsAbilityGameData.Empty;

                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets a reference to the GenericAbilityComponent
        /// </summary>
        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.GenericAbilityComponent;
                }

                AssignReference();
                return m_data.GenericAbilityComponent;
            }
        }

        /// <summary>
        /// Gets a reference to the EnervatingBlowsAbilityComponent
        /// </summary>
        public EnervatingBlowsAbilityComponent EnervatingBlowsAbilityComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.EnervatingBlowsAbilityComponent;
                }

                AssignReference();
                return m_data.EnervatingBlowsAbilityComponent;
            }
        }

        /// <summary>
        /// Gets a reference to the ProgressionUnlockableComponent
        /// </summary>
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.ProgressionUnlockableComponent;
                }

                AssignReference();
                return m_data.ProgressionUnlockableComponent;
            }
        }
        public DefenseType EnervatingBlowsDefense
        {
            get { return EnervatingBlowsAbilityComponent.EnervatingBlowsDefense; }
        }
        #region Base Reference
        private static Guid[] s_dataTypeIDs = new Guid[] 
        {
			new Guid("3c46bb8a-6ecc-4ce3-8c11-f35472c53764") 
        };
        #endregion
	}
}
