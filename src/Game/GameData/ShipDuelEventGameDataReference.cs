/*
 * Resolves a serialized GUID to a ship-duel event data object on demand and forwards that object's
 * component values, mirroring the event data class's properties so callers can use the reference
 * directly. Data and the component property each run AssignReference when nothing is cached. The
 * lookup goes through ResourceManager by ID; on a missing or differently typed object it
 * substitutes ShipDuelEventGameData.Empty, which its getter creates on demand, and clears ID only
 * while the application is playing. After the first resolution the cached object is returned
 * without another lookup.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipDuelEventGameDataReference : GameDataReference
	{
		/// <summary>
		/// The accepted type ID comes from ShipDuelEventGameData.DataTypeID, so the reference and
		/// the data class share one constant.
		/// </summary>
		static Guid[] s_dataTypeIDs = new Guid[] { new Guid(ShipDuelEventGameData.DataTypeID) };

		ShipDuelEventGameData m_data;

		public ShipDuelEventGameDataReference()
		{
		}
		
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}
		
		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}
		
		public ShipDuelEventGameData Data
		{
			get
			{
				if (m_data != null)
					return m_data;

				AssignReference();
									
				return m_data;
			}
		}

		public override void AssignReference()
		{
			base.AssignReference();

			m_data = ResourceManager.GetGameDataObject(ID) as ShipDuelEventGameData;
			if (m_data == null)
			{
				m_data = ShipDuelEventGameData.Empty;

				// Only in play mode is the unresolved ID reset to Guid.Empty; outside play the
				// stored ID is kept while Data still returns the Empty placeholder.
				if (Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public ShipDuelEventComponent ShipDuelEventComponent
		{
			get
			{
								// Repeats Data's cache check instead of calling Data. Either path
								// leaves m_data set, so later reads skip the lookup.
								if (m_data != null)
					return m_data.ShipDuelEventComponent;
				
				AssignReference();
				return m_data.ShipDuelEventComponent;
			}
		}
		
						public int DisplayName
		{
			get { return ShipDuelEventComponent.DisplayName; }
		}
		public string GetDisplayName() { return ShipDuelEventComponent.GetDisplayName(); } 
		public string GetDisplayName(Gender gender) { return ShipDuelEventComponent.GetDisplayName(gender); } 
		
				
								public int ApplicationNotification
		{
			get { return ShipDuelEventComponent.ApplicationNotification; }
		}
		public string GetApplicationNotification() { return ShipDuelEventComponent.GetApplicationNotification(); } 
		public string GetApplicationNotification(Gender gender) { return ShipDuelEventComponent.GetApplicationNotification(gender); }
		
				
								public ShipLocation Location
		{
			get { return ShipDuelEventComponent.Location; }
		}
		
				
								public System.Collections.Generic.List<ShipDuelEventGameData> Supersedes
		{
			get { return ShipDuelEventComponent.Supersedes; }
		}
		
				
								public string Icon
		{
			get { return ShipDuelEventComponent.Icon; }
		}
		
				
								public int CrewCapacity
		{
			get { return ShipDuelEventComponent.CrewCapacity; }
		}
		
				
								public int TurnsToResolve
		{
			get { return ShipDuelEventComponent.TurnsToResolve; }
		}
		
				
								public ShipDuelEventEffect[] Effects
		{
			get { return ShipDuelEventComponent.Effects; }
		}
		
				
								public ShipDuelEventEffect[] OnResolveEffects
		{
			get { return ShipDuelEventComponent.OnResolveEffects; }
		}
		
				
								public string AudioEventStart
		{
			get { return ShipDuelEventComponent.AudioEventStart; }
		}
		
				
								public string AudioEventResolved
		{
			get { return ShipDuelEventComponent.AudioEventResolved; }
		}
		
				
								public string AudioEventApplied
		{
			get { return ShipDuelEventComponent.AudioEventApplied; }
		}
		
				
								public string AudioEventProgress
		{
			get { return ShipDuelEventComponent.AudioEventProgress; }
		}
		
				
								public string AudioEventLoop
		{
			get { return ShipDuelEventComponent.AudioEventLoop; }
		}
		
				
								public float AudioEventLoopFadeOut
		{
			get { return ShipDuelEventComponent.AudioEventLoopFadeOut; }
		}
		
				
					}
}
