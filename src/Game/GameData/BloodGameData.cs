/*
 * Pairs a data object that exposes three blood effect strings with a serializable reference that
 * finds it by ID. BloodGameData links its BloodComponent in AssignComponentLinks, and the effect
 * properties read through that link. The reference looks the object up in ResourceManager on first
 * use and caches it in m_data. It falls back to BloodGameData.Empty when nothing of this type is
 * found.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class BloodGameData : GameDataObject
	{
		public const string DataTypeID = "9cbfedb4-5b02-4dd7-8f7c-feee1d3f9ef4";
		public const string BundleName = "characters";
		
		private static BloodGameData s_empty;
		/// <summary>
		/// Created and initialised on first access; every later read returns that same instance.
		/// </summary>
		public static BloodGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new BloodGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public BloodComponent BloodComponent { get; private set; }
		/// <summary>
		/// Reads through BloodComponent, which stays null until AssignComponentLinks runs, so that
		/// call must come first.
		/// </summary>
		public string SlashEffect		{ get {	return BloodComponent.SlashEffect; } }	
		public string PierceEffect		{ get { return BloodComponent.PierceEffect; } }		
		public string CrushEffect		{ get { return BloodComponent.CrushEffect; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			BloodComponent = GetComponent(typeof(BloodComponent)) as BloodComponent;
			if (BloodComponent == null)
			{
				BloodComponent = Game.GameData.BloodComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class BloodGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("9cbfedb4-5b02-4dd7-8f7c-feee1d3f9ef4")		// Blood GameData
		};
		
		private BloodGameData m_data;
		public BloodGameData Data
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
			
			m_data = ResourceManager.GetGameDataObject(ID) as BloodGameData;
			
			// Reached both for an unknown ID and for an ID that names an object of another type,
			// because the as-cast gives null in both cases. The stored ID is cleared only while
			// the application is playing.
			if (m_data == null)
			{
				m_data = BloodGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		public BloodComponent BloodComponent { get { if (m_data != null) { return m_data.BloodComponent; } else { AssignReference(); return m_data.BloodComponent; } } }
		public string SlashEffect		{ get {	return BloodComponent.SlashEffect; } }	
		public string PierceEffect		{ get { return BloodComponent.PierceEffect; } }		
		public string CrushEffect		{ get { return BloodComponent.CrushEffect; } }	
	}
}
