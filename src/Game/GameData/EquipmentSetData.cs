/*
 * Holds a set of equippables, one per gear slot, each paired with its Guid, plus weapon sets and
 * props. Every slot, ID, weapon set and prop property reads straight through
 * EquipmentSetComponent. AssignComponentLinks fills that component from the attached components,
 * or with an empty placeholder, so it has to run before any of these properties are read.
 * Enumerating the set walks the fixed slots and then each weapon set's two weapons, so callers can
 * treat the whole loadout as one sequence of equippables.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class EquipmentSetData : GameDataObject, IEnumerable<EquippableGameData>
    {
        #region Constants
        public const string DataTypeID    = "ae5a45cc-93aa-4462-bdf3-fbbefdb51d57"; /* EquipmentSet */
    	public const string BundleName = "characters";
        #endregion
    
        #region Variables
        /// <summary>
        /// Lazily created placeholder returned by Empty; once built, the same instance is handed to
        /// every caller.
        /// </summary>
        private static EquipmentSetData s_empty;
		#endregion

		#region Constructors

		public EquipmentSetData(): base()
		{ 
		}
		#endregion
    
		#region Properties

		public static EquipmentSetData Empty 
        { 
		    get 
            {
			    if ( s_empty == null )
			    {
				    s_empty = new EquipmentSetData();
				    s_empty.InitEmptyGameDataObject();
			    }
			    return s_empty; 
		    } 
	    }

        /// <summary>
        /// Stays null until AssignComponentLinks runs; every delegating property below dereferences
        /// it without a null check.
        /// </summary>
        public EquipmentSetComponent EquipmentSetComponent
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Each slot comes as a pair, the resolved equippable and its Guid, and both are read from
        /// the component on every access with no caching here.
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
        /// Also the source of the weapons yielded at the end of enumeration.
        /// </summary>
        public WeaponSet[] WeaponSets
        {
            get { return EquipmentSetComponent.WeaponSets; }
        }
        
        public List<PropInfoGameData> Props
        {
            get { return EquipmentSetComponent.Props; }
        }
        #endregion

        #region Methods

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            EquipmentSetComponent = GetComponent( typeof( EquipmentSetComponent ) ) as EquipmentSetComponent;

            // Falling back to the component's Empty keeps the delegating properties from
            // dereferencing null when this data has no such component attached.
            if (EquipmentSetComponent == null)
            {
                EquipmentSetComponent = Game.GameData.EquipmentSetComponent.Empty;
            }
        }


        /// <summary>
        /// Yields lazily, so the component is read only as the caller advances, and it is read
        /// again on each new enumeration. Cape comes before Neck here, unlike the property order.
        /// Slots are yielded exactly as returned, with no filtering of nulls. The count is eleven
        /// plus two per weapon set, so with two weapon sets a loop sees 15 items.
        /// </summary>
        public IEnumerator<EquippableGameData> GetEnumerator()
        {
            yield return Head;
            yield return Cape;
            yield return Neck;
            yield return Chest;
            yield return Hands;
            yield return RightHandRing;
            yield return LeftHandRing;
            yield return Feet;
            yield return Waist;
            yield return GrimoireOrTrinket;
            yield return Pet;
            // WeaponSets must be non-null by this point, or the loop throws after the eleven fixed
            // slots have already been yielded.
            foreach (WeaponSet set in WeaponSets)
            {
                yield return set.PrimaryWeapon;
                yield return set.SecondaryWeapon;
            }
        }

        /// <summary>
        /// Non-generic form required by IEnumerable; it returns the same iterator, so both paths
        /// yield identical sequences.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion
	}
}
