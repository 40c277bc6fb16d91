/*
 * Declares the named value sets that game data shares: character backgrounds and classes, chatter
 * events, combat and damage kinds, effect attach points, equipment slots, difficulty and more.
 * Each enum has the default int base, and its members are numbered from 0 in declaration order, so
 * a member's number is its position and default(T) is whichever member comes first. Many members
 * carry a System.ComponentModel Description attribute whose text can be read through reflection or
 * TypeDescriptor as a spaced label; members without one have only their identifier. Several enums
 * hold a Count member whose number equals how many members precede it.
 */
using System.ComponentModel;

namespace Game.GameData {

    /// <summary>
    /// Numbers follow position rather than the alphabet: None is 0 and the default, Aristocrat is
    /// 1, and Clergy comes after Philosopher as 13. Inserting or reordering members renumbers every
    /// later one, so any stored number would then name a different background.
    /// </summary>
    public enum Background {
        None,
        Aristocrat,
        Artist,
        Colonist,
        Dissident,
        Drifter,
        Explorer,
        Hunter,
        Laborer,
        Mercenary,
        Merchant,
        Mystic,
        Philosopher,
        Clergy,
        Raider,
        Slave,
        Scholar,
        Scientist,
        Farmer,
        Soldier,
        Midwife,
        Gentry,
        Trapper,
        Missionary,
        Apprentice,
        Marksman
    }

    /// <summary>
    /// Small 0, Medium 1 and Large 2 rise in declared order. Override is 3, and because it is last,
    /// the three sizes keep their numbers.
    /// </summary>
    public enum BlastSize {
        Small,
        Medium,
        Large,
        Override
    }

    /// <summary>
    /// Down is 0, so a field of this type that is never assigned reads as Down.
    /// </summary>
    public enum ButtonEventType {
        Down,
        Up,
        Hover,
        Check,
        Uncheck,
        Select
    }

    /// <summary>
    /// None is 0, the eleven classes run from Fighter 1 to Chanter 11, and Count is 12, the number
    /// of members before it including None. Count can therefore size an array indexed by class. A
    /// new class must go before Count to keep that sum right.
    /// </summary>
    public enum CharacterClass {
        None,
        Fighter,
        Rogue,
        Priest,
        Wizard,
        Barbarian,
        Ranger,
        Druid,
        Paladin,
        Monk,
        Cipher,
        Chanter,
        Count
    }

    public enum CharacterColorChannel {
        Skin,
        Tattoo
    }

    /// <summary>
    /// None is 0 and the default. Only FacialHair has a Description, so it is the only member here
    /// whose label differs from its identifier.
    /// </summary>
    public enum CharacterSubMeshType {
        None,
        Ear,
        Hair,
        [Description("Facial Hair")]
        FacialHair
    }

    /// <summary>
    /// Most member names also appear in ChatterEventType, but with different numbers: AbilityCast
    /// is 1 here and 0 there, and BarbarianShout is 2 here and 4 there. A numeric cast between the
    /// two enums therefore lands on a different member, while matching by name keeps the meaning.
    /// </summary>
    public enum ChatterAbilityVocalization {
        [Description("No Vocalization")]
        NoVocalization,
        [Description("Ability Cast")]
        AbilityCast,
        [Description("Barbarian Shout")]
        BarbarianShout,
        [Description("Chanter Chant1")]
        ChanterChant1,
        [Description("Chanter Chant2")]
        ChanterChant2,
        [Description("Chanter Chant3")]
        ChanterChant3,
        [Description("Chanter Chant4")]
        ChanterChant4,
        [Description("Chanter Chant5")]
        ChanterChant5,
        [Description("Chanter Invocation1")]
        ChanterInvocation1,
        [Description("Chanter Invocation2")]
        ChanterInvocation2,
        [Description("Chanter Invocation3")]
        ChanterInvocation3,
        [Description("Chanter Invocation4")]
        ChanterInvocation4,
        [Description("Chanter Invocation5")]
        ChanterInvocation5,
        [Description("Cipher Mind Whisper1")]
        CipherMindWhisper1,
        [Description("Cipher Mind Whisper2")]
        CipherMindWhisper2,
        [Description("Cipher Mind Whisper3")]
        CipherMindWhisper3,
        [Description("Cipher Mind Whisper4")]
        CipherMindWhisper4,
        [Description("Cipher Mind Whisper5")]
        CipherMindWhisper5,
        [Description("Paladin Command Allied")]
        PaladinCommandAllied,
        [Description("Paladin Command Enemy")]
        PaladinCommandEnemy,
        [Description("Generic Spell Cast1")]
        GenericSpellCast1,
        [Description("Generic Spell Cast2")]
        GenericSpellCast2,
        [Description("Generic Spell Cast3")]
        GenericSpellCast3,
        [Description("Generic Spell Cast4")]
        GenericSpellCast4,
        [Description("Generic Spell Cast5")]
        GenericSpellCast5
    }

    /// <summary>
    /// Members are numbered by position, from AbilityCast 0 through ShipBraceForImpact last. The
    /// ship members sit at the end, so events inserted anywhere before them renumber all of them.
    /// One-word members such as Battlecry, Death and Kill carry no Description.
    /// </summary>
    public enum ChatterEventType {
        [Description("Ability Cast")]
        AbilityCast,
        [Description("Ability or Cast Interrupted")]
        AbilityCastInterrupted,
        [Description("Attack Grunt")]
        AttackGrunt,
        [Description("Attack Issued")]
        AttackIssued,
        [Description("Barbarian Shout")]
        BarbarianShout,
        Battlecry,
        [Description("Can Do")]
        CanDo,
        [Description("Cannot Do")]
        CannotDo,
        [Description("Chanter Chant1")]
        ChanterChant1,
        [Description("Chanter Chant2")]
        ChanterChant2,
        [Description("Chanter Chant3")]
        ChanterChant3,
        [Description("Chanter Chant4")]
        ChanterChant4,
        [Description("Chanter Chant5")]
        ChanterChant5,
        [Description("Chanter Invocation1")]
        ChanterInvocation1,
        [Description("Chanter Invocation2")]
        ChanterInvocation2,
        [Description("Chanter Invocation3")]
        ChanterInvocation3,
        [Description("Chanter Invocation4")]
        ChanterInvocation4,
        [Description("Chanter Invocation5")]
        ChanterInvocation5,
        [Description("Cipher Mind Whisper1")]
        CipherMindWhisper1,
        [Description("Cipher Mind Whisper2")]
        CipherMindWhisper2,
        [Description("Cipher Mind Whisper3")]
        CipherMindWhisper3,
        [Description("Cipher Mind Whisper4")]
        CipherMindWhisper4,
        [Description("Cipher Mind Whisper5")]
        CipherMindWhisper5,
        Confirm,
        Cower,
        [Description("Critical Hit")]
        CriticalHit,
        [Description("Critical Miss")]
        CriticalMiss,
        [Description("Damaged Grunt")]
        DamagedGrunt,
        Death,
        [Description("Detectable Found")]
        DetectableFound,
        DismissedFromParty,
        [Description("Enemy Spotted")]
        EnemySpotted,
        [Description("Enemy Spotted In Stealth")]
        EnemySpottedInStealth,
        Flee,
        [Description("Hit By Friendly Fire")]
        HitByFriendlyFire,
        [Description("Humor Selected")]
        HumorSelected,
        Idle,
        Immobilized,
        Injured,
        [Description("Inventory Full")]
        InventoryFull,
        Investigate,
        [Description("Joins Party")]
        JoinsParty,
        [Description("Knocked Out")]
        KnockedOut,
        Leading,
        [Description("Lets Chat")]
        LetsChat,
        [Description("Lock Pick")]
        LockPick,
        [Description("Low Health")]
        LowHealth,
        [Description("NPC Talk Group")]
        NPCTalkGroup,
        [Description("NPC Talk Standard")]
        NPCTalkStandard,
        [Description("Paladin Command Allied")]
        PaladinCommandAllied,
        [Description("Paladin Command Enemy")]
        PaladinCommandEnemy,
        [Description("Party Member Spotted")]
        PartyMemberSpotted,
        Poisoned,
        Rest,
        Scouting,
        Selected,
        Stealing,
        [Description("Target Immune")]
        TargetImmune,
        [Description("Task Complete")]
        TaskComplete,
        Trespassing,
        [Description("Weather Changed")]
        WeatherChanged,
        [Description("Ally Death Generic")]
        AllyDeathGeneric,
        [Description("Party Ally Death")]
        PartyAllyDeath,
        [Description("Party Ally Knock Out")]
        PartyAllyKnockOut,
        [Description("Generic Spell Cast1")]
        GenericSpellCast1,
        [Description("Generic Spell Cast2")]
        GenericSpellCast2,
        [Description("Generic Spell Cast3")]
        GenericSpellCast3,
        [Description("Generic Spell Cast4")]
        GenericSpellCast4,
        [Description("Generic Spell Cast5")]
        GenericSpellCast5,
        Kill,
        [Description("Saw Attack On Friendly")]
        SawAttackOnFriendly,
        [Description("Item Looted Standard")]
        ItemLootedStandard,
        [Description("Item Looted Unique")]
        ItemLootedUnique,
        [Description("Item Equipped Unique")]
        ItemEquippedUnique,
        [Description("Item Purchased Unique")]
        ItemPurchasedUnique,
        [Description("Ship Ram")]
        ShipRam,
        [Description("Ship Full Sail")]
        ShipFullSail,
        [Description("Ship Half Sail")]
        ShipHalfSail,
        [Description("Ship Board")]
        ShipBoard,
        [Description("Ship Hold")]
        ShipHold,
        [Description("Ship Port")]
        ShipPort,
        [Description("Ship Starboard")]
        ShipStarboard,
        [Description("Ship Jibe")]
        ShipJibe,
        [Description("Ship Fire Forward")]
        ShipFireForward,
        [Description("Ship Fire Aft")]
        ShipFireAft,
        [Description("Ship Fire Port")]
        ShipFirePort,
        [Description("Ship Fire Starboard")]
        ShipFireStarboard,
        [Description("Ship Report")]
        ShipReport,
        [Description("Ship Dive")]
        ShipDive,
        [Description("Ship Brace For Impact")]
        ShipBraceForImpact
    }

    /// <summary>
    /// All is 0 and the default, followed by EventType 1, Group 2 and Character 3.
    /// </summary>
    public enum ChatterLevel {
        All,
        [Description("Event Type")]
        EventType,
        Group,
        Character
    }

    /// <summary>
    /// None is 0, so a zero value selects no introduction mode. The other five members pair a pan
    /// or text-only choice with once or always, ending with PanAlways at 5.
    /// </summary>
    public enum CinematicIntroductionPlayMode {
        None,
        [Description("Pan Once")]
        PanOnce,
        [Description("Pan Once Then Just Text Always")]
        PanOnceThenJustTextAlways,
        [Description("Just Text Once")]
        JustTextOnce,
        [Description("Just Text Always")]
        JustTextAlways,
        [Description("Pan Always")]
        PanAlways
    }

    public enum CityType {
        Town,
        City
    }

    /// <summary>
    /// MatchWindSpeed is 0 and the default, while the member named Zero is 1. A stored value of 0
    /// therefore selects MatchWindSpeed, not Zero.
    /// </summary>
    public enum CloudSpeedType {
        [Description("Match Wind Speed")]
        MatchWindSpeed,
        Zero,
        Light,
        Moderate,
        Heavy,
        Custom
    }

    /// <summary>
    /// InCombat is 0, so an unassigned field of this type reads as InCombat, not as either of the
    /// Use options at 2 and 3.
    /// </summary>
    public enum CombatBehaviorType {
        [Description("In Combat")]
        InCombat,
        [Description("Not In Combat")]
        NotInCombat,
        [Description("Use Global Combat State")]
        UseGlobalCombatState,
        [Description("Use Behavior Combat State")]
        UseBehaviorCombatState
    }

    /// <summary>
    /// None is 0, the cardinal points take 1 to 4 (North, South, East, West), and the diagonals
    /// take 5 to 8. The numbers are not in clockwise order, so adding to a value does not rotate
    /// the direction.
    /// </summary>
    public enum CompassDirection {
        None,
        North,
        South,
        East,
        West,
        Northeast,
        Northwest,
        Southeast,
        Southwest
    }

    public enum ConsumableType {
        Food,
        Scroll,
        Figurine,
        Trap,
        Potion,
        Drug,
        Explosive,
        Drink
    }

    /// <summary>
    /// PerEncounter is 1 and PerRest is 2, the same numbers as in CooldownType, but 0 is Fixed here
    /// and None there.
    /// </summary>
    public enum ConsumableUsageType {
        Fixed,
        [Description("Per Encounter")]
        PerEncounter,
        [Description("Per Rest")]
        PerRest
    }

    /// <summary>
    /// None is 0 and the default. Charged is 3, Spell is 4, and the two class resource kinds are 5
    /// and 6.
    /// </summary>
    public enum CooldownType {
        None,
        [Description("Per Encounter")]
        PerEncounter,
        [Description("Per Rest")]
        PerRest,
        Charged,
        Spell,
        [Description("Class Power Pool")]
        ClassPowerPool,
        [Description("Class Accrued Resource")]
        ClassAccruedResource
    }

    /// <summary>
    /// X is 0, Y is 1 and Z is 2, following the usual x, y, z component order.
    /// </summary>
    public enum CoordinateAxis {
        X,
        Y,
        Z
    }

    public enum CraftingLocation {
        None,
        [Description("Lle A Rhemen")]
        LleARhemen
    }

    public enum CraftingUIAudioEventType {
        [Description("Item Crafted")]
        ItemCrafted,
        [Description("Item Crafted Potion")]
        ItemCraftedPotion,
        [Description("Item Crafted Scroll")]
        ItemCraftedScroll,
        [Description("Item Enchanted")]
        ItemEnchanted,
        [Description("Item Crafted Antidote")]
        ItemCraftedAntidote,
        [Description("Item Crafted Drug")]
        ItemCraftedDrug,
        [Description("Item Crafted Explosive")]
        ItemCraftedExplosive,
        [Description("Item Crafted Food")]
        ItemCraftedFood,
        [Description("Item Crafted Poison")]
        ItemCraftedPoison
    }

    /// <summary>
    /// Members are listed alphabetically, so None lands at 18 and AdraDragon is 0.
    /// default(CreatureType) is therefore AdraDragon, not None, and a test for "no creature type"
    /// must compare against None itself, not against zero.
    /// </summary>
    public enum CreatureType {
        [Description("Adra Dragon")]
        AdraDragon,
        [Description("Animal Companion")]
        AnimalCompanion,
        Animat,
        Beetle,
        Blight,
        [Description("Cean Gwla")]
        CeanGwla,
        [Description("Dank Spore")]
        DankSpore,
        Dargul,
        Delemgan,
        Drake,
        Eoten,
        Fampyr,
        [Description("Flesh Construct")]
        FleshConstruct,
        Gul,
        [Description("Herald Of Woedica")]
        HeraldOfWoedica,
        Imp,
        Lagufaeth,
        Lich,
        None,
        Ogre,
        Ooze,
        Phantom,
        [Description("Priest Of Woedica")]
        PriestOfWoedica,
        Pwgra,
        Revenant,
        Shadow,
        Skeleton,
        Skuldr,
        [Description("Sky Dragon")]
        SkyDragon,
        Spider,
        Stelgaer,
        [Description("Swamp Lurker")]
        SwampLurker,
        Troll,
        Vithrack,
        Wicht,
        [Description("Will OWisp")]
        WillOWisp,
        Wolf,
        Wurm,
        Xaurip
    }

    /// <summary>
    /// The four weapon-set swaps are consecutive, from 2 to 5, so set n is SwapToWeaponSetOne plus
    /// n minus 1 (set three is 2 + 2 = 4). UseItem is 6.
    /// </summary>
    public enum CustomAIActionType {
        [Description("Use Ability")]
        UseAbility,
        Attack,
        [Description("Swap To Weapon Set One")]
        SwapToWeaponSetOne,
        [Description("Swap To Weapon Set Two")]
        SwapToWeaponSetTwo,
        [Description("Swap To Weapon Set Three")]
        SwapToWeaponSetThree,
        [Description("Swap To Weapon Set Four")]
        SwapToWeaponSetFour,
        [Description("Use Item")]
        UseItem
    }

    public enum CustomAIConditionalScriptType {
        Targeting,
        General
    }

    /// <summary>
    /// Default is 0, so an unset field holds Default rather than Might or Resolve.
    /// </summary>
    public enum DamageBonusAttribute {
        Default,
        Might,
        Resolve
    }

    /// <summary>
    /// None is 0, the seven damage kinds run from Slash 1 to Corrode 7, and Count is 8. All 9, Raw
    /// 10 and AllCount 11 come after Count, so they fall outside 0 to Count minus 1, and an array
    /// sized by Count has no slot for them. AllCount likewise equals the number of members before
    /// it.
    /// </summary>
    public enum DamageType {
        None,
        Slash,
        Crush,
        Pierce,
        Burn,
        Freeze,
        Shock,
        Corrode,
        Count,
        All,
        Raw,
        [Description("All Count")]
        AllCount
    }

    /// <summary>
    /// Numbered 0 to 5 in declared order, with OnInspected as the default.
    /// </summary>
    public enum DataScriptEvent {
        [Description("On Inspected")]
        OnInspected,
        [Description("On Item Collected")]
        OnItemCollected,
        [Description("On Item Dropped As Loot")]
        OnItemDroppedAsLoot,
        [Description("On Item Bind")]
        OnItemBind,
        [Description("On Item Unbind")]
        OnItemUnbind,
        [Description("On Item Sacrificed")]
        OnItemSacrificed
    }

    /// <summary>
    /// Count is 3, the number of real states: Alive 0, Dead 1 and Unconscious 2.
    /// </summary>
    public enum DeathState {
        Alive,
        Dead,
        Unconscious,
        Count
    }

    /// <summary>
    /// Deflect 0 through Will 3 are the four defenses and Count is 4. None is 5, after Count, so
    /// default(DefenseType) is Deflect, and a loop from 0 to Count never reaches None.
    /// </summary>
    public enum DefenseType {
        Deflect,
        Fortitude,
        Reflex,
        Will,
        Count,
        None
    }

    /// <summary>
    /// Pristine 0, Damaged 1 and Destroyed 2 follow declared order, with Pristine as the default.
    /// </summary>
    public enum DestructibleState {
        Pristine,
        Damaged,
        Destroyed
    }

    /// <summary>
    /// Flags allows bitwise combination. The implicit numbers 0, 1 and 2 happen to be usable bits,
    /// so PX1_HIGH_LEVEL | ACT4_HIGH_LEVEL is 3. A further member without an explicit value would
    /// also get 3 and collide with that combination, so new members need explicit powers of two,
    /// such as 4.
    /// </summary>
    [System.Flags]
    public enum DifficultyScaler {
        NONE,
        [Description("PX1_ HIGH_ LEVEL")]
        PX1_HIGH_LEVEL,
        [Description("ACT4_ HIGH_ LEVEL")]
        ACT4_HIGH_LEVEL
    }

    /// <summary>
    /// VeryNear 0, Near 1, Far 2 and VeryFar 3 rise in declared order, so comparisons such as value
    /// &gt;= Far hold for Far and VeryFar.
    /// </summary>
    public enum DistanceType {
        [Description("Very Near")]
        VeryNear,
        Near,
        Far,
        [Description("Very Far")]
        VeryFar
    }

    /// <summary>
    /// Each CUSTOM member sits four places after its plain counterpart: NextBeat 1 pairs with
    /// NextBeatCustom 5, and NextCue 4 pairs with NextCueCustom 8. Immediate is 0 and the default.
    /// </summary>
    public enum DynamicMusicTransitionTiming {
        Immediate,
        [Description("Next Beat")]
        NextBeat,
        [Description("Next Bar")]
        NextBar,
        [Description("Next Grid")]
        NextGrid,
        [Description("Next Cue")]
        NextCue,
        [Description("Next Beat (CUSTOM)")]
        NextBeatCustom,
        [Description("Next Bar (CUSTOM)")]
        NextBarCustom,
        [Description("Next Grid (CUSTOM)")]
        NextGridCustom,
        [Description("Next Cue (CUSTOM)")]
        NextCueCustom
    }

    /// <summary>
    /// Attach is 0 and the default. The two Face Source modes are 3 and 4.
    /// </summary>
    public enum EffectAttachMode {
        Attach,
        Position,
        [Description("Position and Rotation")]
        PositionRotation,
        [Description("Attach Face Source")]
        AttachFaceSource,
        [Description("Position Face Source")]
        PositionFaceSource
    }

    public enum EffectAttachObject {
        Caster,
        Target
    }

    /// <summary>
    /// Fx_Bone_01 is 18 and the ten bones are consecutive, so bone n is Fx_Bone_01 plus n minus 1
    /// (Fx_Bone_10 is 27). GrapplePoint is 28, EmissionMesh 29 and Ground 30. RightWeapon is 0 and
    /// the default.
    /// </summary>
    public enum EffectAttachType {
        [Description("Right Weapon")]
        RightWeapon,
        [Description("Left Weapon")]
        LeftWeapon,
        Mouth,
        Tail,
        Head,
        Chest,
        [Description("Right Knee")]
        RightKnee,
        [Description("Left Knee")]
        LeftKnee,
        [Description("Right Foot")]
        RightFoot,
        [Description("Left Foot")]
        LeftFoot,
        Hips,
        [Description("Elbow Right")]
        ElbowRight,
        [Description("Elbow Left")]
        ElbowLeft,
        [Description("Right Hand")]
        RightHand,
        [Description("Left Hand")]
        LeftHand,
        [Description("Right Eye")]
        RightEye,
        [Description("Left Eye")]
        LeftEye,
        Root,
        [Description("Fx_ Bone_01")]
        Fx_Bone_01,
        [Description("Fx_ Bone_02")]
        Fx_Bone_02,
        [Description("Fx_ Bone_03")]
        Fx_Bone_03,
        [Description("Fx_ Bone_04")]
        Fx_Bone_04,
        [Description("Fx_ Bone_05")]
        Fx_Bone_05,
        [Description("Fx_ Bone_06")]
        Fx_Bone_06,
        [Description("Fx_ Bone_07")]
        Fx_Bone_07,
        [Description("Fx_ Bone_08")]
        Fx_Bone_08,
        [Description("Fx_ Bone_09")]
        Fx_Bone_09,
        [Description("Fx_ Bone_10")]
        Fx_Bone_10,
        [Description("Grapple Point")]
        GrapplePoint,
        [Description("Emission Mesh")]
        EmissionMesh,
        Ground
    }

    /// <summary>
    /// Each Mesh_0n member has the number n (Mesh_03 is 3), None is 0, and Item is 6.
    /// </summary>
    public enum EffectMeshType {
        None,
        Mesh_01,
        Mesh_02,
        Mesh_03,
        Mesh_04,
        Mesh_05,
        Item
    }

    /// <summary>
    /// Default is 0, so an unset field holds Default rather than Always 1 or Never 2.
    /// </summary>
    public enum EffectStackingOverride {
        Default,
        Always,
        Never
    }

    /// <summary>
    /// Default is 0 here as well, ahead of CanEmpower 1 and CannotEmpower 2.
    /// </summary>
    public enum EmpowerOverride {
        Default,
        [Description("Can Empower")]
        CanEmpower,
        [Description("Cannot Empower")]
        CannotEmpower
    }

    /// <summary>
    /// None is 0. WhiteForge is 7 and Repair is 8, after the other categories.
    /// </summary>
    public enum EnchantCategory {
        None,
        Quality,
        Lashing,
        Slaying,
        Proofing,
        Attributes,
        Unique,
        [Description("White Forge")]
        WhiteForge,
        Repair
    }

    /// <summary>
    /// Standard is 0 and the default. SoloAmbush is 3.
    /// </summary>
    public enum EncounterScenarioType {
        Standard,
        Stealth,
        Ambush,
        [Description("Solo Ambush")]
        SoloAmbush
    }

    /// <summary>
    /// Any is 0, so an unassigned spawn type reads as Any. Passive is 5.
    /// </summary>
    public enum EncounterSpawnType {
        Any,
        Melee,
        Ranged,
        Boss,
        Destructible,
        Passive
    }

    public enum EnvironmentAnimType {
        None,
        Precipitation
    }

    /// <summary>
    /// Default is 0. The armor sounds are 1 to 4, the weapon sounds 5 to 15, and the misc and
    /// jewelry sounds 16 to 19.
    /// </summary>
    public enum EquipSoundType {
        Default,
        [Description("Armor Cloth")]
        ArmorCloth,
        [Description("Armor Chain")]
        ArmorChain,
        [Description("Armor Leather")]
        ArmorLeather,
        [Description("Armor Plate")]
        ArmorPlate,
        [Description("Weapon Sword Small")]
        WeaponSwordSmall,
        [Description("Weapon Sword Large")]
        WeaponSwordLarge,
        [Description("Weapon Staff Club")]
        WeaponStaffClub,
        [Description("Weapon Wand")]
        WeaponWand,
        [Description("Weapon Bow")]
        WeaponBow,
        [Description("Weapon Crossbow")]
        WeaponCrossbow,
        [Description("Weapon Gun")]
        WeaponGun,
        [Description("Weapon Mace")]
        WeaponMace,
        [Description("Weapon Flail")]
        WeaponFlail,
        [Description("Weapon Dagger")]
        WeaponDagger,
        [Description("Weapon Shield")]
        WeaponShield,
        [Description("Misc Pet")]
        MiscPet,
        [Description("Misc Grimoire")]
        MiscGrimoire,
        [Description("Jewelry Necklace")]
        JewelryNecklace,
        [Description("Jewelry Ring")]
        JewelryRing
    }

    /// <summary>
    /// Head 0 through SecondaryWeapon 12 are thirteen slots, and Count is 13. PrimaryWeapon2 14,
    /// SecondaryWeapon2 15, None 16, PrimaryProp 17 and SecondaryProp 18 lie beyond Count, so an
    /// array sized by Count excludes them. TotalEnumCount is 19, the total number of members before
    /// it. default(EquipmentSlot) is Head, not None.
    /// </summary>
    public enum EquipmentSlot {
        Head,
        Neck,
        Armor,
        [Description("Right Ring")]
        RightRing,
        [Description("Left Ring")]
        LeftRing,
        Hands,
        Cape,
        Feet,
        Waist,
        [Description("Grimoire Or Trinket")]
        GrimoireOrTrinket,
        Pet,
        [Description("Primary Weapon")]
        PrimaryWeapon,
        [Description("Secondary Weapon")]
        SecondaryWeapon,
        Count,
        [Description("Primary Weapon2")]
        PrimaryWeapon2,
        [Description("Secondary Weapon2")]
        SecondaryWeapon2,
        None,
        [Description("Primary Prop")]
        PrimaryProp,
        [Description("Secondary Prop")]
        SecondaryProp,
        [Description("Total Enum Count")]
        TotalEnumCount
    }

    /// <summary>
    /// None 0, Minor 1, Major 2 and Critical 3 rise in declared order, so value &gt;= Major holds
    /// for Major and Critical.
    /// </summary>
    public enum FatigueLevel {
        None,
        Minor,
        Major,
        Critical
    }

    /// <summary>
    /// None is 0, so an unset field reads as no firearm type. Arbalest is 4.
    /// </summary>
    public enum FirearmType {
        None,
        Pistol,
        Rifle,
        Crossbow,
        Arbalest
    }

    /// <summary>
    /// Unusable is 0, so an unset field marks the item as Unusable rather than Food.
    /// </summary>
    public enum FoodRestType {
        Unusable,
        Food,
        [Description("Prepared Meal")]
        PreparedMeal
    }

    /// <summary>
    /// StoryTime is 4, numbered after PathOfTheDamned at 3, so the numbers do not rank difficulty:
    /// a comparison such as difficulty &gt;= Hard is also true for StoryTime. Easy is 0 and the
    /// default.
    /// </summary>
    public enum GameDifficulty {
        Easy,
        Normal,
        Hard,
        PathOfTheDamned,
        StoryTime
    }
}
