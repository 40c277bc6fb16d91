/*
 * Defines the data for an ability that carries a kill count, built on GenericAbilityGameData, plus
 * a serializable reference that finds it by ID. AssignComponentLinks runs the base linking first
 * and then finds BloodlustAbilityComponent, or substitutes its Empty. The reference resolves
 * lazily through AssignReference and caches the result. An implicit conversion lets a reference be
 * used wherever BloodlustAbilityGameData is expected.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class BloodlustAbilityGameData : GenericAbilityGameData
	{
		public const string DataTypeID = "19a62597-b712-4d1a-a4f0-6ce06628f601";
		public const string BundleName = "abilities";
		
		private static BloodlustAbilityGameData s_empty;
		public static BloodlustAbilityGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new BloodlustAbilityGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public BloodlustAbilityComponent BloodlustAbilityComponent { get; private set; }
		public int NumberOfKills		{ get {	return BloodlustAbilityComponent.NumberOfKills; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			// A missing component is replaced by BloodlustAbilityComponent.Empty, so NumberOfKills
			// reads from that empty component rather than from a null link.
			BloodlustAbilityComponent = GetComponent(typeof(BloodlustAbilityComponent)) as BloodlustAbilityComponent;
			if (BloodlustAbilityComponent == null)
			{
				BloodlustAbilityComponent = Game.GameData.BloodlustAbilityComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class BloodlustAbilityGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		/// <summary>
		/// Holds only this type's ID, which matches the DataTypeID constant above; the two must be
		/// kept equal.
		/// </summary>
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("19a62597-b712-4d1a-a4f0-6ce06628f601")		// BloodlustAbility GameData
		};
		
		private BloodlustAbilityGameData m_data;
		public BloodlustAbilityGameData Data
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
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		/// <summary>
		/// Goes through Data, so converting also triggers the lazy lookup. Converting a null
		/// reference throws NullReferenceException when Data is read.
		/// </summary>
		public static implicit operator BloodlustAbilityGameData(BloodlustAbilityGameDataReference reference)
		{
			return reference.Data;
		}
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as BloodlustAbilityGameData;
			
			if (m_data == null)
			{
				m_data = BloodlustAbilityGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		/// <summary>
		/// These two read members of the base ability data; like the property below, they resolve
		/// m_data on demand before reading it.
		/// </summary>
		public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; } else { AssignReference(); return m_data.GenericAbilityComponent; } } }
		public BloodlustAbilityComponent BloodlustAbilityComponent { get { if (m_data != null) { return m_data.BloodlustAbilityComponent; } else { AssignReference(); return m_data.BloodlustAbilityComponent; } } }
		public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; } else { AssignReference(); return m_data.ProgressionUnlockableComponent; } } }
		public int NumberOfKills		{ get {	return BloodlustAbilityComponent.NumberOfKills; } }	
	}
}
