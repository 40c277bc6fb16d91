/*
 * Defines the data object for an ability variant that overrides which defense its primary attack
 * targets, plus a serializable reference to it. The data object adds a
 * GenericAbilityWithPrimaryAttackOverridesComponent, linked after the base components, and
 * surfaces its DefendedBy value. The reference looks up its ID on first access, caches the result
 * in m_data, and exposes the same value along with the generic ability and progression components.
 * If the ID does not resolve to this subtype, this type's shared Empty object is used instead.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData 
{
	public class GenericAbilityWithPrimaryAttackOverridesGameData : GenericAbilityGameData
	{
		public const string DataTypeID = "308c1bc1-b63c-43a2-8ac0-a32180d2f5a4";
		public const string BundleName = "abilities";
		
		
		/// <summary>
		/// Shared empty instance, created on the first read of Empty.
		/// </summary>
		static GenericAbilityWithPrimaryAttackOverridesGameData s_empty;
		
		public GenericAbilityWithPrimaryAttackOverridesGameData()
		{
		}
		
		
		/// <summary>
		/// Built once and initialised with InitEmptyGameDataObject before being returned; every
		/// later read gets the same object.
		/// </summary>
		public static GenericAbilityWithPrimaryAttackOverridesGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericAbilityWithPrimaryAttackOverridesGameData();
					s_empty.InitEmptyGameDataObject();
				}
			
				return s_empty;
			}
		}
		
		
		public GenericAbilityWithPrimaryAttackOverridesComponent GenericAbilityWithPrimaryAttackOverridesComponent
		{
			get;
			private set;
		}
		public DefenseType DefendedBy
		{
			get { return this.GenericAbilityWithPrimaryAttackOverridesComponent.DefendedBy; }
		}
		
		/// <summary>
		/// Calls the base first so the inherited component links exist. A missing override
		/// component is replaced by its Empty instance rather than left null.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			GenericAbilityWithPrimaryAttackOverridesComponent = GetComponent(typeof(GenericAbilityWithPrimaryAttackOverridesComponent)) as GenericAbilityWithPrimaryAttackOverridesComponent;
			if (GenericAbilityWithPrimaryAttackOverridesComponent == null)
			{
				GenericAbilityWithPrimaryAttackOverridesComponent = Game.GameData.GenericAbilityWithPrimaryAttackOverridesComponent.Empty;
			}
		}
	}



	[Serializable]
	public class GenericAbilityWithPrimaryAttackOverridesGameDataReference : GameDataReference
	{
		GenericAbilityWithPrimaryAttackOverridesGameData m_data;
		
		public GenericAbilityWithPrimaryAttackOverridesGameDataReference()
			: base()
		{
		}
		
		
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		
		public GenericAbilityWithPrimaryAttackOverridesGameData Data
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
		
		
		public static implicit operator GenericAbilityWithPrimaryAttackOverridesGameData(GenericAbilityWithPrimaryAttackOverridesGameDataReference reference)
        {
            return reference.Data;
        }
		
		
		/// <summary>
		/// Objects under this ID that are not this subtype fail the as-cast and are treated like a
		/// missing ID.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as GenericAbilityWithPrimaryAttackOverridesGameData;
			
			if (m_data == null)
			{
				// generic empty for invalid id
				m_data = GenericAbilityWithPrimaryAttackOverridesGameData.Empty;
				
				// invalid id
				if (Application.isPlaying)
				{
					// Reset to Guid.Empty only in play mode, leaving authored editor data
					// untouched.
					ID = System.Guid.Empty;
				}
			}
		}
		
		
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
		public GenericAbilityWithPrimaryAttackOverridesComponent GenericAbilityWithPrimaryAttackOverridesComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericAbilityWithPrimaryAttackOverridesComponent;
				}
				
				AssignReference();
				return m_data.GenericAbilityWithPrimaryAttackOverridesComponent;
			}
		}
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
		
		
		/// <summary>
		/// Goes through the component property, which performs the lookup if nothing is cached yet.
		/// </summary>
		public DefenseType DefendedBy
		{
			get { return this.GenericAbilityWithPrimaryAttackOverridesComponent.DefendedBy; }
		}


		
		/// <summary>
		/// Holds only this subtype's ID, matching DataTypeID above.
		/// </summary>
		static private System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new System.Guid("308c1bc1-b63c-43a2-8ac0-a32180d2f5a4")
		};
	}

}
