/*
 * Holds static yes/no predicates that script flowcharts and AI decision trees call by the display
 * name and category in each ConditionalScript attribute. The ScriptParam attributes describe each
 * argument and its default value. Most predicates resolve a component or the current AI parameters
 * from an object guid, return false when that lookup yields null or the wrong type, and otherwise
 * read one flag or compare one value. Numeric tests share the CompareInt, CompareFloat and
 * CompareDouble helpers, which are driven by a GameData.Operator. The decision-tree predicates
 * read per-tree cooldown arrays on the AIController and only work while
 * AIDecisionTreeData.s_CurrentDecisionTreeProcessing is set. The private helpers return fixed
 * defaults when a character has no CharacterStats.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Onyx;
using Game;
using Game.AI;
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.FlowCharts.AI;
using Game.UI;
using BrowserType = Game.Scripts.BrowserType;

namespace Game
{
    public static partial class Conditionals
    {
        #region AI

        /// <summary>
        /// Unlike the other AI checks, this throws instead of returning false when the current AI
        /// parameters are missing or are not ActionParams. Callers should use it only while an
        /// action state is running.
        /// </summary>
        [ConditionalScript("Is Current Tactical Action Type", @"Conditionals\AI")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("ActionType", "Action type to check for.", GameData.TacticalActionType.Free)]
        public static bool IsCurrentActionType(System.Guid objectGuid, GameData.TacticalActionType actionType)
        {
            AI.ActionParams actionParams = Scripts.GetCurrentAIParams(objectGuid) as AI.ActionParams;
            if(actionParams == null)
            {
                throw new InvalidOperationException("Could not find ActionParams for '" + objectGuid + "'.");
            }

            // With no current attack, only Free matches. A Free query is therefore true both when
            // the character is idle and when its attack's tactical type is Free.
            if(actionParams.CurrentAttack == null)
            {
                return actionType == GameData.TacticalActionType.Free;
            }

            return actionParams.CurrentAttack.GetTacticalActionType() == actionType;
        }
        
        /// <summary>
        /// True only when there is a controller, a townie schedule and a current waypoint, and that
        /// waypoint is neither reserved nor occupied. Every missing piece yields false.
        /// </summary>
        [ConditionalScript("Is Current Waypoint Valid", @"Conditionals\AI\TownieSchedule")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsCurrentWaypointValid(System.Guid objectGuid)
        {
            AIController obj = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (null != obj && null != obj.AITownieSchedule)
                return null != obj.AITownieSchedule.CurrentWaypoint && !obj.AITownieSchedule.CurrentWaypoint.IsReservedOrOccupied;
            return false;
        }

        /// <summary>
        /// Being on the waypoint is judged by the schedule's waypoint timer rather than by
        /// position. Any positive time counts, so a time of exactly 0 or less reads as not arrived.
        /// </summary>
        [ConditionalScript("Is On Current Waypoint", @"Conditionals\AI\TownieSchedule")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsOnCurrentWaypoint(System.Guid objectGuid)
        {
            AIController obj = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (null != obj && null != obj.AITownieSchedule)
                return obj.AITownieSchedule.CurrentWaypointTime > 0f;
            return false;
        }

        /// <summary>
        /// A character without a controller or a schedule reads as not complete, so a loop waiting
        /// on this never sees completion for such a character.
        /// </summary>
        [ConditionalScript("Is Townie Schedule Complete", @"Conditionals\AI\TownieSchedule")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsTownieScheduleComplete(System.Guid objectGuid)
        {
            AIController obj = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (null != obj && null != obj.AITownieSchedule)
                return obj.AITownieSchedule.IsComplete;
            return false;
        }

        /// <summary>
        /// Uses the distance in two dimensions from Onyx.Math.Distance2D, and the test is
        /// inclusive. With Radius 2, a distance of exactly 2 counts as arrived and 2.01 does not.
        /// </summary>
        [ConditionalScript("Is Within Arrival Radius", @"Conditionals\AI\Patrol")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsWithinArrivalRadius(System.Guid objectGuid)
        {
            var pp = Scripts.GetPatrolParams(objectGuid);
            // False both when there are no patrol parameters and when they carry no target
            // GameObject to measure against.
            if (pp == null || pp.GameObject == null)
            {
                return false;
            }

            var pf = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return Onyx.Math.Distance2D(pf.transform.position, pp.GameObject.transform.position) <= pp.Radius;
        }

        /// <summary>
        /// Missing patrol parameters read as no next waypoint. Otherwise the answer comes from the
        /// parameters themselves.
        /// </summary>
        [ConditionalScript("Has Next Waypoint", @"Conditionals\AI\Patrol")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool HasNextWaypoint(System.Guid objectGuid)
        {
            var pp = Scripts.GetPatrolParams(objectGuid);
            if(pp == null)
            {
                return false;
            }

            return pp.HasNextWaypoint();
        }

        /// <summary>
        /// Missing patrol parameters read as false, so without them a completed patrol is treated
        /// as not popping.
        /// </summary>
        [ConditionalScript("Should Patrol Pop When Complete", @"Conditionals\AI\Patrol")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool ShouldPatrolPopWhenComplete(System.Guid objectGuid)
        {
            var pp = Scripts.GetPatrolParams(objectGuid);
            if (pp == null)
            {
                return false;
            }

            return pp.ShouldPopWhenComplete;
        }

        /// <summary>
        /// Both the controller and InvestigateParams as the current AI parameters must be present.
        /// If either is absent, the investigation is treated as non-hostile.
        /// </summary>
        [ConditionalScript("Is Hostile Investigation", @"Conditionals\AI")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsHostileInvestigate(System.Guid objectGuid)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (aic == null)
            {
                return false;
            }

            var ip = Scripts.GetCurrentAIParams(objectGuid) as AI.InvestigateParams;
            if(ip == null)
            {
                return false;
            }
            
            return ip.IsHostile;
        }

        /// <summary>
        /// A teleport counts as available only while the action object exists and has not finished.
        /// A used-up teleport therefore stops matching.
        /// </summary>
        [ConditionalScript("Has Flee Teleport Ability", @"Conditionals\AI\FleeCombat")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool HasFleeTeleportAbility(System.Guid objectGuid)
        {
            var fp = Scripts.GetCurrentAIParams(objectGuid) as AI.FleeCombatParams;
            if(fp != null)
            {
                return null != fp.TeleportAction && !fp.TeleportAction.IsActionFinished;
            }

            return false;
        }

        /// <summary>
        /// False unless the current AI parameters are FleeCombatParams with SkipMovement set.
        /// </summary>
        [ConditionalScript("Should Skip Flee Movement", @"Conditionals\AI\FleeCombat")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool ShouldSkipFleeMovement(System.Guid objectGuid)
        {
            var fp = Scripts.GetCurrentAIParams(objectGuid) as AI.FleeCombatParams;
            return fp != null && fp.SkipMovement;
        }

        /// <summary>
        /// A missing Mover reads as not blocked. The value is whatever the Mover's Blocked flag
        /// holds at the moment of the call.
        /// </summary>
        [ConditionalScript("Is Mover Blocked", @"Conditionals\AI")]
        [ScriptParam0("Character", "Character to check for movement block (should only be called directly after a MoveState completes).", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsMoverBlocked(System.Guid objectGuid)
        {
            Mover moverComp = Scripts.TryGetComponentByGuid<Mover>(objectGuid);
            if (moverComp == null)
            {
                return false;
            }

            return moverComp.Blocked;
        }

        /// <summary>
        /// The ability data is looked up before the AI parameters are checked. The result is true
        /// only when the current action is a CastAction whose ability data compares equal (==) to
        /// that record. Any other action type gives false.
        /// </summary>
        [ConditionalScript("Is Casting Ability", @"Conditionals\AI")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "Ability to test.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", BrowserType.GameData)]
        public static bool IsCastingAbility(System.Guid objectGuid, System.Guid abilityGuid)
        {
            var gameData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
            var ap = Scripts.GetCurrentAIParams(objectGuid) as AI.ActionParams;
            if(ap == null)
            {
                return false;
            }

            var castAction = ap.CurrentAction as CastAction;
            if(castAction == null)
            {
                return false;
            }

            return castAction.Ability.GenericAbilityData == gameData;
        }

        /// <summary>
        /// The direction matters: this asks whether the target is in the object's own EngagedBy
        /// collection. Swapping the two guids asks the reverse question, whose answer can differ.
        /// </summary>
        [ConditionalScript("Is Engaged By", @"Conditionals\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Target", "Object to check if engaged by.", "1a26e100-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool IsEngagedBy(System.Guid objectGuid, System.Guid engagedGuid)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            AIController engagedAic = Scripts.TryGetComponentByGuid<AIController>(engagedGuid);
            if (aic == null || engagedAic == null)
                return false;

            return aic.EngagedBy.Contains(engagedAic);
        }

        /// <summary>
        /// Reads the controller's HasRealEnemyNearby flag. An object without an AIController gives
        /// false.
        /// </summary>
        [ConditionalScript("Has Real Enemy Nearby", @"Conditionals\AI")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool HasCharmedEnemyNearby(System.Guid objectGuid)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            return aic != null && aic.HasRealEnemyNearby;
        }

        /// <summary>
        /// Outside tactical combat this always passes, so targeting filters that use it do not
        /// restrict real-time play. The controller is passed to IsInTacticalCombat even when null,
        /// and inside tactical combat a missing controller also passes.
        /// </summary>
        [ConditionalScript("(Tactical) Available Action", @"Conditionals\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        public static bool AvailableAction(System.Guid objectGuid)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);

            if (!TacticalModeManager.IsInTacticalCombat(aic))
            {
                return true;
            }

            return aic == null || aic.AvailableAction;
        }

        /// <summary>
        /// The check passes outside tactical combat. Inside it, a missing controller counts as 0
        /// seconds of movement. With the default GreaterThan 0, an AvailableMovement of 0.5 passes
        /// and 0 fails.
        /// </summary>
        [ConditionalScript("(Tactical) Available Movement", @"Conditionals\Targeting Filter")]
        [ScriptParam0("Object", "Object to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "The comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Value", "The movement value (in seconds) to check against.", 0.0f)]
        public static bool AvailableMovement(System.Guid objectGuid, GameData.Operator op, float value)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (!TacticalModeManager.IsInTacticalCombat(aic))
            {
                return true;
            }

            float availableMovement = aic != null ? aic.AvailableMovement : 0f;
            return CompareFloat(availableMovement, value, op);
        }

        #endregion

        #region Batch + System
        /// <summary>
        /// The expression is evaluated by the current command-line program state, and any nonzero
        /// result is true. For example, 0 gives false, while 2.5 or -1 give true.
        /// </summary>
        [ConditionalScript("Batch If", @"Batch")]
        [ScriptParam0("Expression", "A conditional expression to evaluate.", "AlwaysTrue")]
        public static bool BatchIf(string expression)
        {
            double result = CommandLineRun.CurrentProgramState.EvaluateExpression(expression);
            return (result != 0);
        }

        /// <summary>
        /// Only checks that the name exists as a key in the local variables. The stored value is
        /// not examined, so a variable holding zero still counts as assigned.
        /// </summary>
        [ConditionalScript("Batch Variable Assigned", "Batch")]
        [ScriptParam0("Variable", "The name of the variable to check.", "")]
        public static bool BatchVarAssigned(string name)
        {
            return CommandLineRun.CurrentProgramState.LocalVariables.ContainsKey(name);
        }
        #endregion

        # region Chatter Test

        /// <summary>
        /// Reads the chatter variable stored for the PartyAllyDeath event. It matches only when
        /// that variable is a Guid equal to the given one, and any other type or null gives false.
        /// </summary>
        [ConditionalScript("(Chatter) Is Party Member Death", @"Conditionals\Chatter")]
        [ScriptParam0("Party Member 1", "The character to check", "", BrowserType.ObjectGuid)]
        public static bool ChatterIsPartyMemberDeath(System.Guid partyMemberGuid)
        {
            object chatterVar = SingletonBehavior<ChatterManager>.Instance.GetChatterVariable(ChatterEventType.PartyAllyDeath);
            if(chatterVar is System.Guid)
            {
                System.Guid chatterGuid = (System.Guid)chatterVar;
                return chatterGuid == partyMemberGuid;
            }

            return false;
        }

        /// <summary>
        /// Same test as the death check, but against the variable stored for PartyAllyKnockOut.
        /// </summary>
        [ConditionalScript("(Chatter) Is Party Knock Out", @"Conditionals\Chatter")]
        [ScriptParam0("Party Member 1", "The character to check", "", BrowserType.ObjectGuid)]
        public static bool ChatterIsPartyKnockOut(System.Guid partyMemberGuid)
        {
            object chatterVar = SingletonBehavior<ChatterManager>.Instance.GetChatterVariable(ChatterEventType.PartyAllyKnockOut);
            if (chatterVar is System.Guid)
            {
                System.Guid chatterGuid = (System.Guid)chatterVar;
                return chatterGuid == partyMemberGuid;
            }

            return false;
        }

        /// <summary>
        /// False when there is no player character. Otherwise the player character decides.
        /// </summary>
        [ConditionalScript("Should Play Selected Humor", @"Conditionals\Chatter")]
        public static bool ShouldPlaySelectedHumor()
        {
            return GameState.PlayerCharacter != null && GameState.PlayerCharacter.ShouldPlaySelectedHumor();
        }

        #endregion

        #region Commander Companion

        /// <summary>
        /// The GameObject converts to bool under Unity's rules, so a null or destroyed object gives
        /// false before the party status is queried.
        /// </summary>
        [ConditionalScript("Is Companion Active In Party", @"Conditionals\Companion")]
        [ScriptParam0("Companion", "Companion to check.", "", BrowserType.ObjectGuid)]
        public static bool IsCompanionActiveInParty(System.Guid objectGuid)
        {
            GameObject companionObj = InstanceID.GetObjectByID(objectGuid);
            return companionObj && PartyManager.IsActiveStatus(SingletonBehavior<PartyManager>.Instance.GetPartyMemberStatus(companionObj));
        }

        /// <summary>
        /// Delegates to the PartyManager, which decides what counts as present.
        /// </summary>
        [ConditionalScript("Is Companion Active In Party Or Present", @"Conditionals\Companion")]
        [ScriptParam0("Companion", "Companion to check.", "", BrowserType.ObjectGuid)]
        public static bool IsCompanionActiveInPartyOrPresent(System.Guid objectGuid)
        {
            return SingletonBehavior<PartyManager>.Instance.IsCompanionActiveInPartyOrPresent(objectGuid);
        }

        /// <summary>
        /// Returns true at the first non-null active primary member whose GameObject is not the
        /// player's. A list holding only the player, or an empty list, gives false.
        /// </summary>
        [ConditionalScript("Is Any Companion Active In Party", @"Conditionals\Companion")]
        public static bool IsAnyCompanionActiveInParty()
        {
            List<PartyMember> partyMembers = SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers();
            foreach(PartyMember curPartyMember in partyMembers)
            {
                if (curPartyMember != null && curPartyMember.gameObject != GameState.PlayerCharacter.gameObject)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Roster membership means only that the PartyManager holds PartyMemberData for the guid.
        /// The companion does not need to be active or present.
        /// </summary>
        [ConditionalScript("Is Companion In Roster", @"Conditionals\Companion")]
        [ScriptParam0("Companion", "Companion to check.", "", BrowserType.ObjectGuid)]
        public static bool IsCompanionInRoster(System.Guid objectGuid)
        {
            PartyMemberData companion = SingletonBehavior<PartyManager>.Instance.GetPartyMemberData(objectGuid);
            return companion != null;
        }

        /// <summary>
        /// Three cases: the player as source logs an error and returns false; the player as target
        /// uses the companion's relationship toward the player; otherwise the relationship between
        /// the two companions is used. The match is exact, so asking for Neutral does not match any
        /// other threshold.
        /// </summary>
        [ConditionalScript("Is Companion Relationship", @"Conditionals\Companion")]
        [ScriptParam0("Party Member Source", "The character to check", "", BrowserType.ObjectGuid)]
        [ScriptParam1("Party Member Target", "The character to relationship towards", "b1a8e901-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam2("Relationship", "Relationship Threshold to check against.", GameData.RelationshipThreshold.Neutral)]
        public static bool IsCompanionRelationship(System.Guid sourceGuid, System.Guid targetGuid, RelationshipThreshold relationship)
        {
            // This default is always replaced in the two branches that reach the comparison.
            GameData.RelationshipThreshold currentRelationship = RelationshipThreshold.Neutral;

            if(sourceGuid == SpecialCharacterInstanceID.PlayerGuid)
            {
                Debug.LogError("Player does not have relationship towards a companion");
                return false;
            }
            else if(targetGuid == SpecialCharacterInstanceID.PlayerGuid)
            {
                GameData.CompanionGameData sourceCompanion = CompanionManager.GetCompanionData(sourceGuid);
                currentRelationship = SingletonBehavior<PartyManager>.Instance.GetPlayerRelationship(sourceCompanion);
            }
            else
            {
                GameData.CompanionGameData sourceCompanion = CompanionManager.GetCompanionData(sourceGuid);
                GameData.CompanionGameData targetCompanion = CompanionManager.GetCompanionData(targetGuid);
                currentRelationship = SingletonBehavior<PartyManager>.Instance.GetRelationship(sourceCompanion, targetCompanion);
            }

            return currentRelationship == relationship;
        }
        #endregion

        #region Shared

        /// <summary>
        /// Shared by the int-valued conditionals, which pass plain ints, for example skill values,
        /// use counts and dead counts. An operator value not listed here returns false. Example:
        /// (3, 5, LessThan) gives true and (3, 5, GreaterThanOrEqualTo) gives false.
        /// </summary>
        public static bool CompareInt(Onyx.OnyxInt param1, Onyx.OnyxInt param2, GameData.Operator comparisonOperator)
        {
            switch (comparisonOperator)
            {
                case GameData.Operator.EqualTo:
                    return param1 == param2;
                case GameData.Operator.GreaterThan:
                    return param1 > param2;
                case GameData.Operator.LessThan:
                    return param1 < param2;
                case GameData.Operator.NotEqualTo:
                    return param1 != param2;
                case GameData.Operator.GreaterThanOrEqualTo:
                    return param1 >= param2;
                case GameData.Operator.LessThanOrEqualTo:
                    return param1 <= param2;
                default:
                    return false;
            }
        }

        /// <summary>
        /// EqualTo and NotEqualTo compare floats exactly, so values reached by different arithmetic
        /// may not be equal. If either value is NaN, every operator gives false except NotEqualTo,
        /// which gives true.
        /// </summary>
        public static bool CompareFloat(float param1, float param2, GameData.Operator comparisonOperator)
        {
            switch (comparisonOperator)
            {
                case GameData.Operator.EqualTo:
                    return param1 == param2;
                case GameData.Operator.GreaterThan:
                    return param1 > param2;
                case GameData.Operator.LessThan:
                    return param1 < param2;
                case GameData.Operator.NotEqualTo:
                    return param1 != param2;
                case GameData.Operator.GreaterThanOrEqualTo:
                    return param1 >= param2;
                case GameData.Operator.LessThanOrEqualTo:
                    return param1 <= param2;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Same operator mapping and floating-point rules as CompareFloat, applied to doubles.
        /// </summary>
        public static bool CompareDouble(double param1, double param2, GameData.Operator comparisonOperator)
        {
            switch (comparisonOperator)
            {
                case GameData.Operator.EqualTo:
                    return param1 == param2;
                case GameData.Operator.GreaterThan:
                    return param1 > param2;
                case GameData.Operator.LessThan:
                    return param1 < param2;
                case GameData.Operator.NotEqualTo:
                    return param1 != param2;
                case GameData.Operator.GreaterThanOrEqualTo:
                    return param1 >= param2;
                case GameData.Operator.LessThanOrEqualTo:
                    return param1 <= param2;
                default:
                    return false;
            }
        }

        public static void ClearScriptingProfile()
        {
        }

        public static void LoadScriptingProfile(string gameDataBundleFilename)
        {
        }

        /// <summary>
        /// A character without CharacterStats reads as Male. The Unity bool conversion also treats
        /// a destroyed component as missing.
        /// </summary>
        public static GameData.Gender GetGender(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.Gender;
            }
            else
            {
                return GameData.Gender.Male;
            }
        }

        /// <summary>
        /// This overload and the next one let gender conditionals accept a speaker record or a
        /// literal gender as well as an object guid.
        /// </summary>
        public static GameData.Gender GetGender(GameData.SpeakerGameData speakerGameData)
        {
            return speakerGameData.Gender;
        }

        public static GameData.Gender GetGender(GameData.Gender gender)
        {
            return gender;
        }

        /// <summary>
        /// Returns the RaceGameData.Empty record rather than null when there are no stats, so
        /// callers can compare against Empty without a null check.
        /// </summary>
        private static GameData.RaceGameData GetRace(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.RaceData;
            }
            else
            {
                return GameData.RaceGameData.Empty;
            }
        }

        /// <summary>
        /// A missing CharacterStats reads as Subrace.None.
        /// </summary>
        private static GameData.Subrace GetSubrace(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.CharacterSubrace;
            }
            else
            {
                return Subrace.None;
            }
        }

        /// <summary>
        /// Falls back to CultureGameData.Empty, in the same way GetRace uses its Empty record.
        /// </summary>
        private static GameData.CultureGameData GetCulture(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.Culture;
            }
            else
            {
                return GameData.CultureGameData.Empty;
            }
        }

        /// <summary>
        /// Falls back to BackgroundGameData.Empty when no CharacterStats is found.
        /// </summary>
        private static GameData.BackgroundGameData GetBackground(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.Background;
            }
            else
            {
                return GameData.BackgroundGameData.Empty;
            }
        }

        /// <summary>
        /// Falls back to DeityGameData.Empty when no CharacterStats is found.
        /// </summary>
        private static GameData.DeityGameData GetDeity(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.Deity;
            }
            else
            {
                return GameData.DeityGameData.Empty;
            }
        }

        /// <summary>
        /// Falls back to PaladinOrderGameData.Empty when no CharacterStats is found.
        /// </summary>
        private static GameData.PaladinOrderGameData GetPaladinOrder(System.Guid objectGuid)
        {
            CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
            if (stats)
            {
                return stats.PaladinOrder;
            }
            else
            {
                return GameData.PaladinOrderGameData.Empty;
            }
        }

        /// <summary>
        /// Without a GameState instance, difficulty checks behave as if the game were on Normal.
        /// </summary>
        private static GameData.GameDifficulty GetDifficulty()
        {
            if (GameState.Instance != null)
            {
                return GameState.Instance.Difficulty;
            }
            else
            {
                return GameData.GameDifficulty.Normal;
            }
        }

        /// <summary>
        /// With no WorldTime instance, it counts as daytime. IsNighttime gives false in the same
        /// case, so the two fallbacks agree.
        /// </summary>
        private static bool IsDaytime()
        {
            if (Onyx.SingletonBehavior<WorldTime>.Instance == null)
            {
                return true;
            }

            return Onyx.SingletonBehavior<WorldTime>.Instance.IsCurrentlyDaytime();
        }

        private static bool IsNighttime()
        {
            if (Onyx.SingletonBehavior<WorldTime>.Instance == null)
            {
                return false;
            }

            return Onyx.SingletonBehavior<WorldTime>.Instance.IsCurrentlyNighttime();
        }

        /// <summary>
        /// Returns false when there are no stats or the skill guid resolves to no data. Otherwise
        /// it computes the skill with or without assists, into a breakdown that is then handed to
        /// the notification. The result is the comparison of that value against skillValue.
        /// </summary>
        private static bool IsSkillValue(CharacterStats stats, System.Guid skillGuid, GameData.Operator comparisonOperator, int skillValue, bool isAssisted, bool hideNotificationIfFailure = false)
        {
            if (stats)
            {
                GameData.SkillGameData skill = ResourceManager.GetGameDataObject<GameData.SkillGameData>(skillGuid);
                if (DataObject.IsNullOrEmpty(skill))
                {
                    return false;
                }

                StatBreakdown skillBreakdown = new StatBreakdown(skill);

                int actualSkillValue = 0;

                if (isAssisted)
                {
                    actualSkillValue = stats.CalculateSkillWithAssists(skill, skillBreakdown);
                }
                else
                {
                    actualSkillValue = stats.CalculateSkill(skill, skillBreakdown);
                }

                bool result = CompareInt(actualSkillValue, skillValue, comparisonOperator);

                // The notification is skipped only for a failed check with
                // hideNotificationIfFailure set. For example, a 4 tested GreaterThanOrEqualTo 6
                // fails, and it is reported only when the flag is false.
                if (result == true || hideNotificationIfFailure == false)
                {
                    UIScriptedInteractionSuccessNotification.ReportSkillCheck(stats, skill, skillValue, skillBreakdown, comparisonOperator);
                }

                return result;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Looks up the disposition data and asks the player's disposition for its rank. No null
        /// handling is done here.
        /// </summary>
        private static int GetDispositionRank(System.Guid dispositionGuid)
        {
            GameData.DispositionGameData dispositionData = ResourceManager.GetGameDataObject<GameData.DispositionGameData>(dispositionGuid);
            return ReputationManager.Instance.PlayerDisposition.GetRank(dispositionData);
        }
        #endregion

        #region Decision Tree

        /// <summary>
        /// Cooldown state is stored on the AIController per decision tree ID, as an array indexed
        /// by node ID. The static current-tree pointer chooses which array is used.
        /// </summary>
        [ConditionalScript("Is Action Node Off Cooldown", @"Conditionals\Decision Tree")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Node ID", "Node ID.", -1)]
        public static bool IsActionNodeOffCooldown(System.Guid objectGuid, int nodeID)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (aic == null)
            {
                return false;
            }
            // The static pointer is what ties this call to a tree. Without it there is no tree ID
            // for the cooldown lookup, so the call logs and fails.
            if (AIDecisionTreeData.s_CurrentDecisionTreeProcessing == null)
            {
                Debug.LogError("Running a Decision Tree conditional outside of a Decision Tree is not permitted.");
                return false;
            }

            // Get the cooldowns for this specific decision tree
            AI.ActionCooldown[] cooldowns = null;
            // If no cooldown array is recorded for this tree, the node is reported as not off
            // cooldown.
            if(!aic.Cooldowns.TryGetValue(AIDecisionTreeData.s_CurrentDecisionTreeProcessing.ID, out cooldowns))
            {
                return false;
            }

            // See if we have invalid cooldown data or invalid node id
            if (cooldowns == null || nodeID < 0 || nodeID >= cooldowns.Length)
            {
                return false;
            }

            // True when the node's cooldown entry is not in cooldown.
            return !cooldowns[nodeID].InCooldown;
        }

        /// <summary>
        /// Uses the same lookup and validation as the off-cooldown check, then compares the node's
        /// UseCount. With the defaults LessThan 1, it is true only when the node has never been
        /// used (UseCount 0).
        /// </summary>
        [ConditionalScript("Is Action Node Use Count", @"Conditionals\Decision Tree")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Node ID", "Node ID.", -1)]
        [ScriptParam2("Operator", "Comparison operator.", GameData.Operator.LessThan)]
        [ScriptParam3("Use Count", "Use count to compare to.", 1)]
        public static bool IsActionNodeUseCount(System.Guid objectGuid, int nodeID, GameData.Operator comparisonOperator, int useCount)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (aic == null)
            {
                return false;
            }
            // Same requirement as the off-cooldown check: there is no tree to read from unless one
            // is being processed.
            if (AIDecisionTreeData.s_CurrentDecisionTreeProcessing == null)
            {
                Debug.LogError("Running a Decision Tree conditional outside of a Decision Tree is not permitted.");
                return false;
            }

            // Get the cooldowns for this specific decision tree
            AI.ActionCooldown[] cooldowns = null;
            if (!aic.Cooldowns.TryGetValue(AIDecisionTreeData.s_CurrentDecisionTreeProcessing.ID, out cooldowns))
            {
                return false;
            }

            // See if we have invalid cooldown data or invalid node id
            if (cooldowns == null || nodeID < 0 || nodeID >= cooldowns.Length)
            {
                return false;
            }

            return CompareInt(cooldowns[nodeID].UseCount, useCount, comparisonOperator);
        }

        /// <summary>
        /// Squared distances avoid a square root. With range 5, the limit is 25, so a 2D distance
        /// of 4 (16) passes and 6 (36) fails. The test is inclusive and works as an upper bound.
        /// Because of the &amp;&amp; short-circuit, line of sight is only tested when the target is
        /// within range.
        /// </summary>
        [ConditionalScript("Is Within Range and LOS", @"Conditionals\Decision Tree")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Target", "Target.", "", BrowserType.ObjectGuid)]
        [ScriptParam2("Range", "Minimum Range.", 1)]
        public static bool IsWithInRangeAndLOS(System.Guid objectGuid, System.Guid targetGuid, float range)
        {
            UnityEngine.Transform selfTransform = Scripts.TryGetComponentByGuid<UnityEngine.Transform>(objectGuid);
            UnityEngine.Transform targetTransform = Scripts.TryGetComponentByGuid<UnityEngine.Transform>(targetGuid);

            if (selfTransform == null || targetTransform == null)
            {
                return false;
            }
            
            return (Onyx.Math.Distance2DSquared(selfTransform.position, targetTransform.position) <= (range * range)) && GameUtilities.LineofSight(selfTransform.position, targetTransform.position);
        }

        /// <summary>
        /// Validates the controller, the current tree, this tree's cooldown array and the ID
        /// bounds, then requires the node to be an AIConditionalNode. It then delegates to
        /// AreChildNodesOffCooldown over everything reachable below that node.
        /// </summary>
        [ConditionalScript("Are Conditional Node Children Off Cooldown", @"Conditionals\Decision Tree")]
        [ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", BrowserType.ObjectGuid)]
        [ScriptParam1("Node ID", "Node ID.", -1)]
        public static bool AreDecisionTreeConditionalNodeChildrenOffCooldown(System.Guid objectGuid, int conditionalNodeID)
        {
            AIController aic = Scripts.TryGetComponentByGuid<AIController>(objectGuid);
            if (aic == null)
            {
                return false;
            }
            if (AIDecisionTreeData.s_CurrentDecisionTreeProcessing == null)
            {
                Debug.LogError("Running a Decision Tree conditional outside of a Decision Tree is not permitted.");
                return false;
            }

            // Get the cooldowns for this specific decision tree
            AI.ActionCooldown[] cooldowns = null;
            if (!aic.Cooldowns.TryGetValue(AIDecisionTreeData.s_CurrentDecisionTreeProcessing.ID, out cooldowns))
            {
                return false;
            }

            // See if we have invalid cooldown data or invalid node id
            if (cooldowns == null || conditionalNodeID < 0 || conditionalNodeID >= cooldowns.Length)
            {
                return false;
            }

            AIConditionalNode conditionalNode = AIDecisionTreeData.s_CurrentDecisionTreeProcessing.GetNodeByID(conditionalNodeID) as AIConditionalNode;
            if (conditionalNode == null)
            {
                return false;
            }

            return AreChildNodesOffCooldown(cooldowns, conditionalNode.NodeID);
        }

        /// <summary>
        /// Walks depth-first down every link and returns false at the first reachable action node
        /// whose cooldown entry is in cooldown. It relies on s_CurrentDecisionTreeProcessing being
        /// set, which its callers check. Example: if node 2 links to action 3 (ready) and
        /// conditional 4, and 4 links to action 5 (cooling down), the answer is false.
        /// </summary>
        public static bool AreChildNodesOffCooldown(AI.ActionCooldown[] cooldowns, int nodeID)
        {
            FlowChartNode node = AIDecisionTreeData.s_CurrentDecisionTreeProcessing.GetNodeByID(nodeID);
            if (node == null)
            {
                // An ID with no node in the tree has no children to block, so it counts as off
                // cooldown.
                return true;
            }

            for (int i = 0; i < node.Links.Count; ++i)
            {
                FlowChartNode linkNode = AIDecisionTreeData.s_CurrentDecisionTreeProcessing.GetNodeByID(node.Links[i].ToNodeID);

                AIActionData actionNode = linkNode as AIActionData;   // Check the cooldown if it's an action node.
                if (actionNode != null)
                {
                    // Action nodes whose IDs fall outside the cooldown array are skipped rather
                    // than treated as blocking.
                    if (actionNode.NodeID >= 0 && actionNode.NodeID < cooldowns.Length)
                    {
                        if (cooldowns[actionNode.NodeID].InCooldown)
                        {
                            return false;
                        }
                    }
                }

                // This implements an assumption that the cooldown of successor nodes are always <= the cooldown of predecessor nodes.
                if (!AreChildNodesOffCooldown(cooldowns, linkNode.NodeID))
                {
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Encounter
        
        /// <summary>
        /// Reads the Encounter component on the object identified by
        /// SpecialCharacterInstanceID.ThisGuid. With the defaults EqualTo 1, it is true only when
        /// exactly one member is dead, and a missing Encounter always gives false.
        /// </summary>
        [ConditionalScript("Is Encounter Members Killed", @"Conditionals\Encounter")]
        [ScriptParam0("Operator", "Operator to use.", GameData.Operator.EqualTo)]
        [ScriptParam1("Count", "The number to compare against.", 1)]
        public static bool IsEncounterMembersKilled(GameData.Operator op, int value)
        {
            Encounter encounter = Scripts.TryGetComponentByGuid<Encounter>(SpecialCharacterInstanceID.ThisGuid);
            return (encounter != null) && CompareInt(encounter.DeadCount, value, op);
        }

        #endregion
    }
}
