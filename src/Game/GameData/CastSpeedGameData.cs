/*
 * Describes a cast speed entry: a display name and a duration. CastSpeedGameData forwards both to
 * the CastSpeedComponent set in AssignComponentLinks, falling back to CastSpeedComponent.Empty.
 * The serializable reference resolves the object lazily by ID and offers the same forwarders, so
 * code can read them without fetching Data first.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class CastSpeedGameData : GameDataObject
	{
		public const string DataTypeID = "ed7dd81c-75ce-4c2a-8b70-01dff5245700";
		public const string BundleName = "abilities";
		
		private static CastSpeedGameData s_empty;
		public static CastSpeedGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					s_empty = new CastSpeedGameData();
					
					s_empty.InitEmptyGameDataObject();
				}
				
				return s_empty;
			}
		}
		
		public CastSpeedComponent CastSpeedComponent { get; private set; }
		/// <summary>
		/// DisplayName is the int stored on the component. The GetDisplayName methods ask the
		/// component for the string, and the Gender overload passes the gender through unchanged.
		/// </summary>
		public int DisplayName		{ get {	return CastSpeedComponent.DisplayName; } }	
		public string GetDisplayName ()
		{
			return CastSpeedComponent.GetDisplayName();
		}
		
		public string GetDisplayName (Gender gender)
		{
			return CastSpeedComponent.GetDisplayName(gender);
		}
		
		/// <summary>
		/// Duration is a float read straight from the component; this class applies no scaling or
		/// range check.
		/// </summary>
		public float Duration		{ get { return CastSpeedComponent.Duration; } }	
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
		
			CastSpeedComponent = GetComponent(typeof(CastSpeedComponent)) as CastSpeedComponent;
			if (CastSpeedComponent == null)
			{
				CastSpeedComponent = Game.GameData.CastSpeedComponent.Empty;
			}
		}
	}
	
	
	[System.Serializable]
	public class CastSpeedGameDataReference : GameDataReference
	{
		public override System.Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		private static System.Guid[] s_dataTypeIDs =
		{
			new System.Guid("ed7dd81c-75ce-4c2a-8b70-01dff5245700")		// CastSpeed GameData
		};
		
		private CastSpeedGameData m_data;
		public CastSpeedGameData Data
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
			
			m_data = ResourceManager.GetGameDataObject(ID) as CastSpeedGameData;
			
			if (m_data == null)
			{
				m_data = CastSpeedGameData.Empty;
				
				if (Application.isPlaying == true)
				{
					ID = System.Guid.Empty;
				}
			}
		}
		
		/// <summary>
		/// Each forwarder below goes through this property, so the first read of any of them
		/// performs the ResourceManager lookup if it has not already happened.
		/// </summary>
		public CastSpeedComponent CastSpeedComponent { get { if (m_data != null) { return m_data.CastSpeedComponent; } else { AssignReference(); return m_data.CastSpeedComponent; } } }
		public int DisplayName		{ get {	return CastSpeedComponent.DisplayName; } }	
		public string GetDisplayName ()
		{
			return CastSpeedComponent.GetDisplayName();
		}
		
		public string GetDisplayName (Gender gender)
		{
			return CastSpeedComponent.GetDisplayName(gender);
		}
		
		public float Duration		{ get { return CastSpeedComponent.Duration; } }	
	}
}
