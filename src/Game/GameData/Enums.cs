/*
 * Defines the named value sets that game data refers to: regions, relationships, resting, ship
 * travel and duels, crew, upgrades, spawning, status effects and UI text and slider events. Many
 * members carry a System.ComponentModel Description attribute holding spaced display text, and
 * members without one carry no such text. Most enums number their members implicitly from zero, so
 * the first declared member is each type's default value. Several include a Count member equal to
 * the number of members before it. Four are marked Flags and use single-bit values meant to be
 * combined with bitwise OR.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace Game.GameData 
{
    /// <summary>
    /// Members are numbered implicitly from None = 0, so inserting or reordering a member shifts
    /// the integer of every member after it, and any integer already stored would then name a
    /// different region.
    /// </summary>
    public enum RegionEnum {
        None,
        Prologue,
        Tikawara,
        [Description("Poko Kohara")]
        Poko_Kohara,
        [Description("The Queens Berth")]
        The_Queens_Berth,
        [Description("Serpents Crown")]
        Serpents_Crown,
        [Description("Perikis Overlook")]
        Perikis_Overlook,
        [Description("The Gullet")]
        The_Gullet,
        [Description("The Sacred Stair")]
        The_Sacred_Stair,
        [Description("The Brass Citadel")]
        The_Brass_Citadel,
        [Description("Port Maje")]
        Port_Maje,
        [Description("Magrans Teeth")]
        Magrans_Teeth,
        Hasongo,
        Ukaizo,
        [Description("Fort Deadlight")]
        Fort_Deadlight,
        [Description("Crookspur_ Island")]
        Crookspur_Island,
        Sayuka,
        [Description("Ori o Koiki")]
        Ori_o_Koiki,
        Dunnage,
        [Description("Bekarnas Observatory")]
        Bekarnas_Observatory,
        [Description("Splintered Reef")]
        Splintered_Reef,
        [Description("Motare o Kozi")]
        Motare_o_Kozi,
        [Description("Cliffside Temple")]
        Cliffside_Temple,
        [Description("Uncharted Islands")]
        Uncharted_Islands,
        [Description("Pyramid of Woedica")]
        Pyramid_of_Woedica,
        [Description("Drowned Barrows")]
        Drowned_Barrows,
        [Description("Deadfire_ Northeast")]
        Deadfire_Northeast,
        [Description("Deadfire_ Northwest")]
        Deadfire_Northwest,
        [Description("Deadfire_ Southeast")]
        Deadfire_Southeast,
        [Description("Deadfire_ Southwest")]
        Deadfire_Southwest,
        /// <summary>
        /// Unknown is 30 and stays distinct from None, which is 0 and the default.
        /// </summary>
        Unknown,
        /// <summary>
        /// These three follow declaration order rather than the numbers in their names:
        /// LAX03_TheBlackIsles is 31, LAX01_Kazuwari 32 and LAX02_TheDeadFloe 33.
        /// </summary>
        [Description("LAX03 The Black Isles")]
        LAX03_TheBlackIsles,
        [Description("LAX01 Kazuwari")]
        LAX01_Kazuwari,
        [Description("LAX02 The Dead Floe")]
        LAX02_TheDeadFloe,
    };

    /// <summary>
    /// Neutral is 0, so an unset relationship reads as Neutral.
    /// </summary>
    public enum Relationship {
        Neutral,
        Hostile,
        Friendly
    }

    /// <summary>
    /// The numbering does not rank sentiment: Neutral 0, Positive 1, VeryPositive 2, Negative 3,
    /// VeryNegative 4, so a numeric comparison such as greater than Positive also matches both
    /// negative values.
    /// </summary>
    public enum RelationshipThreshold
    {
        Neutral,
        Positive,
        [Description("Very Positive")]
        VeryPositive,
        Negative,
        [Description("Very Negative")]
        VeryNegative
    }

    public enum RestMode
    {
        Inn,
        Camp,
        Scripted,
    }

    /// <summary>
    /// Default is 0 and is what an unset field holds.
    /// </summary>
    public enum ScalingType {
        Default,
        [Description("Modifiers Only")]
        ModifiersOnly,
        Never,
    }

    public enum SceneFadeColorType
    {
        Black,
        White
    }

    /// <summary>
    /// Members rise from None = 0 to Catastrophic = 5 in order of size.
    /// </summary>
    public enum ScreenShakeType
    {
        None,
        Miniscule,
        Small,
        Medium,
        Large,
        Catastrophic,
        /// <summary>
        /// Count is 6, one past Catastrophic, because it follows the six shake sizes.
        /// </summary>
        Count
    }

    public enum ScriptedBehaviorType
    {
        None,
        Idle,
        [Description("Use Scripted Object")]
        UseScriptedObject,
    }

    public enum ScriptedInteractionAudioEventType {
        Failure,
        PartialSuccess,
        Success,
        [Description("Complete Success")]
        CompleteSuccess,
        [Description("Items Rewarded")]
        ItemsRewarded,
    }

    /// <summary>
    /// Standard is 0 and the default, and the four corner styles take 1 to 4.
    /// </summary>
    public enum ScriptedInteractionTextStyle {
        Standard,
        [Description("Top Left")]
        TopLeft,
        [Description("Bottom Left")]
        BottomLeft,
        [Description("Top Right")]
        TopRight,
        [Description("Bottom Right")]
        BottomRight,
        [Description("Ship Duel")]
        ShipDuel,
        /// <summary>
        /// Count is 6, the number of styles declared before it.
        /// </summary>
        Count
    }

    /// <summary>
    /// RecoverFree is 0 and therefore the default recovery state.
    /// </summary>
    public enum SevereInjuryRecoveryState
    {
        [Description("Recover Free")]
        RecoverFree,
        [Description("Recover Medicine")]
        RecoverMedicine,
        [Description("Recover At Inn")]
        RecoverAtInn,
        [Description("Never Recover")]
        NeverRecover
    }

    public enum ShareTargetTypes
    {
        [Description("Animal Companion")]
        AnimalCompanion,
        [Description("Party Member")]
        PartyMember,
        [Description("No Party Members")]
        NoPartyMembers,
    }

    /// <summary>
    /// Values are set explicitly, so they keep their integers even if members are reordered.
    /// </summary>
    public enum ShieldAttachmentType
    {
        Arm = 0,
        Hand = 1
    }

    /// <summary>
    /// Explicit values 0 to 2 keep the sizes fixed and in ascending order.
    /// </summary>
    public enum ShieldType
    {
        Small = 0,
        Medium = 1,
        Large = 2,
    }

    /// <summary>
    /// Values are explicit; the five attributes take 0 to 4.
    /// </summary>
    public enum ShipAttributeType {
        [Description("Combat Speed")]
        CombatSpeed = 0,
        [Description("Sail Health")]
        SailHealth = 1,
        [Description("Hull Health")]
        HullHealth = 2,
        [Description("Travel Speed")]
        TravelSpeed = 3,
        Hittability = 4,
        /// <summary>
        /// Count is 5, the number of attributes 0 to 4 declared before it.
        /// </summary>
        Count = 5,
        /// <summary>
        /// ShipSensors is 6, past Count, so any range from 0 up to Count does not include it.
        /// </summary>
        ShipSensors = 6
    }

    /// <summary>
    /// Bearings run clockwise from Fore = 0 to Port = 3, the same order as the four cannon slots in
    /// ShipUpgradeSlotType.
    /// </summary>
    public enum ShipCombatRelativeBearing {
        Fore,
        Starboard,
        Aft,
        Port
    }

    /// <summary>
    /// Level is 0 and the default; the six ability scores follow as 1 to 6.
    /// </summary>
    public enum ShipCrewAttribute { Level, Resolve, Perception, Might, Constitution, Dexterity, Intellect };

    /// <summary>
    /// None is 0, so an unassigned crew member reads as having no job.
    /// </summary>
    public enum ShipCrewJobType {
        None,
        Captain,
        Boatswain,
        Navigator,
        Helmsman,
        Deckhand,
        Cannoneer,
        Cook,
        Surgeon,
        Reserve,
        /// <summary>
        /// Count is 10: None plus the nine jobs from Captain to Reserve.
        /// </summary>
        Count
    }

    /// <summary>
    /// Though not marked Flags, the values line up with two bits: a damaged hull adds 1 and a
    /// damaged sail adds 2, so both damaged is 1 + 2 = 3.
    /// </summary>
    public enum ShipDamageState {
        [Description("Normal Hull Normal Sail")]
        NormalHullNormalSail,
        [Description("Damaged Hull Normal Sail")]
        DamagedHullNormalSail,
        [Description("Normal Hull Damaged Sail")]
        NormalHullDamagedSail,
        [Description("Damaged Hull Damaged Sail")]
        DamagedHullDamagedSail
    }

    /// <summary>
    /// Each distance is one bit, so ranges combine: Near | Far is 5. No member is 0, so a default
    /// value matches no named distance.
    /// </summary>
    [System.Flags]
    public enum ShipDistance
    {
        Near = 1 << 0,
        Medium = 1 << 1,
        Far = 1 << 2,
    }

    /// <summary>
    /// Values are written in hex but the enum is not marked Flags, and the combination 0x3 has no
    /// name.
    /// </summary>
    public enum ShipDockedState
    {
        Sailing = 0x0,
        [Description("At Landing")]
        AtLanding = 0x1,
        [Description("At City")]
        AtCity = 0x2,
    }

    /// <summary>
    /// None is 0 and the default action.
    /// </summary>
    public enum ShipDuelActionType {
        None,
        [Description("Sail Full")]
        SailFull,
        [Description("Sail Half")]
        SailHalf,
        Board,
        Hold,
        [Description("Turn Starboard")]
        TurnStarboard,
        [Description("Turn Port")]
        TurnPort,
        [Description("Turn Reverse")]
        TurnReverse,
        [Description("Fire Cannons")]
        FireCannons,
        Report,
        [Description("Brace For Impact")]
        BraceForImpact,
        Flee,
        /// <summary>
        /// Count is 12: None plus the eleven actions from SailFull to Flee.
        /// </summary>
        Count
    }


    public enum ShipDuelDamageType {
        /// <summary>
        /// Hull is 0, Sail 1 and AnyCrew 2.
        /// </summary>
        Hull, Sail, AnyCrew,
        [Description("Above Deck Crew")]
        AboveDeckCrew,
        [Description("Below Deck Crew")]
        BelowDeckCrew,
        /// <summary>
        /// Count is 5, the number of damage types declared before it.
        /// </summary>
        Count
    }

    public enum ShipDuelEventType
    {
        [Description("Hull Damage")]
        HullDamage,
        [Description("Sail Damage")]
        SailDamage,
        [Description("Crew Damage")]
        CrewDamage,
        [Description("Above Deck Crew Damage")]
        AboveDeckCrewDamage,
        [Description("Below Deck Crew Damage")]
        BelowDeckCrewDamage,
        [Description("Sink Clock")]
        SinkClock,
        [Description("Lose Resource")]
        LoseResource,
        [Description("Multiply Combat Speed")]
        MultiplyCombatSpeed,
        [Description("Lose Repair Supplies")]
        LoseRepairSupplies,
        [Description("Sailor Overboard")]
        SailorOverboard,
    }

    /// <summary>
    /// AboveDeck is 0 and the default location.
    /// </summary>
    public enum ShipLocation
    {
        [Description("Above Deck")]
        AboveDeck,
        [Description("Below Deck")]
        BelowDeck,
    }

    public enum ShipMovementType
    {
        /// <summary>
        /// Explicit values keep Stationary at 0 and Sailing at 1.
        /// </summary>
        Stationary = 0,
        Sailing = 1
    }

    /// <summary>
    /// None is 0, so an unset priority names neither hull nor sail.
    /// </summary>
    public enum ShipRepairPriorityType
    {
        None,
        Hull,
        Sail
    }

    public enum ShipSpawnType
    {
        Player,
        Encounter,
        Override,
        Always
    }

    /// <summary>
    /// Rates are in ascending order from None = 0 to Double = 3.
    /// </summary>
    public enum ShipSupplyRate
    {
        None,
        Half,
        Normal,
        Double,
        /// <summary>
        /// Count is 4, the number of rates declared before it.
        /// </summary>
        Count
    }

    public enum ShipSupplyType
    {
        Ammunition,
        Medicine,
        Repair,
        /// <summary>
        /// Count is 3, one per supply kind.
        /// </summary>
        Count
    }

    /// <summary>
    /// None is 0 and the default ship type.
    /// </summary>
    public enum ShipType {
        None,
        Galleon,
        Sloop,
        Canoe,
        Dhow,
        Junk,
        Longship,
        Submarine,
        [Description("Ghost Ship")]
        GhostShip
    }

    /// <summary>
    /// The only named bit is 0x1, so a value is either 0 with no upgrades or 0x1.
    /// </summary>
    [System.Flags]
    public enum ShipUpgradeFlags
    {
        [Description("Deep Water Capable")]
        DeepWaterCapable = 0x1
    }

    /// <summary>
    /// CannonsFore to CannonsPort are 3 to 6, which is the ShipCombatRelativeBearing value plus 3,
    /// for example CannonsAft 5 and Aft 2.
    /// </summary>
    public enum ShipUpgradeSlotType {
        None,
        Sails,
        Hull,
        [Description("Cannons Fore")]
        CannonsFore,
        [Description("Cannons Starboard")]
        CannonsStarboard,
        [Description("Cannons Aft")]
        CannonsAft,
        [Description("Cannons Port")]
        CannonsPort,
        Flag,
        Misc,
        Wheel,
        Lantern,
        Anchors,
        /// <summary>
        /// Count is 12: None plus the eleven slots from Sails to Anchors.
        /// </summary>
        Count
    }

    /// <summary>
    /// Integers match ShipUpgradeSlotType only for None, Sails and Hull; after that they diverge,
    /// for example Flag is 4 here and 7 there, because one Cannons type stands for four cannon
    /// slots.
    /// </summary>
    public enum ShipUpgradeType {
        None,
        Sails,
        Hull,
        Cannons,
        Flag,
        Misc,
        Wheel,
        Lantern,
        Anchors
    }

    public enum SliderEventType
    {
        Increment,
        Decrement,
        /// <summary>
        /// A Description can add text beyond spacing, here the parenthesized Drag.
        /// </summary>
        [Description("Increment (Drag)")]
        IncrementDrag,
        [Description("Decrement (Drag)")]
        DecrementDrag,
    }

    /// <summary>
    /// Kills is 0 and the default unlock type.
    /// </summary>
    public enum SoulbindUnlockType {
        Kills,
        Damage,
        Conditional,
        [Description("Be Revived")]
        BeRevived,
        [Description("Take Damage")]
        TakeDamage,
        Custom
    }

    /// <summary>
    /// Each difficulty is one bit, so a spawn can list several: Normal | Hard is 6 and all four
    /// together are 15. No member is 0, so a default value names no difficulty.
    /// </summary>
    [System.Flags]
    public enum SpawnDifficultySettings
    {
        Easy = 0x1,
        Normal = 0x2,
        Hard = 0x4,
        [Description("Path Of The Damned")]
        PathOfTheDamned = 0x8
    }

    /// <summary>
    /// Frenzy is 0 and the default.
    /// </summary>
    public enum SpecialGenericAbilityType {
        Frenzy,
        [Description("Psychic Backlash Trait")]
        PsychicBacklashTrait,
        Wildstrike,
        [Description("Crippling Guard")]
        CripplingGuard,
        [Description("Crucible Of Suffering")]
        CrucibleOfSuffering,
        [Description("Rooting Pain")]
        RootingPain,
        [Description("Soul Mirror")]
        SoulMirror,
        [Description("Stunning Shots")]
        StunningShots,
        [Description("Deep Wounds")]
        DeepWounds,
        [Description("Triggered On Death Ability")]
        TriggeredOnDeathAbility,
        [Description("Generic Ability With Position Swap")]
        GenericAbilityWithPositionSwap,
        [Description("Grimoire Slam")]
        GrimoireSlam,
        [Description("Tactical Meld")]
        TacticalMeld,
        [Description("Borrowed Instinct")]
        BorrowedInstinct,
        [Description("Chanter Trait")]
        ChanterTrait,
        Blast,
    [Description("Sworn Enemy")]
        SwornEnemy,
        Opportunist,
        [Description("Immediate Reload Ability")]
        ImmediateReloadAbility,
        [Description("Triggered On Kill Ability")]
        TriggeredOnKillAbility,
        [Description("Party Ability")]
        PartyAbility,
        [Description("Flee Ability")]
        FleeAbility,
    }

    /// <summary>
    /// Unarmed is 0 and the default stance.
    /// </summary>
    public enum Stance {
        Unarmed,
        [Description("One Handed")]
        OneHanded,
        [Description("Two Handed Closed Grip")]
        TwoHandedClosedGrip,
        [Description("Two Handed Open Grip")]
        TwoHandedOpenGrip
    }

    /// <summary>
    /// None is 0, so an unset value names no animation.
    /// </summary>
    public enum StatusEffectAnimType
    {
        None,
        Fire,
        Fear,
        Cold,
        Bleeding,
        Coughing,
    }

    /// <summary>
    /// UseLongerDurationIfAlreadyApplied is 0, so it is what an unset behavior holds.
    /// </summary>
    public enum StatusEffectApplyBehavior
    {
        [Description("Use Longer Duration If Already Applied")]
        UseLongerDurationIfAlreadyApplied,
        [Description("Don't Apply If Already Applied")]
        DontApplyIfAlreadyApplied,
        [Description("Remove Existing If Already Applied")]
        RemoveExistingIfAlreadyApplied,
        [Description("Stack If Already Applied")]
        StackIfAlreadyApplied,
        [Description("Stack With All Similar Data Effects")]
        StackWithAllSimilarDataEffects,
        [Description("Add Duration If Already Applied")]
        AddDurationIfAlreadyApplied,
    }

    /// <summary>
    /// ApplyOnStart is 0 and the default apply type.
    /// </summary>
    public enum StatusEffectApplyType
    {
        [Description("Apply On Start")]
        ApplyOnStart,
        [Description("Apply On Tick")]
        ApplyOnTick,
        [Description("Apply Over Time")]
        ApplyOverTime,
        [Description("Apply At End")]
        ApplyAtEnd
    }

    /// <summary>
    /// None is 0 and the default usage.
    /// </summary>
    public enum StatusEffectChildUsageType
    {
        None,
        Transfer,
        Child,
        [Description("Triggered Child")]
        TriggeredChild,
        Link
    }

    /// <summary>
    /// Every member past None is a distinct single bit from 0x1 to 0x8000, sixteen in all, so they
    /// combine without overlap; for example UsesValue | UsesKeywordValue is 0x9, and testing for
    /// one bit means masking with it.
    /// </summary>
    [System.Flags]
    public enum StatusEffectDataType
    {
        None = 0x0,
        [Description("Uses Value")]
        UsesValue = 0x1,
        [Description("Uses Extra Value")]
        UsesExtraValue = 0x2,
        [Description("Uses Damage Type Value")]
        UsesDamageTypeValue = 0x4,
        [Description("Uses Keyword Value")]
        UsesKeywordValue = 0x8,
        [Description("Uses Race Type Value")]
        UsesRaceTypeValue = 0x10,
        [Description("Uses Status Effect Type Value")]
        UsesStatusEffectTypeValue = 0x20,
        [Description("Uses Equippable Reference Value")]
        UsesEquippableReferenceValue = 0x40,
        [Description("Uses Affliction Reference Value")]
        UsesAfflictionReferenceValue = 0x80,
        [Description("Uses Status Effects Value")]
        UsesStatusEffectsValue = 0x100,
        [Description("Uses Event Value")]
        UsesEventValue = 0x200,
        [Description("Uses Attack Value")]
        UsesAttackValue = 0x400,
        [Description("Uses Class Value")]
        UsesClassValue = 0x800,
        [Description("Uses Attack Filter")]
        UsesAttackFilter = 0x1000,
        [Description("Uses Weapon Type Value")]
        UsesWeaponTypeValue = 0x2000,
        [Description("Uses Skill Value")]
        UsesSkillValue = 0x4000,
        [Description("Uses Hit Type Value")]
        UsesHitTypeValue = 0x8000,
    }

    /// <summary>
    /// UseDurationTime is 0 and therefore the default.
    /// </summary>
    public enum StatusEffectDurationType
    {
        [Description("Use Duration Time")]
        UseDurationTime,
        Instant,
        Infinite,
        [Description("One Hit Use")]
        OneHitUse
    }

    /// <summary>
    /// None is 0 and the default event; members follow declaration order.
    /// </summary>
    public enum StatusEffectEventType
    {
        None,
        [Description("On Apply")]
        OnApply,
        [Description("On Clear")]
        OnClear,
        [Description("On Attacked")]
        OnAttacked,
        [Description("On Missed")]
        OnMissed,
        [Description("On Grazed")]
        OnGrazed,
        [Description("On Plain Hit")]
        OnPlainHit,
        [Description("On Hit Or Critically Hit")]
        OnHitOrCriticallyHit,
        [Description("On Critically Hit")]
        OnCriticallyHit,
        [Description("On Will Take Damage")]
        OnWillTakeDamage,
        [Description("On Post Damage Calculated")]
        OnPostDamageCalculated,
        [Description("On Damaged")]
        OnDamaged,
        [Description("On Launches Attack")]
        OnLaunchesAttack,
        [Description("On Activate Attack")]
        OnActivateAttack,
        [Description("On Before Attack Roll Calculated")]
        OnBeforeAttackRollCalculated,
        [Description("On Post Attack Roll Calculated")]
        OnPostAttackRollCalculated,
        /// <summary>
        /// A Description may hold punctuation, such as the comma here.
        /// </summary>
        [Description("On Scoring Graze, Hit Or Critical Hit")]
        OnScoringGrazeHitOrCriticalHit,
        [Description("On Scoring Hit Or Critical Hit")]
        OnScoringHitOrCriticalHit,
        [Description("On Scoring Critical Hit")]
        OnScoringCriticalHit,
        [Description("On Deals Damage")]
        OnDealsDamage,
        [Description("On Interval")]
        OnInterval,
        [Description("On Movement Start")]
        OnMovementStart,
        [Description("On Movement End")]
        OnMovementEnd,
        [Description("On Scoring Kill")]
        OnScoringKill,
        [Description("On Health Percent Below")]
        OnHealthPercentBelow,
        [Description("On Health Percent Above")]
        OnHealthPercentAbove,
        [Description("On Unconscious")]
        OnUnconscious,
        [Description("On Rest")]
        OnRest,
        [Description("On Weapon Change")]
        OnWeaponChange,
        [Description("On Weapon Change To Non Summoned")]
        OnWeaponChangeToNonSummoned,
        [Description("Starts Attacking Same Target As Ally")]
        StartsAttackingSameTargetAsAlly,
        [Description("Stops Attacking Same Target As Ally")]
        StopsAttackingSameTargetAsAlly,
        [Description("On Engage Other")]
        OnEngageOther,
        [Description("On Engage Other Broken")]
        OnEngageOtherBroken,
        [Description("On Engaged By Other")]
        OnEngagedByOther,
        [Description("On Engagement By Other Broken")]
        OnEngagementByOtherBroken,
        [Description("On Ally KO")]
        OnAllyKO,
        [Description("On Primary Attack Hit")]
        OnPrimaryAttackHit,
        [Description("On Secondary Attack Hit")]
        OnSecondaryAttackHit,
        [Description("On Primary Attack Crit")]
        OnPrimaryAttackCrit,
        [Description("On Secondary Attack Crit")]
        OnSecondaryAttackCrit,
        [Description("On Wound Added")]
        OnWoundAdded,
        [Description("On Hostile Effect Expired")]
        OnHostileEffectExpired,
        [Description("On Post Incoming Attack Roll")]
        OnPostIncomingAttackRoll,
        [Description("On Successful Interrupt")]
        OnSuccessfulInterrupt,
        [Description("On Before Damage Calculation")]
        OnBeforeDamageCalculation,
    }

    /// <summary>
    /// Add is 0 and the default operator.
    /// </summary>
    public enum StatusEffectStatModOperatorType {
        Add,
        Multiply,
        [Description("Multiply Square Root")]
        MultiplySquareRoot
    }
}
