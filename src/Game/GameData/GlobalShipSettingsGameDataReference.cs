/*
 * Gives serialized fields a lazily resolved handle to the global ship settings data object, found
 * by the ID held in the GameDataReference base. The first read of Data or
 * GlobalShipSettingsComponent calls AssignReference, which fetches the object from ResourceManager
 * and caches it in m_data. Every redirector then reads one setting from that cached object's
 * component, so whichever member is read first triggers the lookup.
 */
using System;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	[Serializable]
	public class GlobalShipSettingsGameDataReference : GameDataReference
	{
		public GlobalShipSettingsGameDataReference()
		{
		}

		public override Guid[] GetDataTypes()
		{
			// Returns the same static single-entry array on every call, not a copy, so all callers
			// share one instance.
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			return Data;
		}

		public GlobalShipSettingsGameData Data
		{
			get
			{
				// A non-null m_data means a lookup already ran; the cache is not refreshed after
				// the ID changes unless AssignReference is called again.
				if(m_data != null)
					return m_data;
				
				AssignReference();
				
				return m_data;
			}
		}

		private GlobalShipSettingsGameData m_data;

		public override void AssignReference()
		{
			base.AssignReference();
			
			// The as cast yields null when the lookup returns null or an object of another type,
			// and either case takes the fallback below.
			m_data = ResourceManager.GetGameDataObject(ID) as GlobalShipSettingsGameData;
			
			if(m_data == null)
			{
				// Keeping m_data set to the shared Empty object means later reads skip the lookup.
				m_data = GlobalShipSettingsGameData.Empty;
				
				// The ID is cleared only while the application is playing, so the authored ID
				// survives edits made outside play mode.
				if(Application.isPlaying)
					ID = Guid.Empty;
			}
		}
		
		public GlobalShipSettingsComponent GlobalShipSettingsComponent
		{
			get
			{
				if(m_data != null)
					return m_data.GlobalShipSettingsComponent;
				
				AssignReference();
				
				return m_data.GlobalShipSettingsComponent;
			}
		}
		
		#region Redirectors
		/// <summary>
		/// None of these caches its own value; each goes through GlobalShipSettingsComponent, so
		/// the first one read resolves the reference.
		/// </summary>
		public ShipCrewSurvivalState[] HungerSurvivalTable { get { return GlobalShipSettingsComponent.HungerSurvivalTable; } }
		public ShipCrewSurvivalState[] ThirstSurvivalTable { get { return GlobalShipSettingsComponent.ThirstSurvivalTable; } }

		public int BaseRepairUnitHeal { get { return GlobalShipSettingsComponent.BaseRepairUnitHeal; } }
		public float BaseRepairUnitUseRate { get { return GlobalShipSettingsComponent.BaseRepairUnitUseRate; } }

		public ShipCrewLevelUpThreshold[] CrewTraitUnlockRequirements { get { return GlobalShipSettingsComponent.CrewTraitUnlockRequirements; } }

		public ShipSlotUpgradePair[] SlotPlaceholderItems { get { return GlobalShipSettingsComponent.SlotPlaceholderItems; } }

		public int MedicalSuppliesPerInjuryDay { get { return GlobalShipSettingsComponent.MedicalSuppliesPerInjuryDay; } }

		public GlossaryEntryGameData MoraleGlossaryEntry { get { return GlobalShipSettingsComponent.MoraleGlossaryEntry; } }
		public Guid MoraleGlossaryEntryID { get { return GlobalShipSettingsComponent.MoraleGlossaryEntryID; } }
		
		public GlossaryEntryGameData FoodGlossaryEntry { get { return GlobalShipSettingsComponent.FoodGlossaryEntry; } }
		public Guid FoodGlossaryEntryID { get { return GlobalShipSettingsComponent.FoodGlossaryEntryID; } }

		public GlossaryEntryGameData DrinkGlossaryEntry { get { return GlobalShipSettingsComponent.DrinkGlossaryEntry; } }
		public Guid DrinkGlossaryEntryID { get { return GlobalShipSettingsComponent.DrinkGlossaryEntryID; } }

		public int ShipDuelMoraleFleeInferior { get { return GlobalShipSettingsComponent.ShipDuelMoraleFleeInferior; } }
		public int ShipDuelMoraleFleeSuperior { get { return GlobalShipSettingsComponent.ShipDuelMoraleFleeSuperior; } }
		public int ShipDuelMoraleWinInferior { get { return GlobalShipSettingsComponent.ShipDuelMoraleWinInferior; } }
		public int ShipDuelMoraleWinSuperior { get { return GlobalShipSettingsComponent.ShipDuelMoraleWinSuperior; } }

		public ShipMoraleState[] MoraleStates { get { return GlobalShipSettingsComponent.MoraleStates; } }
		
		public int ShipLootCoinToMoraleRate { get { return GlobalShipSettingsComponent.ShipLootCoinToMoraleRate; } }
		
		public float NotEnoughCrewTravelSpeedMult { get { return GlobalShipSettingsComponent.NotEnoughCrewTravelSpeedMult; } }

		public ShipCaptainGameData PlayerCaptain { get { return GlobalShipSettingsComponent.PlayerCaptain; } }
		public Guid PlayerCaptainID { get { return GlobalShipSettingsComponent.PlayerCaptainID; } }
		#endregion	

		private static Guid[] s_dataTypeIDs = { new Guid("10e973fb-0f0f-461c-9c21-dd4b8f675350") };
	}
}
