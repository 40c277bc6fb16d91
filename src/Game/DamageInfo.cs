/*
 * One hit: who attacked whom with which attack (or ability), the attack roll and the defense it
 * was made against, the outcome (miss, graze, hit or crit) and the damage as it is adjusted along
 * the way (rolled base, hit-type multiplier, armor, procs). The combat code fills it in as it
 * resolves the hit; the health, status effect, log and UI code read it afterwards. Effects the hit
 * applies take the hit as their origin, which answers as the attack (or ability) that made it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game
{
    public class DamageInfo : IStatusEffectOrigin
    {
        /// <summary>
        /// Taken from attack.Owner or ability.Owner by the constructors. The status effect owner
        /// query returns this field.
        /// </summary>
        public GameObject Attacker;
        public GameObject Target;
        public AttackBase Attack;
        public GenericAbility Ability;
        public DamageData Damage;

        /// <summary>The damage of the hit; a field so that it can be adjusted in place.</summary>
        public AdjustedValue DamageAmount;
        public DamageType DamageType;
        /// <summary>
        /// Stays None unless a constructor copies it from the attack data or the ability caller.
        /// </summary>
        public DefenseType DefendedBy = DefenseType.None;
        public HitType HitType = HitType.Hit;
        /// <summary>
        /// Kept apart from HitType, so the outcome before any later change to HitType can still be
        /// read.
        /// </summary>
        public HitType OriginalHitType = HitType.Hit;
        public StatusEffectType AttackerStatModHitChange = StatusEffectType.None;
        public StatusEffectType DefenderStatModHitChange = StatusEffectType.None;

        public int RawHitRoll;
        public int AccuracyRating;
        public int DefenseRating;
        public StatBreakdown AccuracyRatingBreakdown;
        public StatBreakdown DefenseRatingBreakdown;
        public StatBreakdown DamageBreakdown;
        public AdjustedValue PenetrationRating;
        public StatBreakdown PenetrationRatingBreakdown;
        public AdjustedValue ArmorRating;
        public StatBreakdown ArmorRatingBreakdown;

        public float FinalAdjustedDamage;
        public float ArmorAdjustedDamage;
        public float PostDtDamageMult = 1f;
        /// <summary>
        /// Read from the target's Health when the DamageInfo is built, before any damage is
        /// applied. Stays 0 if the target is null or has no Health.
        /// </summary>
        public float TargetOriginalHealth;
        /// <summary>
        /// One slot per damage type, indexed by the DamageType value, which GetDamageReport walks
        /// by index.
        /// </summary>
        public float[] ProcDamage = new float[(int)DamageType.Count];
        public List<DamageProc> AdditionalProcs = new List<DamageProc>();
        public List<StatusEffectInstance> NegatedEffects = new List<StatusEffectInstance>();

        public bool AttackIsHostile;
        public bool AttackAbsorbed;
        public bool Immune;
        public bool IsForcedMiss;
        public bool IsResisted;
        public bool IsReflected;
        public bool IsNoPen;
        public bool IsIneffective;
        public bool IsKillingBlow;
        public bool IsSecondary;
        public bool NegateEffects;
        public bool TargetPreviouslyDead;
        public bool WeaponFocusApplied;

        private readonly List<string> m_attackEffects = new List<string>();

        public DamageInfo()
        {
        }

        /// <summary>
        /// Attack-based hit. With a null attack, only the target, the damage amount and the
        /// target's health are set.
        /// </summary>
        public DamageInfo(GameObject target, float damage, AttackBase attack)
        {
            Target = target;
            DamageAmount = damage;
            Attack = attack;
            if (attack != null)
            {
                Attacker = attack.Owner;
                Ability = attack.AbilityOrigin;
                Damage = attack.AttackData.DamageData;
                // DamageType falls back to None when the attack data has no damage data.
                DamageType = Damage != null ? Damage.DamageType : DamageType.None;
                DefendedBy = attack.AttackData.DefendedBy;
                // Hostile only when the attack data's hostility override is explicitly Hostile.
                AttackIsHostile = attack.AttackData.HostilityOverride == HostilityType.Hostile;
            }
            RememberTargetHealth();
        }

        /// <summary>
        /// Ability-based hit with no damage data. It is always marked hostile.
        /// </summary>
        public DamageInfo(GameObject target, DefenseType defendedBy, GenericAbility ability)
        {
            Target = target;
            DefendedBy = defendedBy;
            Ability = ability;
            Attacker = ability != null ? ability.Owner : null;
            AttackIsHostile = true;
            RememberTargetHealth();
        }

        private void RememberTargetHealth()
        {
            Health health = Target != null ? Target.GetComponent<Health>() : null;
            if (health != null) TargetOriginalHealth = health.CurrentHealth;
        }

        public AttackBaseGameData AttackData { get { return Attack != null ? Attack.AttackData : null; } }

        public GameDataOrInstance<AttackBase, AttackBaseGameData> AttackOrData
        {
            get { return new GameDataOrInstance<AttackBase, AttackBaseGameData>(Attack); }
        }

        public bool IsEmpowered { get { return (Attack != null && Attack.Empowered) || (Ability != null && Ability.Empowered); } }

        public float DamageBase
        {
            get { return DamageAmount.BaseValue; }
            // Assigning replaces DamageAmount with a new value built from the float.
            set { DamageAmount = value; }
        }

        public float MinDamage { get { return Damage != null ? Damage.Minimum : 0f; } }
        public float MaxDamage { get { return Damage != null ? Damage.Maximum : 0f; } }

        public bool IsMiss
        {
            get { return HitType == HitType.Miss; }
            // Setting false only turns a Miss back into a plain Hit; any other outcome is left
            // unchanged. The graze and crit setters work the same way.
            set { if (value) HitType = HitType.Miss; else if (HitType == HitType.Miss) HitType = HitType.Hit; }
        }

        public bool IsGraze
        {
            get { return HitType == HitType.Graze; }
            set { if (value) HitType = HitType.Graze; else if (HitType == HitType.Graze) HitType = HitType.Hit; }
        }

        public bool IsPlainHit
        {
            get { return HitType == HitType.Hit; }
            // Setting false does nothing, because there is no outcome to fall back to.
            set { if (value) HitType = HitType.Hit; }
        }

        public bool IsCriticalHit
        {
            get { return HitType == HitType.Crit; }
            set { if (value) HitType = HitType.Crit; else if (HitType == HitType.Crit) HitType = HitType.Hit; }
        }

        public void RememberAccuracy(int accuracy, StatBreakdown breakdown) { AccuracyRating = accuracy; AccuracyRatingBreakdown = breakdown; }
        public void RememberDefense(int defense, StatBreakdown breakdown) { DefenseRating = defense; DefenseRatingBreakdown = breakdown; }
        public void RememberDamage(StatBreakdown breakdown) { DamageBreakdown = breakdown; }
        public void RememberPenetrationRating(AdjustedValue penetration, StatBreakdown breakdown) { PenetrationRating = penetration; PenetrationRatingBreakdown = breakdown; }
        public void RememberArmorRating(AdjustedValue armor, StatBreakdown breakdown) { ArmorRating = armor; ArmorRatingBreakdown = breakdown; }

        /// <summary>
        /// Miss gives 0 and a plain Hit gives 1. Graze and crit use the global settings when
        /// present, else 0.5 and 1.25.
        /// </summary>
        public float GetHitTypeDamageMultiplier()
        {
            GlobalGameSettingsGameData settings = GlobalGameSettingsGameData.Instance;
            switch (HitType)
            {
                case HitType.Miss: return 0f;
                case HitType.Graze: return settings != null ? settings.GrazeDamageMult : 0.5f;
                case HitType.Crit: return settings != null ? settings.CritDamageMult : 1.25f;
                default: return 1f;
            }
        }

        /// <summary>Scales the damage by the outcome of the roll: nothing on a miss, less on a graze, more on a crit.</summary>
        public void ApplyHitTypeDamageMultiplier(StatBreakdown breakdown = null)
        {
            // The multiplier goes through the breakdown, labelled with the hit type's display
            // string, so the breakdown records the step.
            DamageAmount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, GetHitTypeDamageMultiplier(), GuiStringTable.GetHitTypeString(HitType)));
        }

        /// <summary>The damage this hit would do to an amount rolled elsewhere.</summary>
        public float AdjustDamage(float damage)
        {
            // For example, a graze without global settings and PostDtDamageMult at 1 turns 20
            // damage into 20 × 0.5 × 1 = 10.
            return damage * GetHitTypeDamageMultiplier() * PostDtDamageMult;
        }

        public void GetDamageProcs(List<DamageProc> procs)
        {
            // The data's own procs come first, then those added to this hit.
            if (Damage != null && Damage.DamageProcs != null) procs.AddRange(Damage.DamageProcs);
            procs.AddRange(AdditionalProcs);
        }

        public IStatusEffectOrigin GetOrigin()
        {
            // Prefers the attack over the ability. All the IStatusEffectOrigin members below
            // forward to this origin and fall back to empty values when both are null.
            return Attack != null ? Attack : Ability;
        }

        private static readonly KeywordGameData[] s_noKeywords = new KeywordGameData[0];

        public bool HasKeyword(KeywordGameData keyword) { IStatusEffectOrigin o = GetOrigin(); return o != null && o.HasKeyword(keyword); }
        public IEnumerable<KeywordGameData> GetKeywords() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetKeywords() : s_noKeywords; }
        public Guid GetUniqueID() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetUniqueID() : Guid.Empty; }
        public FormattableTarget GetSelfTarget() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetSelfTarget() : default(FormattableTarget); }
        public SpriteKey GetSpriteIcon() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetSpriteIcon() : default(SpriteKey); }
        /// <summary>
        /// Unlike the other origin members, this one answers with the attacker rather than the
        /// origin's own owner.
        /// </summary>
        public GameObject GetStatusEffectOriginGameObjectOwner() { return Attacker; }
        public float GetStatusEffectDurationOverride() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetStatusEffectDurationOverride() : 0f; }
        public void OnEffectClear(StatusEffectInstance statusEffect) { IStatusEffectOrigin o = GetOrigin(); if (o != null) o.OnEffectClear(statusEffect); }
        public bool HasAdditionalStatusEffectKeyword(KeywordGameData keyword) { IStatusEffectOrigin o = GetOrigin(); return o != null && o.HasAdditionalStatusEffectKeyword(keyword); }
        public IEnumerable<KeywordGameData> GetAdditionalStatusEffectKeywords() { IStatusEffectOrigin o = GetOrigin(); return o != null ? o.GetAdditionalStatusEffectKeywords() : s_noKeywords; }

        public string GetName(Gender gender)
        {
            // Prefers the ability's name over the attack's, the reverse of GetOrigin's order. With
            // neither, the name is empty.
            if (Ability != null) return Ability.GetName(gender);
            return Attack != null ? Attack.GetName(gender) : string.Empty;
        }

        public void AddAttackEffect(string effect) { m_attackEffects.Add(effect); }

        /// <summary>
        /// Joins the effects in the order they were added, separated by the localised comma.
        /// </summary>
        public string GetExtraAttackEffects() { return string.Join(GuiStringTable.Comma(), m_attackEffects.ToArray()); }

        public void GetToHitReport(GameObject attacker, GameObject target, StringBuilder report)
        {
            // For example, a roll of 60 with accuracy 30 against defense 50 gives "60 + 30 - 50 =
            // 40: Hit".
            report.AppendFormat("{0} + {1} - {2} = {3}: {4}", RawHitRoll, AccuracyRating, DefenseRating, RawHitRoll + AccuracyRating - DefenseRating, HitType);
        }

        public void GetDamageReport(StringBuilder report)
        {
            // Shows the final damage when it is above 0, else the current DamageAmount, with at
            // most one decimal. For example, 12.34 prints as "12.3".
            report.AppendFormat("{0:#0.#} {1}", FinalAdjustedDamage > 0f ? FinalAdjustedDamage : (float)DamageAmount, DamageType);
            for (int i = 0; i < ProcDamage.Length; i++)
                if (ProcDamage[i] > 0f) report.AppendFormat(" + {0:#0.#} {1}", ProcDamage[i], (DamageType)i);
        }

        public void SimpleAttackReport(string format, string attackerName, string targetName, string extraEffects, StringBuilder message)
        {
            // The format receives the attacker name, target name, hit type and damage rounded to a
            // whole number as arguments 0 to 3.
            message.AppendFormat(format, attackerName, targetName, HitType, Mathf.Round(FinalAdjustedDamage > 0f ? FinalAdjustedDamage : (float)DamageAmount));
            if (!string.IsNullOrEmpty(extraEffects)) message.Append(' ').Append(extraEffects);
        }

        public void SimpleAttackReportNoDamage(string format, string attackerName, string targetName, StringBuilder message)
        {
            message.AppendFormat(format, attackerName, targetName, HitType);
        }

        public void SimpleMissReport(string format, string attackerName, string targetName, StringBuilder message)
        {
            // Always reports Miss, whatever HitType holds.
            message.AppendFormat(format, attackerName, targetName, HitType.Miss);
        }

        public void SimpleImmuneReport(string format, string attackerName, string targetName, StringBuilder message)
        {
            message.AppendFormat(format, attackerName, targetName, "immune");
        }
    }
}
