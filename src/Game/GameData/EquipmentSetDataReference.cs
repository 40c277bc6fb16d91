/*
 * Serializable handle that points at an equipment set by ID, resolves it on demand through
 * ResourceManager and caches the result in m_data. Data, EquipmentSetComponent and
 * GetGameDataObject each trigger AssignReference on first use. Every slot, ID, weapon set and prop
 * property reads through EquipmentSetComponent, so any of them can safely be the first access. A
 * lookup that misses falls back to the empty equipment set, so callers get a usable object instead
 * of null.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	/// <summary>
	/// This class makes it possible to reference instances of EquipmentSetData
	/// This data type contains default equippables for actors using this
	/// </summary>
	[Serializable]
	public class EquipmentSetDataReference : GameDataReference
	{
        /// <summary>
        /// Cache of the resolved set; it is null only until the first resolution, after which it
        /// holds either the loaded data or the shared empty set.
        /// </summary>
        private EquipmentSetData m_data;

        /// <summary>
        /// Instantiates an instance of EquipmentSetDataReference.
        /// </summary>
		public EquipmentSetDataReference()
		{ }

        /// <summary>
        /// Returns a list of data types that are assignable to the variable that uses this reference.
        /// </summary>
        public override Guid[] GetDataTypes()
        {
            // Holds the single type ID, identical to EquipmentSetData.DataTypeID, that limits
            // which data can be assigned to this reference.
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Return the referenced GameDataObject
        /// </summary>
        /// <returns></returns>
        protected override GameDataObject GetGameDataObject()
        {
            // Reading Data here means a base-class request for the object also resolves the
            // reference if that has not happened yet.
            return Data;
        }

        /// <summary>
        /// Gets a reference to the data of type EquipmentSetData.
        /// </summary>
        public EquipmentSetData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                // Resolution happens once: AssignReference always leaves m_data non-null, because
                // Empty builds an instance when needed, so later reads take the early return.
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
            // The as cast turns both a missing object and an object of another data type into
            // null, so either case takes the fallback below.
            m_data = ResourceManager.GetGameDataObject(ID) as EquipmentSetData;
            if (m_data == null)
            {
                m_data = EquipmentSetData.Empty;

                // The ID is cleared to Guid.Empty after a failed lookup only in play mode; outside
                // play mode the stored ID keeps its value even though m_data now holds the empty
                // set.
                if (Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        /// <summary>
        /// Gets a reference to the EquipmentSetComponent
        /// </summary>
        public EquipmentSetComponent EquipmentSetComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.EquipmentSetComponent;
                }

                // Same lazy resolution as Data, so the slot properties below work even when
                // nothing has resolved the reference yet.
                AssignReference();
                return m_data.EquipmentSetComponent;
            }
        }

        /// <summary>
        /// Each slot property goes through EquipmentSetComponent above rather than m_data directly;
        /// when the ID did not resolve, it returns whatever the empty set's placeholder component
        /// holds.
        /// </summary>
        public EquippableGameData Head
        {
            get { return EquipmentSetComponent.Head; }
        }
        
        public Guid HeadID
        {
            get { return EquipmentSetComponent.HeadID; }
        }
        
        public EquippableGameData Neck
        {
            get { return EquipmentSetComponent.Neck; }
        }
        
        public Guid NeckID
        {
            get { return EquipmentSetComponent.NeckID; }
        }
        
        public EquippableGameData Cape
        {
            get { return EquipmentSetComponent.Cape; }
        }
        
        public Guid CapeID
        {
            get { return EquipmentSetComponent.CapeID; }
        }
        
        public EquippableGameData Chest
        {
            get { return EquipmentSetComponent.Chest; }
        }
        
        public Guid ChestID
        {
            get { return EquipmentSetComponent.ChestID; }
        }
        
        public EquippableGameData Hands
        {
            get { return EquipmentSetComponent.Hands; }
        }
        
        public Guid HandsID
        {
            get { return EquipmentSetComponent.HandsID; }
        }
        
        public EquippableGameData RightHandRing
        {
            get { return EquipmentSetComponent.RightHandRing; }
        }
        
        public Guid RightHandRingID
        {
            get { return EquipmentSetComponent.RightHandRingID; }
        }
        
        public EquippableGameData LeftHandRing
        {
            get { return EquipmentSetComponent.LeftHandRing; }
        }
        
        public Guid LeftHandRingID
        {
            get { return EquipmentSetComponent.LeftHandRingID; }
        }
        
        public EquippableGameData Feet
        {
            get { return EquipmentSetComponent.Feet; }
        }
        
        public Guid FeetID
        {
            get { return EquipmentSetComponent.FeetID; }
        }
        
        public EquippableGameData Waist
        {
            get { return EquipmentSetComponent.Waist; }
        }
        
        public Guid WaistID
        {
            get { return EquipmentSetComponent.WaistID; }
        }
        
        public EquippableGameData GrimoireOrTrinket
        {
            get { return EquipmentSetComponent.GrimoireOrTrinket; }
        }
        
        public Guid GrimoireOrTrinketID
        {
            get { return EquipmentSetComponent.GrimoireOrTrinketID; }
        }
        
        public EquippableGameData Pet
        {
            get { return EquipmentSetComponent.Pet; }
        }
        
        public Guid PetID
        {
            get { return EquipmentSetComponent.PetID; }
        }

        /// <summary>
        /// Weapon sets of the resolved data, read through the component just like the slots; they
        /// are the same values the data object enumerates after its fixed slots.
        /// </summary>
        public WeaponSet[] WeaponSets
        {
            get { return EquipmentSetComponent.WeaponSets; }
        }

        /// <summary>
        /// Props come from the same component as the slots, so they also resolve the reference on
        /// first access.
        /// </summary>
        public List<PropInfoGameData> Props
        {
            get { return EquipmentSetComponent.Props; }
        }
        #region Base Reference
        private static Guid[] s_dataTypeIDs = new Guid[] 
        {
			new Guid("ae5a45cc-93aa-4462-bdf3-fbbefdb51d57") 
        };
        #endregion
	}
}
