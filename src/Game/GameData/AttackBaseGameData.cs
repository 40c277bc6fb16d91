/*
 * Describes one attack as game data and answers rules and tooltip questions about it. Nearly every
 * setting is a pass-through property that reads the AttackBaseComponent linked in
 * AssignComponentLinks, and most methods pair that data with an optional runtime AttackBase
 * through GetAttackOrData, preferring the instance's recovery time and attack variation when one
 * is given. GetAdditionalAttacks walks the linked AttackOnImpact, ExtraAttack and status-effect
 * attacks under a per-object flag that stops cycles, and the recursive queries for defenses,
 * damages, hostility, damage types and durations all go through it. GetString builds the
 * multi-line stat block and collects effect text into a shared StringEffects that nested attacks
 * also write into. Keywords are gathered into a set on first use and kept for the life of the
 * object.
 */
#pragma warning disable 0219, 0649

namespace Game.GameData
{
    using Game.UI;
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using UnityEngine;

    /// <summary>
    /// Holds no attack settings of its own. Each pass-through property below reads
    /// AttackBaseComponent on every access, so all of them reflect the component that
    /// AssignComponentLinks linked. Before that link is made the component is null, and reading any
    /// of those properties dereferences it.
    /// </summary>
    public class AttackBaseGameData : GameDataObject, IKeywordSource, IStatusEffectContextDataSource, IStatusEffectOriginLite, IStatusEffectContextSource, IDisplayName, IIcon
    {
        /// <summary>
        /// Set only in AssignComponentLinks. After that call it holds either the component found on
        /// this object or the shared AttackBaseComponent.Empty, so it is not null from then on.
        /// </summary>
        public AttackBaseComponent AttackBaseComponent
        {
            get;
            private set;
        }

        public List<KeywordGameData> Keywords
        {
            get { return AttackBaseComponent.Keywords; }
        }

        public float AttackDistance
        {
            get { return AttackBaseComponent.AttackDistance; }
        }

        public float MinAttackDistance
        {
            get { return AttackBaseComponent.MinAttackDistance; }
        }

        public AttackVariationGameData AttackVariation
        {
            get { return AttackBaseComponent.AttackVariation; }
        }

        /// <summary>
        /// The Guid and the resolved AttackVariation are read from the component separately, and
        /// nothing in this class keeps them in step. The other ID properties below pair with their
        /// objects in the same way.
        /// </summary>
        public Guid AttackVariationID
        {
            get { return AttackBaseComponent.AttackVariationID; }
        }

        public bool UseParentEquippableHand
        {
            get { return AttackBaseComponent.UseParentEquippableHand; }
        }

        public CastSpeedGameData CastSpeed
        {
            get { return AttackBaseComponent.CastSpeed; }
        }

        public Guid CastSpeedID
        {
            get { return AttackBaseComponent.CastSpeedID; }
        }

        public RecoveryTimeGameData RecoveryTime
        {
            get { return AttackBaseComponent.RecoveryTime; }
        }

        public Guid RecoveryTimeID
        {
            get { return AttackBaseComponent.RecoveryTimeID; }
        }

        public TacticalActionType OverrideTacticalActionType
        {
            get { return AttackBaseComponent.OverrideTacticalActionType; }
        }

        public float ImpactDelay
        {
            get { return AttackBaseComponent.ImpactDelay; }
        }

        public AttackForcedTarget ForcedTarget
        {
            get { return AttackBaseComponent.ForcedTarget; }
        }

        public TargetType AffectedTargetType
        {
            get { return AttackBaseComponent.AffectedTargetType; }
        }

        public PrerequisiteData AffectedTargetConditional
        {
            get { return AttackBaseComponent.AffectedTargetConditional; }
        }

        public DeathState AffectedTargetDeathState
        {
            get { return AttackBaseComponent.AffectedTargetDeathState; }
        }

        public HostilityType HostilityOverride
        {
            get { return AttackBaseComponent.HostilityOverride; }
        }

        /// <summary>
        /// The sign matters. AddEffects shows a negative value as a pull by its absolute distance,
        /// and IsHostile treats any non-zero value as hostile.
        /// </summary>
        public float PushDistance
        {
            get { return AttackBaseComponent.PushDistance; }
        }

        public bool FaceTarget
        {
            get { return AttackBaseComponent.FaceTarget; }
        }

        public float AccuracyBonus
        {
            get { return AttackBaseComponent.AccuracyBonus; }
        }

        public float PenetrationRating
        {
            get { return AttackBaseComponent.PenetrationRating; }
        }

        public DamageData DamageData
        {
            get { return AttackBaseComponent.DamageData; }
        }

        public bool RequiresHitObject
        {
            get { return AttackBaseComponent.RequiresHitObject; }
        }

        public List<KeywordGameData> StatusEffectKeywords
        {
            get { return AttackBaseComponent.StatusEffectKeywords; }
        }

        public List<StatusEffectGameData> StatusEffects
        {
            get { return AttackBaseComponent.StatusEffects; }
        }

        /// <summary>
        /// Read here only by AddEffects, which then puts the "choose at random" lead text in front
        /// of the status effect list.
        /// </summary>
        public bool RandomizeStatusEffect
        {
            get { return AttackBaseComponent.RandomizeStatusEffect; }
        }

        public bool CanGraze
        {
            get { return AttackBaseComponent.CanGraze; }
        }

        public bool CanCrit
        {
            get { return AttackBaseComponent.CanCrit; }
        }

        public DefenseType DefendedBy
        {
            get { return AttackBaseComponent.DefendedBy; }
        }

        public DefenseType AfflictionsDefendedBy
        {
            get { return AttackBaseComponent.AfflictionsDefendedBy; }
        }

        public AfflictionModifier AfflictionApplicationModifier
        {
            get { return AttackBaseComponent.AfflictionApplicationModifier; }
        }

        public string SubstituteHitVisualEffect
        {
            get { return AttackBaseComponent.SubstituteHitVisualEffect; }
        }

        public AttackBaseVisualEffect[] VisualEffects
        {
            get { return AttackBaseComponent.VisualEffects; }
        }

        /// <summary>
        /// Followed by GetAdditionalAttacks, CacheKeywords, GetAttackAOEGameData,
        /// GetPenetrationString and the private AddEffects. A chain of these links can lead back to
        /// this object, which is the case the m_loopedAttack guard exists for.
        /// </summary>
        public AttackBaseGameData AttackOnImpact
        {
            get { return AttackBaseComponent.AttackOnImpact; }
        }

        public Guid AttackOnImpactID
        {
            get { return AttackBaseComponent.AttackOnImpactID; }
        }

        public AttackBaseGameData ExtraAttack
        {
            get { return AttackBaseComponent.ExtraAttack; }
        }

        public Guid ExtraAttackID
        {
            get { return AttackBaseComponent.ExtraAttackID; }
        }

        public EffectAttachType LaunchBone
        {
            get { return AttackBaseComponent.LaunchBone; }
        }

        public EffectAttachType HitBone
        {
            get { return AttackBaseComponent.HitBone; }
        }

        public ScreenShakeType OnHitShakeDuration
        {
            get { return AttackBaseComponent.OnHitShakeDuration; }
        }

        public ScreenShakeType OnHitShakeStrength
        {
            get { return AttackBaseComponent.OnHitShakeStrength; }
        }

        public NoiseLevelGameData NoiseLevel
        {
            get { return AttackBaseComponent.NoiseLevel; }
        }

        public Guid NoiseLevelID
        {
            get { return AttackBaseComponent.NoiseLevelID; }
        }

        public bool AllReactNoise
        {
            get { return AttackBaseComponent.AllReactNoise; }
        }

        public HitType InterruptsOn
        {
            get { return AttackBaseComponent.InterruptsOn; }
        }

        public HitReactType InterruptType
        {
            get { return AttackBaseComponent.InterruptType; }
        }

        public float TargetAngle
        {
            get { return AttackBaseComponent.TargetAngle; }
        }

        /// <summary>
        /// Used by both IsValidTarget and DecisionTreeIsValidTarget. They reject a target whose
        /// status effect manager already holds an effect from the same ability origin.
        /// </summary>
        public bool ApplyOnceOnly
        {
            get { return AttackBaseComponent.ApplyOnceOnly; }
        }

        public bool PathsToTarget
        {
            get { return AttackBaseComponent.PathsToTarget; }
        }

        public bool HideFromCombatLog
        {
            get { return AttackBaseComponent.HideFromCombatLog; }
        }

        /// <summary>
        /// GetAdditionalAttacks reads this flag on the linked child attack, not on the parent. It
        /// decides whether the child appears when the Tooltip flag is passed.
        /// </summary>
        public bool AdditionalAttackOnTooltip
        {
            get { return AttackBaseComponent.AdditionalAttackOnTooltip; }
        }

        public bool DoesNotApplyDamage
        {
            get { return AttackBaseComponent.DoesNotApplyDamage; }
        }

        public bool TreatAsWeapon
        {
            get { return AttackBaseComponent.TreatAsWeapon; }
        }

        public BounceAttackData BounceData
        {
            get { return AttackBaseComponent.BounceData; }
        }

        public PrerequisiteData AttackValidityConditional
        {
            get { return AttackBaseComponent.AttackValidityConditional; }
        }

        public const string DataTypeID = "78969bd4-db6f-4684-8cb5-c55f8758c36f";
        public const string BundleName = "attacks";

        private static AttackBaseGameData s_empty;
        
        /// <summary>
        /// Created on first access and then shared by every caller. InitEmptyGameDataObject runs
        /// once, right after construction, before the object is handed out.
        /// </summary>
        public static AttackBaseGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new AttackBaseGameData();
                    s_empty.InitEmptyGameDataObject();
                }

                return s_empty;
            }
        }

        /// <summary>
        /// Runs the base linking first, then looks up the attack component. When the object has
        /// none, the shared AttackBaseComponent.Empty is used, so the pass-through properties read
        /// defaults instead of dereferencing null.
        /// </summary>
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            
            AttackBaseComponent = GetComponent(typeof(AttackBaseComponent)) as AttackBaseComponent;
            if (AttackBaseComponent == null)
            {
                AttackBaseComponent = AttackBaseComponent.Empty;
            }
        }

        /// <summary>
        /// Wraps a runtime attack, which may be null, together with this data. Stat calculations
        /// downstream can then use live instance values when an instance exists and fall back to
        /// this data otherwise.
        /// </summary>
        protected GameDataOrInstance<AttackBase, AttackBaseGameData> GetAttackOrData(AttackBase instance)
        {
            return new GameDataOrInstance<AttackBase, AttackBaseGameData>(instance, this);
        }

        /// <summary>
        /// Fills the caller's defense flags and distinct accuracy values for this attack and for
        /// every tooltip-visible additional attack. The defenses array is indexed by the
        /// DefenseType value, so it needs a slot for every defense type. Accuracy is computed once
        /// per defended channel and added only when not already present. An attack defended by two
        /// types at the same accuracy therefore adds one entry.
        /// </summary>
        public virtual void GetAllDefenses(CharacterStats attacker, GenericAbility ability, AttackBase instance, bool[] defenses, IList<int> accuracies)
        {
            // An explicit ability wins. Otherwise the instance's ability origin is used, and with
            // neither, accuracy is computed with a null ability.
            ability = ability ?? (instance == null ? null : instance.AbilityOrigin);
            if (DefendedBy != DefenseType.None)
            {
                defenses[(int)DefendedBy] = true;
                int curAccuracy = attacker.CalculateAccuracyForUi(GetAttackOrData(instance), ability);
                if (!accuracies.Contains(curAccuracy))
                    accuracies.Add(curAccuracy);
            }

            if (AfflictionsDefendedBy != DefenseType.None)
            {
                defenses[(int)AfflictionsDefendedBy] = true;
                int curAccuracy = attacker.CalculateAccuracyForUi(GetAttackOrData(instance), ability);
                if (!accuracies.Contains(curAccuracy))
                    accuracies.Add(curAccuracy);
            }

            var owner = ComponentUtils.GetGameObject(attacker);
            // Additional attacks get the resolved ability but a null instance, so their accuracy
            // comes from data. The recursion relies on the guard in GetAdditionalAttacks to stop
            // at cycles.
            foreach (var additionalAttack in GetAdditionalAttacks(owner, null, AdditionalAttacksFlags.Tooltip))
            {
                additionalAttack.GetAllDefenses(attacker, ability, null, defenses, accuracies);
            }
        }

        /// <summary>
        /// Appends display strings for damage and penetration for this attack and its
        /// tooltip-visible additional attacks. The lists are passed by ref because they are created
        /// here, with capacity two, only when something is added. A caller that passes null gets
        /// null back when nothing qualifies.
        /// </summary>
        public virtual void GetAllDamages(CharacterStats attacker, GenericAbilityGameData abilityData, AttackBase instance, ref List<string> damages, ref List<string> penetrations)
        {
            var weaponData = abilityData as WeaponAttackAbilityGameData;

            if (DoesDamage)
            {
                // A weapon attack ability scales the damage text by its BonusDamageMultiplier. Any
                // other ability, or none, uses 1.
                var multiplier = 1f;
                if (weaponData != null)
                {
                    multiplier = weaponData.BonusDamageMultiplier;
                }
                
                if (damages == null)
                    damages = new List<string>(2);
                damages.Add(DamageData.GetString(attacker, null, GetAttackOrData(instance), multiplier));
            }

            var owner = ComponentUtils.GetGameObject(attacker);
            // Penetration is listed when the attack deals non-raw damage or carries a status
            // effect that deals non-raw damage. Raw-only damage lists no penetration.
            if (DoesDamageExceptRaw || HasOffensiveDamageDealingStatusEffectExceptRaw)
            {
                if (penetrations == null)
                    penetrations = new List<string>(2);
                var breakdown = StatBreakdownUtility.AllocatePenetrationBreakdown();
                AdjustedValue penetration = CalculatePenetration(instance, owner, null, breakdown);
                // The weapon bonus is added after CalculatePenetration, so the multiplier applied
                // inside does not scale it. For example, a calculated 8.4 with a weapon bonus of 2
                // shows 10.4.
                if (weaponData != null)
                {
                    penetration += StatBreakdown.AddAdditiveBonus(breakdown, weaponData.BonusPenetration, weaponData);
                }
                // Total is set only after the weapon bonus, so the formatted breakdown shows the
                // sum.
                breakdown.Total = penetration;
                var penetrationString = TextUtils.FormatBase(breakdown) + DamageData.GetDamageTypeString();
                penetrations.Add(penetrationString);
            }

            foreach (var attack in GetAdditionalAttacks(owner, null, AdditionalAttacksFlags.Tooltip))
            {
                // Each additional attack gets the same abilityData, so it also picks up the
                // weapon's damage multiplier and penetration bonus.
                attack.GetAllDamages(attacker, abilityData, null, ref damages, ref penetrations);
            }
        }

        /// <summary>
        /// Rounds with Mathf.RoundToInt, which sends halves to the even integer: 2.5 gives 2 and
        /// 3.5 gives 4. When a breakdown is supplied, the bonus is recorded in it against this data
        /// object.
        /// </summary>
        public int GetAccuracyBonus(StatBreakdown breakdown = null)
        {
            return StatBreakdown.AddAdditiveBonus(breakdown, Mathf.RoundToInt(AccuracyBonus), this);
        }

        /// <summary>
        /// Base value 1; derived attack types can override it.
        /// </summary>
        public virtual float EffectValueMultiplier
        {
            get { return 1f; }
        }

        /// <summary>
        /// True only when all three hold: damage is not switched off, a damage type other than None
        /// is set, and the damage data itself reports damage.
        /// </summary>
        public bool DoesDamage
        {
            get { return !DoesNotApplyDamage && DamageData.DamageType != DamageType.None && DamageData.DoesDamage; }
        }

        /// <summary>
        /// Used by the penetration paths in GetAllDamages and GetPenetrationString, so damage typed
        /// Raw shows no penetration.
        /// </summary>
        public bool DoesDamageExceptRaw
        {
            get { return DoesDamage && DamageData.DamageType != DamageType.Raw; }
        }

        /// <summary>
        /// Returns at the first damaging status effect, and an empty list gives false. The list and
        /// its entries are read without null checks.
        /// </summary>
        public bool HasOffensiveDamageDealingStatusEffect
        {
            get
            {
                var effects = StatusEffects;
                int count = effects.Count;
                for (int i = 0; i < count; i++)
                {
                    if (effects[i].IsDamageDealing)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool HasOffensiveDamageDealingStatusEffectExceptRaw
        {
            get
            {
                var effects = StatusEffects;
                int count = effects.Count;
                for (int i = 0; i < count; i++)
                {
                    if (effects[i].IsDamageDealingExceptRaw)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// A long cast needs both a variation that supports looping for this owner and a positive
        /// cast-speed duration. Either one alone is not enough.
        /// </summary>
        private bool GetIsLongCast(GameObject owner)
        {
            return AttackVariation.GetSupportsLooping(owner) && CastSpeed.Duration > 0f;
        }

        /// <summary>
        /// When an instance is given, only its recovery time is checked; otherwise the data's is
        /// used. Only an exact 0f counts as free.
        /// </summary>
        protected virtual bool GetIsFreeAction(AttackBase instance)
        {
            return (instance != null && instance.RecoveryTime.Duration == 0f)
                || (instance == null && RecoveryTime.Duration == 0f);
        }

        /// <summary>
        /// Priority is a non-None override, then a long cast, then zero recovery, else Standard. A
        /// looping variation with CastSpeed 2 and recovery 0 reports Cast rather than Free, because
        /// the long-cast test comes first.
        /// </summary>
        public TacticalActionType GetActionType(AttackBase instance, GameObject owner)
        {
            if (OverrideTacticalActionType != TacticalActionType.None)
            {
                return OverrideTacticalActionType;
            }

            if (GetIsLongCast(owner))
            {
                return TacticalActionType.Cast;
            }

            if (GetIsFreeAction(instance))
            {
                return TacticalActionType.Free;
            }

            return TacticalActionType.Standard;
        }

        /// <summary>
        /// Returns true at the first hostile sign, in this order: damage, push, interrupt, hostile
        /// status effect, hostile additional attack. A non-Default HostilityOverride skips all of
        /// these: Hostile gives true and any other value gives false.
        /// </summary>
        public virtual bool IsHostile(IStatusEffectOrigin origin, GameObject target)
        {
            if (HostilityOverride != HostilityType.Default)
            {
                return HostilityOverride == HostilityType.Hostile;
            }

            // Any damage at all means it's hostile.
            if (DoesDamage)
            {
                return true;
            }

            if (PushDistance != 0f)
            {
                return true;
            }

            if (InterruptsOn != HitType.None)
            {
                return true;
            }

            // Any hostile status effect equals hostile.
            if (StatusEffects.Count > 0)
            {
                // When the target has no CharacterStats, any hostile status effect counts without
                // CanApplyHostilityCheck. With stats, the effect must also pass that check, with
                // the target's stats passed as both the target and the last argument.
                var targetStats = ComponentUtils.GetComponent<CharacterStats>(target);
                foreach (var effect in StatusEffects)
                {
                    if (effect != null && effect.IsHostile)
                    {
                        if (targetStats == null || effect.CanApplyHostilityCheck(targetStats, origin, targetStats))
                            return true;
                    }
                }
            }

            // The caster comes from the origin when there is one. Additional attacks are walked
            // with ExcludeStatusEffects, so status-effect attacks are not consulted here.
            var caster = origin == null ? null : origin.GetStatusEffectOriginGameObjectOwner();
            foreach (var additionalAttack in GetAdditionalAttacks(caster, target, AdditionalAttacksFlags.ExcludeStatusEffects))
            {
                if (additionalAttack.IsHostile(origin, target))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks one level deep: this object first, then AttackOnImpact, then ExtraAttack, and the
        /// first non-empty AoE data wins. Empty AoE data counts as absent, and the method returns
        /// null rather than an empty object.
        /// </summary>
        public AttackAOEGameData GetAttackAOEGameData()
        {
            AttackAOEGameData attackAOE = this as AttackAOEGameData;
            if (DataObject.IsNullOrEmpty(attackAOE))
            {
                attackAOE = AttackOnImpact as AttackAOEGameData;
            }
            if (DataObject.IsNullOrEmpty(attackAOE))
            {
                attackAOE = ExtraAttack as AttackAOEGameData;
            }

            if (!DataObject.IsNullOrEmpty(attackAOE))
            {
                return attackAOE;
            }
            return null;
        }

        /// <summary>
        /// A caster carrying an AttacksTargetAll status effect widens the data's target type. Self
        /// stays Self. AllyNotSelf, AllyNotSelfOrHostile and NotSelf become NotSelf. Every other
        /// value, Hostile for example, becomes All. Without that effect, or without a status effect
        /// manager, AffectedTargetType is returned unchanged.
        /// </summary>
        public TargetType GetAffectedTargetType(GameObject caster)
        {
            var statusEffectManager = ComponentUtils.GetComponent<StatusEffectManager>(caster);
            if (statusEffectManager != null && statusEffectManager.HasStatusEffectByType(StatusEffectType.AttacksTargetAll))
            {
                switch (AffectedTargetType)
                {
                    case TargetType.Self:
                        return TargetType.Self;

                    case TargetType.AllyNotSelf:
                    case TargetType.AllyNotSelfOrHostile:
                    case TargetType.NotSelf:
                        return TargetType.NotSelf;

                    default:
                        return TargetType.All;
                }
            }

            return AffectedTargetType;
        }

        public bool HasStatusEffectOfType(StatusEffectType effectType)
        {
            if (StatusEffects != null)
            {
                for (var i = 0; i < StatusEffects.Count; i++)
                {
                    if (StatusEffects[i].StatusEffectType == effectType)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves where the attack visually starts. Root returns the caster's transform directly.
        /// Otherwise the bone is searched first on an equippable origin's item renderer and then on
        /// the character through the bone mapper. The caster's transform is the fallback both when
        /// no bone is found and when the found bone's position holds NaN.
        /// </summary>
        public virtual Transform GetLaunchTransform(GameObject caster, IStatusEffectOrigin origin)
        {
            if (caster == null)
            {
                throw new ArgumentNullException("caster");
            }
            
            if (LaunchBone == EffectAttachType.Root)
            {
                return caster.transform;
            }

            Transform launchTransform = null;
            AnimationBoneMapper boneMapper = caster.GetComponent<AnimationBoneMapper>();
            if (boneMapper != null)
            {
                // If this is a weapon attack, try to find the effect on the weapon's renderer first
                Equippable equippable = origin as Equippable;
                if (equippable != null && equippable.ItemRenderer != null)
                {
                    launchTransform = boneMapper.GetBone(equippable.ItemRenderer.gameObject, LaunchBone, false);
                }
                
                if (launchTransform == null)
                {
                    launchTransform = boneMapper.GetBone(LaunchBone);
                }
            }

            if (launchTransform == null)
            {
                launchTransform = caster.transform;
            }
            
            // A transform whose position has any NaN coordinate is logged as an error and replaced
            // by the caster's own transform.
            if (launchTransform != null && (float.IsNaN(launchTransform.position.x) || float.IsNaN(launchTransform.position.y) || float.IsNaN(launchTransform.position.z)))
            {
                Debug.LogError("Attack from '" + caster + "' doesn't have a valid LaunchTransform. Reverting to the owner's transform.");
                launchTransform = caster.transform;
            }

            return launchTransform;
        }

        public virtual bool IsRangeUsed
        {
            get { return ForcedTarget != AttackForcedTarget.Self; }
        }

        /// <summary>
        /// This base version only records AttackDistance as the breakdown base; attacker and
        /// instance are not read here. An override in a derived type changes range everywhere it is
        /// used, including IsInRange and GetRangeString.
        /// </summary>
        public virtual AdjustedValue GetTotalAttackDistance(GameObject attacker, AttackBase instance = null, StatBreakdown breakdown = null)
        {
            return StatBreakdown.SetBaseValue(breakdown, AttackDistance);
        }

        /// <summary>
        /// False without bounce data or when NeverBounce is set.
        /// </summary>
        public bool CanBounce
        {
            get
            {
                return BounceData != null && !BounceData.NeverBounce;
            }
        }

        /// <summary>
        /// Derives the caster and ability from the instance. With a null instance both are null, so
        /// the result is the unadjusted BounceData.Bounces.
        /// </summary>
        public int GetMaxBounces(AttackBase instance, bool empowered, StatBreakdown breakdown = null)
        {
            return GetMaxBounces(instance == null ? null : instance.Owner, instance, instance == null || instance.AbilityOrigin == null ? null : instance.AbilityOrigin.GenericAbilityData, empowered, breakdown);
        }

        /// <summary>
        /// Starts from BounceData.Bounces, or 0 without bounce data. The ability adjusts the count
        /// only when caster stats, an ability and a positive base are all present. The adjusted
        /// value is converted to float and then cast to int, which truncates, so 2.7 becomes 2.
        /// </summary>
        public int GetMaxBounces(GameObject caster, AttackBase instance, GenericAbilityGameData ability, bool empowered, StatBreakdown breakdown = null)
        {
            int baseBounces = StatBreakdown.SetBaseValue(breakdown, BounceData == null ? 0 : BounceData.Bounces);
            CharacterStats casterStats = ComponentUtils.GetComponent<CharacterStats>(caster);
            if (casterStats != null && ability != null && baseBounces > 0)
            {
                baseBounces = (int)(float)ability.AdjustBounceCount(baseBounces, casterStats.GetRelatedPowerLevel(ability, empowered), breakdown);
            }
            return baseBounces;
        }

        /// <summary>
        /// Melee data adds the attacker's selection-circle radius, so melee reach is measured from
        /// the edge of the attacker's circle. Other attack types use the total attack distance
        /// alone.
        /// </summary>
        private float GetMeasuredAttackDistance(GameObject attacker, AttackBase instance)
        {
            float attackRange = GetTotalAttackDistance(attacker, instance);

            if (this is AttackMeleeGameData)
            {
                var attackerCircle = ComponentUtils.GetComponent<ISelectionCircle>(attacker);
                if (attackerCircle != null)
                {
                    attackRange += attackerCircle.Radius;
                }
            }

            return attackRange;
        }

        /// <summary>
        /// Measures distance on the 2D plane and compares squared values, which avoids a square
        /// root. For example, melee range 2 plus an attacker radius of 0.5 gives 2.5. A point 2.4
        /// away gives 5.76 ≤ 6.25, so it is in range. A null attacker gives false.
        /// </summary>
        public bool IsInRange(GameObject attacker, Vector3 targetLocation, AttackBase instance)
        {
            if (attacker == null)
            {
                return false;
            }

            float attackRange = GetMeasuredAttackDistance(attacker, instance);

            return Onyx.Math.Distance2DSquared(attacker.transform.position, targetLocation) <= attackRange * attackRange;
        }

        /// <summary>
        /// Also adds the target's selection radius, so range runs edge to edge. With range 2,
        /// attacker radius 0.5 and target radius 0.6, the limit is 3.1. A target 3 away gives 9 ≤
        /// 9.61, so it is in range. The target's transform is read directly, so the target must not
        /// be null.
        /// </summary>
        public bool IsInRange(GameObject attacker, GameObject target, AttackBase instance)
        {
            if (attacker == null)
            {
                return false;
            }

            float attackRange = GetMeasuredAttackDistance(attacker, instance);

            var targetCircle = ComponentUtils.GetComponent<ISelectionCircle>(target);
            if (targetCircle != null)
            {
                attackRange += targetCircle.Radius;
            }

            return Onyx.Math.Distance2DSquared(attacker.transform.position, target.transform.position) <= attackRange * attackRange;
        }

        /// <summary>
        /// The target is passed both as target and as the third prerequisite argument.
        /// ExceptionMode.Catch is requested for the prerequisite check.
        /// </summary>
        public bool IsValidAttack(GameObject caster, GameObject target)
        {
            return Prerequisites.PassesPrerequisites(caster, target, target, AttackValidityConditional, ExceptionMode.Catch);
        }

        public bool HasForcedTarget
        {
            get { return ForcedTarget != AttackForcedTarget.None; }
        }

        /// <summary>
        /// Self returns the owner unchanged. AnimalCompanion and Summoner are looked up from the
        /// owner. None, and any other value, returns null.
        /// </summary>
        public GameObject GetForcedTarget(GameObject owner)
        {
            switch (ForcedTarget)
            {
                case AttackForcedTarget.Self:
                    return owner;

                case AttackForcedTarget.AnimalCompanion:
                    return GameUtilities.FindAnimalCompanion(owner);

                case AttackForcedTarget.Summoner:
                    return SummonedCharacter.FindSummoner(owner);
            }

            return null;
        }

        /// <summary>
        /// Uses the caster's effective target type, so AttacksTargetAll on the caster widens what
        /// is accepted.
        /// </summary>
        public bool IsValidTarget(GameObject target, GameObject caster, GenericAbility abilityOrigin)
        {
            return IsValidTarget(target, caster, abilityOrigin, GetAffectedTargetType(caster));
        }

        /// <summary>
        /// Rejects in order: an inactive or missing target, a target without Health, a death-state
        /// mismatch, an attack-immune target, a repeat application for ApplyOnceOnly, the wrong
        /// target type, and finally a failed AffectedTargetConditional.
        /// </summary>
        public bool IsValidTarget(GameObject target, GameObject caster, GenericAbility abilityOrigin, TargetType validType)
        {
            if (target == null || !target.activeInHierarchy)
                return false;

            Health targetHealth = target.GetComponent<Health>();
            if (targetHealth == null)
                return false;

            // A target that is not targetable for the required death state is still accepted when
            // it is the caster itself and meets the death-state requirement.
            if (!targetHealth.IsTargetable(AffectedTargetDeathState))
            {
                if (target != caster || !targetHealth.MeetsDeathStateRequirement(AffectedTargetDeathState))
                    return false;
            }

            CharacterStats targetStats = target.GetComponent<CharacterStats>();
            if (targetStats != null && targetStats.IsImmuneToAttacks)
            {
                return false;
            }

            // The status effect manager is read only when target stats exist. An ability origin is
            // also required, so without one ApplyOnceOnly has no effect here.
            if (ApplyOnceOnly && abilityOrigin != null && targetStats != null && targetStats.StatusEffectManager.HasStatusEffectByOrigin(abilityOrigin))
            {
                return false;
            }

            if (!AttackUtils.IsValidTargetType(target, caster, validType))
                return false;

            return Prerequisites.PassesPrerequisites(caster, target, target, AffectedTargetConditional, ExceptionMode.Catch);
        }

        /// <summary>
        /// Works on factions rather than game objects. It also skips the active-in-hierarchy,
        /// Health-component, immunity and target-type checks that IsValidTarget performs. Only
        /// Alive, Dead and Unconscious filter by death state, and any other DeathState value lets
        /// every target through this switch.
        /// </summary>
        public bool DecisionTreeIsValidTarget(Faction target, Faction caster, GenericAbility abilityOrigin, bool ignoreAttackPrerequisites = false)
        {
            switch (AffectedTargetDeathState)
            {
                case DeathState.Alive:
                    {
                        if (target.Health.IsDeadOrUnconscious)
                            return false;
                    }
                    break;

                case DeathState.Dead:
                    {
                        if (!target.Health.IsDead)
                            return false;
                    }
                    break;

                case DeathState.Unconscious:
                    {
                        if (!target.Health.IsUnconsciousButNotDead)
                            return false;
                    }
                    break;
            }

            // A hostile caster cannot pick a target that carries a NonTargetable status effect. A
            // non-hostile caster can.
            CharacterStats targetStats = target.CharacterStats;
            if (ApplyOnceOnly && abilityOrigin != null && targetStats != null && targetStats.StatusEffectManager.HasStatusEffectByOrigin(abilityOrigin))
            {
                return false;
            }

            //Special non targetable status being checked
            if ((caster.GetRelationship(target) == Relationship.Hostile) && targetStats != null && (targetStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.NonTargetable)))
            {
                return false;
            }

            // With ignoreAttackPrerequisites, the death-state, apply-once and non-targetable
            // checks still run. Only AffectedTargetConditional is skipped.
            if (ignoreAttackPrerequisites)
            {
                return true;
            }
            
            bool result = Prerequisites.PassesPrerequisites(caster.gameObject, target.gameObject, target.gameObject, AffectedTargetConditional, ExceptionMode.Catch);

            return result;
        }

		/// <summary>
		/// These five helpers all go through GetAffectedTargetType, so a caster with
		/// AttacksTargetAll sees the widened type rather than the raw data value.
		/// </summary>
		public bool ValidTargetSelf(GameObject caster)
		{
			return TargetTypeUtils.ValidTargetSelf(GetAffectedTargetType(caster));
		}

        public bool ValidTargetAny(GameObject caster)
        {
            return TargetTypeUtils.ValidTargetAny(GetAffectedTargetType(caster));
        }

        public bool ValidTargetAlly(GameObject caster)
        {
            return TargetTypeUtils.ValidTargetAlly(GetAffectedTargetType(caster));
        }

        public bool ValidTargetHostile(GameObject caster)
        {
            return TargetTypeUtils.ValidTargetHostile(GetAffectedTargetType(caster));
        }

        public bool ValidTargetFriendly(GameObject caster)
        {
            return TargetTypeUtils.ValidTargetFriendly(GetAffectedTargetType(caster));
        }

        // IKeywordSource...
        private bool m_keywordsCached;
        /// <summary>
        /// Filled once by CacheKeywords and never cleared. Keyword queries reflect the component
        /// and status effects as they were at the first query.
        /// </summary>
        private HashSet<KeywordGameData> m_cachedKeywords = new HashSet<KeywordGameData>();

        public virtual bool HasKeyword(KeywordGameData keyword)
        {
            CacheKeywords();
            return m_cachedKeywords.Contains(keyword);
        }

        /// <summary>
        /// Returns the cached set itself, not a copy. Anything a caller adds or removes also
        /// changes later HasKeyword results.
        /// </summary>
        public IEnumerable<KeywordGameData> GetKeywords()
        {
            CacheKeywords();
            return m_cachedKeywords;
        }

        /// <summary>
        /// Collects this attack's keywords, every status effect's keywords, and AttackOnImpact's
        /// keywords through that attack's own cache. ExtraAttack's keywords are not included. The
        /// HashSet drops duplicates, and the flag is set at the end so the work runs once.
        /// </summary>
        private void CacheKeywords()
        {
            if (!m_keywordsCached)
            {
                if (Keywords != null)
                {
                    for (int i = 0; i < Keywords.Count; i++)
                    {
                        m_cachedKeywords.Add(Keywords[i]);
                    }
                }

                if (StatusEffects != null)
                {
                    for (int iStatus = 0; iStatus < StatusEffects.Count; iStatus++)
                    {
                        var statusKeywords = StatusEffects[iStatus].Keywords;
                        for (int i = 0; i < statusKeywords.Count; i++)
                        {
                            m_cachedKeywords.Add(statusKeywords[i]);
                        }
                    }
                }

                if (!DataObject.IsNullOrEmpty(AttackOnImpact))
                {
                    foreach (var keyword in AttackOnImpact.GetKeywords())
                    {
                        m_cachedKeywords.Add(keyword);
                    }
                }

                m_keywordsCached = true;
            }
        }

        /// <summary>
        /// Checks this attack's damage type, then recurses into the additional attacks. Those are
        /// found with no attacker or target, so each link's validity check runs against null
        /// objects. Status-effect attacks are included because no flags are passed.
        /// </summary>
        public virtual bool HasDamageType(DamageType damageType)
        {
            if (DamageData != null && DamageData.DamageType == damageType)
            {
                return true;
            }

            foreach (var attack in GetAdditionalAttacks(null))
            {
                if (attack.HasDamageType(damageType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks for a status effect whose duration type is UseDurationTime, first among this
        /// attack's own effects and then recursively through the additional attacks. The
        /// StatusEffects list is read without a null check.
        /// </summary>
        public virtual bool HasStatusEffectWithDuration()
        {
            var effects = StatusEffects;
            int count = effects.Count;
            for (int i = 0; i < count; i++)
            {
                if (effects[i].DurationType == StatusEffectDurationType.UseDurationTime)
                {
                    return true;
                }
            }

            foreach (var attack in GetAdditionalAttacks(null))
            {
                if (attack.HasStatusEffectWithDuration())
                    return true;
            }

            return false;
        }
        
        /// <summary>
        /// Belongs to the data object, not to a single call. It is true while an enumeration from
        /// GetAdditionalAttacks on this object is in progress.
        /// </summary>
        private bool m_loopedAttack;

        public IEnumerable<AttackBaseGameData> GetAdditionalAttacks(GameObject attacker)
        {
            return GetAdditionalAttacks(attacker, null, AdditionalAttacksFlags.None);
        }

        /// <summary>
        /// An iterator: the body, including setting the flag, runs on the first MoveNext. The
        /// finally block clears the flag when enumeration ends or the enumerator is disposed, as
        /// foreach does. While the flag is set, a nested request on this same object yields
        /// nothing. A chain such as A → ExtraAttack B → AttackOnImpact A therefore stops instead of
        /// recursing forever.
        /// </summary>
        public virtual IEnumerable<AttackBaseGameData> GetAdditionalAttacks(GameObject attacker, GameObject target, AdditionalAttacksFlags flags)
        {
            if (m_loopedAttack)
                yield break;
            
            m_loopedAttack = true;
            try
            {
                // Each link is yielded only when it is non-empty and passes its own validity
                // check. In tooltip mode it must also have its own AdditionalAttackOnTooltip set.
                bool isTooltip = (flags & AdditionalAttacksFlags.Tooltip) == AdditionalAttacksFlags.Tooltip;
                if (!DataObject.IsNullOrEmpty(AttackOnImpact) && AttackOnImpact.IsValidAttack(attacker, target))
                {
                    if (AttackOnImpact.AdditionalAttackOnTooltip || !isTooltip)
                        yield return AttackOnImpact;
                }

                if (!DataObject.IsNullOrEmpty(ExtraAttack) && ExtraAttack.IsValidAttack(attacker, target))
                {
                    if (ExtraAttack.AdditionalAttackOnTooltip || !isTooltip)
                        yield return ExtraAttack;
                }

                // ExcludeStatusEffects leaves out the attacks carried by status effects through
                // AttackValue. Without that flag they are yielded under the same validity and
                // tooltip rules.
                if ((flags & AdditionalAttacksFlags.ExcludeStatusEffects) == 0)
                {
                    foreach (var statusEffect in StatusEffects)
                    {
                        if (!DataObject.IsNullOrEmpty(statusEffect.AttackValue) && statusEffect.AttackValue.IsValidAttack(attacker, target))
                        {
                            if (statusEffect.AttackValue.AdditionalAttackOnTooltip || !isTooltip)
                                yield return statusEffect.AttackValue;
                        }
                    }
                }
            }
            finally
            {
                m_loopedAttack = false;
            }
        }
        
        /// <summary>
        /// Depends only on the data's cast-speed duration; the owner is not consulted.
        /// </summary>
        public bool IsCastSpeedInstant(GameObject owner)
        {
            return CastSpeed.Duration <= 0f;
        }

        /// <summary>
        /// Uses the instance's attack variation when there is one, otherwise the data's, and
        /// returns that variation's pre-hit duration for the owner.
        /// </summary>
        public AdjustedValue GetBaseAnimationHitTime(AttackBase instance, GameObject owner)
        {
            var attackVariation = instance == null ? AttackVariation : instance.AttackVariation;
            return attackVariation.GetPreHitDuration(owner);
        }

        /// <summary>
        /// A looping variation with a positive cast speed uses the cast-speed duration as its base.
        /// Anything else uses the variation's pre-hit duration. Either way the value is recorded as
        /// the breakdown base.
        /// </summary>
        public AdjustedValue GetBaseAnimationHitDuration(AttackBase instance, GameObject owner, StatBreakdown breakdown = null)
        {
            var attackVariation = instance == null ? AttackVariation : instance.AttackVariation;
            if (attackVariation.GetSupportsLooping(owner) && CastSpeed.Duration > 0f)
            {
                return StatBreakdown.SetBaseValue(breakdown, CastSpeed.Duration);
            }
            else
            {
                return StatBreakdown.SetBaseValue(breakdown, attackVariation.GetPreHitDuration(owner));
            }
        }

        /// <summary>
        /// Applies the owner's attack-duration adjustment on top of the base. An owner without
        /// CharacterStats gets the base value unchanged.
        /// </summary>
        public AdjustedValue GetAnimationHitDuration(AttackBase instance, GameObject owner, StatBreakdown breakdown = null)
        {
            AdjustedValue animationHitDuration = GetBaseAnimationHitDuration(instance, owner, breakdown);

            var ownerStats = ComponentUtils.GetComponent<CharacterStats>(owner);
            if (ownerStats != null)
            {
                animationHitDuration = ownerStats.AdjustAttackDuration(animationHitDuration, instance, breakdown);
            }

            return animationHitDuration;
        }

        /// <summary>
        /// The adjusted hit duration minus the unadjusted pre-hit time. With cast speed 3, pre-hit
        /// 0.8 and no adjustment, the loop time is 2.2. For a non-looping attack it is just the
        /// owner's adjustment to the pre-hit time.
        /// </summary>
        public AdjustedValue GetAnimationLoopTime(AttackBase instance, GameObject owner)
        {
            return GetAnimationHitDuration(instance, owner) - GetBaseAnimationHitTime(instance, owner);
        }

        /// <summary>
        /// Reads Owner and WeaponOrigin from the instance, so the instance must not be null. The
        /// attack counts as a weapon attack when it has a weapon origin.
        /// </summary>
        public AdjustedValue GetRecoveryDuration(AttackBase instance, StatBreakdown breakdown = null)
        {
            return GetRecoveryDuration(instance, instance.Owner, instance.WeaponOrigin != null, breakdown);
        }
        
        /// <summary>
        /// Uses the instance's recovery time when there is an instance, otherwise the data's. If
        /// that recovery time is empty, the base falls back to the base hit duration times the
        /// global recovery multiplier; a 1.2 duration with a multiplier of 0.5 gives 0.6. The
        /// owner's stats then adjust the result.
        /// </summary>
        public AdjustedValue GetRecoveryDuration(AttackBase instance, GameObject owner, bool isWeapon, StatBreakdown breakdown = null)
        {
            var ownerStats = ComponentUtils.GetComponent<CharacterStats>(owner);
            float baseRecovery;
            var recoveryTime = instance == null ? RecoveryTime : instance.RecoveryTime;
            if (!DataObject.IsNullOrEmpty(recoveryTime))
            {
                baseRecovery = recoveryTime.Duration;
            }
            else
            {
                baseRecovery = GetBaseAnimationHitDuration(instance, owner) * GlobalGameSettingsGameData.Instance.GlobalRecoveryMultiplier;
            }

            AdjustedValue recoveryDuration = StatBreakdown.SetBaseValue(breakdown, baseRecovery);

            if (ownerStats != null)
            {
                recoveryDuration = ownerStats.AdjustRecoveryTime(recoveryDuration, GetAttackOrData(instance), isWeapon, breakdown);
            }

            // Results at or below float.Epsilon come out as 0.
            if (recoveryDuration > float.Epsilon)
            {
                // Any positive result consumes a NegateNextRecovery effect on the owner and
                // returns 0. Every caller triggers this clearing, including the tooltip path in
                // AddRecoveryTimeString.
                if (ownerStats != null && ownerStats.StatusEffectManager.HasStatusEffectByType(StatusEffectType.NegateNextRecovery))
                {
                    // Remove now that we used it.
                    ownerStats.StatusEffectManager.ClearStatusEffectsByType(StatusEffectType.NegateNextRecovery);
                    return 0f;
                }

                if (recoveryDuration < 0f)
                {
                    return 0f;
                }
                
                return recoveryDuration;
            }

            return 0f;
        }

        /// <summary>
        /// Builds penetration in a fixed order: the PenetrationRating base, then adjustments by the
        /// ability origin and the triggering ability, then status effects, then flat difficulty and
        /// level bonuses. For example, base 5, context +2 and multiplier 1.2 give 8.4, and a
        /// difficulty bonus of 1 then gives 9.4.
        /// </summary>
        public AdjustedValue CalculatePenetration(AttackBase attack, GameObject owner, StatusEffectContext context = null, StatBreakdown breakdown = null)
        {
            AdjustedValue total = StatBreakdown.SetBaseValue(breakdown, PenetrationRating);

            if (attack != null)
            {
                if (attack.AbilityOrigin != null)
                {
                    total = attack.AbilityOrigin.AdjustPenetration(total, owner, attack.Empowered, attack.ShapeAdjust, breakdown);
                }

                if (attack.TriggeringAbility != null)
                {
                    total = attack.TriggeringAbility.AdjustPenetration(total, owner, attack.Empowered, attack.ShapeAdjust, breakdown);
                }
            }

            if (context == null)
            {
                // With no context given, the owner's StatusEffectManager serves as the context. A
                // null owner or missing manager skips the status-effect step.
                context = ComponentUtils.GetComponent<StatusEffectManager>(owner);
            }

            if (context != null)
            {
                total = context.CalculateStatValueForAttack(total, StatusEffectType.PenetrationRating, GetAttackOrData(attack), breakdown);
                // The multiplier is applied after the additive status bonuses, so it scales them
                // as well as the base.
                total.Multiply(context.CalculateStatValueForAttack(StatusEffectType.PenetrationMult, GetAttackOrData(attack), breakdown));
            }

            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(owner);
            if (characterStats != null)
            {
                // These bonuses are added after the multiplier, so they are never scaled by it.
                total.Add(StatBreakdown.AddAdditiveBonus(breakdown, characterStats.DifficultyPenetrationBonus, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty)));
                total.Add(StatBreakdown.AddAdditiveBonus(breakdown, characterStats.LevelScalingPenetrationBonus, GuiStringTable.GetText(3498)/*scales with level*/));
            }

            return total;
        }
        
        /// <summary>
        /// Base behaviour is to follow TreatAsWeapon; derived types can override it.
        /// </summary>
        public virtual bool IsNormalAttack
        {
            get { return TreatAsWeapon; }
        }
        
        /// <summary>
        /// Base data never allows shape adjustment for any ability; derived types can override it.
        /// </summary>
        public virtual bool CanShapeAdjust(GenericAbilityGameData abilityData)
        {
            return false;
        }
        
        public string GetName(Gender gender)
        {
            return string.Empty;
        }

        /// <summary>
        /// Appends this attack's status effects to the caller's buffer without clearing it first,
        /// so repeated calls accumulate entries.
        /// </summary>
        public void GetContextStatusEffectData(List<StatusEffectGameData> buffer)
        {
            buffer.AddRange(StatusEffects);
        }
        
        /// <summary>
        /// Records the effect with this data object as its source, marked hostile or not, under the
        /// given target text.
        /// </summary>
        protected void AddStringEffect(string target, string effect, bool hostile, StringEffects stringEffects)
        {
            StatBlockUtils.AddStringEffect(target, new StringEffect(effect, this, hostile), stringEffects);
        }

        /// <summary>
        /// Takes the ability data from the instance's ability origin when there is one.
        /// </summary>
        public string GetString(AttackBase instance, GameObject character, StringEffects stringEffects = null, StatusEffectContext context = null, StatBlockUtils.StringKeyColors color = StatBlockUtils.StringKeyColors.Default)
        {
            GenericAbilityGameData generic = null;
            if (instance != null && instance.AbilityOrigin != null)
            {
                generic = instance.AbilityOrigin.GenericAbilityData;
            }

            // The attack is formatted as a weapon attack only when the instance has a weapon
            // origin and no ability origin. A null instance is always formatted as a non-weapon
            // attack.
            return GetString(instance, generic, instance != null && instance.WeaponOrigin != null && instance.AbilityOrigin == null, character, stringEffects, context, color);
        }

        /// <summary>
        /// Builds the stat block line by line. The weapon branch leads with damage and penetration
        /// and shows the first effect inline. The other branch leads with action, speed and
        /// recovery, and puts penetration near the end. Both branches finish by adding effect text
        /// into stringEffects. The result is trimmed, so it carries no trailing newline.
        /// </summary>
        public string GetString(
            AttackBase instance,
            GenericAbilityGameData abilityData, bool isWeapon,
            GameObject character,
            StringEffects stringEffects,
            StatusEffectContext context,
            StatBlockUtils.StringKeyColors color)
        {
            StringBuilder stringBuilder = new StringBuilder();
            AttackRangedGameData rangedData = this as AttackRangedGameData;
            AttackRanged ranged = instance as AttackRanged;
            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);

            // Order in the weapon branch: damage, penetration, range with bounces, the first
            // inline effect, action type, speed, recovery, AoE, duration, interrupts, then
            // effects.
            if (isWeapon)
            {
                if (DoesDamage && AffectsTarget())
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(428)/*Damage*/, color, DamageData.GetString(characterStats, context, GetAttackOrData(instance), 1f)));
                }

                string penetrationString = GetPenetrationString(instance, character, context, color);
                if (!string.IsNullOrEmpty(penetrationString))
                {
                    stringBuilder.AppendLine(penetrationString);
                }

                string range = GetRangeString(instance, character, abilityData, color);
                // A multi-hit ranged attack shows its bounce multiplier as a separate line, and
                // only when that multiplier is not 1, with no bounce range. Any other bouncing
                // attack appends its bounce range to the range text with " + ".
                if (GetMaxBounces(instance, false) > 0)
                {
                    string bounceString = string.Empty;
                    bool multi = false;
                    if (rangedData != null)
                    {
                        if (ranged != null ? ranged.IsMultiHit : rangedData.IsMultiHit)
                        {
                            multi = true;

                            if (rangedData.BounceData.Multiplier != 1.0f)
                            {
                                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2407), color, GuiStringTable.Format(1329, TextUtils.MultiplierAsPercentBonus(rangedData.BounceData.Multiplier))));
                            }
                        }
                    }

                    if (!multi)
                    {
                        bounceString = GuiStringTable.Format(1626, TextUtils.FormatDistance(BounceData.Range));
                    }

                    range = TextUtils.Join(" + ", range, bounceString);
                }

                if (!string.IsNullOrEmpty(range))
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(444)/*Range*/, color, range));
                }

                if (AffectsTarget() && stringEffects != null)
                {
                    // Collects the main-target effects, then shows at most one as an "AttackValue"
                    // line. Each entry is trimmed to its first two values, the text is cut after
                    // the first '|' and at the first newline, and that key is then cleared so it
                    // is not listed again.
                    AddEffects(instance, GetMainTargetString(instance), character, 1f, stringEffects, TargetType.None, context);
                    foreach (var keyValue in stringEffects.Effects)
                    {
                        if (keyValue.Value.Count >= 2)
                        {
                            // Removes from the end down to index 2. A list of 4 values loses
                            // indices 3 and 2 and keeps 0 and 1.
                            for (int i = keyValue.Value.Count - 1; i > 1; --i)
                            {
                                StatBlockUtils.RemoveStringEffect(keyValue.Key, keyValue.Value[i], stringEffects);
                            }
                        }

                        var effectText = UIItemInspectStringEffect.GetEffectsString(characterStats, instance, keyValue.Value, context);
                        // Keeps the part after the first '|' and drops its first character. A text
                        // "a| b" becomes "b", which then gets glossary links.
                        if (effectText.Contains('|'))
                        {
                            effectText = Glossary.AddUrlTags(effectText.Split('|')[1].Substring(1));
                        }

                        if (effectText.Contains("\n"))
                        {
                            effectText = effectText.Substring(0, effectText.IndexOf("\n"));
                        }

                        if (!string.IsNullOrEmpty(effectText))
                        {
                            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(4455)/*AttackValue*/, color, effectText));
                        }
                        
                        StatBlockUtils.ClearStringEffect(keyValue.Key, stringEffects);
                        // Stops after the first key, so only one effect is shown inline; the rest
                        // stay in stringEffects.
                        break;
                    }
                }

                AddActionTypeString(stringBuilder, instance, character, color);
                AddAttackSpeedString(stringBuilder, instance, character, isWeapon, color);
                AddRecoveryTimeString(stringBuilder, instance, character, isWeapon, color);

                string aoe = GetAoeString(instance, character, color);
                // Joins this attack's AoE text with that of every valid additional attack, using "
                // + ".
                foreach (var additionalAttack in GetAdditionalAttacks(character))
                {
                    string additionalAoe = additionalAttack.GetAoeString(instance, character, color);
                    aoe = TextUtils.Join(" + ", aoe, additionalAoe);
                }

                // The bounce breakdown is built once here and reused for the multi-hit text and
                // for the bounce effects in AddEffects.
                StatBreakdown maxBouncesBreakdown = new StatBreakdown(StringTableType.Gui);
                maxBouncesBreakdown.Total = GetMaxBounces(instance, false, maxBouncesBreakdown);
                if (rangedData != null)
                {
                    if (ranged != null ? ranged.IsMultiHit : rangedData.IsMultiHit)
                    {
                        if (maxBouncesBreakdown.Total > 0f)
                        {
                            if (!string.IsNullOrEmpty(aoe))
                            {
                                aoe += GuiStringTable.Comma();
                            }

                            aoe += GuiStringTable.Format(2406/*multihit {0}*/, TextUtils.FormatBase(maxBouncesBreakdown));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(aoe))
                {
                    // Attacks that need a hit object prefix the AoE text with which targets are
                    // valid. The generic text is used when any target is valid.
                    if (RequiresHitObject)
                    {
                        string validTarget;

                        if (TargetTypeUtils.ValidTargetAny(AffectedTargetType))
                        {
                            validTarget = GuiStringTable.GetText(1595);
                        }
                        else
                        {
                            validTarget = GuiStringTable.Format(1600, TargetTypeUtils.GetValidTargetString(AffectedTargetType));
                        }

                        aoe = validTarget + " + " + aoe;
                    }

                    stringBuilder.AppendLine(StatBlockUtils.FormatWC(GuiStringTable.GetText(1590), color, aoe));
                }

                string duration = GetDurationString(instance, character, color);
                if (!string.IsNullOrEmpty(duration))
                {
                    stringBuilder.AppendLine(duration);
                }

                if (InterruptsOn != HitType.None)
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2587)/*Interrupts On*/, color, GuiStringTable.GetHitTypeString(InterruptsOn)));
                }
                
                // The first inline effect was cleared from stringEffects above, so it is not added
                // a second time here.
                AddEffects(stringEffects, instance, character, maxBouncesBreakdown, context);
            }
            else
            {
                // Passive abilities skip the action, speed and recovery lines. Empty ability data
                // counts as non-passive.
                if (DataObject.IsNullOrEmpty(abilityData) || !abilityData.IsPassive)
                {
                    AddActionTypeString(stringBuilder, instance, character, color);
                    AddAttackSpeedString(stringBuilder, instance, character, isWeapon, color);
                    AddRecoveryTimeString(stringBuilder, instance, character, isWeapon, color);
                }

                string range = GetRangeString(instance, character, abilityData, color);
                if (GetMaxBounces(instance, false) > 0)
                {
                    string bounceString = string.Empty;
                    bool multi = false;
                    if (rangedData != null)
                    {
                        if (ranged != null ? ranged.IsMultiHit : rangedData.IsMultiHit)
                        {
                            multi = true;

                            if (rangedData.BounceData.Multiplier != 1.0f)
                            {
                                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2407), color, GuiStringTable.Format(1329, TextUtils.MultiplierAsPercentBonus(rangedData.BounceData.Multiplier))));
                            }
                        }
                    }

                    if (!multi)
                    {
                        bounceString = GuiStringTable.Format(1626, TextUtils.FormatDistance(BounceData.Range));
                    }

                    range = TextUtils.Join(" + ", range, bounceString);
                }

                if (!string.IsNullOrEmpty(range))
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(444)/*Range*/, color, range));
                }

                string aoe = GetAoeString(instance, character, color);
                foreach (var additionalAttack in GetAdditionalAttacks(character))
                {
                    string additionalAoe = additionalAttack.GetAoeString(instance, character, color);
                    aoe = TextUtils.Join(" + ", aoe, additionalAoe);
                }

                StatBreakdown maxBouncesBreakdown = new StatBreakdown(StringTableType.Gui);
                maxBouncesBreakdown.Total = GetMaxBounces(instance, false, maxBouncesBreakdown);
                if (rangedData != null)
                {
                    if (ranged != null ? ranged.IsMultiHit : rangedData.IsMultiHit)
                    {
                        if (maxBouncesBreakdown.Total > 0f)
                        {
                            if (!string.IsNullOrEmpty(aoe))
                            {
                                aoe += GuiStringTable.Comma();
                            }

                            aoe += GuiStringTable.Format(2406/*multihit {0}*/, TextUtils.FormatBase(maxBouncesBreakdown));
                        }
                    }
                }

                if (!string.IsNullOrEmpty(aoe))
                {
                    if (RequiresHitObject)
                    {
                        string validTarget;

                        if (TargetTypeUtils.ValidTargetAny(AffectedTargetType))
                        {
                            validTarget = GuiStringTable.GetText(1595);
                        }
                        else
                        {
                            validTarget = GuiStringTable.Format(1600, TargetTypeUtils.GetValidTargetString(AffectedTargetType));
                        }

                        aoe = validTarget + " + " + aoe;
                    }

                    stringBuilder.AppendLine(StatBlockUtils.FormatWC(GuiStringTable.GetText(1590), color, aoe));
                }

                string duration = GetDurationString(instance, character, color);
                if (!string.IsNullOrEmpty(duration))
                {
                    stringBuilder.AppendLine(duration);
                }

                if (InterruptsOn != HitType.None)
                {
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2587)/*Interrupts On*/, color, GuiStringTable.GetHitTypeString(InterruptsOn)));
                }

                // In the non-weapon branch, penetration comes after the interrupt line instead of
                // at the top.
                string penetrationString = GetPenetrationString(instance, character, context, color);
                if (!string.IsNullOrEmpty(penetrationString))
                {
                    stringBuilder.AppendLine(penetrationString);
                }

                AddEffects(stringEffects, instance, character, maxBouncesBreakdown, context);
            }

            // TrimEnd drops the newline left by the last AppendLine.
            return stringBuilder.ToString().TrimEnd();
        }

        public void AddActionTypeString(StringBuilder stringBuilder, AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            AddActionTypeString(stringBuilder, GetActionType(instance, character), color);
        }

        /// <summary>
        /// Adds nothing outside tactical mode. Standard and any unlisted action type share the
        /// default line.
        /// </summary>
        public static void AddActionTypeString(StringBuilder stringBuilder, TacticalActionType actionType, StatBlockUtils.StringKeyColors color)
        {
            if (!TacticalModeManager.IsTacticalModeEnabled)
            {
                return;
            }
            switch (actionType)
            {
                case TacticalActionType.Cast:
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(5174), color, "<g>" + GuiStringTable.GetText(5177) + "</g>"));
                    break;

                case TacticalActionType.Free:
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(5174), color, "<g>" + GuiStringTable.GetText(5175) + "</g>"));
                    break;

                case TacticalActionType.Standard:
                default:
                    stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(5174), color, "<g>" + GuiStringTable.GetText(5176) + "</g>"));
                    break;
            }
        }

        /// <summary>
        /// Outside tactical mode the line is always shown. In tactical mode it is shown only for
        /// long casts. The label reads attack speed for weapons and attack duration otherwise, and
        /// values are formatted as seconds outside tactical mode.
        /// </summary>
        private void AddAttackSpeedString(StringBuilder stringBuilder, AttackBase instance, GameObject character, bool isWeapon, StatBlockUtils.StringKeyColors color)
        {
            // Only show if the player is using "Long Casts", and only for long casts.
            if (TacticalModeManager.IsTacticalModeEnabled && !GetIsLongCast(character))
            {
                return;
            }

            int textID = 3058/*Attack Duration*/;
            if (isWeapon)
            {
                textID = 3059/*Attack Speed*/;
            }
            
            StatBreakdown statBreakdown = new StatBreakdown(StringTableType.Gui, textID);
            bool tacticalMode = TacticalModeManager.IsTacticalModeEnabled;
            if (!tacticalMode)
            {
                statBreakdown.SetFormatSeconds();
            }

            statBreakdown.Total = GetAnimationHitDuration(instance, character, statBreakdown);

            // A total at or below zero is shown as the instant text instead of a number.
            if (statBreakdown.Total <= 0f)
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(textID), color, GuiStringTable.GetText(1507)/*instant*/));
            }
            else
            {
                stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(textID), color, StatBlockUtils.FormatBase(statBreakdown.FormatValue(statBreakdown.Total), statBreakdown.GetString(GuiStringTable.Comma(), false), StatBlockUtils.GetAdjustedValueLinkProtocol(statBreakdown.GetBaseValue(), statBreakdown.Total))));
            }
        }

        /// <summary>
        /// Tactical mode relabels the line as cooldown and omits it for a free action with zero
        /// recovery. Computing the value goes through GetRecoveryDuration, so it can clear a
        /// pending NegateNextRecovery on the character.
        /// </summary>
        protected virtual void AddRecoveryTimeString(StringBuilder stringBuilder, AttackBase instance, GameObject character, bool isWeapon, StatBlockUtils.StringKeyColors color)
        {
            bool tacticalMode = TacticalModeManager.IsTacticalModeEnabled;
            int textID = 1542/*Recovery Time*/;
            if (tacticalMode)
            {
                textID = 5173/*Cooldown*/;
            }

            StatBreakdown statBreakdown = new StatBreakdown(StringTableType.Gui, textID);
            if (!tacticalMode)
            {
                statBreakdown.SetFormatSeconds();
            }

            statBreakdown.Total = GetRecoveryDuration(instance, character, isWeapon, statBreakdown);
            if (tacticalMode && statBreakdown.Total == 0f && GetActionType(instance, character) == TacticalActionType.Free)
            {
                return;
            }

            stringBuilder.AppendLine(StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(textID), color, StatBlockUtils.FormatBase(statBreakdown.FormatValue(statBreakdown.Total), statBreakdown.GetString(GuiStringTable.Comma(), false), StatBlockUtils.GetAdjustedValueLinkProtocol(statBreakdown.GetBaseValue(), statBreakdown.Total))));
        }

        /// <summary>
        /// Adds effect text for the main target, then for bounce targets, then recursively for
        /// ExtraAttack and AttackOnImpact, and finally the derived-type hook. Nothing is added when
        /// stringEffects is null.
        /// </summary>
        private void AddEffects(StringEffects stringEffects, AttackBase instance, GameObject character, StatBreakdown maxBouncesBreakdown, StatusEffectContext context)
        {
            if (stringEffects != null)
            {
                if (AffectsTarget())
                {
                    AddEffects(instance, GetMainTargetString(instance), character, 1f, stringEffects, TargetType.None, context);
                }

                // Bounce effects use BounceData.Multiplier as the damage multiplier. When
                // AlwaysBounceAtEnemies is set, they are limited to hostile targets.
                if (maxBouncesBreakdown.Total > 0f && RequiresHitObject)
                {
                    string bounceBases = GuiStringTable.Format(1731/*adjacent {0}*/, GuiStringTable.Format(1278/*{0}m*/, maxBouncesBreakdown.FormatValue(maxBouncesBreakdown.Total)));
                    FormattableTarget formatTarget = new FormattableTarget(GuiStringTable.GetText(1613) + bounceBases, GuiStringTable.GetText(1608/*nearest */) + bounceBases);
                    AddEffects(instance, formatTarget, character, BounceData.Multiplier, stringEffects, BounceData.AlwaysBounceAtEnemies ? TargetType.Hostile : TargetType.None, context);
                }

                // The nested GetString return value is discarded; the call is made only for what
                // it adds into the shared stringEffects.
                if (!DataObject.IsNullOrEmpty(ExtraAttack))
                {
                    ExtraAttack.GetString(
                        instance == null ? null : instance.ExtraAttack,
                        character,
                        stringEffects,
                        context, StatBlockUtils.StringKeyColors.Default);
                }

                if (!DataObject.IsNullOrEmpty(AttackOnImpact))
                {
                    AttackOnImpact.GetString(
                        instance == null ? null : instance.AttackOnImpact,
                        character,
                        stringEffects,
                        context, StatBlockUtils.StringKeyColors.Default);
                }

                GetAdditionalEffects(instance, stringEffects, character);
            }
        }

        protected virtual bool AffectsTarget()
        {
            return true;
        }

        /// <summary>
        /// Adds damage, status-effect and push text for one target description. externalTargets
        /// overrides the caster's effective target type unless it is None.
        /// </summary>
        public void AddEffects(AttackBase instance, FormattableTarget formatTarget, GameObject character, float bounceDamageMult, StringEffects stringEffects, TargetType externalTargets, StatusEffectContext context = null)
        {
            CharacterStats characterStats = ComponentUtils.GetComponent<CharacterStats>(character);

            TargetType validTargets = externalTargets == TargetType.None ? GetAffectedTargetType(character) : externalTargets;
            string strTarget = formatTarget.GetText(validTargets);
            var damageData = DamageData;
            // Mirrors DoesDamage but does not consult DoesNotApplyDamage, so damage text is added
            // whenever the damage data has a type and reports damage.
            bool doesDamage = damageData != null && damageData.DamageType != DamageType.None && damageData.DoesDamage;
            if (doesDamage)
            {
                // With no damage, an attack that is both defended and interrupting gets the
                // generic test text instead.
                AddStringEffect(strTarget, damageData.GetString(characterStats, context, GetAttackOrData(instance), bounceDamageMult), true, stringEffects);
            }
            else if (DefendedBy != DefenseType.None && InterruptsOn != HitType.None)
            {
                // 4384=Test {0} for all damage or knockback effects.
                AddStringEffect(strTarget, GuiStringTable.GetText(4384), true, stringEffects);
            }

            int textID = 1614; // push {0} away
            float pushDistance = PushDistance;
            // A negative push is shown as a pull by the same distance. For example, -2 gives the
            // "pull closer" text with distance 2.
            if (pushDistance < 0)
            {
                pushDistance *= -1;
                textID = 1901; // pull {0} closer
            }

            string pushString = GuiStringTable.Format(textID, TextUtils.FormatDistance(pushDistance));

            string resultEffectString = string.Empty;
            if (RandomizeStatusEffect)
            {
                // 4998=choose {0} at random
                resultEffectString = GuiStringTable.GetText(4998);
            }

            // The status-effect list uses the instance as its origin when there is one, otherwise
            // this data object.
            StatusEffectTextUtility.ListToStringEffects(new StatusEffectListFormatProvider(StatusEffectFormatMode.StringEffect, instance ?? (IStatusEffectOriginLite)this), StatusEffects, this, formatTarget, resultEffectString, validTargets, stringEffects);

            if (PushDistance != 0.0f)
            {
                AddStringEffect(strTarget, pushString, true, stringEffects);
            }
        }

        public virtual void GetAdditionalEffects(AttackBase instance, StringEffects stringEffects, GameObject character)
        {
        }

        /// <summary>
        /// Returns empty when range is unused, that is when the forced target is Self, when the
        /// total distance is at most 1, or when the ability is modal or passive. Otherwise the
        /// distance is formatted in meters with its breakdown.
        /// </summary>
        protected virtual string GetRangeString(AttackBase instance, GameObject character, GenericAbilityGameData ability, StatBlockUtils.StringKeyColors color)
        {
            if (ability == null)
            {
                ability = instance == null || instance.AbilityOrigin == null ? null : instance.AbilityOrigin.GenericAbilityData;
            }
            if (!IsRangeUsed || GetTotalAttackDistance(character, instance) <= 1f)
            {
                return string.Empty;
            }

            if (ability != null)
            {
                if (ability.IsModal || ability.IsPassive)
                {
                    return string.Empty;
                }
            }
            
            StatBreakdown statBreakdown = new StatBreakdown(StringTableType.Gui);
            statBreakdown.SetFormatMeters();
            statBreakdown.Total = GetTotalAttackDistance(character, instance, statBreakdown);
            
            return TextUtils.FormatBase(statBreakdown);
        }

        /// <summary>
        /// Produces text only when there are bounces and the attack needs a hit object. The
        /// singular text is used when the count is 1 or less, the plural otherwise; 3 bounces give
        /// the "{0} nearest" form.
        /// </summary>
        protected virtual string GetAoeString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            string aoe = string.Empty;
            StatBreakdown maxBouncesBreakdown = new StatBreakdown(StringTableType.Gui);
            maxBouncesBreakdown.Total = GetMaxBounces(instance, false, maxBouncesBreakdown);

            if (maxBouncesBreakdown.Total > 0f && RequiresHitObject)
            {
                if (BounceData.AlwaysBounceAtEnemies)
                {
                    aoe = GuiStringTable.Format(maxBouncesBreakdown.Total > 1f ? 1602/*{0} nearest enemies*/ : 1601/*1 nearest enemy*/, TextUtils.FormatBase(maxBouncesBreakdown), GuiStringTable.GetText(1598/*within*/));
                }
                else
                {
                    aoe = GuiStringTable.Format(maxBouncesBreakdown.Total > 1f ? 1608/*{0} nearest*/ : 1607/*nearest*/, TextUtils.FormatBase(maxBouncesBreakdown));
                }
            }

            return aoe;
        }

        /// <summary>
        /// Self and AnimalCompanion wrap the AoE text in a gendered "from" form chosen by the
        /// caster's gender. Summoner and every other value return it unchanged.
        /// </summary>
        public string FormatAoeFromTarget(GameObject caster, string aoe)
        {
            switch (ForcedTarget)
            {
                case AttackForcedTarget.Self:
                    return StringUtility.Format(GuiStringTable.GetText(1592/*from {0}*/, CharacterStatsUtility.GetGender(caster)), aoe);

                case AttackForcedTarget.AnimalCompanion:
                    return StringUtility.Format(GuiStringTable.GetText(2456, CharacterStatsUtility.GetGender(caster)), aoe);

                case AttackForcedTarget.Summoner:
                    return aoe;
            }

            return aoe;
        }

        /// <summary>
        /// Base data has no duration text; derived types can override this.
        /// </summary>
        public virtual string GetDurationString(AttackBase instance, GameObject character, StatBlockUtils.StringKeyColors color)
        {
            return string.Empty;
        }

        /// <summary>
        /// Shows this attack's own penetration when it deals non-raw damage or carries a non-raw
        /// damaging status effect. Otherwise it takes the first available of ExtraAttack and then
        /// AttackOnImpact, passing along the matching child instance. That order is the reverse of
        /// the one in GetAttackAOEGameData.
        /// </summary>
        public virtual string GetPenetrationString(AttackBase instance, GameObject character, StatusEffectContext context, StatBlockUtils.StringKeyColors color)
        {
            if (DoesDamageExceptRaw || HasOffensiveDamageDealingStatusEffectExceptRaw)
            {
                StatBreakdown penBreakdown = StatBreakdownUtility.AllocatePenetrationBreakdown();
                penBreakdown.Total = CalculatePenetration(instance, character, context, penBreakdown);
                return StatBlockUtils.FormatPropertyWC(GuiStringTable.GetText(2585)/*Penetration*/, color, TextUtils.FormatBase(penBreakdown));
            }
            else if (!DataObject.IsNullOrEmpty(ExtraAttack))
            {
                return ExtraAttack.GetPenetrationString(
                    instance == null ? null : instance.ExtraAttack,
                    character,
                    context, color);
            }
            else if (!DataObject.IsNullOrEmpty(AttackOnImpact))
            {
                return AttackOnImpact.GetPenetrationString(
                    instance == null ? null : instance.AttackOnImpact,
                    character,
                    context, color);
            }

            return string.Empty;
        }

        /// <summary>
        /// A Self-forced attack uses its ability's own self target when the instance has ability
        /// data. AnimalCompanion has a fixed target. Everything else uses the general target.
        /// </summary>
        public virtual FormattableTarget GetMainTargetString(AttackBase instance = null)
        {
            switch (ForcedTarget)
            {
                case AttackForcedTarget.Self:
                    {
                        GenericAbilityGameData data = instance == null || instance.AbilityOrigin == null ? null : instance.AbilityOrigin.GenericAbilityData;
                        return data == null ? StatBlockUtils.TARGET_SELF : data.GetSelfTarget();
                    }

                case AttackForcedTarget.AnimalCompanion:
                    return StatBlockUtils.TARGET_ANIMALCOMPANION;
            }

            return StatBlockUtils.GENERAL_TARGET;
        }

        protected string GetTargetQualifiers()
        {
            return string.Empty;
        }
        
        /// <summary>
        /// Returns the fixed self target, with no ability-specific override.
        /// </summary>
        public FormattableTarget GetSelfTarget()
        {
            return StatBlockUtils.TARGET_SELF;
        }

        // IIcon...

        public SpriteKey GetSpriteIcon()
        {
            // Base attack data has no icon, so it returns the default sprite key.
            return default(SpriteKey);
        }
    }
}
