/*
 * Holds a progression table: its ability unlocks, plus default AI settings read from
 * BaseProgressionTableComponent. It answers which of those unlocks a character may receive.
 * GetAbilities() merges the table's own unlocks with those of every append table aimed at it, and
 * caches the result. The filtered overloads then test each entry against ownership (recorded in
 * CoreData), unlock style, category and requirement flags, and append survivors to a caller
 * buffer. The static helpers apply an unlock to a character or undo it, dispatching on whether the
 * unlockable is a generic ability or a phrase.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class BaseProgressionTableGameData : GameDataObject
    {
        public const string DataTypeID = "fe3a5b96-e1d1-42e4-ab7b-4e0c739f1fa4";
        public const string BundleName = "progressiontables";

        public BaseProgressionTableGameData() { }

        public static BaseProgressionTableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new BaseProgressionTableGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        private static BaseProgressionTableGameData s_empty = null;

        public BaseProgressionTableComponent BaseProgressionTableComponent { get; private set; }

        public UnlockableAbility[] AbilityUnlocks { get { return BaseProgressionTableComponent.AbilityUnlocks; } }

        public AIDecisionTreeCollectionItem[] DefaultDecisionTrees { get { return BaseProgressionTableComponent.DefaultDecisionTrees; } }
        public AIDecisionTreeSelectionType DecisionTreeSelectionType { get { return BaseProgressionTableComponent.DecisionTreeSelectionType; } }
        public CustomAIDefinitionGameData DefaultCustomAI { get { return BaseProgressionTableComponent.DefaultCustomAI; } }
        public Guid DefaultCustomAIID { get { return BaseProgressionTableComponent.DefaultCustomAIID; } }
        public CustomAIDefinitionGameData DefaultCustomAI2 { get { return BaseProgressionTableComponent.DefaultCustomAI2; } }
        public Guid DefaultCustomAI2ID { get { return BaseProgressionTableComponent.DefaultCustomAI2ID; } }


        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            // A missing component is replaced by BaseProgressionTableComponent.Empty.
            // AbilityUnlocks and the AI properties therefore never dereference null after linking.
            BaseProgressionTableComponent = GetComponent(typeof(BaseProgressionTableComponent)) as BaseProgressionTableComponent;
            if (BaseProgressionTableComponent == null)
                BaseProgressionTableComponent = Game.GameData.BaseProgressionTableComponent.Empty;
        }

        /// <summary>
        /// Per-table cache of the merged unlock list, built on the first GetAbilities() call and
        /// then reused.
        /// </summary>
        private ReadOnlyCollection<UnlockableAbility> m_abilityUnlocks = null;

        /// <summary>
        /// Static, so the scan for append tables happens once and is shared by every table
        /// instance.
        /// </summary>
        private static ReadOnlyCollection<BaseProgressionTableAppendGameData> s_appendTables = null;

        /// <summary>
        /// Three pairs of opposing bits: ownership, unlock style and requirement state. Within a
        /// pair, setting one bit keeps only that side, and setting both keeps either side.
        /// </summary>
        [Flags]
        public enum AbilityFilterFlag
        {
            None = 0,

            UnownedAbilities    = (1 << 0),
            OwnedAbilities      = (1 << 1),

            AutoGrantAbilities  = (1 << 2),
            UnlockedAbilities   = (1 << 3),

            RequirementsNotMet  = (1 << 4),
            RequirementsMet     = (1 << 5),
        }
        
        /// <summary>
        /// Unowned | AutoGrant | RequirementsMet, i.e. 1 | 4 | 32 = 37. This selects abilities the
        /// character lacks, that are granted automatically, and whose requirements are satisfied.
        /// </summary>
        public static AbilityFilterFlag DefaultAutoGrantFilterFlags
            = AbilityFilterFlag.UnownedAbilities
            | AbilityFilterFlag.AutoGrantAbilities
            | AbilityFilterFlag.RequirementsMet;

        /// <summary>
        /// Unowned | Unlocked | RequirementsMet = 1 | 8 | 32 = 41. This is the same as the
        /// auto-grant set but for abilities with the Unlock style.
        /// </summary>
        public static AbilityFilterFlag DefaultUnlockFilterFlags
            = AbilityFilterFlag.UnownedAbilities
            | AbilityFilterFlag.UnlockedAbilities
            | AbilityFilterFlag.RequirementsMet;

        /// <summary>
        /// All six bits (63). This lets every unlock through the flag checks, so only the category
        /// mask limits the result.
        /// </summary>
        public static AbilityFilterFlag AllFilterFlags
            = AbilityFilterFlag.UnownedAbilities
            | AbilityFilterFlag.OwnedAbilities
            | AbilityFilterFlag.AutoGrantAbilities
            | AbilityFilterFlag.UnlockedAbilities
            | AbilityFilterFlag.RequirementsNotMet
            | AbilityFilterFlag.RequirementsMet;

        public static ProgressionCategoryFlag AllCustomFlags
            = ProgressionCategoryFlag.Custom1
            | ProgressionCategoryFlag.Custom2
            | ProgressionCategoryFlag.Custom3
            | ProgressionCategoryFlag.Custom4
            | ProgressionCategoryFlag.Custom5;

        public static ProgressionCategoryFlag CustomOrGeneralFlags
            = ProgressionCategoryFlag.General
            | AllCustomFlags;

        /// <summary>
        /// Subclass, General and the five custom categories. It leaves out Racial and Proficiency,
        /// which AllCategoryFlags does include.
        /// </summary>
        public static ProgressionCategoryFlag UnlockableFlags
            = ProgressionCategoryFlag.Subclass
            | CustomOrGeneralFlags;

        public static ProgressionCategoryFlag AllCategoryFlags
            = ProgressionCategoryFlag.General
            | ProgressionCategoryFlag.Racial
            | ProgressionCategoryFlag.Proficiency
            | AllCustomFlags
            | ProgressionCategoryFlag.Subclass;

        /// <summary>
        /// True only when every bit of value is present. A value of None is therefore always
        /// reported as present.
        /// </summary>
        private static bool HasFilterFlag(AbilityFilterFlag flags, AbilityFilterFlag value)
        {
            return (flags & value) == value;
        }

        /// <summary>
        /// Rejects flag sets in which a pair has neither bit, since every ability falls on one side
        /// of each pair. For example, Owned | AutoGrant (2 | 4) fails the requirements pair, so the
        /// caller returns without touching its buffer.
        /// </summary>
        private bool AreValidFilterFlags(AbilityFilterFlag filterFlags)
        {
            if(!HasFilterFlag(filterFlags, AbilityFilterFlag.OwnedAbilities) && !HasFilterFlag(filterFlags, AbilityFilterFlag.UnownedAbilities))
            {
                Debug.Log("LevelProgressionTemplate: GetAbilities passed in filter flags that will never return abilities. Must include OwndedAbilities or UnownedAbilities.");
                return false;
            }

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.AutoGrantAbilities) && !HasFilterFlag(filterFlags, AbilityFilterFlag.UnlockedAbilities))
            {
                Debug.Log("LevelProgressionTemplate: GetAbilities passed in filter flags that will never return abilities. Must include AutoGrantAbilities or UnlockedAbilities.");
                return false;
            }

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.RequirementsMet) && !HasFilterFlag(filterFlags, AbilityFilterFlag.RequirementsNotMet))
            {
                Debug.Log("LevelProgressionTemplate: GetAbilities passed in filter flags that will never return abilities. Must include RequirementsMet or RequirementsNotMet.");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Ownership is judged from coreData.KnownUnlockables through CoreDataHasAbility, not from
        /// the live character. An unlock is dropped when its side of a pair is absent from
        /// filterFlags, or when categoryFlags does not accept its Category.
        /// </summary>
        private bool PassesAbilityFilterCheck(UnlockableAbility unlockableAbility, ProgressionCategoryFlag categoryFlags, CharacterStats.CoreData coreData, AbilityFilterFlag filterFlags)
        {
            bool coreDataHasAbility = CoreDataHasAbility(unlockableAbility.AddAbility, coreData);

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.OwnedAbilities))
                if (coreDataHasAbility)
                    return false;

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.UnownedAbilities))
                if (!coreDataHasAbility)
                    return false;

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.AutoGrantAbilities))
                if (unlockableAbility.UnlockStyle == ProgressionUnlockStyle.AutoGrant)
                    return false;

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.UnlockedAbilities))
                if (unlockableAbility.UnlockStyle == ProgressionUnlockStyle.Unlock)
                    return false;

            if (!categoryFlags.Has(unlockableAbility.Category))
                return false;

            return true;
        }

        /// <summary>
        /// With DefaultAutoGrantFilterFlags, an ability whose requirements are not met is dropped,
        /// because RequirementsNotMet is absent.
        /// </summary>
        private bool PassesRequirementsFilterCheck(bool requirementsMet, AbilityFilterFlag filterFlags)
        {
            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.RequirementsMet))
                if (requirementsMet)
                    return false;

            if (!HasFilterFlag(filterFlags, AbilityFilterFlag.RequirementsNotMet))
                if (!requirementsMet)
                    return false;

            return true;
        }

        /// <summary>
        /// Builds the merged list on first call. The table's own AbilityUnlocks come first, then
        /// the unlocks of each append table whose BaseTable is this instance, in the order the
        /// resource manager listed them. A table with 3 unlocks and two append tables adding 2 and
        /// 1 yields 6 entries. The list is returned read-only.
        /// </summary>
        public IList<UnlockableAbility> GetAbilities()
        {
            if (s_appendTables == null)
            {
                List<BaseProgressionTableAppendGameData> appendTables = new List<BaseProgressionTableAppendGameData>();
                ResourceManager.GetGameDataObjects<BaseProgressionTableAppendGameData>(appendTables);
                s_appendTables = new ReadOnlyCollection<BaseProgressionTableAppendGameData>(appendTables);
            }

            if (m_abilityUnlocks == null)
            {
                List<UnlockableAbility> unlocks = new List<UnlockableAbility>();
                unlocks.AddRange(AbilityUnlocks);
                for (int i = 0; i < s_appendTables.Count; i++)
                {
                    if (s_appendTables[i].BaseTable == this)
                        unlocks.AddRange(s_appendTables[i].AbilityUnlocks);
                }
                m_abilityUnlocks = new ReadOnlyCollection<UnlockableAbility>(unlocks);
            }

            return m_abilityUnlocks;
        }

        /// <summary>
        /// Uses the CoreData returned by stats.GetCopyOfCoreData for all ownership and requirement
        /// checks.
        /// </summary>
        public void GetAbilities(List<UnlockableAbility> buffer, CharacterStats stats, ProgressionCategoryFlag categoryFlags, AbilityFilterFlag filterFlags)
        {
            GetAbilities(buffer, stats.GetCopyOfCoreData(), categoryFlags, filterFlags);
        }

        /// <summary>
        /// Appends matches to buffer without clearing it. RequirementsMet is evaluated only for
        /// entries that already passed the ownership, style and category checks. Invalid filter
        /// flags leave buffer unchanged.
        /// </summary>
        public void GetAbilities(List<UnlockableAbility> buffer, CharacterStats.CoreData coreData, ProgressionCategoryFlag categoryFlags, AbilityFilterFlag filterFlags)
        {
            if (!AreValidFilterFlags(filterFlags))
            {
                return;
            }

            IList<UnlockableAbility> abilities = GetAbilities();
            for (int i = 0; i < abilities.Count; i++)
            {
                if (!PassesAbilityFilterCheck(abilities[i], categoryFlags, coreData, filterFlags))
                    continue;

                bool requirementsMet = abilities[i].RequirementsMet(coreData);
                if (!PassesRequirementsFilterCheck(requirementsMet, filterFlags))
                    continue;

                buffer.Add(abilities[i]);
            }
        }

        public bool HasAbility(IGameDataInstance testAbility)
        {
            return HasAbility(testAbility.GetGameData());
        }

        public bool HasAbility(GameDataObject testAbility)
        {
            return FindAbility(testAbility) != null;
        }

        /// <summary>
        /// Matches on the ID of each entry's AddAbility rather than on reference identity. The
        /// first hit in merged order wins, so the table's own unlocks take precedence over appended
        /// ones.
        /// </summary>
        public UnlockableAbility FindAbility(GameDataObject ability)
        {
            IList<UnlockableAbility> abilities = GetAbilities();
            for (int i = 0; i < abilities.Count; i++)
            {
                if (ability.ID == abilities[i].AddAbility.ID)
                    return abilities[i];
            }

            return null;
        }

        /// <summary>
        /// An unlock activated on the animal companion goes to an AnimalCompanionManager on the
        /// character, which is added if absent. If that component lookup is falsy, the unlock goes
        /// to the character's own AbilityList, with a log entry. Every other unlock goes to the
        /// character's AbilityList.
        /// </summary>
        public static IAbilityOwner GetCharacterToAddAbilityTo(UnlockableAbility unlockable, CharacterStats characterStats)
        {
            if(unlockable.ActivationObject == ProgressionActivationObject.AnimalCompanion)
            {
                AnimalCompanionManager animalCompanionManager = characterStats.gameObject.GetOrAddComponent<AnimalCompanionManager>();
                if (!animalCompanionManager)
                {
                    Debug.Log("Add Ability Error: " + IDisplayNameUtilities.GetName(characterStats) + " does not have an manager for animal companions for ability '" + IDisplayNameUtilities.GetName(unlockable)+ "'. Adding to self instead.");
                    return characterStats.AbilityList;
                }

                return animalCompanionManager;
            }

            return characterStats.AbilityList;
        }

        /// <summary>
        /// Applies an unlock: AddAbility is granted at the character's current level and
        /// RemoveAbility is taken away. Either half is skipped when null or empty.
        /// </summary>
        public static void AddAbilityToCharacter(UnlockableAbility unlockable, CharacterStats characterStats, AbilitySource source = AbilitySource.Progression)
        {
            IAbilityOwner owner = GetCharacterToAddAbilityTo(unlockable, characterStats);
            if (!characterStats)
                return;

            if (!DataObject.IsNullOrEmpty(unlockable.AddAbility))
                AddAbilityToCharacter(unlockable.AddAbility, owner, IHasCharacterClassesUtility.GetCharacterLevel(characterStats), source);

            if (!DataObject.IsNullOrEmpty(unlockable.RemoveAbility))
                RemoveAbilityFromCharacter(unlockable.RemoveAbility, owner);
        }

        /// <summary>
        /// Reverses AddAbilityToCharacter: the unlock's AddAbility is removed, and its
        /// RemoveAbility is granted back at the current level.
        /// </summary>
        public static void RemoveAbilityFromCharacter(UnlockableAbility unlockable, CharacterStats characterStats, AbilitySource source = AbilitySource.Progression)
        {
            IAbilityOwner owner = GetCharacterToAddAbilityTo(unlockable, characterStats);
            if (!characterStats)
                return;

            if (!DataObject.IsNullOrEmpty(unlockable.AddAbility))
                RemoveAbilityFromCharacter(unlockable.AddAbility, owner);

            if (!DataObject.IsNullOrEmpty(unlockable.RemoveAbility))
                AddAbilityToCharacter(unlockable.RemoveAbility, owner, IHasCharacterClassesUtility.GetCharacterLevel(characterStats), source);
        }

        /// <summary>
        /// Dispatch is by runtime type, with GenericAbilityGameData tried before PhraseGameData. A
        /// generic ability returns false when the owner creates nothing. Otherwise it is stamped
        /// with characterLevel and, at level 1, also tracked as a level-1 ability. A phrase needs
        /// an existing ChanterTrait on the owner. Any other type is logged and reported as false.
        /// </summary>
        public static bool AddAbilityToCharacter(ProgressionUnlockableGameData ability, IAbilityOwner abilityOwner, int characterLevel, AbilitySource source = AbilitySource.Progression)
        {
            GenericAbilityGameData abilityAsGenericAbility      = ability as GenericAbilityGameData;
            PhraseGameData abilityAsPhrase                      = ability as PhraseGameData;

            if(!DataObject.IsNullOrEmpty(abilityAsGenericAbility))
            {
                GenericAbility createdAbility = abilityOwner.AddAbility(abilityAsGenericAbility, source);

                if (createdAbility != null)
                {
                    if(characterLevel == 1)
                        abilityOwner.TrackLevel1Ability(createdAbility);

                    createdAbility.m_characterLevelAdded = characterLevel;
                    return true;
                }

                return false;
            }
            else if(!DataObject.IsNullOrEmpty(abilityAsPhrase))
            {
                ChanterTrait chanterTrait = abilityOwner.FindAbilityByType<ChanterTrait>();
                if(chanterTrait != null)
                {
                    chanterTrait.AddKnownPhrase(abilityAsPhrase, characterLevel);
                    return true;
                }

                Debug.Log("Tried to add phrase '" + ability.DebugName + "' to character but he has no ChanterTrait.");
                return false;
            }
            else
            {
                Debug.Log("Progression Table: Added ability '" + ability.DebugName + "' is of unsupported type '" + ability.GetType() + "'.");
                return false;
            }
        }

        /// <summary>
        /// Uses the same type dispatch as adding. A phrase with no ChanterTrait present returns
        /// false, and unsupported types are logged.
        /// </summary>
        public static bool RemoveAbilityFromCharacter(ProgressionUnlockableGameData ability, IAbilityOwner abilityOwner)
        {
            GenericAbilityGameData abilityAsGenericAbility      = ability as GenericAbilityGameData;
            PhraseGameData abilityAsPhrase                      = ability as PhraseGameData;

            if (!DataObject.IsNullOrEmpty(abilityAsGenericAbility))
            {
                return abilityOwner.RemoveAbility(abilityAsGenericAbility);
            }
            else if (!DataObject.IsNullOrEmpty(abilityAsPhrase))
            {
                ChanterTrait chanterTrait = abilityOwner.FindAbilityByType<ChanterTrait>();
                if (chanterTrait == null)
                    return false;

                return chanterTrait.RemoveKnownPhrase(abilityAsPhrase);
            }
            else
            {
                Debug.Log("Progression Table: Removed ability '" + ability.DebugName + "' is of unsupported type '" + ability.GetType() + "'.");
                return false;
            }
        }

        /// <summary>
        /// Checks three kinds: generic abilities must be held permanently in the AbilityList,
        /// talents go through HasTalent, and phrases through the ChanterTrait. Anything else,
        /// including null or empty, yields false.
        /// </summary>
        public static bool CharacterHasAbility(ProgressionUnlockableGameData ability, CharacterStats characterStats)
        {
            GenericAbilityGameData abilityAsGenericAbility          = ability as GenericAbilityGameData;
            GenericTalentGameData abilityAsGenericTalent            = ability as GenericTalentGameData;
            PhraseGameData abilityAsPhrase                          = ability as PhraseGameData;

            if (!DataObject.IsNullOrEmpty(abilityAsGenericAbility))
            {
                return characterStats.AbilityList.HasAbilityPermanently(abilityAsGenericAbility);
            }
            else if (!DataObject.IsNullOrEmpty(abilityAsGenericTalent))
            {
                return characterStats.HasTalent(abilityAsGenericTalent);
            }
            else if (!DataObject.IsNullOrEmpty(abilityAsPhrase))
            {
                ChanterTrait chanterTrait = characterStats.AbilityList.FindAbilityByType<ChanterTrait>();
                if (chanterTrait == null)
                    return false;

                return chanterTrait.HasKnownPhrase(abilityAsPhrase);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Null or empty entries are ignored, and an entry already found by Contains is not added a
        /// second time.
        /// </summary>
        public static void AddAbilityToCoreData(ProgressionUnlockableGameData ability, CharacterStats.CoreData coreData)
        {
            if (!DataObject.IsNullOrEmpty(ability) && !coreData.KnownUnlockables.Contains(ability))
                coreData.KnownUnlockables.Add(ability);
        }

        /// <summary>
        /// Compares by ID, so a different instance carrying the same ID still counts as known. A
        /// null or empty ability is never known.
        /// </summary>
        public static bool CoreDataHasAbility(ProgressionUnlockableGameData ability, CharacterStats.CoreData coreData)
        {
            if (DataObject.IsNullOrEmpty(ability))
                return false;

            for (int i = 0; i < coreData.KnownUnlockables.Count; i++)
            {
                if (coreData.KnownUnlockables[i].ID == ability.ID)
                    return true;
            }

            return false;
        }
    }
}
