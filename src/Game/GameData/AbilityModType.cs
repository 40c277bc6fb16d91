/*
 * What an ability mod changes about the ability it modifies (named in the data as these members).
 */
using System;

namespace Game.GameData
{
    public enum AbilityModType
    {
        AdditionalUse,
        AttackAccuracyBonus,
        AttackSpeedMultiplier,
        AddAbilityStatusEffects,
        AddAttackStatusEffects,
        FinishingBlowDamagePercentAdjustment,
        NegativeReligiousTraitMultiplier,
        ReplaceParticleFX,
        WoundThresholdAdjustment,
    }
}
