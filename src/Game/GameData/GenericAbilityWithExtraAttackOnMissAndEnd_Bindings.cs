/*
 * Defines the data object for an ability variant that carries an extra attack, plus a serializable
 * reference that resolves to it. The data object extends GenericAbilityGameData, links its own
 * component in AssignComponentLinks after the base links, and exposes ExtraAttack and
 * ExtraAttackID from that component. The reference resolves ID through ResourceManager on first
 * use and caches the result. It offers those two values plus the inherited components, and falls
 * back to this type's shared Empty object when the ID does not resolve.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData 
{
	public class GenericAbilityWithExtraAttackOnMissAndEndGameData : GenericAbilityGameData
	{
		public const string DataTypeID = "1545bc2b-baf5-42d6-ab13-457809f6aea4";
		public const string BundleName = "abilities";
		
		
		/// <summary>
		/// Lazily built instance that is returned to every caller of Empty.
		/// </summary>
		static GenericAbilityWithExtraAttackOnMissAndEndGameData s_empty;
		
		public GenericAbilityWithExtraAttackOnMissAndEndGameData()
		{
		}
		
		
		/// <summary>
		/// Creates the empty instance on the first read and runs InitEmptyGameDataObject on it
		/// before handing it out; later reads return the same object.
		/// </summary>
		public static GenericAbilityWithExtraAttackOnMissAndEndGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new GenericAbilityWithExtraAttackOnMissAndEndGameData();
					s_empty.InitEmptyGameDataObject();
				}
			
				return s_empty;
			}
		}
		
		
		public GenericAbilityWithExtraAttackOnMissAndEndComponent GenericAbilityWithExtraAttackOnMissAndEndComponent
		{
			get;
			private set;
		}
		public AttackBaseGameData ExtraAttack
		{
			get { return this.GenericAbilityWithExtraAttackOnMissAndEndComponent.ExtraAttack; }
		}
		public System.Guid ExtraAttackID
		{
			get { return this.GenericAbilityWithExtraAttackOnMissAndEndComponent.ExtraAttackID; }
		}
		
		/// <summary>
		/// Base links run first, so inherited components are set before this one. When the object
		/// has no such component, the component's Empty instance is stored instead of null.
		/// </summary>
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
			GenericAbilityWithExtraAttackOnMissAndEndComponent = GetComponent(typeof(GenericAbilityWithExtraAttackOnMissAndEndComponent)) as GenericAbilityWithExtraAttackOnMissAndEndComponent;
			if (GenericAbilityWithExtraAttackOnMissAndEndComponent == null)
			{
				GenericAbilityWithExtraAttackOnMissAndEndComponent = Game.GameData.GenericAbilityWithExtraAttackOnMissAndEndComponent.Empty;
			}
		}
	}



	[Serializable]
	public class GenericAbilityWithExtraAttackOnMissAndEndGameDataReference : GameDataReference
	{
		GenericAbilityWithExtraAttackOnMissAndEndGameData m_data;
		
		public GenericAbilityWithExtraAttackOnMissAndEndGameDataReference()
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
		
		
		public GenericAbilityWithExtraAttackOnMissAndEndGameData Data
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
		
		
		public static implicit operator GenericAbilityWithExtraAttackOnMissAndEndGameData(GenericAbilityWithExtraAttackOnMissAndEndGameDataReference reference)
        {
            return reference.Data;
        }
		
		
		/// <summary>
		/// The as-cast keeps only objects of this subtype. A plain GenericAbilityGameData under the
		/// same ID falls back to this type's Empty.
		/// </summary>
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as GenericAbilityWithExtraAttackOnMissAndEndGameData;
			
			if (m_data == null)
			{
				// generic empty for invalid id
				m_data = GenericAbilityWithExtraAttackOnMissAndEndGameData.Empty;
				
				// invalid id
				if (Application.isPlaying)
				{
					// Cleared only while playing; an editor session keeps the authored ID.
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
		public GenericAbilityWithExtraAttackOnMissAndEndComponent GenericAbilityWithExtraAttackOnMissAndEndComponent
		{
			get
			{
				if (m_data != null)
				{
					return m_data.GenericAbilityWithExtraAttackOnMissAndEndComponent;
				}
				
				AssignReference();
				return m_data.GenericAbilityWithExtraAttackOnMissAndEndComponent;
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
		/// Reads through the component property, so on a fresh reference the first read performs
		/// the lookup.
		/// </summary>
		public AttackBaseGameData ExtraAttack
		{
			get { return this.GenericAbilityWithExtraAttackOnMissAndEndComponent.ExtraAttack; }
		}
		public System.Guid ExtraAttackID
		{
			get { return this.GenericAbilityWithExtraAttackOnMissAndEndComponent.ExtraAttackID; }
		}


		
		/// <summary>
		/// Single entry, the same string as DataTypeID above.
		/// </summary>
		static private System.Guid[] s_dataTypeIDs = new System.Guid[]
		{
			new System.Guid("1545bc2b-baf5-42d6-ab13-457809f6aea4")
		};
	}

}
