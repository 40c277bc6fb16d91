/*
 * Evaluates scripted AI targeting preferences against a shared list of candidate factions. A
 * caller sets AttackingAIController, ActionComponent, PotentialTargets and
 * PreferredTargetsContainer, then calls a preference entry point. The entry point stores its
 * arguments in private static fields and passes a per-target test or trait getter to
 * IsTargetConditionMet or FindTargetWhereTraitIs. Those helpers walk PotentialTargets in order and
 * append each passing or best-scoring target to PreferredTargetsContainer; earlier entries are
 * only removed when a hard preference finds nothing. Because arguments travel through static
 * fields, an entry point and the getter it hands on must finish before another entry point
 * overwrites those fields, so calls must not interleave.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using OEIFormats.FlowCharts;
using Onyx;
using Game.AI;
using Game.Targeting;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// Every field here is static and shared by all callers. Results pile up in
    /// PreferredTargetsContainer across successive preference calls, because nothing in this class
    /// empties it except the hard-preference path in the IsTargetConditionMet overloads.
    /// </summary>
    public static class Preferences
    {
        /// <summary>
        /// Selects which StatusEffectUtility predicate GetStatusEffectTargetPreferenceCount counts
        /// with. Any value outside these four makes that getter return 0.
        /// </summary>
        public enum StatusEffectTargetPreferenceType
        {
            Affliction,
            Inspiration,
            Hostile,
            Beneficial
        }

        /// <summary>
        /// The AI from whose side the checks are made. Range, facing, engagement, threat, damage
        /// and companion tests all read it, so it must be set before any of those preferences run.
        /// The public GetNumberOfTargetsInAOE overload also overwrites it.
        /// </summary>
        public static AIController AttackingAIController;

        /// <summary>
        /// Supplies the ability whose attack drives the ability-range and AOE checks. When it, its
        /// Ability, or that ability's Attack is null, the range test matches nobody and the AOE
        /// count returns null, which skips the target.
        /// </summary>
        public static Game.GameData.AIActionComponent ActionComponent;

        /// <summary>
        /// Candidates read by every helper, by index and in order. It must be non-null before any
        /// preference call.
        /// </summary>
        public static List<Faction> PotentialTargets;
        /// <summary>
        /// Output list the helpers append to. A target can appear more than once if several
        /// preferences pick it, and the hard-preference path empties it completely.
        /// </summary>
        public static List<Faction> PreferredTargetsContainer;

        /// <summary>
        /// The delegates take only a Faction, so the m_ fields below carry each entry point's
        /// arguments to the getter it hands on. Each field keeps the last value written and is not
        /// cleared after the evaluation.
        /// </summary>
        private static CharacterClassGameData m_characterClass;
        private static RaceGameData m_characterRace;
        private static Game.GameData.Operator m_operator;
        private static AfflictionTypeGameData m_afflictionType;
        private static AfflictionGameData m_affliction;
        private static StatusEffectGameData m_statusEffectData;
        private static StatusEffectType m_statusEffectType;
        /// <summary>
        /// Null means effects from any source match. The From Source entry points set it; the plain
        /// entry points reset it to null.
        /// </summary>
        private static GameObject m_statusEffectSource;
        private static AutoTargetingType m_aoeTargetType;
        private static DamageType m_damageType;
        private static DefenseType m_defenseType;
        private static StatusEffectTargetPreferenceType m_statusEffectTargetPreferenceType;
        private const float MIN_AFFLICTION_TIME_LEFT = 2.0f;    //We want only afflictions that have at least this minimal time left.

        #region Preference Signatures

        #region Is Target

        #region Is Target Class
        /// <summary>
        /// Is the target's class this one.
        /// </summary>
        /// <param name="classId"></param>
        [PreferenceScriptAttribute(@"Is Target Class", @"Preferences\Targeting"), ScriptParam0Attribute(@"Class", @"Check if the target is this character class.", @"", @"dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
        public static void IsTargetClass(System.Guid classId)
        {
            // Resolves the class data once per call, so IsClass compares every candidate against
            // the same object.
            m_characterClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(classId);
            // Adds each candidate whose class entries include the stored class. Targets without
            // CharacterStats never match.
            IsTargetConditionMet(IsClass, false);
        }

        private static bool IsClass(Faction target)
        {
            return target.CharacterStats != null && IHasCharacterClassesUtility.HasClass(target.CharacterStats, m_characterClass);
        }
        #endregion

        #region Is Target Race
        /// <summary>
        /// Is the target's race this one.
        /// </summary>
        /// <param name="characterRace"></param>
        [PreferenceScriptAttribute(@"Is Target Race", @"Preferences\Targeting"), ScriptParam0Attribute(@"Race", @"Check if the target is this race.", @"", @"00fef633-262a-46a3-91bd-b4a0d0b84bc3", Scripts.BrowserType.GameData)]
        public static void IsTargetRace(System.Guid characterRace)
        {
            m_characterRace = Scripts.GetGameDataByGuid<RaceGameData>(characterRace);
            IsTargetConditionMet(IsRace, false);
        }

        private static bool IsRace(Faction target)
        {
            // Compares the target's race with the Type field of the stored race data, not with the
            // data object itself.
            return target.CharacterStats != null && target.CharacterStats.CharacterRace == m_characterRace.Type;
        }
        #endregion

        #region Is Target Kith Race
        /// <summary>
        /// Is the target's race a kith race.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Kith Race", @"Preferences\Targeting")]
        public static void IsTargetKithRace()
        {
            IsTargetConditionMet(IsKithRace, false);
        }

        private static bool IsKithRace(Faction target)
        {
            // Reads the kith flag from the target's own race data. A target without CharacterStats
            // is treated as not kith.
            return ( target.CharacterStats != null && target.CharacterStats.RaceData.IsKith );
        }
        #endregion

        #region Is Target Current Engager
        /// <summary>
        /// Is the target the same character who is attacking the current AI.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Current Engager", @"Preferences\Targeting")]
        public static void IsTargetCurrentEngager()
        {
            IsTargetConditionMet(IsCurrentEngager, false);
        }

        private static bool IsCurrentEngager(Faction target)
        {
            // The question is put to the attacker: the target matches when AttackingAIController
            // reports being engaged by the target's controller.
            return AttackingAIController.IsEngagedBy( target.AIController );
        }
        #endregion

        #region Is Target Current Threat
        /// <summary>
        /// Is the target the same character who is threatening the current AI.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Current Threat", @"Preferences\Targeting")]
        public static void IsTargetCurrentThreat()
        {
            IsTargetConditionMet(IsCurrentThreat, false);
        }

        private static bool IsCurrentThreat(Faction target)
        {
            // Mirrors IsCurrentEngager, but asks the attacker's threat relation instead of its
            // engagement relation.
            return AttackingAIController.IsThreatenedBy(target.AIController);
        }
        #endregion

        #region Is Target Vulnerable To Sneak Attack
        /// <summary>
        /// Is the target vulnerable to a sneak attack.
        /// </summary>
        [PreferenceScriptAttribute(@"TODO : Is Target Vulnerable To Sneak Attack", @"Preferences\Targeting")]
        public static void IsTargetVulnerableToSneakAttack()
        {
            IsTargetConditionMet(IsVulnerableToSneakAttack, false);
        }

        private static bool IsVulnerableToSneakAttack(Faction target)
        {
            // Passes MIN_AFFLICTION_TIME_LEFT along, so an affliction that is about to expire does
            // not count toward sneak attack vulnerability.
            return ( FlankingAbility.HasSneakAttackAffliction(target.gameObject, MIN_AFFLICTION_TIME_LEFT) );
        }
        #endregion

        #region Is Target Spellcaster
        /// <summary>
        /// Is the target's class a spellcaster class.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Spellcaster", @"Preferences\Targeting")]
        public static void IsTargetSpellcaster()
        {
            IsTargetConditionMet(IsSpellcaster, false);
        }

        private static bool IsSpellcaster(Faction target)
        {
            if (target.CharacterStats == null)
                return false;
            // Walks every class entry of the target. One spellcaster class that the target holds
            // is enough for true.
            var allClassData = target.CharacterStats.GetAllClassLevelData();
            foreach (var c in allClassData)
            {
                if (c.Key.IsSpellcaster)
                {
                    // A class counts only when its data is flagged as a spellcaster and the
                    // target's entry for it reports HasClass.
                    if(c.Value.HasClass())
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Is Target Casting
        /// <summary>
        /// Is the target currently casting a spell.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Casting", @"Preferences\Targeting"), ScriptParam0Attribute(@"Operator", @"Operator to use.", GameData.Operator.GreaterThan), ScriptParam1Attribute(@"Time Remaining", @"The cast time remaining.", (System.Object)@"1")]
        public static void IsTargetCasting(Game.GameData.Operator op, float timeRemaining)
        {
            // Both values are stored for IsCastTime to read per target. m_castTime is declared at
            // the end of this region.
            m_operator = op;
            m_castTime = timeRemaining;

            IsTargetConditionMet(IsCastTime, false);
        }

        private static bool IsCastTime(Faction target)
        {
            AIController aiController = target.AIController;
            if (aiController != null)
            {
                // Only a target whose current behavior state is an AttackIntroState counts as
                // casting. Any other state, or a missing AIController, returns false before the
                // time is compared. Otherwise the remaining time is compared with m_castTime using
                // the chosen GameData operator.
                AttackIntroState intro = aiController.BehaviorStack.CurrentBehavior.CurrentState as AttackIntroState;
                return intro != null && Conditionals.CompareFloat(intro.GetRemainingTime(), m_castTime, m_operator);
            }
            return false;
        }

        /// <summary>
        /// Threshold shared with IsCastTime and rewritten by every IsTargetCasting call.
        /// </summary>
        private static float m_castTime = 0f;
        #endregion

        #region Is Target Afflicted By Type
        /// <summary>
        /// Is the target self an affliction by this specific affliction type.
        /// </summary>
        /// <param name="afflictionType"></param>
        [PreferenceScriptAttribute(@"Is Target Afflicted By Type", @"Preferences\Targeting"), ScriptParam0Attribute(@"AfflictionType", @"Check if the target is afflicted by this affliction type.", @"", @"7e2ef43a-1bbc-4ed1-baf6-6c69412b2132", Scripts.BrowserType.GameData)]
        public static void IsTargetAfflictedByType(System.Guid afflictionType)
        {
            m_afflictionType = Scripts.GetGameDataByGuid<AfflictionTypeGameData>(afflictionType);
            IsTargetConditionMet(IsAfflictedByType, false);
        }

        private static bool IsAfflictedByType(Faction target)
        {
            var characterStats = target.CharacterStats;
            // Matches any status effect whose affliction type is the stored one. IsAfflictedBy
            // below requires a specific affliction instead.
            if (characterStats != null)
                return characterStats.StatusEffectManager.HasStatusEffectWithAfflictionType(m_afflictionType);
            return false;
        }
        #endregion

        #region Is Target Afflicted By
        /// <summary>
        /// Is the target self an affliction by this specific affliction.
        /// </summary>
        /// <param name="affliction"></param>
        [PreferenceScriptAttribute(@"Is Target Afflicted By", @"Preferences\Targeting"), ScriptParam0Attribute(@"Affliction", @"Check if the target is afflicted by this affliction.", @"", @"97b05fe6-7232-43d5-8aa2-b1df0179fe98", Scripts.BrowserType.GameData)]
        public static void IsTargetAfflictedBy(System.Guid affliction)
        {
            m_affliction = Scripts.GetGameDataByGuid<AfflictionGameData>(affliction);
            IsTargetConditionMet(IsAfflictedBy, false);
        }

        private static bool IsAfflictedBy(Faction target)
        {
            var characterStats = target.CharacterStats;
            // Matches only a status effect tied to this specific affliction, not just one of the
            // same type.
            if (characterStats != null)
                return characterStats.StatusEffectManager.HasStatusAffectOfAfflictionInstance(m_affliction);
            return false;
        }
        #endregion

        #region Has Status Effect
        /// <summary>
        /// Does the target have a similar status effect as the target status passed.
        /// </summary>
        /// <param name="statusEffectDataGuid"></param>
        [PreferenceScriptAttribute(@"Has Status Effect", @"Preferences\Targeting"), ScriptParam0Attribute(@"Status Effect", @"The status effect to check", @"", @"48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c", Scripts.BrowserType.GameData)]
        public static void HasStatusEffect(System.Guid statusEffectDataGuid)
        {
            m_statusEffectData = ResourceManager.GetGameDataObject<StatusEffectGameData>(statusEffectDataGuid);
            // Resetting the source keeps an earlier From Source call from narrowing this check to
            // that object.
            m_statusEffectSource = null;
            IsTargetConditionMet(HasStatusEffect, false);
        }

        /// <summary>
        /// Does the target have a similar status effect as the target status passed that are also from the source object passed.
        /// </summary>
        /// <param name="statusEffectDataGuid"></param>
        [PreferenceScriptAttribute(@"Has Status Effect From Source", @"Preferences\Targeting"), ScriptParam0Attribute(@"Status Effect", @"The status effect to check", @"", @"48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c", Scripts.BrowserType.GameData), ScriptParam1Attribute(@"Object", @"Object to check for status effect source.", @"7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static void HasStatusEffectFromSource(System.Guid statusEffectDataGuid, System.Guid sourceGuid)
        {
            m_statusEffectData = ResourceManager.GetGameDataObject<StatusEffectGameData>(statusEffectDataGuid);
            // If the object lookup yields null, HasStatusEffect falls back to matching similar
            // effects from any source.
            m_statusEffectSource = Scripts.GetObjectByGuid(sourceGuid);
            IsTargetConditionMet(HasStatusEffect, false);
        }

        /// <summary>
        /// Does the target have a similar status effect as the target status passed.
        /// </summary>
        [PreferenceScriptAttribute(@"Has Status Effect Type", @"Preferences\Targeting"), ScriptParam0Attribute(@"Status Effect Type", @"The status effect to check", @"")]
        public static void HasStatusEffectType(StatusEffectType type)
        {
            // Only the type and the source are written. m_statusEffectData is left from any
            // earlier call and is not read by HasStatusEffectType.
            m_statusEffectType = type;
            m_statusEffectSource = null;
            IsTargetConditionMet(HasStatusEffectType, false);
        }

        /// <summary>
        /// Does the target have a similar status effect as the target status passed that are also from the source object passed.
        /// </summary>
        [PreferenceScriptAttribute(@"Has Status Effect Type From Source", @"Preferences\Targeting"), ScriptParam0Attribute(@"Status Effect Type", @"The status effect to check", @""), ScriptParam1Attribute(@"Object", @"Object to check for status effect source.", @"7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid)]
        public static void HasStatusEffectTypeFromSource(StatusEffectType type, System.Guid sourceGuid)
        {
            m_statusEffectType = type;
            m_statusEffectSource = Scripts.GetObjectByGuid(sourceGuid);
            IsTargetConditionMet(HasStatusEffectType, false);
        }

        /// <summary>
        /// Shared by both status-effect-data entry points. Whether m_statusEffectSource is null
        /// decides between the any-source query and the from-source query.
        /// </summary>
        private static bool HasStatusEffect(Faction target)
        {
            CharacterStats stats = target.CharacterStats;
            if (stats != null)
            {
                if(m_statusEffectSource != null)
                    return stats.StatusEffectManager.HasSimilarEffectFromSource(m_statusEffectData, m_statusEffectSource);
                else
                    return stats.StatusEffectManager.HasSimilarEffect(m_statusEffectData);
            }
            return false;
        }

        /// <summary>
        /// Shared by both status-effect-type entry points, with the same source rule as
        /// HasStatusEffect.
        /// </summary>
        private static bool HasStatusEffectType(Faction target)
        {
            CharacterStats stats = target.CharacterStats;
            if (stats != null)
            {
                if (m_statusEffectSource != null)
                    return stats.StatusEffectManager.HasStatusEffectByTypeFromSource(m_statusEffectType, m_statusEffectSource);
                else
                    return stats.StatusEffectManager.HasStatusEffectByType(m_statusEffectType);
            }
            return false;
        }
        #endregion

        #region Is Target Behind Attacker
        /// <summary>
        /// Is the target currently behind the AIController.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Behind Attacker", @"Preferences\Targeting")]
        public static void IsTargetBehindAttacker()
        {
            IsTargetConditionMet(IsBehindAttacker, false);
        }

        private static bool IsBehindAttacker(Faction target)
        {
            // Worked example: with a mover radius of 0.5 the limit becomes 3.5 and is squared to
            // 12.25. A target is considered only when its squared 2D distance is below 12.25, so
            // no square root is needed.
            float maxDistanceForBehinding = 3f;
            maxDistanceForBehinding += AttackingAIController.Mover.Radius;
            maxDistanceForBehinding *= maxDistanceForBehinding;

            Vector2 direction = Onyx.Math.Subtract2D(target.transform.position, AttackingAIController.transform.position);
            float magnitudeSqr = direction.sqrMagnitude;

            if (magnitudeSqr < maxDistanceForBehinding)
            {
                Vector2 forward = AttackingAIController.transform.forward.ToVector2();

                // Skips a target at the attacker's own position, where the direction vector has no
                // length and cannot be normalized.
                if (direction.sqrMagnitude > float.Epsilon)
                {
                    direction.Normalize();
                    // direction is unit length, so with a unit forward the dot is the cosine of
                    // the angle between them. A value below -0.5 means more than 120 degrees from
                    // forward, which is a 120-degree cone behind the attacker.
                    float dotValue = Vector2.Dot(forward, direction);

                    if (dotValue < -0.5f)
                        return true;
                }
            }
            return false;
        }
        #endregion

        #region Is Target Being Attacked By Attacker's Animal Companion
        /// <summary>
        /// Is the target being attacked by my Animal Companion.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Being Attacked By Attacker's Animal Companion", @"Preferences\Targeting")]
        public static void IsTargetEngagedByAttackersAnimalCompanion()
        {
            IsTargetConditionMet(IsTargetBeingAttackedByAttackersAnimalCompanion, false);
        }

        private static bool IsTargetBeingAttackedByAttackersAnimalCompanion(Faction target)
        {
            // The companion is looked up again on every candidate. If no companion controller is
            // found, the result is false.
            AIController animalCompanion = ComponentUtils.GetComponent<AIController>(GameUtilities.FindAnimalCompanion(AttackingAIController.gameObject));
            return ( animalCompanion != null && animalCompanion.CurrentTarget == target.gameObject);
        }
        #endregion

        #region Is Target In Attack Range
        /// <summary>
        /// Adds each candidate that the attacker's current attack can reach, or its primary
        /// equipment attack when no attack is current.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target In Attack Range", @"Preferences\Targeting")]
        public static void IsTargetInAttackRange()
        {
            IsTargetConditionMet(IsInAttackRange, false);
        }

        private static bool IsInAttackRange(Faction target)
        {
            //we want to use the attack the character is currently using as there may be special conditions for it, otherwise assume primary attack
            AttackBase attack = AttackingAIController.GetCurrentAttack();
            if(attack == null)
                attack = AttackingAIController.GetComponent<Equipment>().PrimaryAttack;
            // With neither attack available, no candidate is treated as in range.
            if (attack == null)
                return false;

            return attack.IsInRange(target.gameObject);
        }
        #endregion

        #region Is Target In Ability Range
        [PreferenceScriptAttribute(@"Is Target In Ability Range", @"Preferences\Targeting")]
        public static void IsTargetInAbilityRange()
        {
            IsTargetConditionMet(IsInAbilityRange, false);
        }

        private static bool IsInAbilityRange(Faction target)
        {
            // Range comes from the ability under evaluation, measured from the attacker to the
            // candidate. Without an ability attack, no candidate matches.
            if (ActionComponent == null || ActionComponent.Ability == null || ActionComponent.Ability.Attack == null)
                return false;

            return ActionComponent.Ability.Attack.IsInRange(AttackingAIController.gameObject, target.gameObject, null);
        }
        #endregion

        #region Is Target Engaged By Anyone
        /// <summary>
        /// Is the target engaged by anyone.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Engaged By Anyone", @"Preferences\Targeting")]
        public static void IsTargetEngagedByAnyone()
        {
            IsTargetConditionMet(IsEngagedByAnyone, false);
        }

        private static bool IsEngagedByAnyone(Faction target)
        {
            // Reads the target's own engagement list rather than the attacker's. A target without
            // an AIController never matches.
            return (target.AIController != null && target.AIController.EngagedBy.Count > 0);
        }
        #endregion

        #region Is Target Engaging Anyone
        /// <summary>
        /// Is the target engaging anyone.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Engaging Anyone", @"Preferences\Targeting")]
        public static void IsTargetEngagingAnyone()
        {
            IsTargetConditionMet(IsEngagingAnyone, false);
        }

        private static bool IsEngagingAnyone(Faction target)
        {
            // Uses the target's list of enemies it engages, the reverse direction of EngagedBy
            // above.
            return (target.AIController != null && target.AIController.EngagedEnemies.Count > 0);
        }
        #endregion

        #region Is Target Threatened By Anyone
        /// <summary>
        /// Is the target threatened by anyone.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Threatened By Anyone", @"Preferences\Targeting")]
        public static void IsTargetThreatenedByAnyone()
        {
            IsTargetConditionMet(IsThreatenedByAnyone, false);
        }

        private static bool IsThreatenedByAnyone(Faction target)
        {
            // Same pattern for threat: the target's ThreatenedBy list must be non-empty.
            return (target.AIController != null && target.AIController.ThreatenedBy.Count > 0);
        }
        #endregion

        #region Is Target Threatening Anyone
        /// <summary>
        /// Is the target threatening anyone.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Threatening Anyone", @"Preferences\Targeting")]
        public static void IsTargetThreateningAnyone()
        {
            IsTargetConditionMet(IsThreateningAnyone, false);
        }

        private static bool IsThreateningAnyone(Faction target)
        {
            // Uses the target's list of enemies it threatens, the reverse direction of
            // ThreatenedBy.
            return (target.AIController != null && target.AIController.ThreatenedEnemies.Count > 0);
        }
        #endregion

        #region Is Target Stunned
        /// <summary>
        /// Is the target currently stunned.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Stunned", @"Preferences\Targeting")]
        public static void IsTargetStunned()
        {
            IsTargetConditionMet(IsStunned, false);
        }

        private static bool IsStunned(Faction target)
        {
            CharacterStats characterStats = target.CharacterStats;
            // Tests by status effect type, so a stun from any source matches.
            return characterStats != null && characterStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.Stunned);
        }
        #endregion

        #region Is Target Attacker's Animal Companion
        /// <summary>
        /// Is the target the Attacker's Animal Companion.
        /// </summary>
        [PreferenceScriptAttribute(@"Is Target Attacker's Animal Companion", @"Preferences\Targeting")]
        public static void IsTargetAttackersAnimalCompanion()
        {
            IsTargetConditionMet(IsAttackersAnimalCompanion, false);
        }

        private static bool IsAttackersAnimalCompanion(Faction target)
        {
            // Both conditions must hold: the summon type is animal companion and the attacker's
            // own summoned list holds the target. Another character's companion therefore does not
            // match.
            return ( target.SummonedCharacter.SummonType == AISummonType.AnimalCompanion && AttackingAIController.SummonedCreatureList.Contains(target.gameObject));
        }
        #endregion

        #region Is Target Health
        /// <summary>
        /// Is the target health the specified comparison.
        /// </summary>
        /// <param name="targetingOperator"></param>
        /// <param name="healthPercentage"></param>
        [PreferenceScriptAttribute(@"Is Target Health", @"Preferences\Targeting"), ScriptParam0Attribute(@"Operator", @"Comparison type to test health against.", GameData.Operator.LessThan), ScriptParam1Attribute(@"Health Percentage", @"Compare the target's health against this percentage.", @"0")]
        public static void IsTargetHealth(Game.Targeting.Operator targetingOperator, float healthPercentage)
        {
            var operatorLocal = targetingOperator;
            // Uses the float overload, comparing CurrentHealthRatio directly with the given value;
            // CompareStats adds each match. For example, LessThan with 0.5 adds a target at ratio
            // 0.3 and skips one at 0.8. Targets without Health are skipped.
            IsTargetConditionMet(operatorLocal, GetHealthPercentage, healthPercentage, false);
        }
        #endregion

        #region Is Distance To Target
        /// <summary>
        /// Is the distance between the target and the AI the specified comparison.
        /// </summary>
        /// <param name="targetingOperator"></param>
        /// <param name="distance"></param>
        [PreferenceScriptAttribute(@"Is Distance To Target", @"Preferences\Targeting"), ScriptParam0Attribute(@"Operator", @"Comparison type to test distance against.", GameData.Operator.LessThan), ScriptParam1Attribute(@"Distance", @"Compare the target's actual distance against this distance.", (System.Object)@"1")]
        public static void IsDistanceToTarget(Game.Targeting.Operator targetingOperator, float distance)
        {
            var operatorLocal = targetingOperator;
            // Float overload with GetDistance. For example, LessThan with 1 adds candidates within
            // one unit of the attacker on the 2D plane.
            IsTargetConditionMet(operatorLocal, GetDistance, distance, false);
        }

        /// <summary>
        /// Shared by this comparison and FindTargetWhereDistanceIs. It always returns a value, so
        /// no candidate is skipped.
        /// </summary>
        private static float? GetDistance(Faction target)
        {
            return Onyx.Math.Distance2D(AttackingAIController.transform.position, target.transform.position);
        }
        #endregion

        #region Is Number Of Targets In AOE
        /// <summary>
        /// Is the number of targets in the AOE around the target the specified comparison.
        /// </summary>
        /// <param name="targetingOperator"></param>
        /// <param name="count"></param>
        [PreferenceScriptAttribute(@"Is Number Of Targets In AOE", @"Preferences\Targeting"), ScriptParam0Attribute(@"Target Type", @"Target type.", "Hostile"), ScriptParam1Attribute(@"Operator", @"Comparison type to test number of targets in AOE against.", GameData.Operator.GreaterThanOrEqualTo), ScriptParam2Attribute(@"Count", @"Compare the number of targets in AOE against this count.", (System.Object)@"2")]
        public static void IsNumberOfTargetsInAOE(AutoTargetingType targetType, Game.Targeting.Operator targetingOperator, int count)
        {
            // Stored before the call because the int getter reads it for each target. The int
            // overload is chosen because the getter returns int? and count is an int.
            m_aoeTargetType = targetType;
            var operatorLocal = targetingOperator;
            IsTargetConditionMet(operatorLocal, GetNumberOfTargetsInAOE, count, false);
        }

        /// <summary>
        /// Entry point for use outside a preference call. It resolves the caster's AIController and
        /// the target's Faction and returns null if either object or component is missing. As side
        /// effects it writes m_aoeTargetType and AttackingAIController, then reuses the private
        /// counter, which still needs ActionComponent to be set.
        /// </summary>
        public static int? GetNumberOfTargetsInAOE(GameObject caster, GameObject target, Game.GameData.AutoTargetingType targetType)
        {
            if (caster == null || target == null)
                return null;

            AIController aiCaster = caster.GetComponent<AIController>();
            Faction factionTarget = target.GetComponent<Faction>();
            if (aiCaster == null || factionTarget == null)
                return null;

            m_aoeTargetType = targetType;
            AttackingAIController = aiCaster;

            return GetNumberOfTargetsInAOE(factionTarget);
        }

        /// <summary>
        /// Reused result buffer. It is cleared before each fill so counts do not carry over between
        /// targets, and its contents hold only until the next call.
        /// </summary>
        static List<GameObject> s_aoeTargets = new List<GameObject>();
        private static int? GetNumberOfTargetsInAOE(Faction target)
        {
            // Returning null drops the candidate from the comparison instead of counting it as
            // zero.
            if (ActionComponent == null || ActionComponent.Ability == null || ActionComponent.Ability.Attack == null)
                return null;
            AttackAOEGameData attaackAOE = ActionComponent.Ability.Attack.GetAttackAOEGameData();
            if (attaackAOE == null)
                return null;
            s_aoeTargets.Clear();
            // Collects AOE targets with the attacker as caster and the candidate as target,
            // choosing from the potential targets of the stored type filtered by the AOE's
            // affected death state. The hostile flag is true only for Hostile. For example, 3
            // collected with GreaterThanOrEqualTo 2 adds the candidate.
            attaackAOE.FindAoeTargetsPrefiltered(m_aoeTargetType == AutoTargetingType.Hostile, AIActionSelection.GetPotentialTargets(m_aoeTargetType, attaackAOE.AffectedTargetDeathState), s_aoeTargets, AttackingAIController.gameObject, target, null);
            return s_aoeTargets.Count;
        }
        #endregion
        #endregion

        #region Find Target

        #region Find Best Current Threat
        [PreferenceScriptAttribute(@"Find Best Current Threat", @"Preferences\Targeting")]
        public static void FindBestEngager()
        {
            // Highest score wins, and every candidate tied at that score is added.
            FindType findType = FindType.Highest;
            FindTargetWhereTraitIs(findType, GetThreateningScore);
        }

        /// <summary>
        /// Scores 2 for a threatening target the attacker is already targeting, 1 for any other
        /// threatener and 0 otherwise, so the current target is preferred. If nobody threatens the
        /// attacker, every candidate scores 0 and all of them are added.
        /// </summary>
        private static float? GetThreateningScore(Faction target)
        {
            if (AttackingAIController.IsThreatenedBy(target.AIController))
            {
                if (AttackingAIController.CurrentTarget == target.gameObject)
                    return 2.0f;
                return 1.0f;
            }
            return 0.0f;
        }
        #endregion

        #region Find Target With Highest Damage Inflicted
        [PreferenceScriptAttribute(@"Find Target With Highest Damage Inflicted", @"Preferences\Targeting")]
        public static void FindTargetWithHighestDamageInflicted()
        {
            FindType findType = FindType.Highest;
            FindTargetWhereTraitIs(findType, GetDamageInflicted);
        }

        private static float? GetDamageInflicted(Faction target)
        {
            // Only the attacker's HighestDamageInflictor scores 1. If it is not among the
            // candidates, every candidate ties at 0 and all are added.
            return (target == AttackingAIController.HighestDamageInflictor ? 1.0f : 0.0f);
        }
        #endregion

        #region Call Global Preference
        [PreferenceScriptAttribute(@"Call Global Preference", @"Preferences\Globals"), ScriptParam0Attribute(@"Global Preference", @"Name of the global preference.", @"", Scripts.BrowserType.GlobalPreference)]
        public static bool CallGlobalPreference(System.Guid id)
        {
            // Runs each stored preference call of the global preference in order through the
            // script manager. An unknown id does nothing, and the method returns false either way.
            var globalPreference = ResourceManager.GlobalScriptDataManager.GetGlobalPreference(id);
            if (globalPreference != null)
            {
                List<ScriptCall> preferences = globalPreference.Preferences;
                for (int i = 0; i < preferences.Count; ++i)
                {
                    ScriptManager.EvaluateGlobalTargetingPreference(preferences[i]);
                }
            }

            return false;
        }
        #endregion

        #region Find Target Where Health Is
        /// <summary>
        /// Find target where health is equal to lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Health Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of health.", @"Lowest")]
        public static void FindTargetWhereHealthIs(FindType findType)
        {
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetHealthPercentage);
        }

        /// <summary>
        /// Candidates without Health return null and are left out of both passes of
        /// FindTargetWhereTraitIs.
        /// </summary>
        private static float? GetHealthPercentage(Faction target)
        {
            if (target.Health != null)
                return target.Health.CurrentHealthRatio;
            return null;
        }
        #endregion

        #region Find Target Where Armor Rating Is
        /// <summary>
        /// Find target where armor rating is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        /// <param name="damageType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Armor Rating Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of armor rating.", @"Lowest"), ScriptParam1Attribute(@"Damage Type", @"Checks armor rating for this damage type.", @"All")]
        public static void FindTargetWhereArmorRatingIs(FindType findType, DamageType damageType)
        {
            // Stored for GetArmorRating, which asks CharacterStats for the armor rating against
            // this damage type.
            m_damageType = damageType;
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetArmorRating);
        }

        private static float? GetArmorRating(Faction target)
        {
            CharacterStats stats = target.CharacterStats;
            if (stats == null)
                return null;
            return stats.CalculateArmorRating(m_damageType, null);
        }
        #endregion

        #region Find Target Where Defense Is
        /// <summary>
        /// Find target where defense is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        /// <param name="defenseType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Defense Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of defense.", @"Lowest"), ScriptParam1Attribute(@"Defense Type", @"Checks defense for this defense type.", @"Fortitude")]
        public static void FindTargetWhereDefenseIs(FindType findType, DefenseType defenseType)
        {
            // Stored for GetDefense, which asks CharacterStats for the value of this defense type.
            m_defenseType = defenseType;
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetDefense);
        }

        private static float? GetDefense(Faction target)
        {
            CharacterStats stats = target.CharacterStats;
            if (stats == null)
                return null;
            return stats.CalculateDefense(m_defenseType);
        }
        #endregion

        #region Find Target Where Number Of Engagers Is
        /// <summary>
        /// Find target where the number of engagers the target has is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Number Of Engagers Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of engagers.", @"Lowest")]
        public static void FindTargetWhereNumberOfEngagersIs(FindType findType)
        {
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetNumberOfEngagers);
        }

        private static float? GetNumberOfEngagers(Faction target)
        {
            if (target.AIController == null)
                return null;
            // The attacker's own engagement is subtracted, so its current target does not rank as
            // more crowded because of the attacker. For example, a target engaged by 3 including
            // the attacker counts as 2.
            int count = target.AIController.EngagedBy.Count;
            if (AttackingAIController.IsEngaging(target.AIController))
                --count;
            return count;
        }
        #endregion

        #region Find Target Where Number Of Threats Is
        /// <summary>
        /// Find target where the number of threats the target has is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Number Of Threats Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of threats.", @"Lowest")]
        public static void FindTargetWhereNumberOfThreatsIs(FindType findType)
        {
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetNumberOfThreats);
        }

        private static float? GetNumberOfThreats(Faction target)
        {
            if (target.AIController == null)
                return null;
            // Same adjustment for threats: the attacker is not counted among the target's
            // threateners.
            int count = target.AIController.ThreatenedBy.Count;
            if (AttackingAIController.IsThreatening(target.AIController))
                --count;
            return count;
        }
        #endregion

        #region Find Target Where Class Speed Is
        /// <summary>
        /// Find target where the average class speed for the target is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Class Speed Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of class speed.", @"Highest")]
        public static void FindTargetWhereClassSpeedIs(FindType findType)
        {
            var findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetClassSpeed);
        }

        private static float? GetClassSpeed(Faction target)
        {
            if (target.CharacterStats == null)
                return null;
            // Averages AISpeedRating over the classes that have valid data and that the target
            // holds. For example, two classes rated 2 and 4 give 3.
            float found = 0;
            int count = 0;
            foreach (var c in target.CharacterStats.GetAllClassLevelData())
            {
                CharacterClassGameData classData = c.Key;
                if (!DataObject.IsNullOrEmpty(classData) && c.Value.HasClass())
                {
                    found += classData.AISpeedRating;
                    ++count;
                }
            }
            return found / count;
        }
        #endregion

        #region Find Target Where Status Effects Count Is
        /// <summary>
        /// Find target where status effects count is lowest, higher, highest, etc.
        /// </summary>
        /// <param name="findType"></param>
        /// <param name="statusEffectType"></param>
        [PreferenceScriptAttribute(@"Find Target Where Status Effects Count Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of status effects.", @"Lowest"), ScriptParam1Attribute(@"Status Effect Type", @"Checks status effects of this type.", @"Affliction")]
        public static void FindTargetWhereStatusEffectCountIs(FindType findType, StatusEffectTargetPreferenceType statusEffectType)
        {
            m_statusEffectTargetPreferenceType = statusEffectType;
            FindType findTypeLocal = findType;
            FindTargetWhereTraitIs(findTypeLocal, GetStatusEffectTargetPreferenceCount);
        }

        private static float? GetStatusEffectTargetPreferenceCount(Faction target)
        {
            if (target.CharacterStats == null)
                return null;
            StatusEffectManager stats = target.CharacterStats.StatusEffectManager;
            
            // Counts the effects that match the predicate for the stored category. The int count
            // is returned as a float to fit the trait delegate.
            if (m_statusEffectTargetPreferenceType == StatusEffectTargetPreferenceType.Hostile)
                return stats.CountStatusEffects(StatusEffectUtility.IsStatusEffectHostile);
            else if (m_statusEffectTargetPreferenceType == StatusEffectTargetPreferenceType.Beneficial)
                return stats.CountStatusEffects(StatusEffectUtility.IsStatusEffectBeneficial);
            else if (m_statusEffectTargetPreferenceType == StatusEffectTargetPreferenceType.Affliction)
                return stats.CountStatusEffects(StatusEffectUtility.IsStatusEffectAffliction);
            else if (m_statusEffectTargetPreferenceType == StatusEffectTargetPreferenceType.Inspiration)
                return stats.CountStatusEffects(StatusEffectUtility.IsStatusEffectInspiration);
            else
                return 0.0f;
        }
        #endregion

        /// <summary>
        /// Uses GetDistance, so Lowest picks the nearest candidates on the 2D plane, including
        /// every one tied at that distance.
        /// </summary>
        [PreferenceScriptAttribute(@"Find Target Where Distance Is", @"Preferences\Targeting"), ScriptParam0Attribute(@"Find Type", @"Search for the target with this amount of distance.", @"Lowest")]
        public static void FindTargetWhereDistanceIs(FindType findType)
        {
            FindTargetWhereTraitIs(findType, GetDistance);
        }
        #endregion

        #endregion

        #region Common Find/Filter Helpers

        /// <summary>
        /// Makes two passes over PotentialTargets: the first finds the extreme trait value, the
        /// second adds every candidate whose trait equals it, so all ties become preferred. The
        /// getter runs twice per candidate and must return the same value both times for the match
        /// to hold. Every FindType other than Lowest is handled as a search for the highest value.
        /// </summary>
        private static void FindTargetWhereTraitIs(FindType findType, GetTraitDelegate getTrait)
        {
            // Find potential target that has trait appropriate.
            float targetValue = float.MinValue;
            // Lowest starts from float.MaxValue so the first valid value replaces it. Example with
            // health ratios 0.4, 0.9 and 0.4 under Lowest: the first pass settles on 0.4 and the
            // second adds the first and third targets.
            if (findType == FindType.Lowest)
            {
                targetValue = float.MaxValue;
            }
            // Null traits are skipped. If no candidate has a value, targetValue keeps its starting
            // value and nothing is added unless a trait equals it.
            for (int i = 0; i < PotentialTargets.Count; i++)
            {
                Faction target = PotentialTargets[i];
                float? traitValue = getTrait(target);
                if (!traitValue.HasValue)
                {
                    continue;//not eligibile for this type!
                }
                if (findType == FindType.Lowest)
                {
                    if (traitValue == null ? false : traitValue < targetValue)
                    {
                        targetValue = traitValue.Value;
                    }
                }
                else if (traitValue == null ? false : traitValue > targetValue)
                {
                    targetValue = traitValue.Value;
                }
            }

            // Add all targets that have trait appropriate.
            for (int i = 0; i < PotentialTargets.Count; i++)
            {
                Faction target = PotentialTargets[i];
                float? traitValue = getTrait(target);
                if (!traitValue.HasValue)
                {
                    continue;//not eligibile for this type!
                }
                // Exact float equality is enough here because the compared value was produced by
                // the same getter in the first pass.
                if (traitValue.Value == targetValue
                     ? traitValue != null
                     : false)
                {
                    PreferredTargetsContainer.Add(target);
                }
            }
        }

        /// <summary>
        /// Getter shapes used by the helpers: a yes/no test, a float trait and an int trait.
        /// Returning null from a trait getter leaves that candidate out.
        /// </summary>
        private delegate bool GetTargetConditionDelegate(Faction target);
        private delegate float? GetTraitDelegate(Faction target);
        private delegate int? GetIntTraitDelegate(Faction target);

        /// <summary>
        /// Adds, through CompareStats, each candidate whose float trait passes the operator against
        /// traitCompareValue. If hardPreference is set and none passed, the whole container is
        /// emptied, including entries from earlier preferences. Every caller in this class passes
        /// false.
        /// </summary>
        private static void IsTargetConditionMet(Game.Targeting.Operator targetingOperator, Preferences.GetTraitDelegate getTrait, float traitCompareValue, bool hardPreference)
        {
            bool foundTarget = false;
            for (int i = 0; i < PotentialTargets.Count; i++)
            {
                Faction target = PotentialTargets[i];
                float? traitValue = getTrait(target);
                if (traitValue == null)
                    continue;
                if (CompareStats(targetingOperator, target, traitValue.Value, traitCompareValue))
                {
                    foundTarget = true;
                }
            }
            if (hardPreference && !foundTarget)
            {
                PreferredTargetsContainer.Clear();
            }
        }
        /// <summary>
        /// Same as the float overload but for int traits. The ints are widened to float when passed
        /// to CompareStats.
        /// </summary>
        private static void IsTargetConditionMet(Game.Targeting.Operator targetingOperator, Preferences.GetIntTraitDelegate getTrait, int traitCompareValue, bool hardPreference)
        {
            bool foundTarget = false;
            for (int i = 0; i < PotentialTargets.Count; i++)
            {
                Faction target = PotentialTargets[i];
                int? traitValue = getTrait(target);
                if (traitValue == null)
                    continue;
                if (CompareStats(targetingOperator, target, traitValue.Value, traitCompareValue))
                {
                    foundTarget = true;
                }
            }
            if (hardPreference && !foundTarget)
            {
                PreferredTargetsContainer.Clear();
            }
        }

        /// <summary>
        /// Adds each candidate for which the test is true, in PotentialTargets order, and applies
        /// the same hard-preference rule as the other overloads.
        /// </summary>
        private static void IsTargetConditionMet(GetTargetConditionDelegate getCondition, bool hardPreference)
        {
            bool foundTarget = false;
            for (int i = 0; i < PotentialTargets.Count; i++)
            {
                Faction target = PotentialTargets[i];
                if( getCondition(target) )
                {
                    PreferredTargetsContainer.Add(target);
                    foundTarget = true;
                }
            }
            if (hardPreference && !foundTarget)
            {
                PreferredTargetsContainer.Clear();
            }
        }

        /// <summary>
        /// Appends the target to PreferredTargetsContainer itself when the comparison holds and
        /// returns true. An operator not listed here adds nothing and returns false. The trait is
        /// always the left operand: LessThan with 0.3 and 0.5 tests 0.3 &lt; 0.5.
        /// </summary>
        private static bool CompareStats( Game.Targeting.Operator targetingOperator, Faction target, float targetValue, float compareValue )
        {
            switch( targetingOperator )
            {
                case Game.Targeting.Operator.Equals:
                    if( targetValue == compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
                case Game.Targeting.Operator.GreaterThan:
                    if( targetValue > compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
                case Game.Targeting.Operator.GreaterThanOrEqualTo:
                    if( targetValue >= compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
                case Game.Targeting.Operator.LessThan:
                    if( targetValue < compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
                case Game.Targeting.Operator.LessThanOrEqualTo:
                    if( targetValue <= compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
                case Game.Targeting.Operator.NotEqualTo:
                    if( targetValue != compareValue )
                    {
                        PreferredTargetsContainer.Add(target);
                        return true;
                    }
                    break;
            }

            return false;
        }
        #endregion
    }
}
