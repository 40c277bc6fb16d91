/*
 * Runs scripted yes/no checks on a character's stats and traits. Each tagged method turns a Guid
 * into a component or a game data object and returns a bool. Most checks look up CharacterStats
 * with TryGetComponentByGuid, compute a value such as an attribute, defense, armor rating, skill
 * or level, and pass it with the script's Operator to the shared CompareInt or CompareFloat
 * helpers. Attribute and skill checks can also report their result through
 * UIScriptedInteractionSuccessNotification for active party members. The remaining checks count
 * status effects or summons, compare race, culture, deity or background data objects, or test
 * which character the skill-check special Guids point at.
 */
using Game.GameData;
using Game.UI;
using System;
using Onyx;
using UnityEngine;
using UnityEngine.UI;
using Game;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using UnityEngine.PostProcessing;
using System.IO.Compression;

namespace Game
{
    /// <summary>
    /// This class contains all Conditional scripted method's.
    /// </summary>
    public static partial class Conditionals
    {
        /// <summary>
        /// Evaluates an attribute check by computing the score into a StatBreakdown, comparing it
        /// with attributeValue, and optionally reporting the outcome. When the Guid has no
        /// CharacterStats it returns false at once, with no calculation and no notification.
        /// </summary>
        [ConditionalScript("Is Attribute Value", "Conditionals\\RPG")]
        [StatRequirement("attributeScore", "comparisonOperator", "attributeValue", "objectGuid", true)]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Attribute", "Attribute to test.", AttributeType.Resolve)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Value", "Compare the object's attribute score against this value.", 0)]
        [ScriptParam4("Hide Notification If Failure", "If true, will hide the failure notification in scripted interactions. Otherwise ignored.", false)]
        public static bool IsAttributeScoreValue(Guid objectGuid, AttributeType attributeScore, Operator comparisonOperator, int attributeValue, bool hideNotificationIfFailure)
        {
            // The Try lookup may find nothing, and the check below routes that case to the final
            // return false.
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            if (characterStats)
            {
                // The breakdown is built from the attribute's game data object and filled in by
                // CalculateAttribute. The same instance then goes to ReportAttributeCheck, so the
                // notification can show how the score was reached.
                var statBreakdown = new StatBreakdown(CustomGameDataLookup.GetAttributeGameDataObject(attributeScore));
                int score = characterStats.CalculateAttribute(attributeScore, statBreakdown);
                bool success = CompareInt(score, attributeValue, comparisonOperator);
                // The report is considered on success, and on failure only when
                // hideNotificationIfFailure is false. For example, success false with hide true
                // skips it, and success false with hide false still reports. The returned result
                // is the same either way.
                if (success || !hideNotificationIfFailure)
                {
                    // Only members of the active party get a notification. The check on any other
                    // character runs silently but still returns its result.
                    if (PartyManager.Instance.IsActivePartyMember(characterStats))
                    {
                        UIScriptedInteractionSuccessNotification.ReportAttributeCheck(characterStats, attributeScore, attributeValue, statBreakdown, comparisonOperator);
                    }
                }
                // The comparison result is returned whether or not a notification was shown.
                return success;
            }
            return false;
        }

        /// <summary>
        /// Compares the computed defense for defenseType against defenseValue. Because of the
        /// &amp;&amp; short-circuit, a Guid without CharacterStats yields false before
        /// CalculateDefense runs, whatever the operator. This check never raises a notification.
        /// </summary>
        [ConditionalScript("Is Defense Value", "Conditionals\\RPG")]
        [StatRequirement("defenseType", "comparisonOperator", "defenseValue", "objectGuid", true)]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Defense Type", "Defense to test.", DefenseType.Deflect)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam3("Value", "Compare the object's defense against this value.", 0)]
        public static bool IsDefenseValue(Guid objectGuid, DefenseType defenseType, Operator comparisonOperator, int defenseValue)
        {
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats && CompareInt(characterStats.CalculateDefense(defenseType), defenseValue, comparisonOperator));
        }

        /// <summary>
        /// Uses the same pattern as the defense check but with floats. CalculateArmorRating for the
        /// damage type is compared through CompareFloat, so damageValue may be fractional, e.g.
        /// 7.5.
        /// </summary>
        [ConditionalScript("Is Armor Rating", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Damage Type", "Damage type to test.", DamageType.All)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam3("Value", "Compare the object's armor rating against this value.", 0)]
        public static bool IsArmorRating(Guid objectGuid, DamageType damageType, Operator comparisonOperator, float damageValue)
        {
            // A missing CharacterStats short-circuits the return to false.
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats && CompareFloat(characterStats.CalculateArmorRating(damageType), damageValue, comparisonOperator));
        }

        /// <summary>
        /// Resolves the Guid to CharacterStats and passes it, possibly null, to the CharacterStats
        /// overload of IsSkillValue, along with the operator, value, assist flag and notification
        /// flag unchanged.
        /// </summary>
        [ConditionalScript("Is Skill Value", "Conditionals\\RPG")]
        [StatRequirement("skillGuid", "comparisonOperator", "skillValue", "objectGuid", true, false, "isAssisted")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Skill Type", "Skill to test.", "", "90b913bb-960f-4f6c-8394-d01796148367", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Value", "Compare the object's skill against this value.", 0)]
        [ScriptParam4("Is Assisted", "Indicates if the skill value is assisted by party members.", true)]
        [ScriptParam5("Hide Notification If Failure", "If true, will hide the failure notification in scripted interactions. Otherwise ignored.", false)]
        public static bool IsSkillValue(Guid objectGuid, Guid skillGuid, Operator comparisonOperator, int skillValue, bool isAssisted, bool hideNotificationIfFailure)
        {
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (IsSkillValue(characterStats, skillGuid, comparisonOperator, skillValue, isAssisted, hideNotificationIfFailure));
        }

        /// <summary>
        /// Scales the required skill value before running the normal skill check. The scaler is
        /// passed with a selector for SkillCheckMult to DifficultyScaling, which returns the
        /// multiplier. skillValue times that multiplier is then rounded up with Mathf.CeilToInt.
        /// </summary>
        [ConditionalScript("Is Skill Value (Scaled)", "Conditionals\\RPG")]
        [StatRequirement("skillGuid", "comparisonOperator", "skillValue", "objectGuid", true, false, "isAssisted")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Skill Type", "Skill to test.", "", "90b913bb-960f-4f6c-8394-d01796148367", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Comparison operator.", Operator.GreaterThanOrEqualTo)]
        [ScriptParam3("Value", "Compare the object's skill against this value.", 0)]
        [ScriptParam4("Is Assisted", "Indicates if the skill value is assisted by other party members.", true)]
        [ScriptParam5("Scaler", "Scaler to use, if the player has enabled it.", DifficultyScaler.NONE)]
        [ScriptParam6("Hide Notification If Failure", "If true, will hide the failure notification in scripted interactions. Otherwise ignored.", false)]
        public static bool IsSkillValueScaled(Guid objectGuid, Guid skillGuid, Operator comparisonOperator, int skillValue, bool isAssisted, DifficultyScaler scaler, bool hideNotificationIfFailure)
        {
            // Rounding up means any fractional result makes the check harder by a whole point. For
            // example, 5 × 1.5 = 7.5 becomes 8, while 4 × 1.5 = 6 stays 6. The scaled integer then
            // goes through the Guid overload of IsSkillValue.
            return IsSkillValue(objectGuid, skillGuid, comparisonOperator, Mathf.CeilToInt(skillValue * DifficultyScaling.Instance.GetScaleMultiplicative(scaler, sd => sd.SkillCheckMult)), isAssisted, hideNotificationIfFailure);
        }

        /// <summary>
        /// Counts how many active primary party members pass the same skill check, then compares
        /// that count with partyValue using partyOperator. The skill comparison and the party
        /// comparison use separate operators.
        /// </summary>
        [ConditionalScript("Is Party Skill Value Count", "Conditionals\\RPG")]
        [ScriptParam0("Skill Type", "Skill to test.", "", "90b913bb-960f-4f6c-8394-d01796148367", Scripts.BrowserType.GameData)]
        [ScriptParam1("Skill Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam2("Skill Value", "Compare the object's skill against this value.", 0)]
        [ScriptParam3("Party Operator", "Compare the party count with this operator.", Operator.EqualTo)]
        [ScriptParam4("Party Value", "Compare how many party members pass.", 0)]
        [ScriptParam5("Hide Notification If Failure", "If true, will hide the failure notification in scripted interactions. Otherwise ignored.", false)]
        public static bool IsPartySkillValueCount(Guid skillGuid, Operator comparisonOperator, int skillValue, Operator partyOperator, int partyValue, bool hideNotificationIfFailure)
        {
            // The counter starts at 0, so a party where no one qualifies still reaches the final
            // comparison. With EqualTo 0 that comparison succeeds.
            var validCount = 0;
            foreach (PartyMember partyMember in PartyManager.Instance.GetActivePrimaryPartyMembers())
            {
                // Members without a CharacterStats component are skipped entirely and never add to
                // the count.
                var characterStats = ComponentUtils.GetComponent<CharacterStats>(partyMember);
                if (characterStats != null)
                {
                    // Each member is tested with isAssisted passed as false rather than a script
                    // parameter, and the notification flag is forwarded to every individual check.
                    var success = IsSkillValue(characterStats, skillGuid, comparisonOperator, skillValue, false, hideNotificationIfFailure);
                    if (success)
                    {
                        validCount++;
                    }
                }
            }

            // For example, with three members of whom two pass, partyOperator GreaterThanOrEqualTo
            // and partyValue 2 give true, while EqualTo 3 gives false.
            return CompareInt(validCount, partyValue, partyOperator);
        }

        /// <summary>
        /// Returns true only when a scripted-interaction user has been recorded and the object
        /// found for the character Guid is that same user.
        /// </summary>
        [ConditionalScript("Is Character Using S.I.", "Conditionals\\RPG")]
        [ScriptParam0("Character", "Character to test.", "", Scripts.BrowserType.ObjectGuid)]
        public static bool IsCharacterUsingSI(Guid character)
        {
            // The null test comes first. Otherwise a Guid that resolves to nothing could equal an
            // unset LastPersonToUseScriptedInteraction and wrongly report a match.
            return (GameState.LastPersonToUseScriptedInteraction != null && InstanceID.GetObjectByID(character) == GameState.LastPersonToUseScriptedInteraction);
        }

        /// <summary>
        /// Asks AreGuidsSameObject whether the player's special Guid and the Guid stored for
        /// skill-check index check refer to the same object.
        /// </summary>
        [ConditionalScript("Is Player Character Skill Check X", "Conditionals\\RPG\\SkillCheck")]
        [ScriptParam0("Skill Check", "Skill check index to test.", 0)]
        public static bool IsPlayerCharacterSkillCheckX(int check)
        {
            // The result is only stored and returned; no other state is read or changed.
            var result = AreGuidsSameObject(SpecialCharacterInstanceID.PlayerGuid, SpecialCharacterInstanceID.GetSkillCheckGuid(check));
            return result;
        }

        /// <summary>
        /// Tests whether the character in a given party slot is the one recorded for a skill-check
        /// index.
        /// </summary>
        [ConditionalScript("Is Party Slot Skill Check X", "Conditionals\\RPG\\SkillCheck")]
        [ScriptParam0("Slot", "Slot to test.", 0)]
        [ScriptParam1("Skill Check", "Skill check index to test.", 0)]
        public static bool IsPartySlotSkillCheckX(int slot, int check)
        {
            // slot indexes PartySlotGuids directly, so it must be a valid position in that
            // collection. The entry is converted with GetSpecialGUID before it is compared with
            // the skill-check Guid.
            return AreGuidsSameObject(SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.PartySlotGuids[slot]), SpecialCharacterInstanceID.GetSkillCheckGuid(check));
        }

        /// <summary>
        /// Works like the player and slot variants, but takes any object Guid chosen in the script.
        /// </summary>
        [ConditionalScript("Is Character Skill Check X", "Conditionals\\RPG\\SkillCheck")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Skill Check", "Skill check index to test.", 0)]
        public static bool IsCharacterSkillCheckX(Guid objectGuid, int check)
        {
            return AreGuidsSameObject(objectGuid, SpecialCharacterInstanceID.GetSkillCheckGuid(check));
        }

        /// <summary>
        /// Compares the number of set skill-check tokens, as counted by SpecialCharacterInstanceID,
        /// with target using op. For example, op EqualTo with target 0 passes when no token is set.
        /// </summary>
        [ConditionalScript("Is Skill Check Token Count", "Conditionals\\RPG")]
        [ScriptParam0("Operator", "Comparison operator.", Operator.EqualTo)]
        [ScriptParam1("Value", "Compare the number of set Skill Check tokens against this valid.", 0)]
        public static bool IsSkillCheckTokenCount(Operator op, int target)
        {
            return CompareInt(SpecialCharacterInstanceID.GetSkillCheckSetTokenCount(), target, op);
        }

        /// <summary>
        /// Tests whether the object has the given class.
        /// </summary>
        [ConditionalScript("Has Class", "Conditionals\\RPG")]
        [StatRequirement("classGuid", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Class", "Class to test.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
        public static bool HasClass(Guid objectGuid, Guid classGuid)
        {
            // The class data is resolved before the character is looked up.
            CharacterClassGameData classData = classGuid.GetGameDataByGuid<CharacterClassGameData>();
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            // Returns false when the object has no CharacterStats. Otherwise
            // IHasCharacterClassesUtility decides whether those stats include the class.
            return (characterStats && IHasCharacterClassesUtility.HasClass(characterStats, classData));
        }

        /// <summary>
        /// Tests whether the object has the given subclass.
        /// </summary>
        [ConditionalScript("Has SubClass", "Conditionals\\RPG")]
        [StatRequirement("characterSubClass", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("SubClass", "SubClass to test.", "", "d69bc336-5696-4b7d-8f09-02df82cf9164", Scripts.BrowserType.GameData)]
        public static bool HasSubClass(Guid objectGuid, Guid characterSubClass)
        {
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            var subclass = characterSubClass.GetGameDataByGuid<CharacterSubClassGameData>();
            // The short-circuit means HasSubClass is only called on a CharacterStats that was
            // found.
            return (characterStats && characterStats.HasSubClass(subclass));
        }

        /// <summary>
        /// Compares data objects rather than Guids. The race returned by GetRace for the object is
        /// matched against the RaceGameData loaded from characterRace.
        /// </summary>
        [ConditionalScript("Is Race", "Conditionals\\RPG")]
        [StatRequirement("characterRace", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Race", "Race to test.", "", "00fef633-262a-46a3-91bd-b4a0d0b84bc3", Scripts.BrowserType.GameData)]
        public static bool IsRace(Guid objectGuid, Guid characterRace)
        {
            return (GetRace(objectGuid) == characterRace.GetGameDataByGuid<RaceGameData>());
        }

        /// <summary>
        /// Reads the IsKith flag of the race data that GetRace returns for the object.
        /// </summary>
        [ConditionalScript("Is Kith Race", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static bool IsKith(Guid objectGuid)
        {
            return GetRace(objectGuid).IsKith;
        }

        /// <summary>
        /// Subrace is an enum parameter here, not a game data Guid, so the result of GetSubrace is
        /// compared directly with the chosen value.
        /// </summary>
        [ConditionalScript("Is Subrace", "Conditionals\\RPG")]
        [StatRequirement("characterSubrace", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Subrace", "Subrace to test.", GameData.Subrace.Meadow_Human)]
        public static bool IsSubrace(Guid objectGuid, Subrace characterSubrace)
        {
            return GetSubrace(objectGuid) == characterSubrace;
        }

        /// <summary>
        /// Gender is also an enum, compared directly with the result of GetGender.
        /// </summary>
        [ConditionalScript("Is Gender", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Gender", "Gender to test.", GameData.Gender.Male)]
        public static bool IsGender(Guid objectGuid, Gender gender)
        {
            return GetGender(objectGuid) == gender;
        }

        // Guid not Game.GameDataObject because spell could come grimoire list instead of object that has component AbilityList
        [ConditionalScript("Has Ability, Talent, or Phrase", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Unlockable", "The ability, talent, or phrase to check for.", "", "bf97c0f4-15e6-4e2d-bdd8-cf1e213f2d00", Scripts.BrowserType.GameData)]
        public static bool HasAbility(Guid objectGuid, Guid abilityGuid)
        {
            // The Guid is loaded as ProgressionUnlockableGameData, and
            // BaseProgressionTableGameData.CharacterHasAbility decides ownership for the
            // character's stats. The result is false when the object has no CharacterStats.
            ProgressionUnlockableGameData ability = abilityGuid.GetGameDataByGuid<ProgressionUnlockableGameData>();
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return characterStats && BaseProgressionTableGameData.CharacterHasAbility(ability, characterStats);
        }

        /// <summary>
        /// Compares the number of entries in the object's AbilityList with count. For example, op
        /// GreaterThan with count 0 passes when the list holds at least one entry.
        /// </summary>
        [ConditionalScript("Is Ability Count", "Conditionals\\RPG")]
        [ScriptParam0("Character", "Character to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.GreaterThan)]
        [ScriptParam2("Count", "Count to test against.", 0)]
        public static bool IsAbilityCount(Guid objectGuid, Operator op, int count)
        {
            AbilityList abilityList = objectGuid.GetComponentByGuid<AbilityList>();
            return CompareInt(abilityList.Count, count, op);
        }

        /// <summary>
        /// Uses Equals between the deity reported by GetDeity and the game data object
        /// ResourceManager loads for deityId.
        /// </summary>
        [ConditionalScript("Is Deity", "Conditionals\\RPG")]
        [StatRequirement("deityId", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Deity", "Deity to test.", "", "be41c6c3-8071-4008-995c-2f0b117b8979", Scripts.BrowserType.GameData)]
        public static bool IsDeity(Guid objectGuid, Guid deityId)
        {
            return (GetDeity(objectGuid).Equals(ResourceManager.GetGameDataObject(deityId)));
        }

        /// <summary>
        /// Follows the same Equals pattern as IsDeity, applied to the paladin order from
        /// GetPaladinOrder and the loaded order data.
        /// </summary>
        [ConditionalScript("Is Paladin Order", "Conditionals\\RPG")]
        [StatRequirement("paladinOrderId", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Paladin Order", "Paladin order to test.", "", "f72d034d-2e70-408f-99dd-d1091dbf9cb4", Scripts.BrowserType.GameData)]
        public static bool IsPaladinOrder(Guid objectGuid, Guid paladinOrderId)
        {
            return (GetPaladinOrder(objectGuid).Equals(ResourceManager.GetGameDataObject(paladinOrderId)));
        }

        /// <summary>
        /// Compares the culture data from GetCulture with the CultureGameData loaded for the
        /// culture Guid.
        /// </summary>
        [ConditionalScript("Is Culture", "Conditionals\\RPG")]
        [StatRequirement("culture", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Culture", "Culture to test.", "", "f825c334-8f97-44a2-bb5e-da1178af67c1", Scripts.BrowserType.GameData)]
        public static bool IsCulture(Guid objectGuid, Guid culture)
        {
            return (GetCulture(objectGuid) == culture.GetGameDataByGuid<CultureGameData>());
        }

        /// <summary>
        /// Compares the background data from GetBackground with the BackgroundGameData loaded for
        /// the background Guid.
        /// </summary>
        [ConditionalScript("Is Background", "Conditionals\\RPG")]
        [StatRequirement("background", "objectGuid")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Background", "Background to test.", "", "ee60e785-dd39-48ee-a8b1-a63c6a6be146", Scripts.BrowserType.GameData)]
        public static bool IsBackground(Guid objectGuid, Guid background)
        {
            return (GetBackground(objectGuid) == background.GetGameDataByGuid<BackgroundGameData>());
        }

        /// <summary>
        /// Loads the Guid as GenericAbilityGameData and asks the character's CharacterStats through
        /// CanUseAbilityForScript. The result is false when the object has no CharacterStats.
        /// </summary>
        [ConditionalScript("Can Use Ability", "Conditionals\\RPG")]
        [AbilityRequirement("abilityGuid")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        public static bool CanUseAbility(Guid objectGuid, Guid abilityGuid)
        {
            GenericAbilityGameData abilityData = abilityGuid.GetGameDataByGuid<GenericAbilityGameData>();
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats != null && characterStats.CanUseAbilityForScript(abilityData));
        }

        /// <summary>
        /// Mirrors CanUseAbility, except the Guid is loaded as PhraseGameData before the same
        /// CanUseAbilityForScript call.
        /// </summary>
        [ConditionalScript("Can Use Phrase", "Conditionals\\RPG")]
        [AbilityRequirement("phraseGuid")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Phrase", "The phrase to check.", "", "a25d164c-20bc-4381-ab3f-bb11219d67f4", Scripts.BrowserType.GameData)]
        public static bool CanUsePhrase(Guid objectGuid, Guid phraseGuid)
        {
            PhraseGameData phraseData = phraseGuid.GetGameDataByGuid<PhraseGameData>();
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats != null && characterStats.CanUseAbilityForScript(phraseData));
        }

        // Guid not Game.GameDataObject because spell could come grimoire list instead of object that has component AbilityList
        [ConditionalScript("Party Has Ability, Talent, or Phrase", "Conditionals\\RPG")]
        [AbilityRequirement("abilityGuid")]
        [ScriptParam0("Unlockable", "The ability, talent, or phrase to check.", "", "bf97c0f4-15e6-4e2d-bdd8-cf1e213f2d00", Scripts.BrowserType.GameData)]
        public static bool PartyHasAbility(Guid abilityGuid)
        {
            // The whole party search is delegated to PartyManager.PartyHasAbility, so no
            // per-member loop or CharacterStats lookup happens here.
            ProgressionUnlockableGameData ability = abilityGuid.GetGameDataByGuid<ProgressionUnlockableGameData>();
            return PartyManager.Instance.PartyHasAbility(ability);
        }

        /// <summary>
        /// Unlike PartyHasAbility, this check loads the Guid as GenericAbilityGameData and asks
        /// GrimoireCollectionManager whether the party has found that spell.
        /// </summary>
        [ConditionalScript("Party Has Discovered Ability (from a grimoire)", "Conditionals\\RPG")]
        [ScriptParam0("Unlockable", "The ability to check.", "", "bf97c0f4-15e6-4e2d-bdd8-cf1e213f2d00", Scripts.BrowserType.GameData)]
        public static bool PartyHasDiscoveredAbility(Guid abilityGuid)
        {
            GenericAbilityGameData ability = abilityGuid.GetGameDataByGuid<GenericAbilityGameData>();
            return GrimoireCollectionManager.Instance.PartyHasFoundSpell(ability);
        }

        /// <summary>
        /// Compares CharacterStats.Level with target using op. The result is false when the object
        /// has no CharacterStats, even with an operator such as LessThan.
        /// </summary>
        [ConditionalScript("Is Level", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam2("Target Level", "Level number to compare against.", 1)]
        public static bool IsLevel(Guid objectGuid, Operator op, int target)
        {
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats && CompareInt(characterStats.Level, target, op));
        }

        /// <summary>
        /// Reads CharacterStats.Level and compares it with target using op. The result is false
        /// when the object has no CharacterStats.
        /// </summary>
        [ConditionalScript("Is Scaled Level", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "b1a8e901-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam2("Target Level", "Level number to compare against.", 1)]
        public static bool IsScaledLevel(Guid objectGuid, Operator op, int target)
        {
            CharacterStats characterStats = objectGuid.TryGetComponentByGuid<CharacterStats>();
            return (characterStats && CompareInt(characterStats.Level, target, op));
        }

        /// <summary>
        /// Both objects must resolve to CharacterStats; if either is missing, the result is false
        /// before any comparison. The first object's level is the left operand, so with op
        /// GreaterThan, levels 5 and 3 pass and 3 and 5 fail.
        /// </summary>
        [ConditionalScript("Is Level Compared to Other", "Conditionals\\RPG")]        
        [ScriptParam0("Object", "Object to test Left Side.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Object2", "Object to test Right Side.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam2("Operator", "Operator to use.", Operator.EqualTo)]
        public static bool IsLevelComparedToOther(Guid objectGuid1, Guid objectGuid2, Operator op)
        {
            CharacterStats leftStats = objectGuid1.TryGetComponentByGuid<CharacterStats>();
            CharacterStats rightStats = objectGuid2.TryGetComponentByGuid<CharacterStats>();
            return (leftStats && rightStats && CompareInt(leftStats.Level, rightStats.Level, op));
        }

        /// <summary>
        /// Uses the same lookups and operand order as IsLevelComparedToOther, comparing the two
        /// CharacterStats.Level values with op.
        /// </summary>
        [ConditionalScript("Is Scaled Level Compared to Other", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test Left Side.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Object2", "Object to test Right Side.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam2("Operator", "Operator to use.", Operator.EqualTo)]
        public static bool IsScaledLevelComparedToOther(Guid objectGuid1, Guid objectGuid2, Operator op)
        {
            CharacterStats leftStats = objectGuid1.TryGetComponentByGuid<CharacterStats>();
            CharacterStats rightStats = objectGuid2.TryGetComponentByGuid<CharacterStats>();
            return (leftStats && rightStats && CompareInt(leftStats.Level, rightStats.Level, op));
        }

        /// <summary>
        /// Counts the given status effect on the object's StatusEffectManager and compares that
        /// count with value. The display text comes from the method named in ScriptDisplayString.
        /// </summary>
        [ConditionalScript("Is Status Effect Count", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect", "The status effect to check", "", "48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c", Scripts.BrowserType.GameData)]
        [ScriptParam2("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam3("Count", "The number to compare against.", 1)]
        [ScriptDisplayString("IsStatusEffectCountGetString")]
        public static bool IsStatusEffectCount(Guid objectGuid, Guid statusEffectDataGuid, Operator op, int value)
        {
            var statusEffectMgr = objectGuid.TryGetComponentByGuid<StatusEffectManager>();
            var statusEffectData = ResourceManager.GetGameDataObject<StatusEffectGameData>(statusEffectDataGuid);
            var count = 0;
            // A missing manager, or a status effect data object that is null or empty, leaves
            // count at 0 instead of failing. So op EqualTo with value 0 succeeds in those cases.
            if (statusEffectMgr != null && DataObject.IsNullOrEmpty(statusEffectData) == false)
            {
                count = statusEffectMgr.CountStatusEffects(statusEffectData);
            }

            return CompareInt(count, value, op);
        }

        /// <summary>
        /// This is the display-string callback named by the attribute on IsStatusEffectCount. It
        /// always returns an empty string.
        /// </summary>
        public static string IsStatusEffectCountGetString(Guid objectGuid, Guid statusEffect, Operator op, int value)
        {
            return string.Empty;
        }

        /// <summary>
        /// Counts effects by StatusEffectType rather than by a specific data object. Only the
        /// manager has to exist, so a missing manager gives a count of 0 that still goes through
        /// the comparison.
        /// </summary>
        [ConditionalScript("Is Status Effect Type Count", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Status Effect Type", "The effect type to check", StatusEffectType.None)]
        [ScriptParam2("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam3("Count", "The number to compare against.", 1)]
        [ScriptDisplayString("IsStatusEffectTypeCountGetString")]
        public static bool IsStatusEffectTypeCount(Guid objectGuid, StatusEffectType effectType, Operator op, int value)
        {
            var statusEffectMgr = objectGuid.TryGetComponentByGuid<StatusEffectManager>();
            var count = 0;

            if (statusEffectMgr != null)
            {
                count = statusEffectMgr.CountStatusEffects(effectType);
            }

            return CompareInt(count, value, op);
        }

        /// <summary>
        /// This is the display-string callback named on IsStatusEffectTypeCount. It always returns
        /// an empty string.
        /// </summary>
        public static string IsStatusEffectTypeCountGetString(Guid objectGuid, Guid statusEffect, Operator op, int value)
        {
            return string.Empty;
        }

        /// <summary>
        /// Counts the creatures in the object's AIController summon list that are true summons,
        /// then compares that number with value. A missing AIController leaves the count at 0.
        /// </summary>
        [ConditionalScript("Is Summons Count", "Conditionals\\RPG")]
        [ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Operator", "Operator to use.", Operator.EqualTo)]
        [ScriptParam2("Count", "The number to compare against.", 1)]
        [ScriptDisplayString("IsSummonsCountGetString")]
        public static bool IsSummonsCount(Guid objectGuid, Operator op, int value)
        {
            var control = objectGuid.TryGetComponentByGuid<AIController>();
            var count = 0;

            if (control != null)
            {
                // The list is walked from the last index down to 0. Nothing is removed inside the
                // loop, so the direction does not change the count.
                for (int i = control.SummonedCreatureList.Count - 1; i >= 0; i--)
                {
                    var summon = control.SummonedCreatureList[i];
                    // Null entries are skipped, and so are entries whose SummonedCharacter is
                    // missing or has a SummonType other than Summoned. Only AISummonType.Summoned
                    // adds to the count.
                    if (summon != null)
                    {
                        var summonData = summon.GetComponent<SummonedCharacter>();
                        if (summonData != null && summonData.SummonType == AISummonType.Summoned) count++;
                    }
                }
            }
            return CompareInt(count, value, op);
        }

        /// <summary>
        /// Supplies the display text for IsSummonsCount, as named in its ScriptDisplayString
        /// attribute, by reading entry 1355 of GuiStringTable. The arguments are not used.
        /// </summary>
        public static string IsSummonsCountGetString(Guid objectGuid, Operator op, int value)
        {
            return GuiStringTable.GetText(1355);
        }
        
    }
}
