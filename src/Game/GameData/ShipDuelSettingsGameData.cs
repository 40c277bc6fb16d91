/*
 * Supplies the global ship-duel tuning values: combat modifiers, damage tables, surrender, flee
 * and intimidation factors, difficulty levels, event settings and audio event names. Instance
 * fetches the first object of this type from ResourceManager and caches a non-null result, while
 * Empty is a separate placeholder. AssignComponentLinks binds three components (general, event and
 * audio settings), and each forwarding property reads one of them, so it must run first. Helpers
 * derive a movement defense bonus and raking-fire multipliers, and look up per-event and
 * per-difficulty entries by enum value.
 */
using System;
using System.Collections.Generic;
using Onyx;
using OEIFormats.FlowCharts;

namespace Game.GameData
{
	public class ShipDuelSettingsGameData : GameDataObject
	{		
		public const string DataTypeID = "bf46b3fe-50e2-49e4-9b3e-2695b388627c";
		public const string BundleName = "global";
		static ShipDuelSettingsGameData s_empty = null;
		/// <summary>
		/// Cached result of Instance, kept apart from s_empty, so reading Empty never fills
		/// Instance.
		/// </summary>
		static ShipDuelSettingsGameData s_instance = null;

		/// <summary>
		/// Placeholder built once on first access with InitEmptyGameDataObject; it is separate from
		/// Instance and is not returned by it.
		/// </summary>
		public static ShipDuelSettingsGameData Empty
		{
			get
			{ 
				if (s_empty == null) 
				{
					s_empty = new ShipDuelSettingsGameData();
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}

				/// <summary>
				/// Returns the first loaded settings object from ResourceManager rather than one
				/// chosen by ID.
				/// </summary>
				public static ShipDuelSettingsGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					// If the lookup returns null, the field stays null and the next read repeats
					// the lookup.
					s_instance = ResourceManager.GetFirstGameDataObject<ShipDuelSettingsGameData>();
				}
				
				return s_instance;
			}
		}

		/// <summary>
		/// The main tuning component that backs most forwarding properties below; the event data
		/// array and the audio values come from the other two components.
		/// </summary>
		public ShipDuelSettings ShipDuelSettings { get; private set; }
		public ShipDuelEventSettingsComponent ShipDuelEventSettingsComponent { get; private set; }
		public ShipDuelAudioSettingsComponent ShipDuelAudioSettingsComponent { get; private set; }
		
						public float RakingFireDefenseBonus
		{
			get { return ShipDuelSettings.RakingFireDefenseBonus; }
		}
		
				
								public float TurnDefenseBonus
		{
			get { return ShipDuelSettings.TurnDefenseBonus; }
		}
		
				
								/// <summary>
								/// Scaled by the absolute movement distance in
								/// GetMovementDefenseBonus rather than used on its own.
								/// </summary>
								public float MovementDefenseBonusMultiplier
		{
			get { return ShipDuelSettings.MovementDefenseBonusMultiplier; }
		}
		
				
								public float CannoneerHitChancePerLevel
		{
			get { return ShipDuelSettings.CannoneerHitChancePerLevel; }
		}
		
				
								public int IncompententHelmsmanAccuracyBonus
		{
			get { return ShipDuelSettings.IncompententHelmsmanAccuracyBonus; }
		}
		
				
								public int JibAccuracyBonus
		{
			get { return ShipDuelSettings.JibAccuracyBonus; }
		}
		
				
								public float CannonTooClosePenalty
		{
			get { return ShipDuelSettings.CannonTooClosePenalty; }
		}
		
				
								public float CannonTooFarPenalty
		{
			get { return ShipDuelSettings.CannonTooFarPenalty; }
		}
		
				
								public float CannonMaxRangeBonus
		{
			get { return ShipDuelSettings.CannonMaxRangeBonus; }
		}
		
				
								public int CannonHitThreshold
		{
			get { return ShipDuelSettings.CannonHitThreshold; }
		}
		
				
								public int AdvantageMovementBonus
		{
			get { return ShipDuelSettings.AdvantageMovementBonus; }
		}
		
				
								public float IncompententDeckhandsMovementMultiplier
		{
			get { return ShipDuelSettings.IncompententDeckhandsMovementMultiplier; }
		}
		
				
								public ShipDuelAIWeights GlobalAIWeights
		{
			get { return ShipDuelSettings.GlobalAIWeights; }
		}
		
				
								public int RetreatDistance
		{
			get { return ShipDuelSettings.RetreatDistance; }
		}
		
				
								public float HoldAccuracyBonus
		{
			get { return ShipDuelSettings.HoldAccuracyBonus; }
		}
		
				
								public ShipDamageData RammeeDamage
		{
			get { return ShipDuelSettings.RammeeDamage; }
		}
		
				
								public ShipDamageData RammerDamage
		{
			get { return ShipDuelSettings.RammerDamage; }
		}
		
				
								public ShipDamageData[] CloseToBoardDamage
		{
			get { return ShipDuelSettings.CloseToBoardDamage; }
		}
		
				
								public int MaxEvents
		{
			get { return ShipDuelSettings.MaxEvents; }
		}
		
				
								public List<AfflictionGameData> Injuries
		{
			get { return ShipDuelSettings.Injuries; }
		}
		
				
								public float HitPowderStoreChance
		{
			get { return ShipDuelSettings.HitPowderStoreChance; }
		}
		
				
								public float BraceForImpactInjuryPreventionChance
		{
			get { return ShipDuelSettings.BraceForImpactInjuryPreventionChance; }
		}
		
				
								/// <summary>
								/// The three raking-fire multipliers are chosen by damage type in
								/// GetRakingFireDamageMultiplier.
								/// </summary>
								public float RakingFireSailDamageMultiplier
		{
			get { return ShipDuelSettings.RakingFireSailDamageMultiplier; }
		}
		
				
								public float RakingFireHullDamageMultiplier
		{
			get { return ShipDuelSettings.RakingFireHullDamageMultiplier; }
		}
		
				
								public float RakingFireCrewDamageMultiplier
		{
			get { return ShipDuelSettings.RakingFireCrewDamageMultiplier; }
		}
		
				
								public float AdvantageCannonMaxRangeMultiplier
		{
			get { return ShipDuelSettings.AdvantageCannonMaxRangeMultiplier; }
		}
		
				
								public float CannonResultDelay
		{
			get { return ShipDuelSettings.CannonResultDelay; }
		}
		
				
								public float CannonInstanceDelay
		{
			get { return ShipDuelSettings.CannonInstanceDelay; }
		}
		
				
								public List<ScriptCall> OnFireCannons
		{
			get { return ShipDuelSettings.OnFireCannons; }
		}
		
				
								/// <summary>
								/// GetDifficultySettings indexes this array directly by the
								/// GameDifficulty value, so its order must match that enum's
								/// values.
								/// </summary>
								public ShipDuelDifficultyLevel[] DifficultySettings
		{
			get { return ShipDuelSettings.DifficultySettings; }
		}
		
				
								/// <summary>
								/// Several linked objects here, such as this event and the loot
								/// lists, sit beside a separate Guid property, and both are read
								/// from the same settings component.
								/// </summary>
								public ShipDuelEventGameData RepairHullEvent
		{
			get { return ShipDuelSettings.RepairHullEvent; }
		}

								public Guid RepairHullEventID
		{
			get { return ShipDuelSettings.RepairHullEventID; }
		}
				
								public ShipDuelEventGameData RepairSailsEvent
		{
			get { return ShipDuelSettings.RepairSailsEvent; }
		}

								public Guid RepairSailsEventID
		{
			get { return ShipDuelSettings.RepairSailsEventID; }
		}
				
								public float ShipSunkExperienceMultiplier
		{
			get { return ShipDuelSettings.ShipSunkExperienceMultiplier; }
		}
		
				
								public float ShipSunkTalesMultiplier
		{
			get { return ShipDuelSettings.ShipSunkTalesMultiplier; }
		}
		
				
								public float PlayerSurrenderSupplyRatio
		{
			get { return ShipDuelSettings.PlayerSurrenderSupplyRatio; }
		}
		
				
								public int PlayerSurrenderMinimumFoodDrink
		{
			get { return ShipDuelSettings.PlayerSurrenderMinimumFoodDrink; }
		}
		
				
								public float PlayerSurrenderMoneyRatio
		{
			get { return ShipDuelSettings.PlayerSurrenderMoneyRatio; }
		}
		
				
								public int PlayerSurrenderMinimumMoney
		{
			get { return ShipDuelSettings.PlayerSurrenderMinimumMoney; }
		}
		
				
								public int PlayerSurrenderSailorTales
		{
			get { return ShipDuelSettings.PlayerSurrenderSailorTales; }
		}
		
				
								public float CloseToBoardDamageMultPerDefenderRank
		{
			get { return ShipDuelSettings.CloseToBoardDamageMultPerDefenderRank; }
		}
		
				
								public float CloseToBoardDamageMultPerAttackerRank
		{
			get { return ShipDuelSettings.CloseToBoardDamageMultPerAttackerRank; }
		}
		
				
								public float PlayerFleeBasePercentage
		{
			get { return ShipDuelSettings.PlayerFleeBasePercentage; }
		}
		
				
								public float PlayerFleeRankDifferenceMultiplier
		{
			get { return ShipDuelSettings.PlayerFleeRankDifferenceMultiplier; }
		}
		
				
								public float PlayerFleeSpeedDifferenceMultiplier
		{
			get { return ShipDuelSettings.PlayerFleeSpeedDifferenceMultiplier; }
		}
		
				
								public float PlayerFleeMinimumChance
		{
			get { return ShipDuelSettings.PlayerFleeMinimumChance; }
		}
		
				
								public float PlayerFleeMaximumChance
		{
			get { return ShipDuelSettings.PlayerFleeMaximumChance; }
		}
		
				
								public float IntimidateChanceBaseValue
		{
			get { return ShipDuelSettings.IntimidateChanceBaseValue; }
		}
		
				
								public float IntimidateLevelDifferenceMultiplier
		{
			get { return ShipDuelSettings.IntimidateLevelDifferenceMultiplier; }
		}
		
				
								public float IntimidateDefenderDifferenceMultiplier
		{
			get { return ShipDuelSettings.IntimidateDefenderDifferenceMultiplier; }
		}
		
				
								public int IntimidateMoneyMultiplier
		{
			get { return ShipDuelSettings.IntimidateMoneyMultiplier; }
		}
		
				
								public int IntimidateSupplyMultiplier
		{
			get { return ShipDuelSettings.IntimidateSupplyMultiplier; }
		}
		
				
								public ChangeStrengthGameData IntimidateAdjustment
		{
			get { return ShipDuelSettings.IntimidateAdjustment; }
		}

								public Guid IntimidateAdjustmentID
		{
			get { return ShipDuelSettings.IntimidateAdjustmentID; }
		}
				
								public LootListGameData IntimidateFoodLootList
		{
			get { return ShipDuelSettings.IntimidateFoodLootList; }
		}

								public Guid IntimidateFoodLootListID
		{
			get { return ShipDuelSettings.IntimidateFoodLootListID; }
		}
				
								public LootListGameData IntimidateDrinkLootList
		{
			get { return ShipDuelSettings.IntimidateDrinkLootList; }
		}

								public Guid IntimidateDrinkLootListID
		{
			get { return ShipDuelSettings.IntimidateDrinkLootListID; }
		}
					
					/// <summary>
					/// GetEventData indexes this array by ShipDuelEventType value, so entry order
					/// must follow the enum's values.
					/// </summary>
					public ShipDuelEventData[] EventTypeData
		{
			get { return ShipDuelEventSettingsComponent.EventTypeData; }
		}

		/// <summary>
		/// Values from here down to FleeEvent are read from the audio settings component, not the
		/// main settings.
		/// </summary>
		public Range1DStructure HullDamageRange
		{
			get { return ShipDuelAudioSettingsComponent.HullDamageRange; }
		}
		
		public Range1DStructure SailDamageRange
		{
			get { return ShipDuelAudioSettingsComponent.SailDamageRange; }
		}
		
		public Range1DStructure CrewDamageRange
		{
			get { return ShipDuelAudioSettingsComponent.CrewDamageRange; }
		}
		
		public string FullSailEvent
		{
			get { return ShipDuelAudioSettingsComponent.FullSailEvent; }
		}
		
		public string HalfSailEvent
		{
			get { return ShipDuelAudioSettingsComponent.HalfSailEvent; }
		}
		
		public string BoardEvent
		{
			get { return ShipDuelAudioSettingsComponent.BoardEvent; }
		}
		
		public string HoldEvent
		{
			get { return ShipDuelAudioSettingsComponent.HoldEvent; }
		}
		
		public string TurnStarboardEvent
		{
			get { return ShipDuelAudioSettingsComponent.TurnStarboardEvent; }
		}
		
		public string TurnPortEvent
		{
			get { return ShipDuelAudioSettingsComponent.TurnPortEvent; }
		}
		
		public string TurnReverseEvent
		{
			get { return ShipDuelAudioSettingsComponent.TurnReverseEvent; }
		}
		
		public string FireCannonsEvents
		{
			get { return ShipDuelAudioSettingsComponent.FireCannonsEvents; }
		}
		
		public string ReportEvent
		{
			get { return ShipDuelAudioSettingsComponent.ReportEvent; }
		}
		
		public string BraceForImpactEvent
		{
			get { return ShipDuelAudioSettingsComponent.BraceForImpactEvent; }
		}
		
		public string RamEvent
		{
			get { return ShipDuelAudioSettingsComponent.RamEvent; }
		}
		
		public string FireCannonIndividualEvent
		{
			get { return ShipDuelAudioSettingsComponent.FireCannonIndividualEvent; }
		}
		
		public string CannonMissEvent
		{
			get { return ShipDuelAudioSettingsComponent.CannonMissEvent; }
		}
		
		public string CannonDamageEvent
		{
			get { return ShipDuelAudioSettingsComponent.CannonDamageEvent; }
		}
		
		public string RamDamageEvent
		{
			get { return ShipDuelAudioSettingsComponent.RamDamageEvent; }
		}
		
		public string OtherDamageEvent
		{
			get { return ShipDuelAudioSettingsComponent.OtherDamageEvent; }
		}
		
		public ThresholdValue[] DamageEventJumpstart
		{
			get { return ShipDuelAudioSettingsComponent.DamageEventJumpstart; }
		}
		
		public string FleeEvent
		{
			get { return ShipDuelAudioSettingsComponent.FleeEvent; }
		}
		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();
			
					// Each of the three lookups falls back to that component type's Empty
					// instance, so a settings object lacking a component still gives its
					// forwarding properties an object to read.
					this.ShipDuelSettings = GetComponent(typeof(ShipDuelSettings)) as ShipDuelSettings;
			if (this.ShipDuelSettings == null)
			{
				this.ShipDuelSettings = ShipDuelSettings.Empty;
			}
		
					this.ShipDuelEventSettingsComponent = GetComponent(typeof(ShipDuelEventSettingsComponent)) as ShipDuelEventSettingsComponent;
			if (this.ShipDuelEventSettingsComponent == null)
			{
				this.ShipDuelEventSettingsComponent = ShipDuelEventSettingsComponent.Empty;
			}

			// Audio settings use the same fallback, so the audio properties read the Empty
			// component's values when the object has no audio settings.
			this.ShipDuelAudioSettingsComponent = GetComponent(typeof(ShipDuelAudioSettingsComponent)) as ShipDuelAudioSettingsComponent;
			if (this.ShipDuelAudioSettingsComponent == null)
			{
				this.ShipDuelAudioSettingsComponent = ShipDuelAudioSettingsComponent.Empty;
			}
		}		
		
		/// <summary>
		/// Direction is ignored: a distance of -3 or 3 with a multiplier of 0.5 gives a bonus of
		/// 1.5 either way.
		/// </summary>
		public float GetMovementDefenseBonus(float movementDistance)
		{
			return System.Math.Abs(movementDistance) * this.MovementDefenseBonusMultiplier;
		}
	
		/// <summary>
		/// The enum value is used as the array index, so EventTypeData needs an entry for every
		/// event type value passed in; a value at or past the array's length throws
		/// IndexOutOfRangeException.
		/// </summary>
		public ShipDuelEventData GetEventData(ShipDuelEventType eventType)
		{
			return this.EventTypeData[(int)eventType];
		}
		
		/// <summary>
		/// Maps a damage type to one of the three raking-fire multipliers from the settings.
		/// </summary>
		public float GetRakingFireDamageMultiplier(ShipDuelDamageType damageType)
		{
			// The three crew damage types share the crew multiplier, Sail and Hull each have their
			// own, and any other damage type gets 1.0, which leaves damage unchanged.
			switch (damageType)
			{
				// Placing default first does not change matching, because C# checks every case
				// label before falling to default.
				default:
				{
					return 1.0f;
				}
				case (ShipDuelDamageType.AnyCrew):
				case (ShipDuelDamageType.AboveDeckCrew):
				case (ShipDuelDamageType.BelowDeckCrew):
				{
					return this.RakingFireCrewDamageMultiplier;
				}
				case (ShipDuelDamageType.Sail):
				{
					return this.RakingFireSailDamageMultiplier;
				}
				case (ShipDuelDamageType.Hull):
				{
					return this.RakingFireHullDamageMultiplier;
				}
			}
		}
		
		/// <summary>
		/// Like GetEventData, this casts the enum to an array index: with DifficultySettings
		/// ordered to match GameDifficulty, a difficulty value of 2 reads the third entry.
		/// </summary>
		public ShipDuelDifficultyLevel GetDifficultySettings(GameDifficulty difficulty)
		{
			return this.DifficultySettings[(int)difficulty];
		}
	}
}
