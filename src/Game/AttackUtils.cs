/*
 * Stateless helpers for attack decisions: an AI's preferred attack distance, range-category
 * matching, faction-based target validity, sorting ability sources into permanent or item groups,
 * and mapping a spell-shaping factor to a power level adjustment.
 */
using System;
using Game.GameData;
using UnityEngine;
using Game;

namespace Game
{
    public static class AttackUtils 
    {
        /// <summary>
        /// Aims at 90% of the way from the minimum to the maximum attack distance, never below
        /// 0.15. Example: min 1 and max 5 gives 1 + 0.9 × 4 = 4.6. Melee attacks are then scaled by
        /// the AI character's melee distance multiplier from its status effects.
        /// </summary>
        public static float GetIdealAttackDistance(AttackBaseGameData attack, AIController aiController)
        {
            float distance = attack.MinAttackDistance + .9f*(attack.AttackDistance - attack.MinAttackDistance);

            if (aiController != null && (aiController.CharacterStats != null) )
            {
                AttackMeleeGameData meleeAttack = attack as AttackMeleeGameData;
                if(meleeAttack != null)
                {
                    distance *= aiController.CharacterStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.MeleeAttackDistanceMultiplier, attack);
                }
            }

            if(distance < .15f)
            {
                return .15f;
            }

            return distance;
        }

        /// <summary>
        /// Melee and Ranged check the attack's class; any other category matches every attack.
        /// </summary>
        public static bool MatchesRangeType(AttackBase attack, AttackRangeCategory rangeCategory)
        {
            switch (rangeCategory)
            {
            case AttackRangeCategory.Melee:
                return attack is AttackMelee;
            case AttackRangeCategory.Ranged:
                return attack is AttackRanged;
            default:
                return true;
            }
        }

        /// <summary>
        /// Throws on a null target or caster. A hostile target carrying the NonTargetable status
        /// effect is rejected before the type is checked, whatever validType asks for.
        /// </summary>
        public static bool IsValidTargetType(GameObject target, GameObject caster, TargetType validType)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            if (caster == null)
            {
                throw new ArgumentNullException("caster");
            }

            Faction casterFaction = caster.GetComponent<Faction>();
            Faction targetFaction = target.GetComponent<Faction>();

            if (casterFaction != null && targetFaction != null 
                && casterFaction.GetRelationship(targetFaction) == Relationship.Hostile)
            {
                if(targetFaction.CharacterStats != null && targetFaction.CharacterStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.NonTargetable))
                {
                    return false;
                }
            }

            bool result = false;
            switch (validType)
            {
                case TargetType.All:
                    result = true;
                    break;
                case TargetType.Hostile:
                    // Either side's faction seeing the other as hostile is enough.
                    if ((casterFaction != null && casterFaction.IsHostile(target))
                        || (targetFaction != null && targetFaction.IsHostile(caster)))
                    {
                        result = true;
                    }
                    break;
                case TargetType.Friendly:
                    // Requires a caster faction that is not hostile to the target; the target must
                    // either have no faction or not be hostile to the caster.
                    if (casterFaction != null && !casterFaction.IsHostile(target))
                    {
                        if (targetFaction == null || !targetFaction.IsHostile(caster))
                        {
                            result = true;
                        }
                    }
                    break;
                case TargetType.Ally:
                    // Both must be in the active party, or both outside it, and neither faction
                    // may be hostile to the other.
                    result = (PartyManager.Instance.IsActivePartyMember(caster) ==  PartyManager.Instance.IsActivePartyMember(target));
                    if(result)
                    {
                        if((casterFaction != null && casterFaction.IsHostile(targetFaction)) || (targetFaction != null && targetFaction.IsHostile(casterFaction)))
                        {
                            result = false;
                        }
                    }
                    break;
                case TargetType.AllyNotSelf:
                    if (target != caster && IsValidTargetType(target, caster, TargetType.Ally))
                    {
                        result = true;
                    }
                    break;
                case TargetType.AllyNotSelfOrHostile:
                    // Combines the two checks recursively; neither recursive call can reach this
                    // case again.
                    if (IsValidTargetType(target, caster, TargetType.Hostile) || IsValidTargetType(target, caster, TargetType.AllyNotSelf))
                    {
                        result = true;
                    }
                    break;
                case TargetType.NotSelf:
                    result = target != caster;
                    break;
                case TargetType.None:
                    result = false;
                    break;
                case TargetType.Self:
                    result = target == caster;
                    break;
                // Unlisted target types are invalid.
                default:
                    break;
            }

            return result;
        }

        public static bool NotIsSourcePermanent(GenericAbility ability)
        {
            return !IsSourcePermanent(ability);
        }

        /// <summary>
        /// Native, progression, script, racial and talent sources count as permanent; every other
        /// source does not.
        /// </summary>
        public static bool IsSourcePermanent(GenericAbility ability)
        {
            AbilitySource source = ability.Source;
            return source == AbilitySource.Native || 
            source == AbilitySource.Progression || 
            source == AbilitySource.Script || 
            source == AbilitySource.Racial ||
            source == AbilitySource.Talent;
        }

        /// <summary>
        /// Equipment, weapon or shield, ring and consumable sources count as items.
        /// </summary>
        public static bool IsSourceItem(GenericAbility ability)
        {
            AbilitySource source = ability.Source;
            return source == AbilitySource.Equipment ||
            source == AbilitySource.WeaponOrShield ||
            source == AbilitySource.Ring ||
            source == AbilitySource.Consumable;
        }

        /// <summary>
        /// A factor above 1 returns the high-shaping adjustment and a factor below 1 the low one;
        /// exactly 1 returns 0. Example: 1.5 gives the high adjustment.
        /// </summary>
        public static int GetPowerLevelBonusFromSpellShaping(float shapeAdjust)
        {
            if (shapeAdjust > 1)
            {
                return GlobalGameSettingsGameData.Instance.HighSpellShapingPowerLevelAdjustment;
            }
            else if (shapeAdjust < 1)
            {
                return GlobalGameSettingsGameData.Instance.LowSpellShapingPowerLevelAdjustment;
            }
            return 0;
        }
    }
}
