/*
 * Provides yes/no checks for the game's conditional scripting, each tagged with ConditionalScript
 * and ScriptParam attributes that give its editor label, category and default arguments. Most read
 * state from a static source, such as minigame results, components looked up by object guid, the
 * progression-table character ProgressionTableThis, or the quest manager, and return a bool.
 * Numeric comparisons are passed to CompareInt or CompareFloat. Range checks build a
 * CreaturesInRangeParams query and attach a predicate that receives only a Faction, so any other
 * input it needs is written into a static field just before GameUtilities runs the query; those
 * fields must be set first.
 */
using Game.AI;
using Game.GameData;
using Game.Minigames;
using Onyx;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Game
{
    public static partial class Conditionals
    {
        /// <summary>
        /// Reads the opponent's slot of ContestantRolls, using the Contestant enum's integer value
        /// as the array index, and compares that roll's ResultType with the requested result.
        /// </summary>
        [ConditionalScript("Dozens Game Opponent Result Is", "Conditionals\\Minigame")]
        [ScriptParam0Attribute("Result", "Result to check for.", Minigames.Dozens.Result.TALKERS)]
        public static bool DozensGameOpponentResultIs(Minigames.Dozens.Result result)
        {
            return Minigames.Dozens.ContestantRolls[(int)Contestant.OPPONENT].ResultType == result;
        }

        [ConditionalScript("Dozens Game Is Player Winning", "Conditionals\\Minigame")]
        public static bool DozensGamePlayerWinning()
        {
            return Minigames.Dozens.WinnerIs(Game.Minigames.Contestant.PLAYER);
        }

        [ConditionalScript("Dozens Game Is Opponent Winning", "Conditionals\\Minigame")]
        public static bool DozensGameOpponentWinning()
        {
            return Minigames.Dozens.WinnerIs(Game.Minigames.Contestant.OPPONENT);
        }

        [ConditionalScript("Dozens Game Is Tied", "Conditionals\\Minigame")]
        public static bool DozensGameIsTied()
        {
            return Minigames.Dozens.IsTied();
        }

        [ConditionalScript("Orlan Game Is Player Winning", "Conditionals\\Minigame")]
        public static bool OrlanGamePlayerWinning()
        {
            return Minigames.OrlansHead.WinnerIs(Game.Minigames.Contestant.PLAYER);
        }

        [ConditionalScript("Orlan Game Player Result Is", "Conditionals\\Minigame")]
        [ScriptParam0("Result", "The result to check against.", Minigames.OrlansHead.Result.MISS)]
        public static bool OrlanGamePlayerResultIs(Minigames.OrlansHead.Result result)
        {
            // ContestantResults holds one result per contestant, indexed by the Contestant enum's
            // integer value; the opponent check below reads the other slot of the same array.
            return Minigames.OrlansHead.ContestantResults[(int)Contestant.PLAYER] == result;
        }

        [ConditionalScript("Orlan Game Is Opponent Winning", "Conditionals\\Minigame")]
        public static bool OrlanGameOpponentWinning()
        {
            return Minigames.OrlansHead.WinnerIs(Game.Minigames.Contestant.OPPONENT);
        }

        [ConditionalScript("Orlan Game Opponent Result Is", "Conditionals\\Minigame")]
        [ScriptParam0("Result", "The result to check against.", Minigames.OrlansHead.Result.MISS)]
        public static bool OrlanGameOpponentResultIs(Minigames.OrlansHead.Result result)
        {
            return Minigames.OrlansHead.ContestantResults[(int)Contestant.OPPONENT] == result;
        }

        [ConditionalScript("Orlan Game Is Tied", "Conditionals\\Minigame")]
        public static bool OrlanGameIsTied()
        {
            return Minigames.OrlansHead.IsTied();
        }

        [ConditionalScript("Orlan Game Round Count Is", "Conditionals\\Minigame")]
        [ScriptParam0("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam1("Value", "Value to check against.", 3)]
        public static bool OrlanGameRoundCountIs(Operator op, int value)
        {
            // RoundCount is the first operand and the script value the second; with the defaults
            // GreaterThanOrEqualTo and 3, a game on its third round compares 3 with 3.
            return CompareInt(Minigames.OrlansHead.RoundCount, value, op);
        }

        [ConditionalScript("Is OCL In A State", "Conditionals\\OCL")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("State to test", "State", OCLState.Closed)]
        public static bool IsOCLInState(Guid objectGuid, OCLState state)
        {
            // The component is used without a null check, so the guid must name an object carrying
            // an OCL component; the same holds for the three OCL checks below.
            OCL ocl = objectGuid.GetComponentByGuid<OCL>();
            return ocl.CurrentState == state;
        }

        [ConditionalScript("Is OCL Sealed", "Conditionals\\OCL")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsOCLSealed(Guid objectGuid)
        {
            OCL ocl = objectGuid.GetComponentByGuid<OCL>();
            return ocl.Sealed;
        }

        [ConditionalScript("Is OCL Owned", "Conditionals\\OCL")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsOwned(Guid objectGuid)
        {
            OCL ocl = objectGuid.GetComponentByGuid<OCL>();
            return ocl.IsOwned;
        }

        [ConditionalScript("Is OCL Forbidden to Friendly", "Conditionals\\OCL")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsForbidden(Guid objectGuid)
        {
            OCL ocl = objectGuid.GetComponentByGuid<OCL>();
            return ocl.ForbiddenToFriendly;
        }

        [ConditionalScript("(OVS) Is Damage Keyword", "Conditionals\\OVS")]
        [ScriptParam0("Object", "Object to test.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Keyword", "The keyword type to check", "", "09e6580a-15ce-451c-9abc-210d2dcfddb4", Scripts.BrowserType.GameData)]
        public static bool IsDamageKeyword(Guid objectGuid, Guid keywordGuid)
        {
            // The keyword guid is resolved to its KeywordGameData first, and the OVS component
            // decides the match in CheckDamageKeyword.
            KeywordGameData keyword = keywordGuid.GetGameDataByGuid<KeywordGameData>();
            OVS ovs = objectGuid.GetComponentByGuid<OVS>();
            return ovs.CheckDamageKeyword(keyword);
        }

        [ConditionalScript("(OVS) Is Damage Type", "Conditionals\\OVS")]
        [ScriptParam0("Object", "Object to test.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Damage Type", "The damage type to check.", DamageType.None)]
        public static bool IsDamageType(Guid objectGuid, DamageType damageType)
        {
            OVS ovs = objectGuid.GetComponentByGuid<OVS>();
            return ovs.CheckDamageType(damageType);
        }

        [ConditionalScript("(OVS) Is State", "Conditionals\\OVS")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("State", "The state to check against", "", "1aed5ac4-a519-4081-b27c-4c97f1d18c30", Scripts.BrowserType.GameData)]
        public static bool IsOVSState(Guid objectGuid, Guid stateName)
        {
            OVS ovs = objectGuid.GetComponentByGuid<OVS>();
            // The state guid is looked up as VisualStateNameGameData and compared with == against
            // the component's current state name.
            return ovs.CurrentStateName == stateName.GetGameDataByGuid<VisualStateNameGameData>();
        }

        [ConditionalScript("Is Friendly", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Target", "Target to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsFriendly(Guid objectGuid)
        {
            // Friendliness is tested in both directions, starting from the special This character:
            // it must have a Faction that does not regard the target's object as hostile.
            Faction factionComp = SpecialCharacterInstanceID.ThisGuid.TryGetComponentByGuid<Faction>();
            // If the This character has no Faction component, the result is false whatever the
            // target is.
            if (factionComp != null && !factionComp.IsHostile(InstanceID.GetObjectByID(objectGuid)))
            {
                Faction otherFaction = objectGuid.TryGetComponentByGuid<Faction>();
                // A target with no Faction counts as friendly once the first test passes; a target
                // that has one must also not be hostile toward the This character. Example: This
                // is not hostile to the target, but the target is hostile to This, so the result
                // is false.
                if (otherFaction == null || !otherFaction.IsHostile(InstanceID.GetObjectByID(SpecialCharacterInstanceID.ThisGuid)))
                {
                    return true;
                }
            }
            return false;
        }

        [ConditionalScript("Is Dominated", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Target", "Target to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsDominated(Guid objectGuid)
        {
            Faction factionComp = objectGuid.TryGetComponentByGuid<Faction>();
            // Objects without a Faction count as not dominated rather than failing.
            return factionComp != null && factionComp.IsDominated;
        }

        [ConditionalScript("Is Summoned", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Target", "Target to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsSummoned(Guid objectGuid)
        {
            SummonedCharacter summonedChar = objectGuid.TryGetComponentByGuid<SummonedCharacter>();
            // Only the Summoned summon type qualifies; an animal companion, which also carries
            // SummonedCharacter, returns false here.
            return summonedChar != null && summonedChar.SummonType == AISummonType.Summoned;
        }

        [ConditionalScript("Is Caster\'s Animal Companion", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Target", "Target to check.", "1a26e100-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsCastersAnimalCompanion(Guid objectGuid)
        {
            SummonedCharacter summonedChar = objectGuid.TryGetComponentByGuid<SummonedCharacter>();
            // Besides the summon type, the summoner must be the same GameObject as the This
            // character, so another character's companion returns false.
            return summonedChar != null && summonedChar.SummonType == AISummonType.AnimalCompanion && summonedChar.Summoner == InstanceID.GetObjectByID(SpecialCharacterInstanceID.ThisGuid);
        }

        [ConditionalScript("(TODO) Is Enemies in Attack Range Count", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam2("Count", "The number to compare against.", 1)]
        [ScriptDisplayString("IsEnemyInAttackRangeCountGetString")]
        public static bool IsEnemyInAttackRangeCount(Guid objectGuid, Operator op, int value)
        {
            float range = 0;
            AttackBase attack = null;
            if (attack != null)
            {
                range = attack.TotalAttackDistance;
            }
            if (range == 0)
            {
                return false;
            }

            // The object's Faction decides which creatures count as hostile, and the number found
            // within range is compared with the script value through CompareInt.
            Faction factionComp = objectGuid.GetComponentByGuid<Faction>();
            int count = GameUtilities.CountCreaturesInRange(
                CreaturesInRangeParams.HostilesInRange(factionComp, range));

            return CompareInt(count, value, op);
        }

        public static string IsEnemyInAttackRangeCountDisplayString(Guid objectGuid, Operator op, int value)
        {
            // The GUI text serves as a format string with the count value inserted.
            string text = GuiStringTable.GetText(1356);
            return StringUtility.Format(text, value);
        }

        [ConditionalScript("(TODO) Is Ally in Friendly Radius Count", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam2("Count", "The number to compare against.", 1)]
        public static bool IsAllyInFriendlyRadiusCount(Guid objectGuid, Operator op, int value)
        {
            float range = 0;
            AuraAbility aura = null;
            if (aura != null)
            {
                range = aura.AdjustedAuraRadius;
            }
            if (range == 0)
            {
                return false;
            }

            Faction factionComp = objectGuid.GetComponentByGuid<Faction>();
            int count = GameUtilities.CountCreaturesInRange(
                CreaturesInRangeParams.FriendliesInRange(factionComp, range));

            return CompareInt(count, value, op);
        }

        [ConditionalScript("Is Target Owner", "Conditionals\\PlayerTargeting")]
        [ScriptDisplayString("IsTargetOwnerGetString")]
        public static bool IsTargetOwner()
        {
            // Both special guids are resolved to GameObjects; if either is missing the check
            // fails, so two missing objects never count as the same.
            Guid targetGuid = SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.SpecialCharacterInstance.Target);
            Guid ownerGuid = SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.SpecialCharacterInstance.Owner);
            GameObject target = InstanceID.GetObjectByID(targetGuid);
            GameObject owner = InstanceID.GetObjectByID(ownerGuid);
            if (target == null || owner == null)
            {
                return false;
            }
            else
            {
                // Equality here is between the resolved scene objects, not between the two guids.
                return target == owner;
            }
        }

        public static string IsTargetOwnerGetString()
        {
            return GuiStringTable.GetText(1358);
        }

        /// <summary>
        /// Predicate for the same-target radius check: it compares a creature's current AI target
        /// with s_hasTargetTarget, which must be set beforehand; creatures without an AIController
        /// never match.
        /// </summary>
        private static bool HasTarget(Faction faction)
        {
            AIController controller = faction.AIController;
            if (controller != null && controller.CurrentTarget == s_hasTargetTarget)
            {
                return true;
            }
            return false;
        }

        [ConditionalScript("(TODO) Is Ally in Friendly Radius With Same Target", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptDisplayString("IsAllyInFriendlyRadiusWithSameTargetGetString")]
        public static bool IsAllyInFriendlyRadiusWithSameTarget(Guid objectGuid)
        {
            float range = 0;
            AuraAbility aura = null;
            if (aura != null)
            {
                range = aura.AdjustedAuraRadius;
            }

            AIController controller = objectGuid.GetComponentByGuid<AIController>();
            if (range > 0 && controller != null)
            {
                // Stored before the query because a predicate receives only a Faction and reads
                // the shared target from this field; the query itself is built from the
                // controller's GameObject rather than from a Faction.
                s_hasTargetTarget = controller.CurrentTarget;
                CreaturesInRangeParams param = CreaturesInRangeParams.FriendliesInRange(controller.gameObject, range);
                param.Predicate = s_hasTargetPredicate;
                return GameUtilities.HasCreatureInRange(param);
            }
            else
            {
                return false;
            }
        }

        public static string IsAllyInFriendlyRadiusWithSameTargetGetString(Guid objectGuid)
        {
            return GuiStringTable.GetText(1361);
        }

        [ConditionalScript("(Progression Table) Is Player", "Conditionals\\Progression Table")]
        public static bool ProgressionTableIsPlayer()
        {
            // Every progression-table check starts with this null test, so with no character
            // loaded they all return false.
            return ProgressionTableThis != null && ProgressionTableThis.IsPlayerCharacter;
        }

        [ConditionalScript("(Progression Table) Is Class", "Conditionals\\Progression Table")]
        [ScriptParam0("Class", "The class to check.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableIsClass(Guid val)
        {
            // The class's entry is read from AllClassLevelData by indexer and HasClass on that
            // entry decides; the indexer is reached only when ProgressionTableThis is set.
            return ProgressionTableThis != null && ProgressionTableThis.AllClassLevelData[val.GetGameDataByGuid<CharacterClassGameData>()].HasClass();
        }

        [ConditionalScript("(Progression Table) Is Race", "Conditionals\\Progression Table")]
        [ScriptParam0("Race", "The race to check.", "", "00fef633-262a-46a3-91bd-b4a0d0b84bc3", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableIsRace(Guid val)
        {
            return ProgressionTableThis != null && val.GetGameDataByGuid<RaceGameData>() == ProgressionTableThis.Race;
        }

        [ConditionalScript("(Progression Table) Is Subrace", "Conditionals\\Progression Table")]
        [ScriptParam0("Subrace", "The subrace to check.", Subrace.None)]
        public static bool ProgressionTableIsSubrace(Subrace val)
        {
            // Compares against the Type of the character's Subrace, so the script parameter is the
            // Subrace enum rather than a game-data guid.
            return ProgressionTableThis != null && val == ProgressionTableThis.Subrace.Type;
        }

        [ConditionalScript("(Progression Table) Is Background", "Conditionals\\Progression Table")]
        [ScriptParam0("Background", "The background to check.", "", "ee60e785-dd39-48ee-a8b1-a63c6a6be146", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableIsBackground(Guid val)
        {
            return ProgressionTableThis != null && val.GetGameDataByGuid<BackgroundGameData>() == ProgressionTableThis.Background;
        }

        [ConditionalScript("(Progression Table) Is Subclass", "Conditionals\\Progression Table")]
        [ScriptParam0("Subclass", "The subclass to check.", "", "d69bc336-5696-4b7d-8f09-02df82cf9164", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableIsSubclass(Guid subclassId)
        {
            if (ProgressionTableThis != null)
            {
                // Scans every class the character has data for; entries without a subclass are
                // skipped, and the first subclass whose ID equals the guid ends the scan with
                // true. With two classes and the match on the second, the first is simply passed
                // over.
                foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> p in ProgressionTableThis.AllClassLevelData)
                {
                    if (p.Value.CharacterSubClass != null)
                    {
                        if (p.Value.CharacterSubClass.ID == subclassId)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        [ConditionalScript("(Progression Table) Has Ability", "Conditionals\\Progression Table")]
        [ScriptParam0("Ability", "The ability to check for.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableHasAbility(Guid abilityId)
        {
            // Any stops at the first unlockable whose ID matches; an empty KnownUnlockables gives
            // false.
            return ProgressionTableThis != null && ProgressionTableThis.KnownUnlockables.Any(obj => obj.ID == abilityId);
        }

        [ConditionalScript("(Progression Table) Is Attribute Score", "Conditionals\\Progression Table")]
        [ScriptParam0("Attribute", "The atrribute to check against.", AttributeType.Resolve)]
        [ScriptParam1("Operator", "The operator to use in the check.", Operator.GreaterThan)]
        [ScriptParam2("Value", "The value to check against.", 0)]
        public static bool ProgressionTableIsAttribute(AttributeType attr, Operator op, int target)
        {
            // BaseAttributes is indexed by the AttributeType's integer value; the base score is
            // the first operand of CompareInt and the script value the second.
            return ProgressionTableThis != null && CompareInt(ProgressionTableThis.BaseAttributes[(int)attr], target, op);
        }

        [ConditionalScript("(Progression Table) Is Culture", "Conditionals\\Progression Table")]
        [ScriptParam0("Culture", "The culture to check.", "", "f825c334-8f97-44a2-bb5e-da1178af67c1", Scripts.BrowserType.GameData)]
        public static bool ProgressionTableIsCulture(Guid val)
        {
            return ProgressionTableThis != null && val.GetGameDataByGuid<CultureGameData>() == ProgressionTableThis.Culture;
        }

        [ConditionalScript("(Progression Table) Is Party Member", "Conditionals\\Progression Table")]
        public static bool ProgressionTableIsPartyMember()
        {
            return ProgressionTableThis != null && ProgressionTableThis.IsPartyMember;
        }

        [ConditionalScript("(Progression Table) Is Random Index", "Conditionals\\Progression Table")]
        [ScriptParam0("Index", "The number index to check for.", "")]
        [ScriptParam1("Count", "The total number of possible indices.", "")]
        public static bool ProgressionTableIsRandomIndex(int index, int count)
        {
            if (ProgressionTableThis != null)
            {
                // The seed is built only from the player's SessionID hash plus the character's
                // stats ID hash times 13, so the draw below depends on the session and the
                // character rather than on when the check runs.
                OEIRandom.Seed(GameState.PlayerCharacter.SessionID.GetHashCode() + ProgressionTableThis.CharacterStatsData.ID.GetHashCode() * 13);
                try
                {
                    // count must be positive, because a zero makes % throw DivideByZeroException.
                    // Example: a draw of 17 with count 4 gives 1, so only index 1 passes; an index
                    // outside 0 to count-1 never matches.
                    int val = OEIRandom.NonNegativeInt() % count;

                    return index == val;
                }
                finally
                {
                    // The finally pairs PopSeed with the Seed call above, so it runs even when the
                    // modulo throws.
                    OEIRandom.PopSeed();
                }
            }

            return false;
        }

        [ConditionalScript("Is Quest On Node", "Conditionals\\Quests")]
        [ScriptParam0("Quest Name", "Name of the quest.", "", Scripts.BrowserType.Quest)]
        [ScriptParam1("Quest Node ID", "Quest node ID.", 0)]
        public static bool IsQuestOnNode(Guid questID, int nodeID)
        {
            // The quest checks forward the guid and ID to the quest manager; these first four use
            // QuestManagerInstance, and the later ones use
            // SingletonBehavior<QuestManager>.Instance.
            return QuestManagerInstance.IsQuestStateActive(questID, nodeID);
        }

        [ConditionalScript("Is Quest Event Triggered", "Conditionals\\Quests")]
        [ScriptParam0("Quest Name", "Name of the quest.", "", Scripts.BrowserType.Quest)]
        [ScriptParam1("Quest Event ID", "Quest event ID.", "")]
        [QuestEvent()]
        public static bool IsQuestEventTriggered(Guid questID, int questEventID)
        {
            return QuestManagerInstance.IsEventTriggered(questID, questEventID);
        }

        [ConditionalScript("Is Quest Addendum Triggered", "Conditionals\\Quests")]
        [ScriptParam0("Quest Name", "Name of the quest.", "", Scripts.BrowserType.Quest)]
        [ScriptParam1("Addendum ID", "Addendum ID to test.", 0)]
        public static bool IsQuestAddendumTriggered(Guid questID, int addendumtID)
        {
            return QuestManagerInstance.IsAddendumTriggered(questID, addendumtID);
        }

        [ConditionalScript("Is Quest End State Triggered", "Conditionals\\Quests")]
        [ScriptParam0("Quest Name", "Name of the quest.", "", Scripts.BrowserType.Quest)]
        [ScriptParam1("End State ID", "End State ID to test.", 0)]
        public static bool IsQuestEndStateTriggered(Guid questID, int endStateID)
        {
            return QuestManagerInstance.IsEndStateTriggered(questID, endStateID);
        }

        [ConditionalScript("Is Quest Failed", "Conditionals\\Quests")]
        [ScriptParam0("Quest Name", "Name of the quest.", "", Scripts.BrowserType.Quest)]
        public static bool IsQuestFailed(Guid questID)
        {
            return QuestManagerInstance.IsQuestFailed(questID);
        }

        [ConditionalScript("Has Quest Started", "Conditionals\\Quests")]
        [ScriptParam0("Quest", "The quest to start.", "", Scripts.BrowserType.Quest)]
        public static bool HasQuestStarted(Guid questID)
        {
            return SingletonBehavior<QuestManager>.Instance.HasQuestStarted(questID);
        }

        [ConditionalScript("Is Quest Completed", "Conditionals\\Quests")]
        [ScriptParam0("Quest", "The quest to check.", "", Scripts.BrowserType.Quest)]
        public static bool IsQuestCompleted(Guid questID)
        {
            return SingletonBehavior<QuestManager>.Instance.IsQuestCompleted(questID);
        }

        [ConditionalScript("Is Quest Active", "Conditionals\\Quests")]
        [ScriptParam0("Quest", "The quest to check.", "", Scripts.BrowserType.Quest)]
        public static bool IsQuestActive(Guid questID)
        {
            return SingletonBehavior<QuestManager>.Instance.IsQuestActive(questID);
        }

        [ConditionalScript("Is Quest Overdue", "Conditionals\\Quests")]
        [ScriptParam0("Quest", "The quest to check.", "", Scripts.BrowserType.Quest)]
        public static bool IsQuestOverdue(Guid questID)
        {
            // Unlike the checks above, a missing QuestManager instance yields false here instead
            // of being dereferenced.
            return SingletonBehavior<QuestManager>.Instance != null && SingletonBehavior<QuestManager>.Instance.IsQuestOverdue(questID);
        }

        [ConditionalScript("Is Any Quest Overdue", "Conditionals\\Quests")]
        public static bool IsAnyQuestOverdue()
        {
            return SingletonBehavior<QuestManager>.Instance != null && SingletonBehavior<QuestManager>.Instance.IsAnyQuestOverdue();
        }

        [ConditionalScript("Is Casting Enemy In Range", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Range", "The range to check.", 10)]
        [ScriptParam2("Operator", "Operator to use.", Operator.GreaterThan)]
        [ScriptParam3("Time Remaining", "The cast time remaining.", 1f)]
        public static bool IsCastingEnemyInRange(Guid objectGuid, int range, Operator op, float timeRemaining)
        {
            // A range of zero ends the check before any static field or query is touched.
            if (range == 0)
            {
                return false;
            }

            // The predicate receives only a Faction, so the operator and time it compares with are
            // stored in these statics before the query runs; they keep the last call's values
            // afterwards.
            s_hasCastingDurationAtLeastOperator = op;
            s_hasCastingDurationAtLeastTime = timeRemaining;
            Faction factionComp = objectGuid.GetComponentByGuid<Faction>();
            CreaturesInRangeParams param = CreaturesInRangeParams.HostilesInRange(factionComp, range);
            param.IncludeUntargetable = false;
            param.Predicate = s_hasCastingDurationAtLeastPredicate;
            return GameUtilities.HasCreatureInRange(param);
        }

        /// <summary>
        /// Walks a creature's AI controller to its current behavior and that behavior's current
        /// state; only an AttackIntroState counts, and its remaining time is compared using the
        /// operator and time that IsCastingEnemyInRange stored.
        /// </summary>
        private static bool HasCastingDurationAtLeast(Faction faction)
        {
            AIController controller = faction.AIController;
            // Unity's bool conversion treats a missing or destroyed controller as false.
            if (controller)
            {
                AIBehavior behavior = controller.BehaviorStack.CurrentBehavior;
                if (behavior != null)
                {
                    AIState state = behavior.CurrentState;

                    if (state != null)
                    {
                        AttackIntroState attackIntroState = state as AttackIntroState;
                        if (attackIntroState != null)
                        {
                            // Remaining time is the first operand; with the defaults GreaterThan
                            // and 1, an intro with 1.5 left compares 1.5 against 1. A creature in
                            // any other state falls through to false.
                            return CompareFloat(attackIntroState.GetRemainingTime(), s_hasCastingDurationAtLeastTime, s_hasCastingDurationAtLeastOperator);
                        }
                    }
                }
            }
            return false;
        }

        [ConditionalScript("Is Ally Casting Ability", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "Ability to test.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        [ScriptParam2("Range", "The range to check.", 10)]
        public static bool IsAllyCastingAbilityInRange(Guid objectGuid, Guid abilityGuid, float range)
        {
            // The ability is resolved to game data and stored statically for the predicate, which
            // receives only a Faction.
            s_isAllyCastingAbilityAbility = abilityGuid.GetGameDataByGuid<GenericAbilityGameData>();

            Faction factionComp = objectGuid.GetComponentByGuid<Faction>();
            CreaturesInRangeParams param = CreaturesInRangeParams.FriendliesInRange(factionComp, range);
            param.IncludeUntargetable = false;
            param.Predicate = s_isAllyCastingAbilityPredicate;
            return GameUtilities.HasCreatureInRange(param);
        }

        /// <summary>
        /// A friendly matches in either of two ways: its current AI state is a CastIntroState whose
        /// ability is an instance of the stored ability, or its behavior's AIParams are
        /// ActionParams whose current action is a CastAction with such an ability.
        /// </summary>
        private static bool IsAllyCastingAbility(Faction faction)
        {
            AIBehavior behavior = faction.AIController.BehaviorStack.CurrentBehavior;
            if (behavior == null)
            {
                return false;
            }

            CastIntroState castIntroState = behavior.CurrentState as CastIntroState;
            if (castIntroState != null && castIntroState.Ability != null)
            {
                if (GameDataUtility.IsInstanceOf(castIntroState.Ability, s_isAllyCastingAbilityAbility))
                {
                    return true;
                }
            }

            // Reached only when the state test has not matched; behaviors whose params are not
            // ActionParams end here with false.
            ActionParams actionParams = behavior.AIParams as ActionParams;
            if (actionParams == null)
            {
                return false;
            }

            CastAction castAction = actionParams.CurrentAction as CastAction;
            if (castAction != null && castAction.Ability != null)
            {
                if (GameDataUtility.IsInstanceOf(castAction.Ability, s_isAllyCastingAbilityAbility))
                {
                    return true;
                }
            }

            return false;
        }

        [ConditionalScript("Is Target", "Conditionals\\PlayerTargeting")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsTarget(Guid otherGuid)
        {
            // Resolves the special Target and the given object to GameObjects; if either is
            // missing the result is false, otherwise the two must be the same object.
            Guid targetGuid = SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.SpecialCharacterInstance.Target);
            GameObject target = InstanceID.GetObjectByID(targetGuid);
            GameObject other = InstanceID.GetObjectByID(otherGuid);
            if (target == null || other == null)
            {
                return false;
            }
            else
            {
                return target == other;
            }
        }
    }
}
