/*
 * Resolves a serialized GUID reference to a ship-duel ammo-type data object on first use and
 * exposes that object's component values as pass-through properties. Data and the component
 * property both call AssignReference when nothing is cached. AssignReference asks ResourceManager
 * for the object by ID; if the lookup fails or yields another type, it falls back to
 * ShipDuelAmmoTypeGameData.Empty and, only while the application is playing, clears ID. Every
 * value property reads through the component property, so the first such read triggers the lookup.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class ShipDuelAmmoTypeGameDataReference : GameDataReference
	{
		/// <summary>
		/// The single accepted data-type ID returned by GetDataTypes; one array instance is shared
		/// by all references of this class.
		/// </summary>
		static Guid[] s_dataTypeIDs = new Guid[] { new Guid("ff33f09a-0d8c-42d4-a16d-facbcb890088") };

		ShipDuelAmmoTypeGameData m_data;

		public ShipDuelAmmoTypeGameDataReference()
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
		
		public ShipDuelAmmoTypeGameData Data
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

			// The as-cast yields null both when no object has this ID and when the object found is
			// of a different type, so both cases take the fallback below.
			m_data = ResourceManager.GetGameDataObject(ID) as ShipDuelAmmoTypeGameData;
			if (m_data == null)
			{
				m_data = ShipDuelAmmoTypeGameData.Empty;

				if (Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public ShipDuelAmmoTypeComponent ShipDuelAmmoTypeComponent
		{
			get
			{
								if (m_data != null)
					return m_data.ShipDuelAmmoTypeComponent;
				
				AssignReference();
				return m_data.ShipDuelAmmoTypeComponent;
			}
		}
		
						public int DisplayName
		{
			get { return ShipDuelAmmoTypeComponent.DisplayName; }
		}
		public string GetDisplayName() { return ShipDuelAmmoTypeComponent.GetDisplayName(); } 
		public string GetDisplayName(Gender gender) { return ShipDuelAmmoTypeComponent.GetDisplayName(gender); }
		
				
								public int Description
		{
			get { return ShipDuelAmmoTypeComponent.Description; }
		}
		public string GetDescription() { return ShipDuelAmmoTypeComponent.GetDescription(); } 
		public string GetDescription(Gender gender) { return ShipDuelAmmoTypeComponent.GetDescription(gender); }
		
				
								public string Icon
		{
			get { return ShipDuelAmmoTypeComponent.Icon; }
		}
		
				
								public bool IsStandard
		{
			get { return ShipDuelAmmoTypeComponent.IsStandard; }
		}
		
				
								public int UIOrder
		{
			get { return ShipDuelAmmoTypeComponent.UIOrder; }
		}
		
				
								public ShipDuelDamageTypeWeight[] DamageTypes
		{
			get { return ShipDuelAmmoTypeComponent.DamageTypes; }
		}
		
				
					}
}
