/*
 * Defines plain enumerations of game data values, from stronghold audio events and subraces
 * through targeting, tutorials, UI audio, weapons, weather, wind and window events; none has
 * methods, fields or shared state. The using directive supplies System.ComponentModel's
 * DescriptionAttribute, which many members carry as a spaced, human-readable label, while members
 * without it have no label attached. No member sets an explicit value, so each enum numbers its
 * members from zero in declaration order, and the first member is the default of every enum here.
 * Four enums end in a Count member whose value equals the number of members before it, so it can
 * serve as a size or loop bound.
 */
using System.ComponentModel;

namespace Game.GameData
{
    /// <summary>
    /// Seventeen event kinds numbered 0 to 16, with no None member, so the default value is
    /// AcceptItem and RescueVisitor is 16.
    /// </summary>
    public enum StrongholdAudioEventType
    {
        [Description("Accept Item")]
        AcceptItem,
        [Description("Accept Money")]
        AcceptMoney,
        [Description("Auto Resolve Attack")]
        AutoResolveAttack,
        [Description("Buy Item")]
        BuyItem,
        [Description("Destroy Upgrade")]
        DestroyUpgrade,
        [Description("Dismiss Hireling")]
        DismissHireling,
        [Description("Engage Adventure")]
        EngageAdventure,
        [Description("Escort Visitor")]
        EscortVisitor,
        [Description("Hire Hireling")]
        HireHireling,
        [Description("Manual Resolve Attack")]
        ManualResolveAttack,
        [Description("Notify Construction Finished")]
        NotifyConstructionFinished,
        [Description("Notify Negative")]
        NotifyNegative,
        [Description("Notify Positive")]
        NotifyPositive,
        [Description("Pay Off Visitor")]
        PayOffVisitor,
        [Description("Purchase Upgrade")]
        PurchaseUpgrade,
        [Description("Ransom Visitor")]
        RansomVisitor,
        [Description("Rescue Visitor")]
        RescueVisitor,
    }

    /// <summary>
    /// None is 0 and has no label; the 22 subraces take the values 1 to 22 in the order listed.
    /// </summary>
    public enum Subrace
    {
        None,
        /// <summary>
        /// Each label keeps the identifier's underscore and inserts a space after it, so
        /// Meadow_Human reads "Meadow_ Human" rather than "Meadow Human"; anything matching on the
        /// label text has to use that exact form.
        /// </summary>
        [Description("Meadow_ Human")]
        Meadow_Human,
        [Description("Ocean_ Human")]
        Ocean_Human,
        [Description("Savannah_ Human")]
        Savannah_Human,
        [Description("Wood_ Elf")]
        Wood_Elf,
        [Description("Snow_ Elf")]
        Snow_Elf,
        [Description("Mountain_ Dwarf")]
        Mountain_Dwarf,
        [Description("Boreal_ Dwarf")]
        Boreal_Dwarf,
        [Description("Death_ Godlike")]
        Death_Godlike,
        [Description("Fire_ Godlike")]
        Fire_Godlike,
        [Description("Nature_ Godlike")]
        Nature_Godlike,
        [Description("Moon_ Godlike")]
        Moon_Godlike,
        [Description("Hearth_ Orlan")]
        Hearth_Orlan,
        [Description("Wild_ Orlan")]
        Wild_Orlan,
        [Description("Coastal_ Aumaua")]
        Coastal_Aumaua,
        [Description("Island_ Aumaua")]
        Island_Aumaua,
        [Description("Avian_ Godlike")]
        Avian_Godlike,
        [Description("Advanced_ Construct")]
        Advanced_Construct,
        [Description("Marine_ Godlike")]
        Marine_Godlike,
        /// <summary>
        /// Meadow_Savannah_Human is a member in its own right with value 19; the enum has no Flags
        /// attribute and its values are sequential, so OR-ing Meadow_Human (1) and Savannah_Human
        /// (3) gives 3, not this member.
        /// </summary>
        [Description("Meadow_ Savannah_ Human")]
        Meadow_Savannah_Human,
        [Description("Storm_ Human")]
        Storm_Human,
        [Description("Drunk_ Orlan")]
        Drunk_Orlan,
        [Description("Endings_ Godlike")]
        Endings_Godlike,
        /// <summary>
        /// Count is 23 because it also counts None, so an array sized by Count and indexed by a
        /// Subrace value has one slot for None and one for each subrace; each member added before
        /// Count raises it by one.
        /// </summary>
        Count,
    }

    /// <summary>
    /// JoinParty is 0, so a SummonTeam that is never assigned reads as JoinParty.
    /// </summary>
    public enum SummonTeam
    {
        [Description("Join Party")]
        JoinParty,
        [Description("Join Team")]
        JoinTeam,
        [Description("Prefab Team")]
        PrefabTeam,
        [Description("Override Team")]
        OverrideTeam,
    }

    /// <summary>
    /// None is 0 and is the default; Cast is 3.
    /// </summary>
    public enum TacticalActionType
    {
        None,
        Standard,
        Free,
        Cast,
    }

    /// <summary>
    /// Disabled is 0, so an unset TacticalMode field reads as Disabled and only an explicit
    /// assignment gives RoundBased (1).
    /// </summary>
    public enum TacticalMode
    {
        Disabled,
        [Description("Round Based")]
        RoundBased,
    }

    /// <summary>
    /// Undefined is 0 and is what an unset category reads as; MixedOrUtility is 4.
    /// </summary>
    public enum TalentCategory
    {
        Undefined,
        Class,
        Offense,
        Defense,
        [Description("Mixed Or Utility")]
        MixedOrUtility,
    }

    /// <summary>
    /// None is 0; Object and Location are 1 and 2.
    /// </summary>
    public enum TargetStyle
    {
        None,
        Object,
        Location,
    }

    /// <summary>
    /// Nine members numbered 0 to 8 with no Flags attribute, so each value is one choice, and
    /// compound cases such as AllyNotSelfOrHostile (5) are separate members rather than OR-ed
    /// combinations of others.
    /// </summary>
    public enum TargetType
    {
        None,
        All,
        Hostile,
        Ally,
        [Description("Ally Not Self")]
        AllyNotSelf,
        [Description("Ally Not Self Or Hostile")]
        AllyNotSelfOrHostile,
        Self,
        [Description("Not Self")]
        NotSelf,
        Friendly,
    }

    /// <summary>
    /// None is 0 and the default; Wildlife is 3.
    /// </summary>
    public enum TeamType
    {
        None,
        Townie,
        Guard,
        Wildlife,
    }

    /// <summary>
    /// Freezing to Boiling take the values 0 to 6 and match WeatherSettingsTemperatureType name for
    /// name and value for value, so a numeric cast between the two keeps the name for those seven;
    /// Custom (7) has no counterpart there.
    /// </summary>
    public enum TemperatureType
    {
        Freezing,
        [Description("Very Cold")]
        VeryCold,
        Cold,
        Neutral,
        Warm,
        Hot,
        Boiling,
        Custom,
    }

    /// <summary>
    /// Seventy-two stats numbered 0 to 71, every one with a label; since values are positional,
    /// inserting or reordering a member shifts every later value, and any stored or compared number
    /// would then map to a different stat.
    /// </summary>
    public enum TrackedAchievementStat
    {
        [Description("Completed Game")]
        CompletedGame,
        [Description("Num Base Game Primary Companions Gained")]
        NumBaseGamePrimaryCompanionsGained,
        [Description("Num Adventures Created")]
        NumAdventuresCreated,
        [Description("Num Party Member Knockouts")]
        NumPartyMemberKnockouts,
        [Description("Expert Mode On")]
        ExpertModeOn,
        [Description("Trial Of Iron On")]
        TrialOfIronOn,
        [Description("Path Of The Damned On")]
        PathOfTheDamnedOn,
        [Description("Num Unique Enchantments Created")]
        NumUniqueEnchantmentsCreated,
        [Description("Num Unique Food Items Created")]
        NumUniqueFoodItemsCreated,
        [Description("Num Unique Scrolls Created")]
        NumUniqueScrollsCreated,
        [Description("Num Unique Potions Created")]
        NumUniquePotionsCreated,
        [Description("Num Trap Items Used")]
        NumTrapItemsUsed,
        [Description("Num Rests Used")]
        NumRestsUsed,
        [Description("Num Enemies Killed")]
        NumEnemiesKilled,
        [Description("Num Base Game Dragons Killed")]
        NumBaseGameDragonsKilled,
        [Description("Num Unique Base Game Maps Visited")]
        NumUniqueBaseGameMapsVisited,
        [Description("Num Dispositions At Level")]
        NumDispositionsAtLevel,
        [Description("Num Soulbound Weapons Fully Unlocked")]
        NumSoulboundWeaponsFullyUnlocked,
        [Description("Port Maje Ship Repair")]
        PortMajeShipRepair,
        [Description("Eothas Hasongo Connection")]
        EothasHasongoConnection,
        [Description("Eothas Magrans Teeth Confront")]
        EothasMagransTeethConfront,
        [Description("Eothas Ukaizo Confront")]
        EothasUkaizoConfront,
        [Description("Faction Huana Quest Complete")]
        FactionHuanaQuestComplete,
        [Description("Faction Principi Quest Complete")]
        FactionPrincipiQuestComplete,
        [Description("Faction VTCQuest Complete")]
        FactionVTCQuestComplete,
        [Description("Faction RDCQuest Complete")]
        FactionRDCQuestComplete,
        [Description("Reached Neketaka")]
        ReachedNeketaka,
        [Description("Blow The Man Down Complete")]
        BlowTheManDownComplete,
        [Description("Berkanas Folly Complete")]
        BerkanasFollyComplete,
        [Description("The Merry Dead Complete")]
        TheMerryDeadComplete,
        [Description("Nemnok The Devourer Complete")]
        NemnokTheDevourerComplete,
        [Description("Num Base Game Major Ports Sailed To")]
        NumBaseGameMajorPortsSailedTo,
        [Description("Max Negative Companion Reputation Gained")]
        MaxNegativeCompanionReputationGained,
        [Description("Max Positive Companion Reputation Gained")]
        MaxPositiveCompanionReputationGained,
        [Description("Num Base Game Islands Named")]
        NumBaseGameIslandsNamed,
        [Description("Num Base Game Ship Upgrades")]
        NumBaseGameShipUpgrades,
        [Description("Num Base Game Ships Acquired")]
        NumBaseGameShipsAcquired,
        [Description("Num Bombs Created")]
        NumBombsCreated,
        [Description("Max Level Reached")]
        MaxLevelReached,
        [Description("Max Captain Rank Achieved")]
        MaxCaptainRankAchieved,
        [Description("Num Base Game Sidekicks Gained")]
        NumBaseGameSidekicksGained,
        [Description("Num Bounties Complete")]
        NumBountiesComplete,
        [Description("Assigned Crew To All Slots Of AShip")]
        AssignedCrewToAllSlotsOfAShip,
        [Description("Built Each Type Of Upgrade On AShip")]
        BuiltEachTypeOfUpgradeOnAShip,
        [Description("Fully Enchanted Item")]
        FullyEnchantedItem,
        [Description("Infamous Captain Achieved")]
        InfamousCaptainAchieved,
        [Description("LAX2 Defeat Dracolich")]
        LAX2DefeatDracolich,
        [Description("LAX2 Enter The Beyond")]
        LAX2EnterTheBeyond,
        [Description("LAX2 Defeat Neriscyrlas")]
        LAX2DefeatNeriscyrlas,
        [Description("LAX2 Give Rymrgand Your Soul")]
        LAX2GiveRymrgandYourSoul,
        [Description("LAX2 Become Frozen Guardian")]
        LAX2BecomeFrozenGuardian,
        [Description("LAX2 Escape White Void")]
        LAX2EscapeWhiteVoid,
        [Description("LAX2 Defeat Beast Of Winter")]
        LAX2DefeatBeastOfWinter,
        [Description("LAX2 Num Fate Decided")]
        LAX2NumFateDecided,
        [Description("LAX2 Obtain Eye Of Rymrgand")]
        LAX2ObtainEyeOfRymrgand,
        [Description("LAX2 Num Trinkets Acquired")]
        LAX2NumTrinketsAcquired,
        [Description("LAX2 Num Frozen Bodies Destroyed")]
        LAX2NumFrozenBodiesDestroyed,
        [Description("LAX2 Num Unique Items Restored")]
        LAX2NumUniqueItemsRestored,
        [Description("LAX2 Drink Brew Master Brew")]
        LAX2DrinkBrewMasterBrew,
        [Description("LAX1 Become Champion")]
        LAX1BecomeChampion,
        [Description("LAX1 Become Contender")]
        LAX1BecomeContender,
        [Description("LAX1 Num Collected Artifacts")]
        LAX1NumCollectedArtifacts,
        [Description("LAX1 Kill Beast Of Omen")]
        LAX1KillBeastOfOmen,
        [Description("LAX01 Repair Flow Of Souls")]
        LAX01RepairFlowOfSouls,
        [Description("LAX01 Seeker Slayer Survivor")]
        LAX01SeekerSlayerSurvivor,
        [Description("LAX3 Archives Complete")]
        LAX3ArchivesComplete,
        [Description("LAX3 Collections Complete")]
        LAX3CollectionsComplete,
        [Description("LAX3 Confront Oracle")]
        LAX3ConfrontOracle,
        [Description("LAX3 Num Pet Created")]
        LAX3NumPetCreated,
        [Description("LAX3 Num Weyc Heldrs Collected")]
        LAX3NumWeycHeldrsCollected,
        [Description("LAX3 Num Cages Opened")]
        LAX3NumCagesOpened,
        [Description("LAX3 Secrets Discovered")]
        LAX3SecretsDiscovered,
        /// <summary>
        /// Count is 72, one past the last stat, so it is the length for an array holding one entry
        /// per stat.
        /// </summary>
        Count,
    }

    /// <summary>
    /// None is 0 and UI is 6, so Count is 7 and includes the None slot.
    /// </summary>
    public enum TutorialCategoryEnum
    {
        None,
        Basic,
        Combat,
        [Description("Game Systems")]
        GameSystems,
        [Description("Ship Management")]
        ShipManagement,
        [Description("Ship Combat")]
        ShipCombat,
        UI,
        Count,
    }

    /// <summary>
    /// None is 0 and the 39 labelled events take 1 to 39, ending at ShipToShipCombat; there is no
    /// Count member here.
    /// </summary>
    public enum TutorialEventType
    {
        None,
        [Description("Item Collected")]
        ItemCollected,
        [Description("Entered Map")]
        EnteredMap,
        [Description("UI Window Open")]
        UIWindowOpen,
        [Description("UI Window Close")]
        UIWindowClose,
        [Description("Combat Start")]
        CombatStart,
        [Description("Disposition Gain")]
        DispositionGain,
        [Description("Reputation Gain")]
        ReputationGain,
        [Description("Level Up Available")]
        LevelUpAvailable,
        [Description("Level Up Complete")]
        LevelUpComplete,
        [Description("Conversation Stat Check")]
        ConversationStatCheck,
        [Description("Party Member Engaged")]
        PartyMemberEngaged,
        [Description("Party Member Low Health")]
        PartyMemberLowHealth,
        [Description("Party Member Detection Begin")]
        PartyMemberDetectionBegin,
        [Description("Party Member Stealth")]
        PartyMemberStealth,
        [Description("Party Member Death")]
        PartyMemberDeath,
        [Description("Party Member Injury")]
        PartyMemberInjury,
        [Description("Party Member Max Injuries")]
        PartyMemberMaxInjuries,
        [Description("Party Member Rest Bonus")]
        PartyMemberRestBonus,
        [Description("Party Member Interrupted")]
        PartyMemberInterrupted,
        [Description("Party Member Has Empower")]
        PartyMemberHasEmpower,
        [Description("Party Member Has Phrases")]
        PartyMemberHasPhrases,
        [Description("Party Member Has Affliction")]
        PartyMemberHasAffliction,
        [Description("Sidekick Join")]
        SidekickJoin,
        [Description("Companion Join")]
        CompanionJoin,
        [Description("Companion Reputation Gain")]
        CompanionReputationGain,
        [Description("Companion Wants To Talk")]
        CompanionWantsToTalk,
        [Description("Trap Discovered")]
        TrapDiscovered,
        [Description("Hidden Object Discovered")]
        HiddenObjectDiscovered,
        [Description("Low Rations")]
        LowRations,
        [Description("No Rations")]
        NoRations,
        [Description("Low Morale")]
        LowMorale,
        [Description("Sailor Tale")]
        SailorTale,
        [Description("Crew Member Gained Trait")]
        CrewMemberGainedTrait,
        [Description("Crew Member Severe Injury")]
        CrewMemberSevereInjury,
        [Description("World Map Embark")]
        WorldMapEmbark,
        [Description("Reputation UI")]
        ReputationUI,
        [Description("Enchanting UI")]
        EnchantingUI,
        [Description("Bestiary XP Gain")]
        BestiaryXPGain,
        [Description("Ship To Ship Combat")]
        ShipToShipCombat,
    }

    /// <summary>
    /// None is not first, so the default value is ActionBarHotkeyUsed (0), and an unassigned field
    /// of this type reads as that event rather than None.
    /// </summary>
    public enum UIAudioEventType
    {
        [Description("Action Bar Hotkey Used")]
        ActionBarHotkeyUsed,
        [Description("Action Interrupted")]
        ActionInterrupted,
        [Description("Achievement Notification Hidden")]
        AchievementNotificationHidden,
        [Description("Achievement Unlocked")]
        AchievementUnlocked,
        [Description("Add Chant")]
        AddChant,
        [Description("Add Spell Grimoire")]
        AddSpellGrimoire,
        [Description("Bind Soul")]
        BindSoul,
        [Description("Change Journal Tab")]
        ChangeJournalTab,
        /// <summary>
        /// These three labels add parentheses and a hyphen that the identifiers drop, so the label
        /// cannot be rebuilt from the member name by inserting spaces.
        /// </summary>
        [Description("Character Select (Character Sheet)")]
        CharacterSelectCharacterSheet,
        [Description("Character Select (In-Game)")]
        CharacterSelectInGame,
        [Description("Character Select (Inventory Manager)")]
        CharacterSelectInventoryManager,
        [Description("Conversation Response")]
        ConversationResponse,
        /// <summary>
        /// Error (12) has no label, like None, Rest and Trade further down.
        /// </summary>
        Error,
        [Description("Final Select")]
        FinalSelect,
        [Description("Level Up")]
        LevelUp,
        [Description("Level Up Click")]
        LevelUpClick,
        [Description("Manager Dismiss Character")]
        ManagerDismissCharacter,
        [Description("Manager Recruit Character")]
        ManagerRecruitCharacter,
        /// <summary>
        /// None sits at value 18 in the declaration order, not at 0.
        /// </summary>
        None,
        [Description("Party Death")]
        PartyDeath,
        [Description("Receive Gold")]
        ReceiveGold,
        [Description("Remove Chant")]
        RemoveChant,
        [Description("Remove Gold")]
        RemoveGold,
        Rest,
        [Description("Take All")]
        TakeAll,
        Trade,
        [Description("Tutorial Hidden")]
        TutorialHidden,
        [Description("Tutorial Shown")]
        TutorialShown,
        [Description("Unable To Close Window")]
        UnableToCloseWindow,
        [Description("Unbind Soul")]
        UnbindSoul,
        /// <summary>
        /// WaitStart, WaitLoop and WaitEnd take the consecutive values 30, 31 and 32.
        /// </summary>
        [Description("Wait Start")]
        WaitStart,
        [Description("Wait Loop")]
        WaitLoop,
        [Description("Wait End")]
        WaitEnd,
        /// <summary>
        /// ConversationSkillCheckSucceed is 33; the members from here to EyeBlink (43) are placed
        /// at the end, so they take new values without shifting any earlier one.
        /// </summary>
        [Description("Conversation Skill Check Succeed")]
        ConversationSkillCheckSucceed,
        [Description("Dropdown Menu Click")]
        DropdownMenuClick,
        [Description("Trade Buy")]
        TradeBuy,
        [Description("Trade Sell")]
        TradeSell,
        [Description("Crew Member Injury Healed")]
        CrewMemberInjuryHealed,
        [Description("Tutorial Notification Shown")]
        TutorialNotificationShown,
        [Description("Tutorial Notification Hidden")]
        TutorialNotificationHidden,
        [Description("Sacrifice Artifact Pool Of Memories")]
        SacrificeArtifactPoolOfMemories,
        [Description("Sacrifice Pet")]
        SacrificePet,
        [Description("Create Pet")]
        CreatePet,
        [Description("Eye Blink")]
        EyeBlink,
    }

    /// <summary>
    /// OnStart is 0 and the default; OnAnimEvent is 1.
    /// </summary>
    public enum VisualStateEffectEvent
    {
        [Description("On Start")]
        OnStart,
        [Description("On Anim Event")]
        OnAnimEvent,
    }

    /// <summary>
    /// None, Held, Sheathed and All take the values 0 to 3 in that order.
    /// </summary>
    public enum WeaponHideType
    {
        None,
        Held,
        Sheathed,
        All,
    }

    /// <summary>
    /// UsePrimary is 0, so it is the default preference; PrefersRangedIfWeaponLoaded is 3.
    /// </summary>
    public enum WeaponPreferenceType
    {
        [Description("Use Primary")]
        UsePrimary,
        [Description("Prefers Melee")]
        PrefersMelee,
        [Description("Prefers Ranged")]
        PrefersRanged,
        [Description("Prefers Ranged If Weapon Loaded")]
        PrefersRangedIfWeaponLoaded,
    }

    /// <summary>
    /// None is 0 and Swap is 1, so One to Four are the values 2 to 5: weapon set n is stored as n +
    /// 1, and set Three is 4.
    /// </summary>
    public enum WeaponSetSwitchType
    {
        None,
        /// <summary>
        /// The labels spell out the action, so Swap reads "Swap Weapon Sets" and One reads "Switch
        /// To Weapon Set One" even though the identifiers are single words.
        /// </summary>
        [Description("Swap Weapon Sets")]
        Swap,
        [Description("Switch To Weapon Set One")]
        One,
        [Description("Switch To Weapon Set Two")]
        Two,
        [Description("Switch To Weapon Set Three")]
        Three,
        [Description("Switch To Weapon Set Four")]
        Four,
    }

    /// <summary>
    /// Six categories numbered 0 to 5, with no None member, so the default is Adventurer and Count
    /// is 6.
    /// </summary>
    public enum WeaponSpecializationCatagory
    {
        Adventurer,
        Knight,
        Noble,
        Peasant,
        Ruffian,
        Soldier,
        Count
    }

    /// <summary>
    /// None is 0 and Unarmed is 32, with the 31 weapon and shield kinds taking 1 to 31 in the order
    /// listed; inserting a kind shifts the value of every member after it.
    /// </summary>
    public enum WeaponType
    {
        None,
        Arbalest,
        Arquebus,
        [Description("Battle Axe")]
        BattleAxe,
        Blunderbuss,
        Club,
        Crossbow,
        Dagger,
        Estoc,
        Flail,
        [Description("Great Sword")]
        GreatSword,
        Hatchet,
        [Description("Hunting Bow")]
        HuntingBow,
        Mace,
        [Description("Morning Star")]
        MorningStar,
        Pike,
        Pistol,
        Pollaxe,
        Quarterstaff,
        Rapier,
        Rod,
        Sabre,
        Stiletto,
        Sceptre,
        /// <summary>
        /// The three shield sizes take the consecutive values 24, 25 and 26.
        /// </summary>
        [Description("Small Shield")]
        SmallShield,
        [Description("Medium Shield")]
        MediumShield,
        [Description("Large Shield")]
        LargeShield,
        Spear,
        Sword,
        Wand,
        [Description("War Bow")]
        WarBow,
        [Description("War Hammer")]
        WarHammer,
        Unarmed,
    }

    /// <summary>
    /// Inactive to Heavy take the values 0 to 3, the same names and values as the first four
    /// members of WeatherStrengthType.
    /// </summary>
    public enum WeatherSettingsStrengthType
    {
        Inactive,
        Light,
        Moderate,
        Heavy,
    }

    /// <summary>
    /// The same seven members and values as the first seven of TemperatureType, without Custom, so
    /// Boiling (6) is the highest value.
    /// </summary>
    public enum WeatherSettingsTemperatureType
    {
        Freezing,
        [Description("Very Cold")]
        VeryCold,
        Cold,
        Neutral,
        Warm,
        Hot,
        Boiling,
    }

    /// <summary>
    /// Matches WeatherSettingsStrengthType for 0 to 3 and adds Custom as 4, which has no
    /// counterpart there.
    /// </summary>
    public enum WeatherStrengthType
    {
        Inactive,
        Light,
        Moderate,
        Heavy,
        Custom,
    }

    /// <summary>
    /// Custom is 0, so an unset wind direction reads as Custom rather than Random.
    /// </summary>
    public enum WindDirectionType
    {
        Custom,
        Random,
    }

    /// <summary>
    /// Open is 0 and the default; Close is 1.
    /// </summary>
    public enum WindowEventType
    {
        Open,
        Close,
    }
}
