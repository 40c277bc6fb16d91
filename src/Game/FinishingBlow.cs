/*
 * Boosts weapon damage against targets at or below a health threshold, and the boost grows with
 * how far below the threshold they are. It saves its state as a small version-tagged wrapper
 * around the base ability's data. AdjustDamage multiplies the damage by the ability's bonus, then
 * by the owner's finishing-blow status-effect multiplier. Save and Load must stay mirrored, since
 * Load expects the base class's version number followed by the base data.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
    [Serializable]
    public class FinishingBlow : WeaponAttackAbility
    {
        public static readonly Guid TypeID = new Guid("d43e3e74-b210-4833-b2e1-c44984c92406");

        [Serializable]
        private class PersistentData
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        // Save version numbers
        public const int SaveVersion = 1;

        // The version we were loading into the current instance
        [NonSerialized]
        private int m_loadVersion;

        public override int GetSaveVersion()
        {
            return FinishingBlow.SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // Writes the base class's save version, not SaveVersion, ahead of the base data;
            // LoadVersion1 reads this number back and passes it to base.Load, so the two must
            // change together.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());

            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Only version 1 is understood; any other number throws before anything is read from
            // the stream.
            switch (m_loadVersion)
            {
                case 1: ///////////////////////////////
                    {
                        LoadVersion1(reader);

                        break;
                    }
                default:
                    {
                        throw new Exception("Invalid version number " + version + " passed into FinishingBlow.");
                    }
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int abilityVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, abilityVersion);
        }

        public FinishingBlowAbilityGameData FinishingBlowAbilityData
        {
            get
            {
                return GenericAbilityData as FinishingBlowAbilityGameData;
            }
        }

        public override void AdjustDamage(DamageInfo damage, StatBreakdown breakdown = null)
        {
            Health targetHealth = ComponentUtils.GetComponent<Health>(damage.Target);
            if (targetHealth != null)
            {
                float finishingBlowingTargetHealthRatio = FinishingBlowAbilityData.TargetHealthRatio;

                float targetHealthRatio = targetHealth.CurrentHealthRatio;
                float damageIncreasePercent = FinishingBlowAbilityData.BaseDamageMultiplier;

                // The base multiplier applies whenever the target has Health, but the extra bonus
                // only at or below the threshold. Example: threshold 0.25, target at 0.10, 0.02
                // per percent and no ability mods gives 0.15 below, so 0.02 × 0.15 × 100 = 0.3 is
                // added to the base.
                if (targetHealthRatio <= finishingBlowingTargetHealthRatio)
                {
                    float percentBelowThreashold = finishingBlowingTargetHealthRatio - targetHealthRatio;

                    AdjustedValue valueAdjuster = 1.0f;
                    valueAdjuster.Multiply(FinishingBlowAbilityData.BonusDamageMultiplierPerPercent);
                    // Ability mods of the finishing-blow damage type can rescale the per-percent
                    // rate before it is scaled by the distance below the threshold.
                    valueAdjuster = AdjustValueByAbilityMods(valueAdjuster, AbilityModType.FinishingBlowDamagePercentAdjustment);

                    damageIncreasePercent += valueAdjuster * percentBelowThreashold * 100.0f;
                }

                //this is abit of a doggy hack, but this bonus should apply to the displayed values, so here it goes
                damage.DamageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown,
                                                                                damageIncreasePercent,
                                                                                this));
            }

            // Applied even when the target has no Health component, so the status-effect
            // multiplier works independently of the threshold bonus.
            if (OwnerStats != null)
            {
                // This status effect is used to increase the damage granted by Finishing Blow

                damage.DamageAmount.Multiply(OwnerStats.StatusEffectManager.CalculateValueForStat(Game.GameData.StatusEffectType.FinishingBlowDamageMult, breakdown));
            }
        }

        /// <summary>
        /// Reports every object as hostile, whatever it is.
        /// </summary>
        public override bool IsHostile(GameObject enemy)
        {
            return true;
        }
    }
}
