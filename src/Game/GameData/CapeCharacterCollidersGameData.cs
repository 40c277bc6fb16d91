/*
 * Holds cape collider sets for each body type and finds the set for a given race and gender.
 * CapeCharacterCollidersGameData is reached in one of two ways. Its static Instance takes the
 * first object of this type from ResourceManager, and a serializable reference resolves an object
 * by ID. Its CharacterColliderData array comes from the component linked in AssignComponentLinks,
 * and GetCapeColliders scans that array for a matching entry.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class CapeCharacterCollidersGameData : GameDataObject
	{
		public const string DataTypeID = "3f58dc2d-b824-492f-81ae-0973f3ad629b";
		public const string BundleName = "characters";
		
		private static CapeCharacterCollidersGameData s_empty;
		public static CapeCharacterCollidersGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CapeCharacterCollidersGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		private static CapeCharacterCollidersGameData s_instance;
		/// <summary>
		/// Unlike Empty, this comes from loaded data. If ResourceManager returns null, nothing is
		/// cached and the lookup repeats on the next access.
		/// </summary>
		public static CapeCharacterCollidersGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<CapeCharacterCollidersGameData>();
				}
				
				return s_instance;
			}
		}
		
		public CapeCharacterColliderDataComponent CapeCharacterColliderDataComponent { get; private set; }
		public BodyTypeCapeCharacterColliders[] CharacterColliderData		{ get { return CapeCharacterColliderDataComponent.CharacterColliderData; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			CapeCharacterColliderDataComponent = GetComponent(typeof(CapeCharacterColliderDataComponent)) as CapeCharacterColliderDataComponent;
			if (CapeCharacterColliderDataComponent == null)
			{
				CapeCharacterColliderDataComponent = Game.GameData.CapeCharacterColliderDataComponent.Empty;
			}
		}
		
		/// <summary>
		/// A linear scan that returns the first entry whose Race and Gender both match, so a later
		/// entry with the same pair is never reached. For example, if entries 0 and 1 share a race
		/// but differ in gender, asking for entry 1's gender returns entry 1's CapeColliders. With
		/// no match, or with an empty array, the result is null, and callers must handle that.
		/// </summary>
		public CapeCharacterColliderData[] GetCapeColliders(Race race, Gender gender)
		{
			for (int i = 0; i < CharacterColliderData.Length; ++i)
			{
				if (CharacterColliderData[i].Race == race && CharacterColliderData[i].Gender == gender)
				{
					return CharacterColliderData[i].CapeColliders;	
				}	
			}	
			
			return null;
		}	
			
	}
	
	
	[System.Serializable]
	public class CapeCharacterCollidersGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("3f58dc2d-b824-492f-81ae-0973f3ad629b")		// CapeCharacterColliders GameData
		};
		
		private CapeCharacterCollidersGameData m_data;
		public CapeCharacterCollidersGameData Data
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
		
		public override void AssignReference()
		{
			base.AssignReference();
			
			m_data = ResourceManager.GetGameDataObject(ID) as CapeCharacterCollidersGameData;
			
			if (m_data == null)
			{
				m_data = CapeCharacterCollidersGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		public CapeCharacterColliderDataComponent CapeCharacterColliderDataComponent { get { if (m_data != null) { return m_data.CapeCharacterColliderDataComponent; } else { AssignReference(); return m_data.CapeCharacterColliderDataComponent; } } }
		public BodyTypeCapeCharacterColliders[] CharacterColliderData		{ get { return CapeCharacterColliderDataComponent.CharacterColliderData; } }	
	}
}
