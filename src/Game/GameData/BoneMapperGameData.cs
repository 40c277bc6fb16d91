/*
 * Gives bone mapping data a typed wrapper and a serializable reference. BoneMapperGameData exposes
 * CanSheathe and the Bones array from its BoneMapperComponent, which AssignComponentLinks sets,
 * using the component's Empty when none is attached. BoneMapperGameDataReference resolves the
 * object by ID on first use and repeats the same two accessors.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class BoneMapperGameData : GameDataObject
	{
		public const string DataTypeID = "6022d581-f57e-4482-85cd-49a29e90879d";
		public const string BundleName = "characters";
		
		private static BoneMapperGameData s_empty;
		/// <summary>
		/// A lazily built shared placeholder that the reference below hands out when its ID does
		/// not resolve.
		/// </summary>
		public static BoneMapperGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new BoneMapperGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public BoneMapperComponent BoneMapperComponent { get; private set; }
		public bool CanSheathe		{ get {	return BoneMapperComponent.CanSheathe; } }	
		public BoneMapping[] Bones		{ get { return BoneMapperComponent.Bones; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			BoneMapperComponent = GetComponent(typeof(BoneMapperComponent)) as BoneMapperComponent;
			if (BoneMapperComponent == null)
			{
				BoneMapperComponent = Game.GameData.BoneMapperComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class BoneMapperGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("6022d581-f57e-4482-85cd-49a29e90879d")		// BoneMapper GameData
		};
		
		private BoneMapperGameData m_data;
		public BoneMapperGameData Data
		{
			get
			{
				// Once m_data is set it is returned without a new lookup, so a changed ID is not
				// seen until AssignReference runs again.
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
			
			m_data = ResourceManager.GetGameDataObject(ID) as BoneMapperGameData;
			
			if (m_data == null)
			{
				m_data = BoneMapperGameData.Empty;
				
				// Application.isPlaying is false in the editor, so there the authored ID survives
				// a failed lookup.
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		public BoneMapperComponent BoneMapperComponent { get { if (m_data != null) { return m_data.BoneMapperComponent; } else { AssignReference(); return m_data.BoneMapperComponent; } } }
		public bool CanSheathe		{ get {	return BoneMapperComponent.CanSheathe; } }	
		public BoneMapping[] Bones		{ get { return BoneMapperComponent.Bones; } }	
	}
}
