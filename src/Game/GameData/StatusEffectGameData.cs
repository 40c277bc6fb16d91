using OEIFormats.FlowCharts;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using AfflictionType = Game.GameData.AfflictionTypeGameData;
using ClassType = Game.GameData.CharacterClassGameData;
using Item = Game.GameData.ItemGameData;
using Keyword = Game.GameData.KeywordGameData;
using Material = Game.GameData.MaterialReplacementGameData;
using Skill = Game.GameData.SkillGameData;
using StatusEffect = Game.GameData.StatusEffectGameData;


#if UNITY_EDITOR
using UnityEditor;
#endif

namespace Game.GameData
{
    /// <summary>
    /// A Data Model that represents data for Status Effects. It has multiple responsibilities:
    ///
    /// 1. It provides forwarding of all public accessors from StatusEffectComponent, to make designing easier.
    /// 2. It provides implementations of the IStatusEffect interface, which require game logic.
    /// </summary>
    public class StatusEffectGameData : GameDataObject, IStatusEffectDisplayCommon, IKeywordSource
    {
        /******************************************
         * 
         * General
         * 
         ******************************************/

        #region General

        /// <summary>
        /// 48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c
        /// </summary>
        public const string DataTypeID = "48ec8dff-635c-4f9b-9fbc-7bd373ff7e2c";

        /// <summary>
        /// statuseffects
        /// </summary>
        public const string BundleName = "statuseffects";

        private static StatusEffect s_empty;

        // When inventing new StatusEffect integer comparisons, please add them here:

        /// <summary>
        /// Don't assign afflictions as a 'PreferredAffliction' 100, silly!
        /// </summary>
        public const int MaxAfflictionPriority = 99;

        /// <summary>
        /// Try not to use this unless you have to. Instead, find an instance of 'Default'. Some examples are:
        ///   GameDataExtensionMethods.FindEmptyGameDataObject<T>
        ///   GameDataDatabaseReference.IsNotEmpty
        /// </summary>
        public static StatusEffect Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new StatusEffect();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        #endregion

        /******************************************
         * 
         * StatusEffectComponent
         * 
         ******************************************/

        #region StatusEffectComponent

        public StatusEffectComponent StatusEffectComponent { get; private set; }

        /// <summary>
        /// Which StatusEffect enum this is. Some very special effects are associated with special code in StatusEffectManager:
        /// 
        ///   1. Empowered
        ///   2. MovementRestricted
        ///   3. BypassSong
        ///   4. EnablePartyMemberZoning
        ///   5. DisablePartyMemberZoning
        ///   6. FriendlyFire
        ///</summary>
        public StatusEffectType StatusEffectType { get { return StatusEffectComponent.StatusEffectType; } }

        /// <summary>
        /// It will use this, even if it is a custom affliction that uses StatusEffectType.Custom.
        /// </summary>
        public int OverrideDescriptionString { get { return StatusEffectComponent.OverrideDescriptionString; } }

        /// <summary>
        /// It will use this, even if it is a custom affliction that uses StatusEffectType.Custom.
        /// </summary>
        public string GetOverrideDescriptionString()
        {
            return StatusEffectComponent.GetOverrideDescriptionString();
        }

        /// <summary>
        /// It will use this, even if it is a custom affliction that uses StatusEffectType.Custom.
        /// </summary>
        public string GetOverrideDescriptionString(Gender gender)
        {
            return StatusEffectComponent.GetOverrideDescriptionString(gender);
        }

        /// <summary>
        /// It will use this, even if it is a custom affliction that uses StatusEffectType.Custom.
        /// </summary>
        public int OverrideDescriptionStringTactical { get { return StatusEffectComponent.OverrideDescriptionStringTactical; } }

        /// <summary>
        /// It will use this, even if it is a custom affliction that uses StatusEffectType.Custom.
        /// </summary>
        public string GetOverrideDescriptionStringTactical()
        {
            return StatusEffectComponent.GetOverrideDescriptionStringTactical();
        }


        public string GetOverrideDescriptionStringTactical(Gender gender)
        {
            return StatusEffectComponent.GetOverrideDescriptionStringTactical(gender);
        }

        /// <summary>
        /// Whether the value is used as Damage, or whether the value is converted into a parameter of the attack that is forwarded onto the child status effect.
        /// </summary>
        public StatusEffectChildUsageType UseStatusEffectValueAs { get { return StatusEffectComponent.UseStatusEffectValueAs; } }

        public float BaseValue { get { return StatusEffectComponent.BaseValue; } }

        public StatusEffectDynamicValueAdjustment DynamicValue { get { return StatusEffectComponent.DynamicValue; } }

        public List<KeywordGameData> Keywords { get { return StatusEffectComponent.Keywords; } }

        public StatusEffectDurationType DurationType { get { return StatusEffectComponent.DurationType; } }

        public float Duration { get { return StatusEffectComponent.Duration; } }

        /// <summary>
        /// The max number of times this status effect can be applied at the same time.
        /// It only applies to the target that the Status Effect belongs to. It does not
        /// apply globally.
        /// </summary>
        public int MaxStackQuantity { get { return StatusEffectComponent.MaxStackQuantity; } }

        /// <summary>
        /// Status Effects can have different behaviors when re-applied to the same target
        /// This controls what the behavior should be when a status effect is re-applied.
        /// </summary>
        public StatusEffectApplyBehavior ApplicationBehavior { get { return StatusEffectComponent.ApplicationBehavior; } }

        /// <summary>
        /// Controls how a status effect will be applied.
        /// </summary>
        public StatusEffectApplyType ApplicationType { get { return StatusEffectComponent.ApplicationType; } }

        public IntervalRateGameData IntervalRate { get { return StatusEffectComponent.IntervalRate; } }

        public Guid IntervalRateID { get { return StatusEffectComponent.IntervalRateID; } }

        /// <summary>
        /// The effect will persist but its children will no longer trigger off
        /// of the effect.
        /// </summary>
        public bool StackedChildrenApplyEffects { get { return StatusEffectComponent.StackedChildrenApplyEffects; } }

        // Conditional must all pass to add it to the list
        public ConditionalExpression InclusionConditions { get { return StatusEffectComponent.InclusionConditions; } }

        public PrerequisiteData ApplicationPrerequisites { get { return StatusEffectComponent.ApplicationPrerequisites; } }

        public StatusEffectTrigger TriggerAdjustment { get { return StatusEffectComponent.TriggerAdjustment; } }

        public StatusEffectLevelScaling PowerLevelScaling { get { return StatusEffectComponent.PowerLevelScaling; } }

        public bool IsHostile { get { return StatusEffectComponent.IsHostile; } }

        /// <summary>
        /// True if you want the status effect to be automatically removed during a combat rest.
        /// </summary>
        public bool ClearOnCombatEnd { get { return StatusEffectComponent.ClearOnCombatEnd; } }

        /// <summary>
        /// This does not imply that the status effect will automatically be removed during a rest.  It might be
        /// removed because you specified ClearOnCombatEnd as well.
        /// </summary>
        public bool ClearOnRest { get { return StatusEffectComponent.ClearOnRest; } }

        public bool ClearOnFoodRest { get { return StatusEffectComponent.ClearOnFoodRest; } }

        /// <summary>
        /// Clears the status effect followed by the attack is finished.
        /// </summary>
        public bool ClearWhenAttacks { get { return StatusEffectComponent.ClearWhenAttacks; } }

        /// <summary>
        /// If the status effect is still around when the character dies, should it be removed?
        /// </summary>
        public bool ClearOnDeath { get { return StatusEffectComponent.ClearOnDeath; } }

        /// <summary>
        /// Won't show on the target's character tooltip. This is useful for
        /// summoned things (like a shadow) that if it's not attackable, you'd never
        /// realize its part of someone else.
        /// </summary>
        public bool HideFromCombatTooltip { get { return StatusEffectComponent.HideFromCombatTooltip; } }

        /// <summary>
        /// this overrides HideFromUI. When you need a secret power (like a hidden Outsider gift) always hide it from combat log UI, but show it in the party UI instead.
        /// </summary>
        public bool HideFromCombatLog { get { return StatusEffectComponent.HideFromCombatLog; } }

        /// <summary>
        /// Whether this should be display in the UI at all.
        /// </summary>
        public bool HideFromUI { get { return StatusEffectComponent.HideFromUI; } }

        public bool HideIfNoValue { get { return StatusEffectComponent.HideIfNoValue; } }

        public StatusEffectVisualEffect[] VisualEffects { get { return StatusEffectComponent.VisualEffects; } }

        public MaterialReplacementGameData MaterialReplacement { get { return StatusEffectComponent.MaterialReplacement; } }

        public Guid MaterialReplacementID { get { return StatusEffectComponent.MaterialReplacementID; } }

        /// <summary>
        /// Filter for which attack types the status effect will fire during.
        /// All = fire for all attacks regardless of type.
        /// Direct = only fire during direct attacks
        /// Dot = only fire during Damage-over-time ticks.
        /// </summary>
        public StatusEffectAttackFilter AttackFilter { get { return StatusEffectComponent.AttackFilter; } } 

        public StatusEffectAttackTargetFilter AttackTargetFilter { get { return StatusEffectComponent.AttackTargetFilter; } }

        /// <summary>
        /// Some status effect types use more than one number, and so will be in ExtraValue.
        /// this would be critical hit and multiplier, . StatusEffectManager.DoesStatusEffectTypeUseParameter(StatusEffect se, StatusEffectDataType parameter) is helpful to
        /// find these cases.
        /// </summary>
        public float ExtraValue { get { return StatusEffectComponent.ExtraValue; } }

        public float OverridePenetration { get { return StatusEffectComponent.OverridePenetration; } }

        /// <summary>
        /// Many StatusEffect types use DamageType. 0 is the default. StatusEffectManager.DoesStatusEffectTypeUseParameter(StatusEffect se, StatusEffectDataType parameter)
        /// can be used to check whether you should be using this.
        /// </summary>
        public DamageType DamageTypeValue { get { return StatusEffectComponent.DamageTypeValue; } }

        public KeywordGameData KeywordValue { get { return StatusEffectComponent.KeywordValue; } }

        public Guid KeywordValueID { get { return StatusEffectComponent.KeywordValueID; } }

        public Race RaceValue { get { return StatusEffectComponent.RaceValue; } }

        /// <summary>
        /// This shouldn't just be a 'Normal' effect; that's no fun!
        /// </summary>
        public StatusEffectType StatusEffectTypeValue { get { return StatusEffectComponent.StatusEffectTypeValue; } }

        public ItemGameData ItemValue { get { return StatusEffectComponent.ItemValue; } }

        public Guid ItemValueID { get { return StatusEffectComponent.ItemValueID; } }

        public AfflictionType AfflictionTypeValue { get { return StatusEffectComponent.AfflictionTypeValue; } }

        public Guid AfflictionTypeValueID { get { return StatusEffectComponent.AfflictionTypeValueID; } }

        public List<StatusEffect> StatusEffectsValue { get { return StatusEffectComponent.StatusEffectsValue; } }

        public AttackBaseGameData AttackValue { get { return StatusEffectComponent.AttackValue; } }

        public Guid AttackValueID { get { return StatusEffectComponent.AttackValueID; } }

        public OverrideAttackValue AttackOverrideValue { get { return StatusEffectComponent.AttackOverrideValue; } }

        public StatusEffectEventType EventValue { get { return StatusEffectComponent.EventValue; } }

        public ClassType ClassValue { get { return StatusEffectComponent.ClassValue; } }

        public Guid ClassValueID { get { return StatusEffectComponent.ClassValueID; } }

        public WeaponType WeaponTypeValue { get { return StatusEffectComponent.WeaponTypeValue; } }

        /// <summary>
        /// A filter for what type of ability hit needs to have occurred before this status effect applies.
        /// </summary>
        public HitType AttackHitType { get { return StatusEffectComponent.AttackHitType; } }

        public Skill SkillValue { get { return StatusEffectComponent.SkillValue; } }

        public Guid SkillValueID { get { return StatusEffectComponent.SkillValueID; } }

        /// <summary>
        /// nullable. Used with the Audio Status Effect to play a sound when applied.
        /// </summary>
        public StatusEffectAudioEventListGameData AudioEventList { get { return StatusEffectComponent.AudioEventList; } }

        public Guid AudioEventListID { get { return StatusEffectComponent.AudioEventListID; } }

        public int BedRestDaysMinimum { get { return StatusEffectComponent.BedRestDaysMinimum; } }

        public int BedRestDaysMaximum { get { return StatusEffectComponent.BedRestDaysMaximum; } }

        #endregion

        /******************************************
         * 
         * Component Linking
         * 
         ******************************************/

        #region Overrides
        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();

            StatusEffectComponent = GetComponent<StatusEffectComponent>();

            if (StatusEffectComponent == null)
            {
                StatusEffectComponent = StatusEffectComponent.Empty;
            }
        }
        #endregion

        /******************************************
         * 
         * Affliction properties
         * 
         * Afflictions are just Status Effects that have a special component
         * 
         ******************************************/

        #region Affliction Properties

        public AfflictionType GetAfflictionType()
        {
            var affliction = GetComponent<AfflictionComponent>();
            if (affliction != null)
                return affliction.AfflictionType;
            return AfflictionType.Empty;
        }

        /// <summary>
        /// Simple check, but avoids a bunch of cast check
        /// </summary>
        public bool IsAffliction
        {
            get { return GetComponent<AfflictionComponent>() != null; }
        }


        /// <summary>
        /// Typed afflictions have an affliction type AND are afflictions and that have an actual affliction type.
        /// Untyped afflictions don't follow most rules of afflictions (the affliction that 'has seniority' always displays over an affliction that is weaker)
        /// </summary>
        public bool IsTypedAffliction
        {
            get { return !IsNullOrEmpty(GetAfflictionType()); }
        }

        /// <summary>
        /// Is a damage dealing effect - not affliction! Non negative healing doesn't count as a damage effect.
        /// </summary>
        public bool IsDamageDealing
        {
            get
            {
                if (StatusEffectType == StatusEffectType.Health || StatusEffectType == StatusEffectType.ReviveAndAddHealth)
                {
                    return BaseValue < 0;
                }
                else
                {
                    return (StatusEffectType == StatusEffectType.Damage || StatusEffectType == StatusEffectType.DamagePlusStatusEffect) && BaseValue >= 0;
                }
                
            }
        }

        /// <summary>
        /// Is a healing effect
        /// </summary>
        public bool IsHealing
        {
            get
            {
                //Health and Revive & Add Health are both healing effects as far as this is concerned!
                return StatusEffectType == StatusEffectType.Health || StatusEffectType == StatusEffectType.ReviveAndAddHealth;
            }
        }

        //True if it is a over time damage status effect
        public bool IsOverTime
        {
            get
            {
                if (IntervalRate.Interval > 0 && (ApplicationType == StatusEffectApplyType.ApplyOnTick || ApplicationType == StatusEffectApplyType.ApplyOverTime))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This is a status effect that deals damage over time and has an interval.
        /// </summary>
        public bool IsDOT
        {
            get
            {
                if (IsOverTime && IsDamageDealing)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// This effect is a damage dealing effect whose damage type is not Raw.
        /// </summary>
        public bool IsDamageDealingExceptRaw
        {
            get
            {
                if (IsDamageDealing && !(DamageTypeValue == DamageType.Raw))
                    return true;

                return false;
            }
        }

        public bool AlwaysTickInRealTime { get { return IntervalRate.OnlyWhileMoving; } }

        public float EffectiveIntervalRate
        {
            get
            {
                return TacticalModeManager.IsTacticalModeEnabled == false || AlwaysTickInRealTime ? IntervalRate.Interval : TacticalModeManager.EffectTimePerRound;
            }
        }


        #endregion

        /******************************************
         * 
         * StatusEffect game-data properties
         * 
         ******************************************/

        #region StatusEffect Properties
        /// <summary>
        /// You should only have one of a given effect at a time, even if you have multiple sources of it.
        /// </summary>
        public bool Exclusive
        {
            get
            {
                switch (StatusEffectType)
                {
                    case StatusEffectType.SummonWeaponPrimarySlot:
                    case StatusEffectType.SummonWeaponSecondarySlot:
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// True if the effect is a negative movement rate effect.
        /// </summary>
        public bool IsNegativeMovementEffect
        {
            get
            {
                if(BaseValue < 0)
                {
                    if (StatusEffectType == StatusEffectType.MovementRate ||
                        StatusEffectType == StatusEffectType.MovementRateMult)
                    {
                        return true;
                    }
                }

                return false;

            }
        }

        public bool HasWildcardParameter
        {
            get
            {
                if (StatusEffectManager.DoesStatusEffectTypeUseParameter(this, StatusEffectDataType.UsesClassValue) && IsNullOrEmpty(ClassValue))
                {
                    return true;
                }
                else if (StatusEffectManager.DoesStatusEffectTypeUseParameter(this, StatusEffectDataType.UsesDamageTypeValue) && DamageTypeValue == DamageType.All)
                {
                    return true;
                }

                return false;
            }
        }

        public float GetDuration()
        {
            switch (DurationType)
            {
                case StatusEffectDurationType.Infinite:
                    {
                        return Single.PositiveInfinity;
                    }
                case StatusEffectDurationType.Instant:
                    {
                        return 0.0f;
                    }
                case StatusEffectDurationType.OneHitUse:
                    {
                        return 0.0f;
                    }
                case StatusEffectDurationType.UseDurationTime:
                    {
                        return Duration;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /******************************************
        * 
        * IStatusEffect Implementation
        *
        * Any field that isn't relevant will
        * just be left empty / null
        * 
        ******************************************/

        public bool CanApplyHostilityCheck(IStatusEffectTarget target, IStatusEffectOrigin origin, IStatusEffectTarget mainTarget)
        {
            if (target == null)
                return false;

            if (target.IsImmune(this))
                return false;

            if (!Prerequisites.PassesPrerequisites(origin == null ? null : origin.GetStatusEffectOriginGameObjectOwner(),
                target == null ? null : target.GetStatusEffectTargetGameObject(),
                mainTarget == null ? null : mainTarget.GetStatusEffectTargetGameObject(),
                ApplicationPrerequisites,
                ExceptionMode.Catch))
                return false;

            if (!CanInclude(origin))
                return false;

            return true;
        }

        /// <summary>
        /// Checks if a status effect can be applied to its target
        /// Stackable
        /// StacksWithPower
        /// StrongerReplaces
        /// </summary>
        /// <param name="target"></param>
        /// <param name="mainTarget">the main target in a mult-target effect</param>
        /// <returns></returns>
        public bool CanApply(IStatusEffectTarget target, IStatusEffectOrigin origin, IStatusEffectTarget mainTarget, bool empowered, float shapeAdjust, ref string failReason)
        {
            if (target == null)
            {
                failReason = GuiStringTable.GetText(4506); // "The target StatusEffect is null."
                return false;
            }

            if (target.IsImmune(this))
            {
                failReason = GuiStringTable.GetText(4507); // "The target is immune to this effect."
                return false;
            }

            StatusEffectManager seHandler = target.StatusEffectManager;

            if (ApplicationBehavior == StatusEffectApplyBehavior.DontApplyIfAlreadyApplied)
            {
                if (seHandler.HasSimilarEffect(this))
                {
                    failReason = GuiStringTable.GetText(4508); // "The effect is already applied."
                    return false;
                }
            }
            else if (ApplicationBehavior == StatusEffectApplyBehavior.UseLongerDurationIfAlreadyApplied)
            {
                if (seHandler.HasSimilarEffect(this))
                {
                    StatusEffectInstance targetEffect = seHandler.GetLongestDurationForSimilarEffect(this);
                    if(targetEffect != null)
                    {
                        float SEtime = (float)CalculateDuration(origin, target, 1f, empowered, shapeAdjust);
                        float targetEffectTime = targetEffect.LocalDurationLeft;
                        if (SEtime <= targetEffectTime)
                        {
                            failReason = GuiStringTable.GetText(4509); //"The target already has an effect with same or longer duration."
                            return false;
                        }
                    }                    
                }
            }

            // This is a debatable issue, but for game balance we probably do not want untyped afflictions to override typed ones.
            // So for example, being Burning should override being Irradiated.  The typed Burning should stop the Untyped Poison from replacing it.
            if (target.StatusEffectManager.HasStrongerAffliction(this))
            {
                failReason = GuiStringTable.GetText(4510); //"The target has an equal or stronger affliction."
                return false;
            }

            if (!Prerequisites.PassesPrerequisites(origin == null ? null : origin.GetStatusEffectOriginGameObjectOwner(),
                target == null ? null : target.GetStatusEffectTargetGameObject(),
                mainTarget == null ? null : mainTarget.GetStatusEffectTargetGameObject(),
                ApplicationPrerequisites,
                ExceptionMode.Catch))
                return false;

            if (!CanInclude(origin))
                return false;

            return true;
        }

        public bool CanInclude(IStatusEffectOrigin origin)
        {
            if (IsNullOrEmpty(this))
                return false;
            try
            {
                return ScriptManager.EvaluateExpression(InclusionConditions, origin == null ? null : origin.GetStatusEffectOriginGameObjectOwner(), null, null, ExceptionMode.Rethrow);
            }
            catch (ScriptException ex)
            {
                UIDebug.LogOnScreenWarning("Failed to execute conditional on '" + DebugName + "' (InclusionConditions). See the following exception.", null, UIDebug.Department.Design, 10.0f);
                UIDebug.LogOnScreenException(ex.InnerException, null, UIDebug.Department.Design, 10.0f);
                return false;
            }
        }

        public int GetAfflictionStrength()
        {
            AfflictionGameData afflictionData = this as AfflictionGameData;
            if (afflictionData != null)
            {
                for (int i = 0; i < afflictionData.AfflictionType.Afflictions.Count; i++)
                {
                    if (afflictionData.AfflictionType.Afflictions[i].DisplayName == afflictionData.DisplayName)
                    {
                        return i;
                    }
                }

                return MaxAfflictionPriority;
            }

            return -1;
        }

        /// <summary>
        /// The base value, before any level scaling.
        /// </summary>
        public float GetBaseValue(IStatusEffectOrigin origin, IStatusEffectTarget target, bool empowered, float shapeAdjust = 1, StatBreakdown breakdown = null)
        {
            AdjustedValue result = (AdjustedValue)StatBreakdown.SetBaseValue(breakdown, BaseValue);
            

            var abilityOrigin = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(origin);
            var originStats = origin == null ? null : ComponentUtils.GetComponent<CharacterStats>(origin.GetStatusEffectOriginGameObjectOwner());
            var targetStats = target == null ? null : ComponentUtils.GetComponent<CharacterStats>(target.GetStatusEffectTargetGameObject());


            if (PowerLevelScaling == null || PowerLevelScaling.IsEmpty)
            {
                if (this.GameData.IsDamageDealing || this.GameData.IsHealing)
                {
                    if (abilityOrigin != null)
                    {
                        result = abilityOrigin.AdjustDamage(result, abilityOrigin.Owner, empowered, shapeAdjust, breakdown);
                    }
                }
            }
            //If the conversion isn't zero, then convert.
            else if (PowerLevelScaling.ValueAdjustment != 0)
            {
                // if using character level, then use that instead
                if (PowerLevelScaling.UseCharacterLevel && originStats != null)
                {
                    result.BaseValue = (float)PowerLevelScaling.AdjustEffectValue((AdjustedValue)result.BaseValue, originStats.Level, breakdown);
                }
                else if (abilityOrigin != null)
                {
                    result.BaseValue = (float)PowerLevelScaling.AdjustEffectValue((AdjustedValue)result.BaseValue, abilityOrigin.GetCasterPowerLevel(empowered), abilityOrigin.GenericAbilityData, breakdown);
                }
            }

            if (originStats != null)
            {
                result = GameData.DynamicValue.AdjustValue(result, originStats, targetStats, breakdown);
            }

            if (ApplicationType == StatusEffectApplyType.ApplyOnTick)
            {
                if (IsNullOrEmpty(IntervalRate))
                {
                    UIDebug.LogOnceOnlyWarning("StatusEffect '" + DebugName + "' is '" + ApplicationType.ToString() + "' but doesn't have an Interval Rate.", UIDebug.Department.Design, 10);
                }
                else
                {
                    result.HiddenMultiplier = EffectiveIntervalRate/IntervalRate.Interval;
                    
                    if(breakdown != null) breakdown.HiddenMultiplier = result.HiddenMultiplier;
                }
            }

            return (float)result;
        }

        /// <summary>
        /// Returns the final value after all calculations (interval scaling, modifiers, lvl scaling, etc) are complete.
        /// </summary>
        public AdjustedValue CalculateValue(IStatusEffectOrigin origin, IStatusEffectTarget target = null, bool empowered = false, float shapeAdjust = 1, StatBreakdown breakdown = null)
        {
            AdjustedValue result = (AdjustedValue)GetBaseValue(origin, target, empowered, shapeAdjust, breakdown);
            var originStats = ComponentUtils.GetComponent<CharacterStats>(origin == null ? null : origin.GetStatusEffectOriginGameObjectOwner());
            if (originStats != null)
            {
                if(IsDamageDealing)
                {
                    var targetObject = target == null ? null : target.GetStatusEffectTargetGameObject();
                    var effectOrigin = IStatusEffectOriginUtility.GetOriginOfType<AttackBase>(origin);

                    result = originStats.AdjustDamage(null, result, effectOrigin, DamageTypeValue, targetObject, breakdown);
                }
                else if(IsHealing)
                {
                    result = originStats.AdjustHealing(null, result, IStatusEffectOriginUtility.GetOriginOfType<AttackBase>(origin), breakdown);
                }
            }

            return result;
        }

        public AdjustedValue CalculateDuration(IStatusEffectOrigin origin, IStatusEffectTarget target = null, float durationScale = 1f, bool empowered = false, float shapeAdjust = 1f, StatBreakdown breakdown = null)
        {
            if (DurationType == StatusEffectDurationType.Infinite)
            {
                return (AdjustedValue)float.PositiveInfinity;
            }
            else if (DurationType == StatusEffectDurationType.Instant || DurationType == StatusEffectDurationType.OneHitUse)
            {
                return (AdjustedValue)0.0f;
            }

            AdjustedValue result;
            if(origin != null && origin.GetStatusEffectDurationOverride() > 0.0f)
            {
                result = (AdjustedValue)StatBreakdown.SetBaseValue(breakdown, origin.GetStatusEffectDurationOverride());
            }
            else
            {
                result = (AdjustedValue)StatBreakdown.SetBaseValue(breakdown, Duration);
            }

            var abilityOrigin = IStatusEffectOriginUtility.GetOriginOfType<GenericAbility>(origin);
            var originStats = origin == null ? null : ComponentUtils.GetComponent<CharacterStats>(origin.GetStatusEffectOriginGameObjectOwner());
            var targetStats = target == null ? null : ComponentUtils.GetComponent<CharacterStats>(target.GetStatusEffectTargetGameObject());

            if (abilityOrigin != null)
                result.BaseValue = (float)abilityOrigin.AdjustDuration((AdjustedValue)result.BaseValue, abilityOrigin.Owner, empowered, shapeAdjust, breakdown);

            // Otherwise scale the duration by power level.
            else if (PowerLevelScaling != null && !PowerLevelScaling.IsEmpty)
            {
                if (PowerLevelScaling.UseCharacterLevel && originStats != null)
                {
                    result.BaseValue = (float)PowerLevelScaling.AdjustDuration((AdjustedValue)result.BaseValue, originStats.Level, breakdown);
                }
                else if (abilityOrigin != null)
                {
                    result.BaseValue = (float)PowerLevelScaling.AdjustDuration((AdjustedValue)result.BaseValue, abilityOrigin.GetCasterPowerLevel(empowered), abilityOrigin.GenericAbilityData, breakdown);
                }
            }

            result.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, durationScale, StringTableType.Gui, -1));

            if (targetStats != null)
            {

                if (targetStats.IsPartyMember && originStats != null && GameState.Instance != null && !originStats.IsPartyMember)
                {
                    result.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].HostileEffectDurationMultiplier, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty)));
                }

                result.Multiply(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.StatusEffectDurationMultiplier, new StatusEffectQueryParams {
                    StatusEffect = this
                }));

                result.Add(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.StatusEffectDurationAdjustment, new StatusEffectQueryParams
                {
                    StatusEffect = this
                }));

                if (IsTypedAffliction)
                {
                    result.Multiply(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.AfflictionTypeDurationMult, new StatusEffectQueryParams
                    {
                        AfflictionType = GetAfflictionType(),
                        KeywordSource = this
                    }));

                    result.Add(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.AfflictionTypeDurationAdjustment, new StatusEffectQueryParams
                    {
                        AfflictionType = GetAfflictionType(),
                        KeywordSource = this
                    }));
                }

                if(IsHostile)
                {
                    result.Multiply(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.HostileEffectDurationMultiplier, new StatusEffectQueryParams
                    {
                        KeywordSource = this
                    }));

                    result.Add(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.AdjustDurationOfHostileEffects, new StatusEffectQueryParams
                    {
                        KeywordSource = this
                    }));

                    result.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, targetStats.StatIncomingHostileEffectDurationMultiplier, StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Resolve)));
                }
                else
                {
                    result.Multiply(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.BeneficialEffectDurationMultiplier, new StatusEffectQueryParams
                    {
                        KeywordSource = this
                    }));

                    result.Add(targetStats.StatusEffectManager.CalculateValueForStat(StatusEffectType.AdjustDurationOfBeneficialEffects, new StatusEffectQueryParams
                    {
                        KeywordSource = this
                    }));
                }
            }

            if(originStats != null)
            {
                result = originStats.AdjustDuration(result, abilityOrigin, breakdown);

                if (IsTypedAffliction)
                {
                    StatusEffectManager seManager = ComponentUtils.GetComponent<StatusEffectManager>(origin.GetStatusEffectOriginGameObjectOwner());
                    if (seManager != null)
                    {
                        result.Multiply(seManager.CalculateValueForStat(StatusEffectType.OutgoingAfflictionTypeDurationMult, new StatusEffectQueryParams
                        {
                            AfflictionType = GetAfflictionType(),
                            KeywordSource = this
                        }));
                    }
                }
            }

            return result;
        }

        public int CalculateTotalAccuracyBonus(IStatusEffectOrigin origin, bool empowered)
        {
            int result = 0;

            if (StatusEffectType == StatusEffectType.AllAccuracy)
                result += (int)(float)CalculateValue(origin, null, empowered);
            if (StatusEffectType == StatusEffectType.RangedAccuracy)
                result += (int)(float)CalculateValue(origin, null, empowered);
            if (StatusEffectType == StatusEffectType.MeleeAccuracy)
                result += (int)(float)CalculateValue(origin, null, empowered);
            if (StatusEffectType == StatusEffectType.UnarmedAccuracy)
                result += (int)(float)CalculateValue(origin, null, empowered);

            return result;
        }

        public string GetStatusEffectsValueString(StatusEffectFormatProvider formatProvider)
        {
            return TextUtils.FuncJoin(se => se.GetDisplayString(formatProvider), StatusEffectsValue, GuiStringTable.Comma());
        }

        public virtual void GetAllDefenses(CharacterStats attacker, GenericAbility ability, bool[] defenses, IList<int> accuracies)
        {
            if (!IsNullOrEmpty(AttackValue))
            {
                AttackValue.GetAllDefenses(attacker, ability, null, defenses, accuracies);
            }
        }

        public void GetAllDamages(CharacterStats attacker, GenericAbilityGameData abilityData, ref List<string> damages, ref List<string> penetrations)
        {
            if (!IsNullOrEmpty(AttackValue))
            {
                AttackValue.GetAllDamages(attacker, abilityData, null, ref damages, ref penetrations);
            }
        }

        public bool GetShowInUI(StatusEffectFormatMode mode, bool advancedMode)
        {
            if (HideFromUI)
            {
                return false;
            }

            if (mode == StatusEffectFormatMode.PartyBar && HideFromCombatTooltip)
            {
                return false;
            }

            if (mode == StatusEffectFormatMode.CombatLog && HideFromCombatLog)
            {
                return false;
            }

            bool isInstant = (DurationType == StatusEffectDurationType.Instant || DurationType == StatusEffectDurationType.OneHitUse || 
                (DurationType == StatusEffectDurationType.UseDurationTime && Duration == 0.0f));

            if (isInstant && mode == StatusEffectFormatMode.PartyBar)
            {
                return false;
            }

            if (!CanInclude(null))
            {
                return false;
            }

            return true;
        }

        public float BaseDuration
        {
            get { return Duration; }
        }

        public float GetDurationLeft(IStatusEffectOrigin origin, IStatusEffectTarget target)
        {
            return GetTotalDuration(origin, target);
        }

        public float GetTotalDuration(IStatusEffectOrigin origin, IStatusEffectTarget target)
        {
            return (float)CalculateDuration(origin, target, 1, false, 1);
        }

        public StatusEffectGameData GameData
        {
            get
            {
                return this;
            }
        }

        public string GetDisplayString(StatusEffectFormatProvider formatProvider)
        {
            AfflictionComponent afflictionComponent = GameData.GetComponent<AfflictionComponent>();
            if (afflictionComponent != null)
            {
                return TextTagging.CreateLinkText(TextTagging.LinkProtocol.GameData, ID.ToString(), afflictionComponent.GetDisplayName());
            }
            else
            {
                return StatusEffectTextUtility.GetDisplayString(formatProvider, this);
            }
        }
        #endregion

        #region IKeywordSource


        public bool HasKeyword(KeywordGameData keyword)
        {
            return GameData.Keywords.Contains(keyword);
        }

        public IEnumerable<KeywordGameData> GetKeywords()
        {
            if (Keywords != null)
            {
                for (int i = 0; i < Keywords.Count; i++)
                {
                    yield return Keywords[i];
                }
            }
        }
        #endregion

    }
}
