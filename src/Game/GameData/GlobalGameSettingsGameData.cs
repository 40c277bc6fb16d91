/*
 * Holds the game's global tuning values as one game data object whose settings are split across
 * fifteen typed components. AssignComponentLinks looks up each component on the object and stores
 * it, falling back to that component type's Empty instance when the lookup finds nothing. The
 * components must therefore be linked before any forwarding property is read, or those getters
 * dereference null. The flat properties read through to the matching component at call time, and
 * the helpers at the end derive effective values from challenge state and tactical mode.
 */
using System;
using System.Collections.Generic;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
	/// <summary>
	/// Builds on GameDataObject, which provides the unqualified GetComponent lookup and the
	/// AssignComponentLinks hook overridden below. Callers usually go through Instance and read the
	/// flat properties rather than touching the component properties directly.
	/// </summary>
	public class GlobalGameSettingsGameData : GameDataObject
	{
		/// <summary>
		/// A compile-time constant identifying this data type. Because it is const, its value is
		/// copied into every assembly that references it, so changing it means rebuilding those
		/// callers too.
		/// </summary>
		public const string DataTypeID = "7cdb62f5-ea57-4973-ba6a-42376dd016c3";
		/// <summary>
		/// Compile-time constant naming the bundle this data type belongs to. Like DataTypeID, it
		/// is inlined into referencing code.
		/// </summary>
		public const string BundleName = "global";

		/// <summary>
		/// Leaves every component property null. They stay null until AssignComponentLinks runs, so
		/// a freshly constructed object cannot serve the forwarding properties yet.
		/// </summary>
		public GlobalGameSettingsGameData()
		{
		}

		/// <summary>
		/// Lazily created placeholder object, built on first access and returned unchanged on every
		/// later access. It is separate from Instance and is never stored into s_instance here.
		/// </summary>
		public static GlobalGameSettingsGameData Empty
		{
			get
			{
				if (s_empty == null)
				{
					// The new object is stored in s_empty before it is initialised, and the
					// initialisation call below runs only on this first creation.
					s_empty = new GlobalGameSettingsGameData();
					// Runs once per process for the cached placeholder, because later reads of
					// Empty skip this branch.
					s_empty.InitEmptyGameDataObject();
				}

				return s_empty;
			}
		}
		/// <summary>
		/// Backing cache for Empty. It starts null, and only the Empty getter assigns it.
		/// </summary>
		private static GlobalGameSettingsGameData s_empty = null;
		
		/// <summary>
		/// Shared settings object used by most game code. The first access asks ResourceManager for
		/// the first loaded object of this type and caches it. If that lookup returns null, nothing
		/// is cached and the next access repeats the lookup, so Instance can start returning an
		/// object once data has loaded.
		/// </summary>
		public static GlobalGameSettingsGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					// Takes the first matching object only. If several GlobalGameSettingsGameData
					// objects are loaded, the others are ignored by Instance.
					s_instance = ResourceManager.GetFirstGameDataObject<GlobalGameSettingsGameData>();
				}

				return s_instance;
			}
		}
		/// <summary>
		/// Backing cache for Instance. Once non-null it is never reset here, so a reload that
		/// produces a new settings object is not picked up through Instance.
		/// </summary>
		private static GlobalGameSettingsGameData s_instance = null;

		#region Components

		/// <summary>
		/// Each component property can only be set inside this class, and only AssignComponentLinks
		/// assigns them. After that call each holds either the component found on this object or
		/// that component type's Empty.
		/// </summary>
		public CharacterStatsSettingsComponent CharacterStatsSettingsComponent { get; private set; }
		public SpellSettingsComponent SpellSettingsComponent { get; private set; }
		public AISettingsComponent AISettingsComponent { get; private set; }
		public TownieSettingsComponent TownieSettingsComponent { get; private set; }
		public TownieScheduleSettingsComponent TownieScheduleSettingsComponent { get; private set; }
		public WeaponSpecializationDataComponent WeaponSpecializationDataComponent { get; private set; }
		public EconomyComponent EconomyComponent { get; private set; }
		public AppearanceVariationSettingsComponent AppearanceVariationSettingsComponent { get; private set; }
		public WeatherSettingsComponent WeatherSettingsComponent { get; private set; }
		public AnimationControllerComponent AnimationControllerComponent { get; private set; }
		public CombatSettingsComponent CombatSettingsComponent { get; private set; }
		public NewGameSettingsComponent NewGameSettingsComponent { get; private set; }
		/// <summary>
		/// Unlike its neighbours this property and its type are named WorldMapSettings without the
		/// Component suffix. Each property shares its type's name, which is why
		/// AssignComponentLinks spells out the global::Game.GameData path when it reaches for the
		/// static Empty members.
		/// </summary>
		public WorldMapSettings WorldMapSettings { get; private set; }
		public ArtSettingsComponent ArtSettingsComponent { get; private set; }
		public TutorialSettingsComponent TutorialSettingsComponent { get; private set; }
		
		#endregion
		
		#region Properties

		/// <summary>
		/// Every property in this region is a read-only pass-through with no caching of its own:
		/// each read asks the component for its current value. A property reads from the Empty
		/// fallback when the real component was missing, and it throws if AssignComponentLinks has
		/// not run yet.
		/// </summary>
		public int BasePlayerLevelCap { get { return CharacterStatsSettingsComponent.BasePlayerLevelCap; } }
		public int MaxCharacterLevel { get { return CharacterStatsSettingsComponent.MaxCharacterLevel; } }
		public int AttributeAverage { get { return CharacterStatsSettingsComponent.AttributeAverage; } }
		public float MaxPerceptionDistance { get { return CharacterStatsSettingsComponent.MaxPerceptionDistance; } }
		public float MaxStealthRadius { get { return CharacterStatsSettingsComponent.MaxStealthRadius; } }
		public int MaxDetectionRange { get { return CharacterStatsSettingsComponent.MaxDetectionRange; } }
		public float DefaultWalkSpeed { get { return CharacterStatsSettingsComponent.DefaultWalkSpeed; } }
		public float DefaultRunSpeed { get { return CharacterStatsSettingsComponent.DefaultRunSpeed; } }
		public float DefaultAnimalCompanionWalkSpeed { get { return CharacterStatsSettingsComponent.DefaultAnimalCompanionWalkSpeed; } }
		public float DefaultAnimalCompanionRunSpeed { get { return CharacterStatsSettingsComponent.DefaultAnimalCompanionRunSpeed; } }
		public float CombatHealthRechargeRate { get { return CharacterStatsSettingsComponent.CombatHealthRechargeRate; } }
		public float NormalHealthRechargeRate { get { return CharacterStatsSettingsComponent.NormalHealthRechargeRate; } }
		public float HealthRechargeDelay { get { return CharacterStatsSettingsComponent.HealthRechargeDelay; } }
		public float ModalRecoveryTime { get { return CharacterStatsSettingsComponent.ModalRecoveryTime; } }
		/// <summary>
		/// Returns the array the component property yields, so whether callers may modify it
		/// depends on the component, not on this wrapper.
		/// </summary>
		public RaceScaleData[] GlobalRaceScale { get { return CharacterStatsSettingsComponent.GlobalRaceScale; } }
		public int DefaultEnemiesToFlank { get { return CharacterStatsSettingsComponent.DefaultEnemiesToFlank; } }
		public float AttributeHealthMultiplier { get { return CharacterStatsSettingsComponent.AttributeHealthMultiplier; } }
		public int AttributeDefenseAdjustment { get { return CharacterStatsSettingsComponent.AttributeDefenseAdjustment; } }
		public int AttributeDeflectionAdjustment { get { return CharacterStatsSettingsComponent.AttributeDeflectionAdjustment; } }
		public int AttributeAccuracyAdjustment { get { return CharacterStatsSettingsComponent.AttributeAccuracyAdjustment; } }
		public float AttributeDamageMultiplier { get { return CharacterStatsSettingsComponent.AttributeDamageMultiplier; } }
		public float AttributeAttackSpeedMultiplier { get { return CharacterStatsSettingsComponent.AttributeAttackSpeedMultiplier; } }
		public float AttributeDurationMultiplier { get { return CharacterStatsSettingsComponent.AttributeDurationMultiplier; } }
		public float AttributeIncomingHostileEffectDuationMultiplier { get { return CharacterStatsSettingsComponent.AttributeIncomingHostileEffectDuationMultiplier; } }
		public float AttributeAreaMultiplier { get { return CharacterStatsSettingsComponent.AttributeAreaMultiplier; } }
		public float IngestibleDurationMultiplier { get { return CharacterStatsSettingsComponent.IngestibleDurationMultiplier; } }
		public int MaxAttributeScore { get { return CharacterStatsSettingsComponent.MaxAttributeScore; } }
		public int PersonalInventorySize { get { return CharacterStatsSettingsComponent.PersonalInventorySize; } }
		public int BaseQuickbarSize { get { return CharacterStatsSettingsComponent.BaseQuickbarSize; } }
		public int BaseWeaponSets { get { return CharacterStatsSettingsComponent.BaseWeaponSets; } }
		/// <summary>
		/// Difficulty adjustments come from the character stats component, not the combat
		/// component, even though combat code is a likely reader.
		/// </summary>
		public DifficultyStatAdjustments[] EnemyDifficultyAdjustments { get { return CharacterStatsSettingsComponent.EnemyDifficultyAdjustments; } }
		public int LevelScalingArmorLevelIncrement { get { return CharacterStatsSettingsComponent.LevelScalingArmorLevelIncrement; } }
		public int LevelScalingArmorModifier { get { return CharacterStatsSettingsComponent.LevelScalingArmorModifier; } }
		public int LevelScalingPenetrationLevelIncrement { get { return CharacterStatsSettingsComponent.LevelScalingPenetrationLevelIncrement; } }
		public int LevelScalingPenetrationModifier { get { return CharacterStatsSettingsComponent.LevelScalingPenetrationModifier; } }
		/// <summary>
		/// Raw configured value. Code that must honour enabled challenges should call
		/// GetPowerPoolUsageType instead, which can turn PerEncounter into PerRest.
		/// </summary>
		public ConsumableUsageType PowerPoolUsageType { get { return CharacterStatsSettingsComponent.PowerPoolUsageType; } }
		/// <summary>
		/// Spell-related values come from SpellSettingsComponent. GrimoireCooldownTime further down
		/// comes from CombatSettingsComponent instead.
		/// </summary>
		public int MaxSpellLevel { get { return SpellSettingsComponent.MaxSpellLevel; } }
		public int GrimoireMaxSpellsPerLevel { get { return SpellSettingsComponent.GrimoireMaxSpellsPerLevel; } }
		/// <summary>
		/// Raw configured value. GetSpellUsageType applies the same challenge-driven
		/// PerEncounter-to-PerRest adjustment as the power pool helper.
		/// </summary>
		public ConsumableUsageType SpellUsageType { get { return SpellSettingsComponent.SpellUsageType; } }
		/// <summary>
		/// From here through InvisibleWaitTime, every value is forwarded from AISettingsComponent.
		/// </summary>
		public float MaxTargetingSearchDistance { get { return AISettingsComponent.MaxTargetingSearchDistance; } }
		public float RequestHelpOriginArrivalRadius { get { return AISettingsComponent.RequestHelpOriginArrivalRadius; } }
		public float RequestHelpShoutRangePathingScalar { get { return AISettingsComponent.RequestHelpShoutRangePathingScalar; } }
		public float RequestHelpShoutInterval { get { return AISettingsComponent.RequestHelpShoutInterval; } }
		public float PartyMemberIsNearCombatDistance { get { return AISettingsComponent.PartyMemberIsNearCombatDistance; } }
		public float AIScheduleFastForwardPositionInterpolationTime { get { return AISettingsComponent.AIScheduleFastForwardPositionInterpolationTime; } }
		public float AIScheduleFastForwardPositionMovementSpeed { get { return AISettingsComponent.AIScheduleFastForwardPositionMovementSpeed; } }
		public float DefendSelfAutoAttackSearchDistance { get { return AISettingsComponent.DefendSelfAutoAttackSearchDistance; } }
		public float DefensiveAutoAttackSearchDistance { get { return AISettingsComponent.DefensiveAutoAttackSearchDistance; } }
		public float AggressiveAutoAttackSearchDistance { get { return AISettingsComponent.AggressiveAutoAttackSearchDistance; } }
		public float DecisionTreeTargetingPreviousTargetDistanceThreshold { get { return AISettingsComponent.DecisionTreeTargetingPreviousTargetDistanceThreshold; } }
		public float ActionReevaluationInterval { get { return AISettingsComponent.ActionReevaluationInterval; } }
		public float RetreatOutOfCombatTime { get { return AISettingsComponent.RetreatOutOfCombatTime; } }
		public float PrimaryAttackReevaluationInterval { get { return AISettingsComponent.PrimaryAttackReevaluationInterval; } }
		public float MinimumMoverRadius { get { return AISettingsComponent.MinimumMoverRadius; } }
		public int PartyFormationStartMovementMaxFrameDelay { get { return AISettingsComponent.PartyFormationStartMovementMaxFrameDelay; } }
		public float PartyFormationStartMovementFrameTime { get { return AISettingsComponent.PartyFormationStartMovementFrameTime; } }
		public float PathingBlockedDistanceDifferenceThreshold { get { return AISettingsComponent.PathingBlockedDistanceDifferenceThreshold; } }
		public float StationaryInCombatRotationRate { get { return AISettingsComponent.StationaryInCombatRotationRate; } }
		public float StationaryOutOfCombatRotationRate { get { return AISettingsComponent.StationaryOutOfCombatRotationRate; } }
		public float MovingRotationRate { get { return AISettingsComponent.MovingRotationRate; } }
		public float MovingSubtleRotationRate { get { return AISettingsComponent.MovingSubtleRotationRate; } }
		public float MovingSubtleRotationThreshold { get { return AISettingsComponent.MovingSubtleRotationThreshold; } }
		public float OffMeshAreaMaxForwardDistance { get { return AISettingsComponent.OffMeshAreaMaxForwardDistance; } }
		public float OffMeshAreaMaxHorizontalDistance { get { return AISettingsComponent.OffMeshAreaMaxHorizontalDistance; } }
		public float OffMeshAreaMaxDestinationOffset { get { return AISettingsComponent.OffMeshAreaMaxDestinationOffset; } }
		/// <summary>
		/// Exposes the component's list as it is, so adding to or removing from it through this
		/// property changes the shared settings every reader sees.
		/// </summary>
		public List<float> JumpTravelTimes { get { return AISettingsComponent.JumpTravelTimes; } }
		public float BlockingDoorMaxWaitDuration { get { return AISettingsComponent.BlockingDoorMaxWaitDuration; } }
		public float AutomaticDoorCloseTime { get { return AISettingsComponent.AutomaticDoorCloseTime; } }
		public float SearchTetherTime { get { return AISettingsComponent.SearchTetherTime; } }
		public float KiteTargetNearMinimumDistance { get { return AISettingsComponent.KiteTargetNearMinimumDistance; } }
		public float KiteTargetFarMinimumDistance { get { return AISettingsComponent.KiteTargetFarMinimumDistance; } }
		public float KiteTargetIgnoreDuration { get { return AISettingsComponent.KiteTargetIgnoreDuration; } }
		public float RetreatMinimumDistance { get { return AISettingsComponent.RetreatMinimumDistance; } }
		public float ThreatTrackingDuration { get { return AISettingsComponent.ThreatTrackingDuration; } }
		public float LevelThreatModifier { get { return AISettingsComponent.LevelThreatModifier; } }
		public float DamageThreatModifier { get { return AISettingsComponent.DamageThreatModifier; } }
		public float RangeThreatModifier { get { return AISettingsComponent.RangeThreatModifier; } }
		public float PreviousTargetThreatThreshold { get { return AISettingsComponent.PreviousTargetThreatThreshold; } }
		public float TargetScanMinimumCombatDelay { get { return AISettingsComponent.TargetScanMinimumCombatDelay; } }
		public float TargetScanMaximumCombatDelay { get { return AISettingsComponent.TargetScanMaximumCombatDelay; } }
		public float DefaultHoldTime { get { return AISettingsComponent.DefaultHoldTime; } }
		public float MovingBufferDistance { get { return AISettingsComponent.MovingBufferDistance; } }
		public float CombatMoveSpeedMatchDistance { get { return AISettingsComponent.CombatMoveSpeedMatchDistance; } }
		public float InvisibleWaitTime { get { return AISettingsComponent.InvisibleWaitTime; } }
		/// <summary>
		/// The properties from here through CowerInCombatDuration read TownieSettingsComponent, and
		/// the schedule values after them read the separate TownieScheduleSettingsComponent.
		/// </summary>
		public float WaypointSearchRadius { get { return TownieSettingsComponent.WaypointSearchRadius; } }
		public float GuardSearchRadius { get { return TownieSettingsComponent.GuardSearchRadius; } }
		public float MinWaypointDistanceToCombat { get { return TownieSettingsComponent.MinWaypointDistanceToCombat; } }
		public float MinGuardDistanceFromCombat { get { return TownieSettingsComponent.MinGuardDistanceFromCombat; } }
		public float MinFleeAngle { get { return TownieSettingsComponent.MinFleeAngle; } }
		public float MinFleeAngleBackup { get { return TownieSettingsComponent.MinFleeAngleBackup; } }
		public float RequestHelpFrequency { get { return TownieSettingsComponent.RequestHelpFrequency; } }
		public bool CowerRequestHelpImmediately { get { return TownieSettingsComponent.CowerRequestHelpImmediately; } }
		public bool WaypointRequestHelpImmediately { get { return TownieSettingsComponent.WaypointRequestHelpImmediately; } }
		public bool WaypointRequestHelpIntermittently { get { return TownieSettingsComponent.WaypointRequestHelpIntermittently; } }
		public bool WaypointRequestHelpOnArrival { get { return TownieSettingsComponent.WaypointRequestHelpOnArrival; } }
		public bool GuardRequestHelpImmediately { get { return TownieSettingsComponent.GuardRequestHelpImmediately; } }
		public bool GuardRequestHelpIntermittently { get { return TownieSettingsComponent.GuardRequestHelpIntermittently; } }
		public bool GuardRequestHelpOnArrival { get { return TownieSettingsComponent.GuardRequestHelpOnArrival; } }
		public float RandomCowerProbability { get { return TownieSettingsComponent.RandomCowerProbability; } }
		public float RandomFleeToWaypointProbability { get { return TownieSettingsComponent.RandomFleeToWaypointProbability; } }
		public float RandomFleeToGuardProbability { get { return TownieSettingsComponent.RandomFleeToGuardProbability; } }
		public float MaxCowerDistanceToConsiderFleeing { get { return TownieSettingsComponent.MaxCowerDistanceToConsiderFleeing; } }
		public float MinCowerDistanceToBeAbleToFlee { get { return TownieSettingsComponent.MinCowerDistanceToBeAbleToFlee; } }
		public float MinCowerTime { get { return TownieSettingsComponent.MinCowerTime; } }
		public float CowerInCombatDuration { get { return TownieSettingsComponent.CowerInCombatDuration; } }
		/// <summary>
		/// Schedule values: min and max pairs for waypoint counts and spawn timing, then distance
		/// thresholds each paired with a bias value. This wrapper does not check that a min is at
		/// most its max; it returns whatever the component holds.
		/// </summary>
		public int MinWaypointsToVisit { get { return TownieScheduleSettingsComponent.MinWaypointsToVisit; } }
		public int MaxWaypointsToVisit { get { return TownieScheduleSettingsComponent.MaxWaypointsToVisit; } }
		public float MinHoursPassedRequiredToReset { get { return TownieScheduleSettingsComponent.MinHoursPassedRequiredToReset; } }
		public float MinTimeBetweenDespawnAndSpawn { get { return TownieScheduleSettingsComponent.MinTimeBetweenDespawnAndSpawn; } }
		public float MaxTimeBetweenDespawnAndSpawn { get { return TownieScheduleSettingsComponent.MaxTimeBetweenDespawnAndSpawn; } }
		public float MinTimeBetweenSpawns { get { return TownieScheduleSettingsComponent.MinTimeBetweenSpawns; } }
		public float MaxTimeBetweenSpawns { get { return TownieScheduleSettingsComponent.MaxTimeBetweenSpawns; } }
		public float OccupiedMeetingPointBias { get { return TownieScheduleSettingsComponent.OccupiedMeetingPointBias; } }
		public float ShortDistanceBias { get { return TownieScheduleSettingsComponent.ShortDistanceBias; } }
		public float MediumDistanceThreshold { get { return TownieScheduleSettingsComponent.MediumDistanceThreshold; } }
		public float MediumDistanceBias { get { return TownieScheduleSettingsComponent.MediumDistanceBias; } }
		public float LongDistanceThreshold { get { return TownieScheduleSettingsComponent.LongDistanceThreshold; } }
		public float LongDistanceBias { get { return TownieScheduleSettingsComponent.LongDistanceBias; } }
		public float VeryLongDistanceThreshold { get { return TownieScheduleSettingsComponent.VeryLongDistanceThreshold; } }
		public float VeryLongDistanceBias { get { return TownieScheduleSettingsComponent.VeryLongDistanceBias; } }
		/// <summary>
		/// One weapon type array per category, all read from WeaponSpecializationDataComponent.
		/// </summary>
		public WeaponTypeStructure[] AdventurerWeaponTypes { get { return WeaponSpecializationDataComponent.AdventurerWeaponTypes; } }
		public WeaponTypeStructure[] KnightWeaponTypes { get { return WeaponSpecializationDataComponent.KnightWeaponTypes; } }
		public WeaponTypeStructure[] NobleWeaponTypes { get { return WeaponSpecializationDataComponent.NobleWeaponTypes; } }
		public WeaponTypeStructure[] PeasantWeaponTypes { get { return WeaponSpecializationDataComponent.PeasantWeaponTypes; } }
		public WeaponTypeStructure[] RuffianWeaponTypes { get { return WeaponSpecializationDataComponent.RuffianWeaponTypes; } }
		public WeaponTypeStructure[] SoldierWeaponTypes { get { return WeaponSpecializationDataComponent.SoldierWeaponTypes; } }
		/// <summary>
		/// Economy values. The rates object and its Guid are read independently from the component,
		/// and this wrapper does not look one up from the other.
		/// </summary>
		public int MaxAdventurers { get { return EconomyComponent.MaxAdventurers; } }
		public VendorRatesGameData DefaultRates { get { return EconomyComponent.DefaultRates; } }
		public Guid DefaultRatesID { get { return EconomyComponent.DefaultRatesID; } }
		public int ItemModCostMultiplier { get { return EconomyComponent.ItemModCostMultiplier; } }
		public int AdventurerCostMultiplier { get { return EconomyComponent.AdventurerCostMultiplier; } }
		public int RespecCostMultiplier { get { return EconomyComponent.RespecCostMultiplier; } }
		public float TwoHandedCostMultiplier { get { return EconomyComponent.TwoHandedCostMultiplier; } }
		public float BlessingCostMultiplier { get { return EconomyComponent.BlessingCostMultiplier; } }
		public int PetMeldingNoBonusCost { get { return EconomyComponent.PetMeldingNoBonusCost; } }
		public int PetMeldingWithBonusCost { get { return EconomyComponent.PetMeldingWithBonusCost; } }
		/// <summary>
		/// The only value read from AppearanceVariationSettingsComponent.
		/// </summary>
		public SubraceAppearanceVariation[] SubraceSkinVariationTags { get { return AppearanceVariationSettingsComponent.SubraceSkinVariationTags; } }
		/// <summary>
		/// Weather values are exposed one setting group at a time rather than field by field.
		/// </summary>
		public WindSettingsStruct WindSettings { get { return WeatherSettingsComponent.WindSettings; } }
		public CloudinessSettingsStruct CloudinessSettings { get { return WeatherSettingsComponent.CloudinessSettings; } }
		public PrecipitationSettingsStruct PrecipitationSettings { get { return WeatherSettingsComponent.PrecipitationSettings; } }
		public AirConditionsSettingsStruct AirConditionsSettings { get { return WeatherSettingsComponent.AirConditionsSettings; } }
		public LightningSettingsStruct LightningSettings { get { return WeatherSettingsComponent.LightningSettings; } }
		public TemperatureSettingsStruct TemperatureSettings { get { return WeatherSettingsComponent.TemperatureSettings; } }
		public ColorLevelSettingsStruct ColorLevelSettings { get { return WeatherSettingsComponent.ColorLevelSettings; } }
		/// <summary>
		/// Despite the general names, AnimationSettings and AISettings here come from
		/// WeatherSettingsComponent, not from AnimationControllerComponent or AISettingsComponent.
		/// </summary>
		public WeatherAnimationSettings AnimationSettings { get { return WeatherSettingsComponent.AnimationSettings; } }
		public WeatherAISettings AISettings { get { return WeatherSettingsComponent.AISettings; } }
		/// <summary>
		/// The only value read from AnimationControllerComponent.
		/// </summary>
		public AnimationRaceOverride[] RaceOverrides { get { return AnimationControllerComponent.RaceOverrides; } }
		/// <summary>
		/// The properties from here through InvocationChantDelay all read CombatSettingsComponent.
		/// </summary>
		public List<AfflictionTypeGameData> SneakAttackAfflictionTypes { get { return CombatSettingsComponent.SneakAttackAfflictionTypes; } }
		public ThresholdValue[] PenetrationRatioMultipliers { get { return CombatSettingsComponent.PenetrationRatioMultipliers; } }
		public ThresholdValue[] FlatPenetrationMultipliers { get { return CombatSettingsComponent.FlatPenetrationMultipliers; } }
		public float NoPenetrationNotification { get { return CombatSettingsComponent.NoPenetrationNotification; } }
		public float GlobalRecoveryMultiplier { get { return CombatSettingsComponent.GlobalRecoveryMultiplier; } }
		public float DualWeaponRecoveryMultiplier { get { return CombatSettingsComponent.DualWeaponRecoveryMultiplier; } }
		public float DualWeaponFullAttackDamageMultiplier { get { return CombatSettingsComponent.DualWeaponFullAttackDamageMultiplier; } }
		public int SingleWeaponAccuracyBonus { get { return CombatSettingsComponent.SingleWeaponAccuracyBonus; } }
		public float SwitchWeaponRecoveryTime { get { return CombatSettingsComponent.SwitchWeaponRecoveryTime; } }
		public float InterruptRecoveryTime { get { return CombatSettingsComponent.InterruptRecoveryTime; } }
		public float MovingRecoverySpeedMultiplier { get { return CombatSettingsComponent.MovingRecoverySpeedMultiplier; } }
		public float ReengagementWaitPeriod { get { return CombatSettingsComponent.ReengagementWaitPeriod; } }
		public float GrimoireCooldownTime { get { return CombatSettingsComponent.GrimoireCooldownTime; } }
		/// <summary>
		/// The story time crit threshold is exposed raw. No helper below picks it, unlike the
		/// standard and tactical thresholds.
		/// </summary>
		public int StoryTimeMinimumRollToCrit { get { return CombatSettingsComponent.StoryTimeMinimumRollToCrit; } }
		/// <summary>
		/// Raw standard and tactical thresholds. GetMinimumRollToGraze, GetMinimumRollToHit and
		/// GetMinimumRollToCrit choose between each pair according to tactical mode, so roll code
		/// should call those.
		/// </summary>
		public int MinimumRollToGraze { get { return CombatSettingsComponent.MinimumRollToGraze; } }
		public int MinimumRollToHit { get { return CombatSettingsComponent.MinimumRollToHit; } }
		public int MinimumRollToCrit { get { return CombatSettingsComponent.MinimumRollToCrit; } }
		public int MinimumRollToGrazeTactical { get { return CombatSettingsComponent.MinimumRollToGrazeTactical; } }
		public int MinimumRollToHitTactical { get { return CombatSettingsComponent.MinimumRollToHitTactical; } }
		public int MinimumRollToCritTactical { get { return CombatSettingsComponent.MinimumRollToCritTactical; } }
		public float GrazeDamageMult { get { return CombatSettingsComponent.GrazeDamageMult; } }
		public float GrazeEffectDurationMult { get { return CombatSettingsComponent.GrazeEffectDurationMult; } }
		public float CritDamageMult { get { return CombatSettingsComponent.CritDamageMult; } }
		public float CritEffectDurationMult { get { return CombatSettingsComponent.CritEffectDurationMult; } }
		public float CritPenetrationMult { get { return CombatSettingsComponent.CritPenetrationMult; } }
		public int AccuracyPerLevel { get { return CombatSettingsComponent.AccuracyPerLevel; } }
		public int DefensePerLevel { get { return CombatSettingsComponent.DefensePerLevel; } }
		public int DisengagementAccuracyBonus { get { return CombatSettingsComponent.DisengagementAccuracyBonus; } }
		public float DisengagementDamageBonus { get { return CombatSettingsComponent.DisengagementDamageBonus; } }
		public int TrapBaseAccuracy { get { return CombatSettingsComponent.TrapBaseAccuracy; } }
		public int TrapAccuracyPerLevel { get { return CombatSettingsComponent.TrapAccuracyPerLevel; } }
		public float StatusEffectDefaultPenetration { get { return CombatSettingsComponent.StatusEffectDefaultPenetration; } }
		public int MaximumInjuriesBeforeDeath { get { return CombatSettingsComponent.MaximumInjuriesBeforeDeath; } }
		/// <summary>
		/// Each level scaling rules object is exposed next to its Guid, and both are read
		/// independently from the combat component.
		/// </summary>
		public CharacterLevelScalingTableGameData DefaultCharacterLevelScalingRules { get { return CombatSettingsComponent.DefaultCharacterLevelScalingRules; } }
		public Guid DefaultCharacterLevelScalingRulesID { get { return CombatSettingsComponent.DefaultCharacterLevelScalingRulesID; } }
		public CharacterLevelScalingTableGameData DefaultSideQuestCharacterLevelScalingRules { get { return CombatSettingsComponent.DefaultSideQuestCharacterLevelScalingRules; } }
		public Guid DefaultSideQuestCharacterLevelScalingRulesID { get { return CombatSettingsComponent.DefaultSideQuestCharacterLevelScalingRulesID; } }
		public CharacterLevelScalingTableGameData DefaultNamedCharacterLevelScalingRules { get { return CombatSettingsComponent.DefaultNamedCharacterLevelScalingRules; } }
		public Guid DefaultNamedCharacterLevelScalingRulesID { get { return CombatSettingsComponent.DefaultNamedCharacterLevelScalingRulesID; } }
		public PartySizeLevelScalingTableGameData DefaultPartySizeLevelScalingRules { get { return CombatSettingsComponent.DefaultPartySizeLevelScalingRules; } }
		public Guid DefaultPartySizeLevelScalingRulesID { get { return CombatSettingsComponent.DefaultPartySizeLevelScalingRulesID; } }
		public int EmpowerLevelBonus { get { return CombatSettingsComponent.EmpowerLevelBonus; } }
		public BlastRadius[] DefaultBlastSizes { get { return CombatSettingsComponent.DefaultBlastSizes; } }
		public TrapDifficultyEntry[] TrapDefaultDifficulties { get { return CombatSettingsComponent.TrapDefaultDifficulties; } }
		/// <summary>
		/// Both religion bonus lists are the component's own list references, so edits through
		/// these properties affect every reader.
		/// </summary>
		public List<float> ReligionPositiveBonuses { get { return CombatSettingsComponent.ReligionPositiveBonuses; } }
		public List<float> ReligionNegativeBonuses { get { return CombatSettingsComponent.ReligionNegativeBonuses; } }
		public string EmpowerSelfVfx { get { return CombatSettingsComponent.EmpowerSelfVfx; } }
		public float KnockDownDuration { get { return CombatSettingsComponent.KnockDownDuration; } }
		public float PostCombatRefreshTime { get { return CombatSettingsComponent.PostCombatRefreshTime; } }
		public float PartyDefogRadius { get { return CombatSettingsComponent.PartyDefogRadius; } }
		public float EnemySightRange { get { return CombatSettingsComponent.EnemySightRange; } }
		public float RangedAutoAttackDistance { get { return CombatSettingsComponent.RangedAutoAttackDistance; } }
		public float RemainingRecoveryDodgeTimer { get { return CombatSettingsComponent.RemainingRecoveryDodgeTimer; } }
		public string LevelDifficultyIconNeutralSpriteName { get { return CombatSettingsComponent.LevelDifficultyIconNeutralSpriteName; } }
		public LevelDifficultyIcons[] LevelDifficultyIconSettings { get { return CombatSettingsComponent.LevelDifficultyIconSettings; } }
		public float CombatMoveSpeedMultiplier { get { return CombatSettingsComponent.CombatMoveSpeedMultiplier; } }
		public float StealthLingerDuration { get { return CombatSettingsComponent.StealthLingerDuration; } }
		public float CastHeightRange { get { return CombatSettingsComponent.CastHeightRange; } }
		public float HighSpellShapingAreaAdjustment { get { return CombatSettingsComponent.HighSpellShapingAreaAdjustment; } }
		public float LowSpellShapingAreaAdjustment { get { return CombatSettingsComponent.LowSpellShapingAreaAdjustment; } }
		public int HighSpellShapingPowerLevelAdjustment { get { return CombatSettingsComponent.HighSpellShapingPowerLevelAdjustment; } }
		public int LowSpellShapingPowerLevelAdjustment { get { return CombatSettingsComponent.LowSpellShapingPowerLevelAdjustment; } }
		public float InvocationChantDelay { get { return CombatSettingsComponent.InvocationChantDelay; } }
		/// <summary>
		/// New game values: start maps and parties, each object paired with a Guid property read
		/// from NewGameSettingsComponent.
		/// </summary>
		public MapGameData NewGameStartMap { get { return NewGameSettingsComponent.NewGameStartMap; } }
		public Guid NewGameStartMapID { get { return NewGameSettingsComponent.NewGameStartMapID; } }
		public DebugPartySetupGameData NewGameParty { get { return NewGameSettingsComponent.NewGameParty; } }
		public Guid NewGamePartyID { get { return NewGameSettingsComponent.NewGamePartyID; } }
		public ConversationReference LegacyHistoryScriptedInteraction { get { return NewGameSettingsComponent.LegacyHistoryScriptedInteraction; } }
		public MapGameData BackerBetaStartingMap { get { return NewGameSettingsComponent.BackerBetaStartingMap; } }
		public Guid BackerBetaStartingMapID { get { return NewGameSettingsComponent.BackerBetaStartingMapID; } }
		public DebugPartySetupGameData BackerBetaParty { get { return NewGameSettingsComponent.BackerBetaParty; } }
		public Guid BackerBetaPartyID { get { return NewGameSettingsComponent.BackerBetaPartyID; } }
		public MapGameData NewGameShortcutMap { get { return NewGameSettingsComponent.NewGameShortcutMap; } }
		public Guid NewGameShortcutMapID { get { return NewGameSettingsComponent.NewGameShortcutMapID; } }
		/// <summary>
		/// World map values come from WorldMapSettings. Several radii use WorldMapTransitModeValues
		/// rather than a single float.
		/// </summary>
		public float BaseSailSpeed { get { return WorldMapSettings.BaseSailSpeed; } }
		public float BaseWalkSpeed { get { return WorldMapSettings.BaseWalkSpeed; } }
		public float ShallowWaterSpeedMultiplier { get { return WorldMapSettings.ShallowWaterSpeedMultiplier; } }
		public float GameSecondsPerRealSecond { get { return WorldMapSettings.GameSecondsPerRealSecond; } }
		public Vector2 CoordinatesBottomLeft { get { return WorldMapSettings.CoordinatesBottomLeft; } }
		public Vector2 CoordinatesTopRight { get { return WorldMapSettings.CoordinatesTopRight; } }
		public WorldMapTransitModeValues PlayerFogRevealRadius { get { return WorldMapSettings.PlayerFogRevealRadius; } }
		public float PlayerAtLocationFogRevealRadius { get { return WorldMapSettings.PlayerAtLocationFogRevealRadius; } }
		public float RevealedLocationFogRevealRadius { get { return WorldMapSettings.RevealedLocationFogRevealRadius; } }
		public WorldMapTransitModeValues DiscoveryRadius { get { return WorldMapSettings.DiscoveryRadius; } }
		public WorldMapTransitModeValues IdentifyRadius { get { return WorldMapSettings.IdentifyRadius; } }
		/// <summary>
		/// The only two values read from ArtSettingsComponent.
		/// </summary>
		public float InteriorLightProbeScalar { get { return ArtSettingsComponent.InteriorLightProbeScalar; } }
		public float ExteriorLightProbeScalar { get { return ArtSettingsComponent.ExteriorLightProbeScalar; } }
		/// <summary>
		/// Tutorial timing values, the last group and all from TutorialSettingsComponent.
		/// </summary>
		public float MinimumTimeBetweenTutorials { get { return TutorialSettingsComponent.MinimumTimeBetweenTutorials; } }
		public float TutorialNotificationDisplayDelay { get { return TutorialSettingsComponent.TutorialNotificationDisplayDelay; } }
		public float TimeUntilAutoHideTutorialNotification { get { return TutorialSettingsComponent.TimeUntilAutoHideTutorialNotification; } }

		#endregion
		
		#region Initialization

		/// <summary>
		/// Links all fifteen component properties. Each lookup is independent of the others, so
		/// their order does not matter. It must run before any forwarding property or helper is
		/// used, because those dereference the component properties.
		/// </summary>
		public override void AssignComponentLinks()
		{
			// The base linking step runs before these lookups, so anything it sets up is in place
			// before GetComponent is called here.
			base.AssignComponentLinks();

			// The as cast yields null both when no component of that type exists and when the
			// lookup returns an object of another type. Either way, the check below swaps in the
			// Empty instance.
			CharacterStatsSettingsComponent = GetComponent(typeof(CharacterStatsSettingsComponent)) as CharacterStatsSettingsComponent;
			if (CharacterStatsSettingsComponent == null)
			{
				// With the fallback in place a forwarding getter such as BasePlayerLevelCap
				// returns whatever the Empty component holds instead of throwing, so missing data
				// shows up as default-looking values rather than errors.
				CharacterStatsSettingsComponent = global::Game.GameData.CharacterStatsSettingsComponent.Empty;
			}

			SpellSettingsComponent = GetComponent(typeof(SpellSettingsComponent)) as SpellSettingsComponent;
			if (SpellSettingsComponent == null)
			{
				SpellSettingsComponent = global::Game.GameData.SpellSettingsComponent.Empty;
			}

			AISettingsComponent = GetComponent(typeof(AISettingsComponent)) as AISettingsComponent;
			if (AISettingsComponent == null)
			{
				AISettingsComponent = global::Game.GameData.AISettingsComponent.Empty;
			}

			TownieSettingsComponent = GetComponent(typeof(TownieSettingsComponent)) as TownieSettingsComponent;
			if (TownieSettingsComponent == null)
			{
				TownieSettingsComponent = global::Game.GameData.TownieSettingsComponent.Empty;
			}

			TownieScheduleSettingsComponent = GetComponent(typeof(TownieScheduleSettingsComponent)) as TownieScheduleSettingsComponent;
			if (TownieScheduleSettingsComponent == null)
			{
				TownieScheduleSettingsComponent = global::Game.GameData.TownieScheduleSettingsComponent.Empty;
			}

			WeaponSpecializationDataComponent = GetComponent(typeof(WeaponSpecializationDataComponent)) as WeaponSpecializationDataComponent;
			if (WeaponSpecializationDataComponent == null)
			{
				WeaponSpecializationDataComponent = global::Game.GameData.WeaponSpecializationDataComponent.Empty;
			}

			EconomyComponent = GetComponent(typeof(EconomyComponent)) as EconomyComponent;
			if (EconomyComponent == null)
			{
				EconomyComponent = global::Game.GameData.EconomyComponent.Empty;
			}

			AppearanceVariationSettingsComponent = GetComponent(typeof(AppearanceVariationSettingsComponent)) as AppearanceVariationSettingsComponent;
			if (AppearanceVariationSettingsComponent == null)
			{
				AppearanceVariationSettingsComponent = global::Game.GameData.AppearanceVariationSettingsComponent.Empty;
			}

			WeatherSettingsComponent = GetComponent(typeof(WeatherSettingsComponent)) as WeatherSettingsComponent;
			if (WeatherSettingsComponent == null)
			{
				WeatherSettingsComponent = global::Game.GameData.WeatherSettingsComponent.Empty;
			}

			AnimationControllerComponent = GetComponent(typeof(AnimationControllerComponent)) as AnimationControllerComponent;
			if (AnimationControllerComponent == null)
			{
				AnimationControllerComponent = global::Game.GameData.AnimationControllerComponent.Empty;
			}

			CombatSettingsComponent = GetComponent(typeof(CombatSettingsComponent)) as CombatSettingsComponent;
			if (CombatSettingsComponent == null)
			{
				CombatSettingsComponent = global::Game.GameData.CombatSettingsComponent.Empty;
			}

			NewGameSettingsComponent = GetComponent(typeof(NewGameSettingsComponent)) as NewGameSettingsComponent;
			if (NewGameSettingsComponent == null)
			{
				NewGameSettingsComponent = global::Game.GameData.NewGameSettingsComponent.Empty;
			}

			// Same pattern as the others. The global::Game.GameData qualifier on the fallback
			// makes Empty resolve against the WorldMapSettings type rather than the property of
			// the same name.
			WorldMapSettings = GetComponent(typeof(WorldMapSettings)) as WorldMapSettings;
			if (WorldMapSettings == null)
			{
				WorldMapSettings = global::Game.GameData.WorldMapSettings.Empty;
			}

			ArtSettingsComponent = GetComponent(typeof(ArtSettingsComponent)) as ArtSettingsComponent;
			if (ArtSettingsComponent == null)
			{
				ArtSettingsComponent = global::Game.GameData.ArtSettingsComponent.Empty;
			}

			TutorialSettingsComponent = GetComponent(typeof(TutorialSettingsComponent)) as TutorialSettingsComponent;
			if (TutorialSettingsComponent == null)
			{
				TutorialSettingsComponent = global::Game.GameData.TutorialSettingsComponent.Empty;
			}
		}

		#endregion

		#region Helper Methods

		/// <summary>
		/// Returns the power pool usage type in effect right now. Only PerEncounter is ever
		/// changed, and only when at least one enabled challenge matches PerRestResourcesPredicate.
		/// For example, PerEncounter with such a challenge gives PerRest, PerEncounter without one
		/// stays PerEncounter, and a configured PerRest is returned as is.
		/// </summary>
		public ConsumableUsageType GetPowerPoolUsageType()
		{
			// The && short-circuits, so the challenge scan runs only when the configured type is
			// PerEncounter. The result is recomputed on every call, so enabling a challenge takes
			// effect immediately.
			if (PowerPoolUsageType == ConsumableUsageType.PerEncounter && GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.PerRestResourcesPredicate))
			{
				return ConsumableUsageType.PerRest;
			}

			return PowerPoolUsageType;
		}

		/// <summary>
		/// Same rule as GetPowerPoolUsageType applied to SpellUsageType. A PerEncounter setting
		/// becomes PerRest while any enabled challenge matches PerRestResourcesPredicate, and every
		/// other value passes through unchanged.
		/// </summary>
		public ConsumableUsageType GetSpellUsageType()
		{
			if (SpellUsageType == ConsumableUsageType.PerEncounter && GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.PerRestResourcesPredicate))
			{
				return ConsumableUsageType.PerRest;
			}

			return SpellUsageType;
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns (MinimumRollToGraze - 1) based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMaximumRollToMiss()
		{
			// Reads through GetMinimumRollToGraze, so tactical mode is honoured automatically. The
			// miss band ends one below the graze threshold, which keeps the bands contiguous: with
			// a graze threshold of 16, a roll of 15 or less misses and 16 grazes.
			return (GetMinimumRollToGraze() - 1);
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns (MinimumRollToHit - 1) based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMaximumRollToGraze()
		{
			// Ends the graze band one below the hit threshold. With graze at 16 and hit at 31,
			// rolls 16 through 30 graze and 31 is the first hit.
			return (GetMinimumRollToHit() - 1);
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns (MinimumRollToCrit - 1) based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMaximumRollToHit()
		{
			// Ends the hit band one below the crit threshold. With hit at 31 and crit at 96, rolls
			// 31 through 95 hit and 96 or more crit. The bands stay ordered only if the configured
			// thresholds themselves increase from graze to hit to crit.
			return (GetMinimumRollToCrit() - 1);
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns base MinimumRollToGraze or MinimumRollToGrazeTactical based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMinimumRollToGraze()
		{
			// TacticalModeManager.IsTacticalModeEnabled is read on each call rather than cached,
			// so toggling tactical mode changes the next result here and in GetMaximumRollToMiss.
			return TacticalModeManager.IsTacticalModeEnabled ? MinimumRollToGrazeTactical : MinimumRollToGraze;
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns base MinimumRollToHit or MinimumRollToHitTactical based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMinimumRollToHit()
		{
			// Like the graze helper, this checks tactical mode at call time. GetMaximumRollToGraze
			// depends on it.
			return TacticalModeManager.IsTacticalModeEnabled ? MinimumRollToHitTactical : MinimumRollToHit;
		}
		
		/// <summary>
		/// Used for default proc rolls. Returns base MinimumRollToCrit or MinimumRollToCritTactical based off whether Tactical Mode is enabled.
		/// </summary>
		public int GetMinimumRollToCrit()
		{
			// Checks tactical mode at call time. GetMaximumRollToHit depends on it. The story time
			// crit threshold is not considered here.
			return TacticalModeManager.IsTacticalModeEnabled ? MinimumRollToCritTactical : MinimumRollToCrit;
		}

		#endregion
	}
}
