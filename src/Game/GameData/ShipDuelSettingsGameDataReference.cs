/*
 * Wraps a serializable ID that points at the ship duel settings data and resolves it to the loaded
 * object the first time it is read. Data and the three component getters call AssignReference only
 * while m_data is still null, so the ResourceManager lookup happens once and later reads reuse the
 * cached object. When the ID does not resolve to a settings object, the Empty settings object
 * stands in. The long runs of read-only properties forward each value to ShipDuelSettings,
 * ShipDuelEventSettingsComponent or ShipDuelAudioSettingsComponent, so callers can read a tuning
 * value straight off the reference.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
	/// <summary>
	/// m_data is private and has no SerializeField attribute, so Unity's serializer does not store
	/// it; after a load it starts out null and is resolved again from ID on first access.
	/// </summary>
	[Serializable]
	public class ShipDuelSettingsGameDataReference : GameDataReference
	{
		//Const-------------------------------------------------------------------------------------
		private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("bf46b3fe-50e2-49e4-9b3e-2695b388627c") };

		private ShipDuelSettingsGameData m_data;

		public ShipDuelSettingsGameDataReference()
		{
		}

		/// <summary>
		/// Returns the one static array rather than a copy, so writing into the result would change
		/// the accepted type for every instance.
		/// </summary>
		public override Guid[] GetDataTypes()
		{
			return s_dataTypeIDs;
		}

		protected override GameDataObject GetGameDataObject()
		{
			// Routes base-class requests through Data, so they also trigger the lazy lookup on
			// first use.
			return this.Data;
		}

		public ShipDuelSettingsGameData Data
		{
			get
			{
				if( m_data != null )
				{
					return m_data;
				}
				AssignReference();
				return m_data;
			}
		}

		/// <summary>
		/// Lets a reference be used wherever ShipDuelSettingsGameData is expected. The argument is
		/// dereferenced directly, so converting a null reference throws a NullReferenceException
		/// instead of giving null.
		/// </summary>
		public static implicit operator ShipDuelSettingsGameData( ShipDuelSettingsGameDataReference reference )
		{
			return reference.Data;
		}

		public override void AssignReference()
		{
			// The base step runs before ID is read, so the lookup below sees ID as the base leaves
			// it.
			base.AssignReference();
			// The as cast gives null both when nothing is found under ID and when the object found
			// is another data type; both cases take the fallback below.
			m_data = ResourceManager.GetGameDataObject( ID ) as ShipDuelSettingsGameData;
			if( m_data == null )
			{
				// Falls back to the shared Empty settings object, so the forwarding properties
				// read its values instead of dereferencing a failed lookup.
				m_data = ShipDuelSettingsGameData.Empty;

				if( Application.isPlaying )
				{
					ID = Guid.Empty;
				}
			}
		}


		/// <summary>
		/// Same check-then-resolve pattern as Data, returning the settings block of the cached
		/// object; every property in the first region below reads through this getter.
		/// </summary>
		public ShipDuelSettings ShipDuelSettings
		{
			get
			{
				if( m_data != null )
				{
					return m_data.ShipDuelSettings;
				}
				AssignReference();
				return m_data.ShipDuelSettings;
			}
		}


		/// <summary>
		/// Same lazy pattern for the event settings component, which EventTypeData reads from.
		/// </summary>
		public ShipDuelEventSettingsComponent ShipDuelEventSettingsComponent
		{
			get
			{
				if( m_data != null )
				{
					return m_data.ShipDuelEventSettingsComponent;
				}
				AssignReference();
				return m_data.ShipDuelEventSettingsComponent;
			}
		}


		/// <summary>
		/// Same lazy pattern for the audio component, the source of every property in the last
		/// region.
		/// </summary>
		public ShipDuelAudioSettingsComponent ShipDuelAudioSettingsComponent
		{
			get
			{
				if( m_data != null )
				{
					return m_data.ShipDuelAudioSettingsComponent;
				}
				AssignReference();
				return m_data.ShipDuelAudioSettingsComponent;
			}
		}

		#region 

		/// <summary>
		/// Each getter goes through ShipDuelSettings on every call, so nothing is copied into the
		/// reference: the first read of any of them resolves the ID, and after that each call
		/// returns what the cached settings object holds at that moment.
		/// </summary>
		public float RakingFireDefenseBonus								{ get { return ShipDuelSettings.RakingFireDefenseBonus; } }
		public float TurnDefenseBonus										{ get { return ShipDuelSettings.TurnDefenseBonus; } }
		public float MovementDefenseBonusMultiplier							{ get { return ShipDuelSettings.MovementDefenseBonusMultiplier; } }
		public float CannoneerHitChancePerLevel								{ get { return ShipDuelSettings.CannoneerHitChancePerLevel; } }
		public int IncompententHelmsmanAccuracyBonus						{ get { return ShipDuelSettings.IncompententHelmsmanAccuracyBonus; } }
		public int JibAccuracyBonus											{ get { return ShipDuelSettings.JibAccuracyBonus; } }
		public float CannonTooClosePenalty									{ get { return ShipDuelSettings.CannonTooClosePenalty; } }
		public float CannonTooFarPenalty									{ get { return ShipDuelSettings.CannonTooFarPenalty; } }
		public float CannonMaxRangeBonus									{ get { return ShipDuelSettings.CannonMaxRangeBonus; } }
		public int CannonHitThreshold										{ get { return ShipDuelSettings.CannonHitThreshold; } }
		public int AdvantageMovementBonus									{ get { return ShipDuelSettings.AdvantageMovementBonus; } }
		public float IncompententDeckhandsMovementMultiplier				{ get { return ShipDuelSettings.IncompententDeckhandsMovementMultiplier; } }
		public ShipDuelAIWeights GlobalAIWeights							{ get { return ShipDuelSettings.GlobalAIWeights; } }
		public int RetreatDistance											{ get { return ShipDuelSettings.RetreatDistance; } }
		public float HoldAccuracyBonus										{ get { return ShipDuelSettings.HoldAccuracyBonus; } }
		public ShipDamageData RammeeDamage									{ get { return ShipDuelSettings.RammeeDamage; } }
		public ShipDamageData RammerDamage									{ get { return ShipDuelSettings.RammerDamage; } }
		public ShipDamageData[] CloseToBoardDamage							{ get { return ShipDuelSettings.CloseToBoardDamage; } }
		public int MaxEvents												{ get { return ShipDuelSettings.MaxEvents; } }
		public List<AfflictionGameData> Injuries							{ get { return ShipDuelSettings.Injuries; } }
		public float HitPowderStoreChance									{ get { return ShipDuelSettings.HitPowderStoreChance; } }
		public float BraceForImpactInjuryPreventionChance					{ get { return ShipDuelSettings.BraceForImpactInjuryPreventionChance; } }
		public float RakingFireSailDamageMultiplier							{ get { return ShipDuelSettings.RakingFireSailDamageMultiplier; } }
		public float RakingFireHullDamageMultiplier							{ get { return ShipDuelSettings.RakingFireHullDamageMultiplier; } }
		public float RakingFireCrewDamageMultiplier							{ get { return ShipDuelSettings.RakingFireCrewDamageMultiplier; } }
		public float AdvantageCannonMaxRangeMultiplier						{ get { return ShipDuelSettings.AdvantageCannonMaxRangeMultiplier; } }
		public float CannonResultDelay										{ get { return ShipDuelSettings.CannonResultDelay; } }
		public float CannonInstanceDelay									{ get { return ShipDuelSettings.CannonInstanceDelay; } }
		public List<OEIFormats.FlowCharts.ScriptCall> OnFireCannons					{ get { return ShipDuelSettings.OnFireCannons; } }
		public ShipDuelDifficultyLevel[] DifficultySettings					{ get { return ShipDuelSettings.DifficultySettings; } }
		/// <summary>
		/// Some entries come in pairs, an object getter and a Guid getter, each forwarded on its
		/// own to the same-named member of ShipDuelSettings.
		/// </summary>
		public ShipDuelEventGameData RepairHullEvent						{ get { return ShipDuelSettings.RepairHullEvent; } }
		public Guid RepairHullEventID										{ get { return ShipDuelSettings.RepairHullEventID; } }
		public ShipDuelEventGameData RepairSailsEvent						{ get { return ShipDuelSettings.RepairSailsEvent; } }
		public Guid RepairSailsEventID										{ get { return ShipDuelSettings.RepairSailsEventID; } }
		public float ShipSunkExperienceMultiplier							{ get { return ShipDuelSettings.ShipSunkExperienceMultiplier; } }
		public float ShipSunkTalesMultiplier								{ get { return ShipDuelSettings.ShipSunkTalesMultiplier; } }
		public float PlayerSurrenderSupplyRatio								{ get { return ShipDuelSettings.PlayerSurrenderSupplyRatio; } }
		public int PlayerSurrenderMinimumFoodDrink							{ get { return ShipDuelSettings.PlayerSurrenderMinimumFoodDrink; } }
		public float PlayerSurrenderMoneyRatio								{ get { return ShipDuelSettings.PlayerSurrenderMoneyRatio; } }
		public int PlayerSurrenderMinimumMoney								{ get { return ShipDuelSettings.PlayerSurrenderMinimumMoney; } }
		public int PlayerSurrenderSailorTales								{ get { return ShipDuelSettings.PlayerSurrenderSailorTales; } }
		public float CloseToBoardDamageMultPerDefenderRank					{ get { return ShipDuelSettings.CloseToBoardDamageMultPerDefenderRank; } }
		public float CloseToBoardDamageMultPerAttackerRank					{ get { return ShipDuelSettings.CloseToBoardDamageMultPerAttackerRank; } }

		/// <summary>
		/// The flee values are plain pass-throughs; nothing here clamps a chance between
		/// PlayerFleeMinimumChance and PlayerFleeMaximumChance.
		/// </summary>
		public float PlayerFleeBasePercentage								{ get { return ShipDuelSettings.PlayerFleeBasePercentage; } }
		public float PlayerFleeRankDifferenceMultiplier						{ get { return ShipDuelSettings.PlayerFleeRankDifferenceMultiplier; } }
		public float PlayerFleeSpeedDifferenceMultiplier					{ get { return ShipDuelSettings.PlayerFleeSpeedDifferenceMultiplier; } }
		public float PlayerFleeMinimumChance								{ get { return ShipDuelSettings.PlayerFleeMinimumChance; } }
		public float PlayerFleeMaximumChance								{ get { return ShipDuelSettings.PlayerFleeMaximumChance; } }

		public float IntimidateChanceBaseValue								{ get { return ShipDuelSettings.IntimidateChanceBaseValue; } }
		public float IntimidateLevelDifferenceMultiplier					{ get { return ShipDuelSettings.IntimidateLevelDifferenceMultiplier; } }
		public float IntimidateDefenderDifferenceMultiplier					{ get { return ShipDuelSettings.IntimidateDefenderDifferenceMultiplier; } }
		public int IntimidateMoneyMultiplier								{ get { return ShipDuelSettings.IntimidateMoneyMultiplier; } }
		public int IntimidateSupplyMultiplier								{ get { return ShipDuelSettings.IntimidateSupplyMultiplier; } }
		public ChangeStrengthGameData IntimidateAdjustment					{ get { return ShipDuelSettings.IntimidateAdjustment; } }
		public Guid IntimidateAdjustmentID									{ get { return ShipDuelSettings.IntimidateAdjustmentID; } }
		public LootListGameData IntimidateFoodLootList						{ get { return ShipDuelSettings.IntimidateFoodLootList; } }
		public Guid IntimidateFoodLootListID								{ get { return ShipDuelSettings.IntimidateFoodLootListID; } }
		public LootListGameData IntimidateDrinkLootList						{ get { return ShipDuelSettings.IntimidateDrinkLootList; } }
		public Guid IntimidateDrinkLootListID								{ get { return ShipDuelSettings.IntimidateDrinkLootListID; } }

		#endregion

		#region

		/// <summary>
		/// Reads through ShipDuelEventSettingsComponent, resolving the reference first if needed,
		/// and returns the component's array as it is.
		/// </summary>
		public ShipDuelEventData[] EventTypeData 				
		{ 
			get 
			{
				return ShipDuelEventSettingsComponent.EventTypeData;
			} 
		}


		#endregion

		#region

		/// <summary>
		/// Audio values are forwarded from ShipDuelAudioSettingsComponent on every read, with the
		/// same lazy resolution; the strings are returned as stored, with no lookup or formatting
		/// here.
		/// </summary>
		public Range1DStructure HullDamageRange 		    { get { return ShipDuelAudioSettingsComponent.HullDamageRange; } }
		public Range1DStructure SailDamageRange 		    { get { return ShipDuelAudioSettingsComponent.SailDamageRange; } }
		public Range1DStructure CrewDamageRange 		    { get { return ShipDuelAudioSettingsComponent.CrewDamageRange; } }
		public string FullSailEvent							{ get { return ShipDuelAudioSettingsComponent.FullSailEvent; } }
		public string HalfSailEvent							{ get { return ShipDuelAudioSettingsComponent.HalfSailEvent; } }
		public string BoardEvent							{ get { return ShipDuelAudioSettingsComponent.BoardEvent; } }
		public string HoldEvent								{ get { return ShipDuelAudioSettingsComponent.HoldEvent; } }
		public string TurnStarboardEvent					{ get { return ShipDuelAudioSettingsComponent.TurnStarboardEvent; } }
		public string TurnPortEvent							{ get { return ShipDuelAudioSettingsComponent.TurnPortEvent; } }
		public string TurnReverseEvent						{ get { return ShipDuelAudioSettingsComponent.TurnReverseEvent; } }
		public string FireCannonsEvents						{ get { return ShipDuelAudioSettingsComponent.FireCannonsEvents; } }
		public string ReportEvent							{ get { return ShipDuelAudioSettingsComponent.ReportEvent; } }
		public string BraceForImpactEvent					{ get { return ShipDuelAudioSettingsComponent.BraceForImpactEvent; } }
		public string RamEvent								{ get { return ShipDuelAudioSettingsComponent.RamEvent; } }
		public string FireCannonIndividualEvent				{ get { return ShipDuelAudioSettingsComponent.FireCannonIndividualEvent; } }
		public string CannonMissEvent						{ get { return ShipDuelAudioSettingsComponent.CannonMissEvent; } }
		public string CannonDamageEvent						{ get { return ShipDuelAudioSettingsComponent.CannonDamageEvent; } }
		public string RamDamageEvent						{ get { return ShipDuelAudioSettingsComponent.RamDamageEvent; } }
		public string OtherDamageEvent						{ get { return ShipDuelAudioSettingsComponent.OtherDamageEvent; } }
		public ThresholdValue[] DamageEventJumpstart		{ get { return ShipDuelAudioSettingsComponent.DamageEventJumpstart; } }
		public string FleeEvent								{ get { return ShipDuelAudioSettingsComponent.FleeEvent; } }

		#endregion
	}
}
