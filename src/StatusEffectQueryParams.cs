/*
 * Holds the criteria for testing whether a status effect matches a query, with two Match methods:
 * one for a live StatusEffectInstance that reports which criteria failed, and one for plain
 * StatusEffectGameData that answers yes or no. Both ask StatusEffectManager which parameter kinds
 * the effect's StatusEffectType uses and compare only those against the matching fields, so a
 * field is ignored for any effect type that does not use it. Optional predicates add checks that
 * do not depend on the effect type.
 */
using System;
using Game;
using Game.GameData;

public struct StatusEffectQueryParams
{
    public DamageType DamageType;
    public bool AllowInactive;
    /// <summary>
    /// Works together with KeywordSource: a keyword criterion fails only when the effect's keyword
    /// does not match this one and KeywordSource, if set, also lacks it.
    /// </summary>
    public KeywordGameData Keyword;
    public IKeywordSource KeywordSource;
    public RaceGameData Race;
    public CharacterClassGameData Class;
    public StatusEffectType StatusEffectType;
    public EquippableGameData Equippable;
    public AfflictionTypeGameData AfflictionType;
    public StatusEffectGameData StatusEffect;
    public WeaponType WeaponType;
    public HitType HitType;
    public SkillGameData Skill;
    /// <summary>
    /// ExtraValue and ExtraValueOperator are compared only when this is true, and only by the
    /// instance Match.
    /// </summary>
    public bool CompareExtraValue;
    public float ExtraValue;
    public Operator ExtraValueOperator;
    public GameDataOrInstance<AttackBase, AttackBaseGameData> FilterAttack;
    /// <summary>
    /// Applied only by the instance Match; DataFilter below is applied by both Match methods.
    /// </summary>
    public Predicate<StatusEffectInstance> Filter;
    public Predicate<StatusEffectGameData> DataFilter;
    /// <summary>
    /// Returns a mask of the failed criteria, so StatusEffectDataType.None means a full match.
    /// Every check runs, letting callers see all mismatches at once. For example, a damage-type
    /// effect with a different damage type that Filter also rejects returns UsesDamageTypeValue
    /// plus the int.MinValue bit.
    /// </summary>
    public StatusEffectDataType Match(StatusEffectInstance instance)
    {
        StatusEffectDataType mismatchedCriteria = StatusEffectDataType.None;
        // Flags for the parameters this effect type uses; each check below runs only when its flag
        // is set.
        StatusEffectDataType criteria = StatusEffectManager.GetStatusEffectTypeParameterFlags(instance.GameData.StatusEffectType);

        if ((criteria & StatusEffectDataType.UsesDamageTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectDamageType(instance, DamageType))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesDamageTypeValue;
        }
        if ((criteria & StatusEffectDataType.UsesKeywordValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectKeywordValue(instance, Keyword))
        {
            // A direct keyword mismatch is forgiven when KeywordSource has the effect's own
            // keyword.
            if (KeywordSource == null || !KeywordSource.HasKeyword(instance.GameData.KeywordValue))
            {
                mismatchedCriteria |= StatusEffectDataType.UsesKeywordValue;
            }
        }
        if ((criteria & StatusEffectDataType.UsesRaceTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectRace(instance, Race))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesRaceTypeValue;
        }
        if ((criteria & StatusEffectDataType.UsesStatusEffectTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectStatusEffectTypeValue(instance, StatusEffectType))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesStatusEffectTypeValue;
        }
        if ((criteria & StatusEffectDataType.UsesEquippableReferenceValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectEquippableReferenceValue(instance, Equippable))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesEquippableReferenceValue;
        }
        if ((criteria & StatusEffectDataType.UsesAfflictionReferenceValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectAfflictionTypeReferenceValue(instance, AfflictionType))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesAfflictionReferenceValue;
        }
        if ((criteria & StatusEffectDataType.UsesStatusEffectsValue) != StatusEffectDataType.None
            && !StatusEffectUtility.StatusEffectHasStatusEffectValue(instance, StatusEffect))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesStatusEffectsValue;
        }
        if ((criteria & StatusEffectDataType.UsesClassValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectCharacterClass(instance, Class))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesClassValue;
        }
        if ((criteria & StatusEffectDataType.UsesWeaponTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectWeaponType(instance, WeaponType))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesWeaponTypeValue;
        }
        // This check needs both the type flag and CompareExtraValue, so extra values cause no
        // mismatch unless a comparison is requested.
        if ((criteria & StatusEffectDataType.UsesExtraValue) != StatusEffectDataType.None
            && CompareExtraValue && !StatusEffectUtility.CompareExtraValue(instance, ExtraValue, ExtraValueOperator))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesExtraValue;
        }
        if ((criteria & StatusEffectDataType.UsesAttackFilter) != StatusEffectDataType.None
            && !StatusEffectUtility.DoesStatusEffectAttackFilterMatch(instance, FilterAttack))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesAttackFilter;
        }
        if ((criteria & StatusEffectDataType.UsesSkillValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectSkill(instance, Skill))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesSkillValue;
        }
        if ((criteria & StatusEffectDataType.UsesHitTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectAttackHitType(instance, HitType))
        {
            mismatchedCriteria |= StatusEffectDataType.UsesHitTypeValue;
        }

        // A failed predicate marks the result as a mismatch through the int.MinValue bit. Both
        // predicates set that same bit, so the mask does not say which one failed.
        if (Filter != null && !Filter(instance))
        {
            mismatchedCriteria |= (StatusEffectDataType)(int.MinValue);
        }
        if (DataFilter != null && !DataFilter(instance.GameData))
        {
            mismatchedCriteria |= (StatusEffectDataType)(int.MinValue);
        }
        return mismatchedCriteria;
    }

    /// <summary>
    /// Returns false at the first failed criterion. Unlike the instance overload, it does no
    /// ExtraValue comparison and no Filter check, and it passes origin to the attack-filter check.
    /// </summary>
    public bool Match(StatusEffectGameData effectData, IStatusEffectOrigin origin)
    {
        StatusEffectDataType criteria = StatusEffectManager.GetStatusEffectTypeParameterFlags(effectData.StatusEffectType);

        if ((criteria & StatusEffectDataType.UsesDamageTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectDamageType(effectData, DamageType))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesKeywordValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectKeywordValue(effectData, Keyword))
        {
            if (KeywordSource == null || !KeywordSource.HasKeyword(effectData.KeywordValue))
            {
                return false;
            }
        }
        if ((criteria & StatusEffectDataType.UsesRaceTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectRace(effectData, Race))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesStatusEffectTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectStatusEffectTypeValue(effectData, StatusEffectType))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesEquippableReferenceValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectEquippableReferenceValue(effectData, Equippable))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesAfflictionReferenceValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectAfflictionTypeReferenceValue(effectData, AfflictionType))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesStatusEffectsValue) != StatusEffectDataType.None
            && !StatusEffectUtility.StatusEffectHasStatusEffectValue(effectData, StatusEffect))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesClassValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectCharacterClass(effectData, Class))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesWeaponTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectWeaponType(effectData, WeaponType))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesHitTypeValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectAttackHitType(effectData, HitType))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesSkillValue) != StatusEffectDataType.None
            && !StatusEffectUtility.IsStatusEffectSkill(effectData, Skill))
        {
            return false;
        }
        if ((criteria & StatusEffectDataType.UsesAttackFilter) != StatusEffectDataType.None
            && !StatusEffectUtility.DoesStatusEffectAttackFilterMatch(effectData, origin, FilterAttack))
        {
            return false;
        }
        // Only the game-data predicate can apply here, because Filter takes a
        // StatusEffectInstance.
        if (DataFilter != null && !DataFilter(effectData))
        {
            return false;
        }
        return true;
    }
}
