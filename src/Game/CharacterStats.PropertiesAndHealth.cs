/*
 * Computes a character's derived combat, health, stealth, empower and inventory values on demand.
 * It draws them from the character's stats data, the global game settings, the current game state
 * and the character's active status effects, and it also runs part of the component lifecycle. The
 * difficulty and level-scaling getters apply only to non-party characters. Max health and several
 * status flags are cached in fields where a negative value means not yet computed, and those
 * caches are used only after OnyxStart sets m_initialized; before that, every call recalculates.
 * CacheComponents, OnyxStart and OnyxDestroy pair event subscriptions with unsubscriptions, and
 * BeginTurn passes one round of time to OnTimeElapsed, which counts down recovery and the other
 * timers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using Onyx;
using Game.GameData;
using Game.AI;

namespace Game
{
    /// <summary>
    /// Base stats for all characters
    /// </summary>
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, Onyx.IGameDataOwner, IIcon, IUniqueID
    {
        #region Member Variables
        /// <summary>
        /// Raised at the end of OnyxStart with this component as sender and null event data, just
        /// before m_initialized is set. Handlers that read max health or the cached flags at that
        /// point therefore get freshly calculated values, not cached ones.
        /// </summary>
        protected EventHandler m_onStarted;
        #endregion

        #region gamedataselections
        /// <summary>
        /// Bonus to enemy accuracy, depending on game difficulty
        /// </summary>
        public int DifficultyAccuracyBonus
        {
            // Only non-party, non-summon characters get a bonus, and only while a GameState
            // exists. The difficulty enum is cast to int and used as the index into the
            // adjustments table, so that table needs an entry for every difficulty value. Party
            // members, party summons and calls with no GameState get 0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].AccuracyBonus;
                }
                return 0;
            }
        }

        /// <summary>
        /// Bonus to enemy defense, depending on game difficulty
        /// </summary>
        public int DifficultyDefenseBonus
        {
            // Same gating and difficulty-indexed lookup as the accuracy bonus, reading the defense
            // column; excluded characters get 0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].DefenseBonus;
                }
                return 0;
            }
        }

        /// <summary>
        /// Bonus to enemy armor, depending on game difficulty
        /// </summary>
        public int DifficultyArmorBonus
        {
            // Same gating and lookup, reading the armor column; excluded characters get 0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].ArmorBonus;
                }
                return 0;
            }
        }

        /// <summary>
        /// Bonus to enemy penetration, depending on game difficulty
        /// </summary>
        public int DifficultyPenetrationBonus
        {
            // Same gating and lookup, reading the penetration column; excluded characters get 0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].PenetrationBonus;
                }
                return 0;
            }
        }
        
        /// <summary>
        /// Multiplier to enemy level, depending on game difficulty
        /// </summary>
        public float DifficultyLevelMult
        {
            // Excluded characters get 1.0 rather than 0, so multiplying by this result leaves
            // their value unchanged.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].LevelMultiplier;
                }
                return 1.0f;
            }
        }
        
        /// <summary>
        /// Multiplier to enemy recovery time, depending on game difficulty
        /// </summary>
        public float DifficultyRecoveryTimeMult
        {
            // Same gating as the level multiplier; excluded characters get the neutral 1.0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].RecoveryTimeMultiplier;
                }
                return 1.0f;
            }
        }
        /// <summary>
        /// Bonus to enemy accuracy if at least one enemy has disengaged
        /// </summary>
        public int DifficultyDisengagementAccuracyBonus
        {
            // Same gating and difficulty-indexed lookup, reading the disengagement accuracy
            // column; excluded characters get 0.
            get
            {
                if (!IsPartyMember && GameState.Instance && !IsPartySummon)
                {
                    return GlobalGameSettingsGameData.Instance.EnemyDifficultyAdjustments[(int)GameState.Instance.Difficulty].DisengagementAccuracyBonus;
                }
                return 0;
            }
        }

        /// <summary>
        /// Returns a multiplier based on the target's health ratio, but only in story-time
        /// difficulty; outside it, and for a null target, the result is 1.0. The thresholds are
        /// tested from lowest up, so the first one the ratio falls under picks the band. A target
        /// at 0.2 of its health gets 0.5, one at 0.4 gets 0.66, and one at 0.5 or more gets 0.75.
        /// Being static, it depends only on the target passed in.
        /// </summary>
        public static float GetEnemyDamageMultiplierForDifficulty(Health target)
        {
            if (GameState.Instance && GameState.Instance.IsDifficultyStoryTime )
            {
                if (!target)
                {
                    return 1.0f;
                }

                float healthRatio =  target.CurrentHealthRatio;
                if (healthRatio < .33f)
                {
                    return .5f;
                }
                else if (healthRatio < (float).5)
                {
                    return .66f;
                }
                else
                {
                    return .75f;
                }
            }
            return 1.0f;
        }
        /// <summary>
        /// Applies only to non-party, non-summon characters in story-time difficulty, and reads
        /// this character's own health through m_health. Below 0.33 it gives 0.5, below 0.5 it
        /// gives 0.33, and at 0.5 or above it gives 0. Every other case also gives 0.
        /// </summary>
        public float DifficultyHitToCritBonusChance
        {
            get
            {
                if (GameState.Instance && GameState.Instance.IsDifficultyStoryTime && !IsPartyMember && !IsPartySummon)
                {
                    if (m_health.CurrentHealthRatio < .33f)
                    {
                        return .5f;
                    }
                    else if (m_health.CurrentHealthRatio < .50f)
                    {
                        return .33f;
                    }
                    //default 0
                    return 0.0f;
                }
                return 0.0f;
            }
        }
        #endregion
        /// <summary>
        /// How much bonus armor the enemy should receive due to level scaling
        /// </summary>
        public int LevelScalingArmorBonus
        {
            get
            {
                // Excludes party members and any object GameUtilities.IsSummon reports as a
                // summon. This is a different check from the IsPartySummon test used by the
                // difficulty getters.
                if (!IsPartyMember && !GameUtilities.IsSummon(gameObject))
                { 
                    var globalGameSettings = GlobalGameSettingsGameData.Instance;
                    if (globalGameSettings.LevelScalingArmorLevelIncrement > 0)
                    {
                        // Integer division drops the remainder before the multiply. With
                        // LevelAdjustment 5, an increment of 2 and a modifier of 3, 5 / 2 gives 2,
                        // so the bonus is 6. The increment check above keeps a zero or negative
                        // increment out of the division; such a setting yields no bonus.
                        return LevelAdjustment / globalGameSettings.LevelScalingArmorLevelIncrement * globalGameSettings.LevelScalingArmorModifier;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// How much bonus penetration the enemy should receive due to level scaling
        /// </summary>
        public int LevelScalingPenetrationBonus
        {
            get
            {
                if (!IsPartyMember && !GameUtilities.IsSummon(gameObject))
                { 
                    var globalGameSettings = GlobalGameSettingsGameData.Instance;
                    if (globalGameSettings.LevelScalingPenetrationLevelIncrement > 0)
                    {
                        // Same stepped formula as the armor bonus, using the penetration increment
                        // and modifier.
                        return LevelAdjustment / globalGameSettings.LevelScalingPenetrationLevelIncrement * globalGameSettings.LevelScalingPenetrationModifier;
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// The amount of time that should be added before the next initiative,
        /// including the time that is being spent performing the current action.
        /// </summary>
        public float InitiativeDelay
        {
            get
            {
                // Starts from the remaining recovery time plus any delay queued by a reload-style
                // action. If the AI is still in the intro of a cast or grapple with a non-free
                // attack, that attack's time to its hit frame and its recovery duration are added
                // on top; free actions add nothing.
                float delay = RecoveryTimer + InitiativeDelayFromReload;

                //add in current attack time.
                if (m_aiController != null)
                {
                    AIBehavior behavior = m_aiController.BehaviorStack.CurrentBehavior;

                    if (behavior != null)
                    {
                        if (behavior.CurrentState is CastIntroState ||
                            behavior.CurrentState is GrappleIntroState)
                        {
                            // The cast succeeds only because both intro state types are
                            // AttackBaseState subclasses; otherwise it would throw at run time.
                            AttackBaseState attackState = (AttackBaseState)behavior.CurrentState;

                            if (attackState.Attack != null && !attackState.Attack.IsFreeAction)
                            {
                                float currentDelay = attackState.Attack.GetAnimationHitTime();
                                float recoveryDuration = attackState.Attack.GetRecoveryDuration();
                                
                                delay = delay + currentDelay + recoveryDuration;
                            }
                        }
                    }
                }
                return delay;
            }
        }

        /// <summary>
        /// The initiative delay that comes from executing an action that
        /// has a delay before execution, such as a reload.
        /// </summary>
        public float InitiativeDelayFromReload { get; set; }

        /// <summary>
        /// Is this character immune to engagement?
        /// </summary>
        public bool IsImmuneToEngagement
        {
            get
            {
                // True when the stats data marks the character immune or when any NonEngageable
                // status effect is present, so an effect can grant engagement immunity for a
                // while.
                return CharacterStatsData.ImmuneToEngagement || StatusEffectManager.HasStatusEffectByType( StatusEffectType.NonEngageable);
            }            
        }

        public bool IsImmuneToAttacks
        {
            get
            {
                // Unlike engagement immunity, this comes only from the stats data; no status
                // effect is consulted.
                return CharacterStatsData.ImmuneToAttacks;
            }
        }

        /// <summary>
        /// How much health is modified by constitution, as a percentage.
        /// </summary>
        public float StatHealthMultiplier
        {
            get
            {
                // Runs the current Constitution through the shared utility. CalculateMaxHealth
                // calls the same utility when it is given an explicit constitution.
                return CharacterStatsUtility.GetStatHealthMultiplier(Constitution);
            }
        }

        /// <summary>
        /// Resets the cached stat values which are used for faster updating.
        /// </summary>
        public void ResetCachedStats()
        {
            // Clears only the two max-health caches. The cached flags for modal abilities,
            // recovery pause and hidden health, and the fog reveal bonus, keep their values.
            ResetCachedHealth();
        }

        public void ResetCachedHealth()
        {
            // -1 marks each cache as stale, so the next read after initialization recalculates and
            // stores the value.
            m_cachedMaxHealth = -1;
            m_cachedMaxHealthNoInjuries = -1;
        }
        /// <summary>
        /// Calculates the total max health adjusted by effects.
        /// </summary>
        public float GetMaxHealth()
        {
            // After initialization, the cached value is reused while it is non-negative. Because
            // CalculateMaxHealth never returns less than 1, a stored result can never look stale.
            // Before OnyxStart sets m_initialized, the value is recalculated on every call and
            // nothing is stored.
            float maxHealth = 1;
            if (m_initialized)
            {
                if (m_cachedMaxHealth < 0)
                {
                    m_cachedMaxHealth = CalculateMaxHealth();
                }
                maxHealth = m_cachedMaxHealth;
            }
            else
            {
                maxHealth = CalculateMaxHealth();
            }
            return maxHealth;
        }

        /// <summary>
        /// Same caching scheme as GetMaxHealth, but over the calculation that leaves out the injury
        /// multiplier, so the two results differ while injuries are active.
        /// </summary>
        public float GetMaxHealthWithoutInjuries()
        {
            float maxHealth = 1;
            if (m_initialized)
            {
                if (m_cachedMaxHealthNoInjuries < 0)
                {
                    m_cachedMaxHealthNoInjuries = CalculateMaxHealthNoInjuries();
                }
                maxHealth = m_cachedMaxHealthNoInjuries;
            }
            else
            {
                maxHealth = CalculateMaxHealthNoInjuries();
            }
            return maxHealth;
        }
        /// <summary>
        /// Turns a cached 0/1 integer into a bool; using an int lets -1 mean not computed alongside
        /// the two real states. Before initialization it recalculates on every call.
        /// </summary>
        public bool GetDisableModalAbilities()
        {
            int val = 0;
            if (m_initialized)
            {
                if (m_cachedDisableModalAbilities < 0)
                {
                    m_cachedDisableModalAbilities = CalculateDisableModalAbilities();
                }
                val = m_cachedDisableModalAbilities;
            }
            else
            {
                val = CalculateDisableModalAbilities();
            }
            return val > 0;
        }

        /// <summary>
        /// True while a stun, knockdown or paralysis effect is present. BeginTurn uses it to keep
        /// the recovery timer from being cleared at turn start.
        /// </summary>
        public bool GetPauseRecoveryTimer()
        {
            int val = 0;
            if (m_initialized)
            {
                if (m_cachedPauseRecovery < 0)
                {
                    m_cachedPauseRecovery = CalculatePauseRecovery();
                }
                val = m_cachedPauseRecovery;
            }
            else
            {
                val = CalculatePauseRecovery();
            }
            return val > 0;
        }


        /// <summary>
        /// Same cached 0/1 pattern, reporting whether a HidesHealth effect is active.
        /// </summary>
        public bool GetHideHealth()
        {
            int val = 0;
            if (m_initialized)
            {
                if (m_cachedHideHealth < 0)
                {
                    m_cachedHideHealth = CalculateHideHealth();
                }
                val = m_cachedHideHealth;
            }
            else
            {
                val = CalculateHideHealth();
            }
            return val > 0;
        }
        /// <summary>
        /// Calculates the total max health based on the character's constitution, adjusted by effects.
        /// </summary>
        public float CalculateMaxHealth()
        {
            // The shorter overloads route to the two-argument version with the current
            // Constitution or with no breakdown. A non-null StatBreakdown collects each
            // contribution for display.
            return CalculateMaxHealth( Constitution, null );
        }

        public float CalculateMaxHealth(StatBreakdown breakdown)
        {
            return CalculateMaxHealth(Constitution, breakdown);
        }

        /// <summary>
        /// Calculates the total max health given the inputted constitution, adjusted by effects.
        /// </summary>
        public float CalculateMaxHealth(int constitution)
        {
            // Takes Constitution as a parameter instead of reading the attribute, so max health
            // can be computed for a value the character does not currently have.
            return CalculateMaxHealth( constitution, null );
        }

        /// <summary>
        /// Steps, in order: base max health, times the Constitution multiplier, times the
        /// MaxHealthMultiplier effect total, times the injury multiplier in the post-add stage,
        /// plus flat MaxHealth effects, then a floor of 1. The breakdown may be null.
        /// </summary>
        public float CalculateMaxHealth(int constitution, StatBreakdown breakdown)
        {
            AdjustedValue healthPoints = GetBaseMaxHealth( breakdown );
            healthPoints.Multiply(StatBreakdown.AddMultiplicativeBonus( breakdown, CharacterStatsUtility.GetStatHealthMultiplier(constitution), CustomGameDataLookup.GetAttributeGameDataObject( AttributeType.Constitution ) ) );
            healthPoints.Multiply( StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealthMultiplier, breakdown) );
            // Only the injury multiplier is tagged with the MultiplyPostAdd stage; the two
            // multipliers before it use the default stage.
            healthPoints.Multiply(StatBreakdown.AddMultiplicativePostAddBonus( breakdown, InjuryHealthMultiplier, StringTableType.Gui, 3874 ), StatBreakdown.MultiplyStage.MultiplyPostAdd);
            healthPoints.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealth, breakdown));
            // The floor keeps max health at 1 or more even when flat penalties exceed the
            // multiplied total. It is also what lets the caches treat any negative stored value as
            // stale.
            healthPoints = Mathf.Max( 1, healthPoints );
            return healthPoints;
        }
        private float CalculateMaxHealthNoInjuries()
        {
            return CalculateMaxHealthNoInjuries(null);
        }
        private float CalculateMaxHealthNoInjuries(StatBreakdown breakdown)
        {
            // Same steps as CalculateMaxHealth without the injury multiplier, reading the current
            // Constitution through StatHealthMultiplier instead of taking it as a parameter.
            AdjustedValue healthPoints = GetBaseMaxHealth( breakdown );
            healthPoints.Multiply(StatBreakdown.AddMultiplicativeBonus( breakdown, StatHealthMultiplier, CustomGameDataLookup.GetAttributeGameDataObject( AttributeType.Constitution ) ) );
            healthPoints.Multiply( StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealthMultiplier, breakdown) );
            healthPoints.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.MaxHealth, breakdown));
            healthPoints = Mathf.Max( 1, healthPoints );
            return healthPoints;
        }
        private int CalculateEngageableCount()
        {
            // Starting engagement limit from the stats data plus the EngagementLimit effect total,
            // truncated to int. Nothing here clamps the result, so negative effects can bring it
            // to zero or below.
            int engageableCount = CharacterStatsData.StartingMaxEngageableEnemyCount + (int)StatusEffectManager.CalculateValueForStat( StatusEffectType.EngagementLimit, null );
           
            return engageableCount;
        }

        /// <summary>
        /// Calculates the recovery time pausing
        /// </summary>
        private int CalculatePauseRecovery()
        {
            int val = 0;
            // Any one of the three effect types pauses recovery. The 0/1 return lets
            // GetPauseRecoveryTimer store it in its int cache.
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.Stunned) ||
                StatusEffectManager.HasStatusEffectByType(StatusEffectType.KnockedDown) ||
                StatusEffectManager.HasStatusEffectByType(StatusEffectType.Paralyzed))
            {
                val = 1;
            }
            return val;
        }

        private int CalculateDisableModalAbilities()
        {
            int val = 0;
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableModalAbilities))
            {
                val = 1;
            }
            return val;
        }

        private int CalculateHideHealth()
        {
            int val = 0;
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.HidesHealth))
            {
                val = 1;
            }
            return val;
        }
        public float InjuryHealthMultiplier
        {
            get
            {
                float multiplier = 0;
                // Walks every active status effect and keeps only the InjuryMaxHealthMultiplier
                // ones. Each one's multiplier is converted with MultiplierToValue and the results
                // are summed, then the sum is converted back with ValueToMultiplier. Several
                // injuries are therefore added in value form rather than multiplied together. With
                // no injuries, the sum stays 0 before the final conversion.
                ReadOnlyCollection<StatusEffectInstance> statusEffects = StatusEffectManager.StatusEffects;
                int count = statusEffects.Count;
                for (int i = 0; i < count; ++i)
                {
                    StatusEffectInstance instance = statusEffects[i];
                    if (instance.GameData.StatusEffectType == StatusEffectType.InjuryMaxHealthMultiplier)
                    {
                        multiplier += Onyx.Math.MultiplierToValue( instance.CalculateValue( null ) );
                    }
                }

                multiplier = Onyx.Math.ValueToMultiplier( multiplier );
                return multiplier;
            }
        }

        /// <summary>
        /// How much base health this character has, before modifiers.
        /// </summary>
        public float BaseMaxHealth
        {  
            get
            {
                // Without stats data the base is 1 and GetBaseMaxHealth is not called.
                if (DataReference.IsNullOrEmpty(CharacterStatsData))
                {
                    return 1.0f;
                }
                else
                {
                    return GetBaseMaxHealth(null);
                }
            }
        }

        public OnyxInt MaxEmpowerPoints
        {
            get
            {
                // Summons get no empower points. When the game state ignores resource limits the
                // maximum is unbounded. Otherwise it is the progression allowance for the current
                // Level plus any AdjustMaxEmpowerPoints effects, truncated to int.
                if (GameUtilities.IsSummon(gameObject))
                {
                    return 0;
                }
                if (GameState.Instance.IgnoreResourceLimits)
                {
                    return OnyxInt.PositiveInfinity;
                }
                return MaxSuperChargesAllowed + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.AdjustMaxEmpowerPoints, null);
            }
        }
        public OnyxInt EmpowerPoints
        {
            get
            {
                // Remaining points are the maximum minus points used, never below 0. The setter
                // works backwards: with a maximum of 4, assigning 1 stores 3 used, and reading
                // then gives 1. Assigning more than the maximum stores 0 used.
                return OnyxInt.Max(0, MaxEmpowerPoints - EmpowerPointsUsed);
            }

            set
            {
                EmpowerPointsUsed = OnyxInt.Max(0, MaxEmpowerPoints - value);
            }
        }
        
        public OnyxInt MaxEmpowerPointsPerEncounter
        {
            get
            {
                // Fixed at one use per encounter.
                return 1;
            }
        }
        public OnyxInt EmpowerPointsForEncounter
        {
            get
            {
                // Uses left this encounter, clamped between 0 and the remaining EmpowerPoints.
                // With none used and 3 points left this is 1; after one use, or with 0 points
                // left, it is 0.
                return OnyxInt.Clamp(MaxEmpowerPointsPerEncounter - m_empowerUsedPerEncounterCount, 0, EmpowerPoints);
            }

        }
        public bool CanEmpower
        {
            get
            {
                // Needs at least one remaining point and no empower used yet this encounter.
                // Ignoring resource limits lifts only the per-encounter rule, though in that mode
                // MaxEmpowerPoints is also unbounded.
                return (EmpowerPoints > 0) && (m_empowerUsedPerEncounterCount == 0 || GameState.Instance.IgnoreResourceLimits);
            }
        }
        public float PerceptionDistance
        {
            get
            {
                // Always returns the non-stealth distance; no stealth state is consulted here.
                return NonStealthPerceptionDistance;

            }
        }
        public float StealthedCharacerHearingDistance
        {
            get
            {
                // Starts from the stats data hearing radius and, when a Mover is present,
                // multiplies it by the stealth settings' movement ratio while moving. The result
                // never drops below the mover radius, or below 1 without a mover. For example, a
                // moving character with radius 0.5, hearing 4 and ratio 0.5 gets 2.
                var stealthData = SkillManager.StealthSettings;

                float radius = 1.0f;
                float distance = CharacterStatsData.StealthDetection.HearingRadius;

                // Take into account the character radius.
                if (m_mover != null)
                {
                    radius = m_mover.Radius;

                    // Reduce the detection distance if the character
                    // is moving; this links in with the stealth indicator.
                    if (m_mover.IsMoving)
                    {
                        distance *= stealthData.HearingMovementRatio;
                    }
                }

                return Mathf.Max(distance, radius);
            }
        }
        public float StealthedCharacterVisionDistance
        {
            get
            {
                return CharacterStatsData.StealthDetection.VisionDistance;
            }
        }
        public float StealthedCharacterVisionAngle
        {
            get
            {
                return CharacterStatsData.StealthDetection.VisionAngle;
            }
        }
        public float NonStealthPerceptionDistance
        {
            get
            {
                var globalSettings = GlobalGameSettingsGameData.Instance;
                // Sum of two global settings, so it is the same for every character.
                return globalSettings.MaxPerceptionDistance + globalSettings.MaxStealthRadius;
            }
        }
        public float StealthValue
        {
            get
            {
                // Stealth skill times 5, recalculated on each read: a skill of 3 gives 15.
                return CalculateSkill(SkillManager.StealthSkill, null) * 5.0f;
            }
        }
        public float HealthRegenerationRate
        {
            get
            {
                AdjustedValue regenRate;

                // The base rate depends on whether combat is active. Flat HealthRechargeRate
                // effects are then added, and the HealthRechargeRateMultiplier total is applied to
                // the same AdjustedValue.
                if (GameState.InCombat)
                {
                    regenRate = GlobalGameSettingsGameData.Instance.CombatHealthRechargeRate;
                }
                else
                {
                    regenRate = GlobalGameSettingsGameData.Instance.NormalHealthRechargeRate;
                }

                regenRate.Add(StatusEffectManager.CalculateValueForStat(StatusEffectType.HealthRechargeRate, null));
                regenRate.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.HealthRechargeRateMultiplier, null));

                return regenRate;
            }
        }
        public int Resolve
        {
            get
            {
                // Each attribute getter recalculates through CalculateAttribute with no breakdown
                // on every read; nothing here caches the result.
                return CalculateAttribute(AttributeType.Resolve, null);
            }
        }

        public int Might
        {
            get
            {
                return CalculateAttribute(AttributeType.Might, null);
            }
        }
        public int Dexterity
        {
            get
            {
                return CalculateAttribute(AttributeType.Dexterity, null);
            }
        }
        public int Intellect
        {
            get
            {
                return CalculateAttribute(AttributeType.Intellect, null);
            }
        }
        public int Constitution
        {
            get
            {
                return CalculateAttribute(AttributeType.Constitution, null);
            }
        }

        public int Perception
        {
            get
            {
                return CalculateAttribute(AttributeType.Perception, null);
            }
        }

        /// <summary>
        /// The ratio of damage and healing based solely on the Might attribute.
        /// </summary>
        public float StatDamageHealMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatDamageHealMultiplier(Might);
            }
        }

        /// <summary>
        /// The ratio of weapon recovery time based soley on the Dexterity attribute.
        /// </summary>
        public float StatAttackSpeedMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatAttackSpeedMultiplier(Dexterity);
            }
        }

        /// <summary>
        /// How much effect duration should be modified by intellect
        /// </summary>
        public float StatEffectDurationMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatEffectDurationMultiplier(Intellect);
            }
        }

        public float StatIncomingHostileEffectDurationMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatIncomingHostileEffectDurationMultiplier(Resolve);
            }
        }
        /// <summary>
        /// How much survival effect duration should be modified by the survival skill
        /// </summary>
        public float StatSurvivalDurationMultiplier
        {
            get
            {
                // Passes the Survival skill value, not an attribute, to the utility.
                return CharacterStatsUtility.GetStatSurvivalDurationMultiplier(CalculateSkill(SkillManager.SurvivalSkill, null));
            }
        }

        /// <summary>
        /// How much effect area should be modified by intellect
        /// </summary>
        public float StatEffectAreaMultiplier
        {
            get
            {
                return CharacterStatsUtility.GetStatEffectAreaMultiplier(Intellect);
            }
        }

        /// <summary>
        /// How much extra accuracy is granted to traps
        /// </summary>
        public int StatTrapAccuracyBonus
        {
            get
            {
                // Mechanics skill times 3: a skill of 4 gives +12 trap accuracy.
                return CalculateSkill(SkillManager.MechanicsSkill, null) * 3;
            }
        }
        
        /// <summary>
        /// How much accuracy is modified by perception
        /// </summary>
        public int StatBonusAccuracy
        {
            get
            {
                return CharacterStatsUtility.GetStatBonusAccuracy(Perception);
            }
        }

        /// <summary>
        /// Maximum inventory size.
        /// </summary>
        public int InventoryMaxSize
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.PersonalInventorySize;
            }
        }

        public int MaxWeaponSets
        {
            get
            {
                // Global base plus the BonusWeaponSets effect total, truncated to int;
                // MaxQuickSlots below follows the same pattern with its own setting and effect
                // type.
                return GlobalGameSettingsGameData.Instance.BaseWeaponSets + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.BonusWeaponSets, null);
            }
        }

        public int MaxQuickSlots
        {            
            get
            {
                return GlobalGameSettingsGameData.Instance.BaseQuickbarSize + (int)StatusEffectManager.CalculateValueForStat(StatusEffectType.BonusQuickSlots, null);
            }
        }

        public bool IsFlanked
        {
            get
            {
                // Checks for one specific flanked affliction from the global references rather
                // than for an effect type.
                return StatusEffectManager.HasStatusEffect(GlobalReferencesGameData.Instance.FlankedAffliction);
            }
        }

        public int EnemiesNeededToFlank
        {
            get
            {
                // Uses the overload that starts from the global default enemy count and applies
                // EnemiesNeededToFlankAdj effects, truncated to int.
                return (int)StatusEffectManager.CalculateValueForStat(GlobalGameSettingsGameData.Instance.DefaultEnemiesToFlank, StatusEffectType.EnemiesNeededToFlankAdj,  null);
            }
        }

        public float GetChantRadius(StatBreakdown breakdown = null)
        {
            // The radius is squared so that AdjustEffectArea and the ChanterPhraseAoEMult effects
            // scale area rather than radius, then square-rooted at the end. A base radius of 2
            // becomes 4; if those adjustments scale it by 1.5 overall it becomes 6, and the
            // returned radius is about 2.45.
            float baseRadius = StatBreakdown.SetBaseValue(breakdown, AbilitySettingsGameData.Instance.ChantRadius);
            AdjustedValue radius = baseRadius * baseRadius;
            
            //adjust effect area and instance radius multiplier
            radius = AdjustEffectArea(radius, null, null, breakdown);
            radius *= StatusEffectManager.CalculateValueForStat(StatusEffectType.ChanterPhraseAoEMult, breakdown);
            return (float)Mathf.Sqrt(radius);
        }

        public float TotalRecoveryTime
        {
            get
            {
                return m_totalRecoveryTime;
            }
        }


        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();
            // After the base defaults, each class from the lookup gets its own level data keyed by
            // its class data object, and the Empty class gets an entry too. Assigning through the
            // indexer replaces any existing entry for a key instead of throwing.
            foreach (CharacterClassGameData gameData in CustomGameDataLookup.GetAllClasses())
            {
                CharacterClassLevelData data = new CharacterClassLevelData(gameData);
                m_allClassLevelData[gameData] = data;
            }

            m_allClassLevelData[CharacterClassGameData.Empty] = new CharacterClassLevelData(CharacterClassGameData.Empty);
        }


        public float IdleTimer
        {
            get
            {
                return m_idleTimer;
            }
            set
            {
                m_idleTimer = value;
            }
        }

        public bool HasChangeFormEffect
        {
            get
            {
                return m_hasChangeFormEffect;
            }
            set
            {
                m_hasChangeFormEffect = value;
            }
        }

        public int MinimumRollToCrit
        {
            get
            {

                // In story-time difficulty, non-party characters use the story-time crit
                // threshold; unlike the difficulty bonuses above, summons are not excluded here.
                if (GameState.Instance && GameState.Instance.IsDifficultyStoryTime && !IsPartyMember )
                {
                    return GlobalGameSettingsGameData.Instance.StoryTimeMinimumRollToCrit;
                }
                return GlobalGameSettingsGameData.Instance.GetMinimumRollToCrit();
            }
        }

        public int MinimumRollToHit
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.GetMinimumRollToHit();
            }
        }

        public int MinimumRollToGraze
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.GetMinimumRollToGraze();
            }
        }
        public static float CritMultiplier
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.CritDamageMult;
            }
        }
        public static float GrazeMultiplier
        {
            get
            {
                return GlobalGameSettingsGameData.Instance.GrazeDamageMult;
            }
        }
        /// <summary>
        /// Can this character cast spells.
        /// </summary>
        public bool CanCastSpells
        {
            get
            {
                // Blocked by any DisableSpellcasting effect or by a grimoire cooldown still above
                // 0. OnTimeElapsed counts that cooldown down and clamps it at 0.
                return !StatusEffectManager.HasStatusEffectByType(StatusEffectType.DisableSpellcasting) && CurrentGrimoireCooldown <= 0;
            }
        }

        /// <summary>
        /// Can this character detect stealthed characters.
        /// </summary>
        public bool CanDetect
        {
            get
            {
                // Only party members that are not summons can detect.
                return IsPartyMember && !GameUtilities.IsSummon(gameObject);
            }
        }

        public bool IsInvisible(bool checkLingerDuration = false)
        {
            // Invisible when m_invisState is positive or when any effect carries the global
            // invisible keyword. If checkLingerDuration is set, it also counts while
            // m_invisibleLingerDuration is still above 0.
            return m_invisState > 0 || StatusEffectManager.HasStatusEffectWithKeyword(GlobalReferencesGameData.Instance.InvisibleKeyword) || (checkLingerDuration && m_invisibleLingerDuration > 0);
        }

        public bool ImmuneToParticleEffects
        {
            get;set;            

        }

        public int MaxSuperChargesAllowed
        {
            get
            {
                // Progression data sets the count for the current Level.
                return CharacterProgressionGameData.Instance.GetNumSuperChargesAllowed (Level);
            }
        }

        public string CharacterClassTitle
        {
            get
            {
                // Looks up the class title string by m_classTitleStringID in the Gui table,
                // passing the character's Gender.
                return StringTableManager.GetText(StringTableType.Gui, m_classTitleStringID, Gender);
            }
        }
        public IList<GenericTalentGameData> Talents
        {
            get
            {
                // The read-only wrapper is created on first access and kept. It is a view over
                // m_talents, so later changes to that list show through it, while callers cannot
                // modify the list via this property.
                if (m_talentsReadonly == null)
                {
                    m_talentsReadonly = new ReadOnlyCollection<GenericTalentGameData>(m_talents);
                }
                return m_talentsReadonly;
            }
        }
        public float FogRevealRadiusBonus
        {
            get
            {
                // A negative field means not yet computed; once computed, the value is reused
                // until something sets the field negative again.
                if (m_fogRevealRadiusBonus < 0)
                {
                    m_fogRevealRadiusBonus = CalculateFogRevealRadiusBonus();
                }
                return m_fogRevealRadiusBonus;
            }
        }

        #region Health
        protected override void Preactivate()
        {
            base.Preactivate();
            // Objects with a Destructible component get no AnimationAudioPlayer; all others get
            // one if it is missing. Starting progression is handled after that.
            if (GetComponent<Destructible>() == null)
            {
                ResourceManager.GetOrAddComponent<AnimationAudioPlayer>(gameObject);
            }
            HandleStartingProgression();
        }

        protected override void OnyxValidate()
        {
            base.OnyxValidate();
            // Passes editor validation on to an NPCAppearance on the same object, if there is one.
            NPCAppearance appearance = GetComponent<NPCAppearance>();
            if (appearance)
            {
                appearance.OnValidate();
            }
        }
        public void OnGameDataReferenceSelected()
        {
            // When a game data reference is selected, an NPCAppearance on the object regenerates
            // itself.
            NPCAppearance appearance = GetComponent<NPCAppearance>();
            if (appearance)
            {
                appearance.Regenerate();
            }
        }
        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Global abilities are added only when the character was not given starting abilities.
            if (!m_hasStartingAbilities)
            {
                AddGlobalAbilities();
            }
            m_notifiedLevel = Level;
            // OnyxDestroy undoes these three subscriptions. The level-up hook below is attached
            // only when this is the player character's stats, and OnyxDestroy detaches it under
            // the same check.
            GameState.OnCombatStart.Subscribe(HandleOnCombatStart);
            GameState.OnCombatEnd.Subscribe(HandleOnCombatEnd);
            GameState.OnLevelScalingChanged.Subscribe( OnLevelScalingChanged );

            if (GameState.PlayerCharacter != null && GameState.PlayerCharacter.Stats != null && GameState.PlayerCharacter.Stats == this)
            {
                OnLevelUp += OnPlayerLeveledUp;
            }

            if (m_equipment)
            {
                m_equipment.OnEquipmentChanged += HandleOnEquipmentChanged;
            }
            HandleAttackMeleeAttachment(false);

            // Creature type blood data takes priority; without a creature type, the global kith
            // blood is used. Each non-empty pierce, crush and slash effect name is requested from
            // ResourceManager here during start, and the returned prefab is not kept.
            BloodGameData bloodType = null;
            if (!DataObject.IsNullOrEmpty(CharacterStatsData.CreatureTypeGD))
            {
                bloodType = CharacterStatsData.CreatureTypeGD.BloodData;
            }
            else
            {
                bloodType = GlobalReferencesGameData.Instance.KithBlood;
            }

            if (!string.IsNullOrEmpty(bloodType.PierceEffect))
            {
                ResourceManager.GetEffectsPrefab(bloodType.PierceEffect, bloodType);
            }

            if (!string.IsNullOrEmpty(bloodType.CrushEffect))
            {
                ResourceManager.GetEffectsPrefab(bloodType.CrushEffect, bloodType);
            }

            if (!string.IsNullOrEmpty(bloodType.SlashEffect))
            {
                ResourceManager.GetEffectsPrefab(bloodType.SlashEffect, bloodType);
            }

            if (m_onStarted != null)
                m_onStarted(this, null);
            // Set last, so every max health and flag query made during start, including from
            // m_onStarted handlers, bypasses the caches.
            m_initialized = true;
        }

        protected override void OnyxEnable()
        {
            //Removes the object from the cached mapping and adds the gameObject to it
            if (Speaker != null)
            {
                // Removes any existing entry for this object under the speaker ID before adding it
                // again, then runs the base enable.
                ConversationManager.RemoveObjectFromActiveSpeakerGuidCache(Speaker.ID, gameObject);
                ConversationManager.AddObjectToActiveSpeakerGuidCache(Speaker.ID, gameObject);
            }

            base.OnyxEnable();
        }

        protected override void OnyxDisable()
        {
            //Removes the object from the cached mapping if it exists
            if (Speaker != null)
            {
                ConversationManager.RemoveObjectFromActiveSpeakerGuidCache(Speaker.ID, gameObject);
            }

            base.OnyxDisable();
        }

        public override void CacheComponents()
        {
            base.CacheComponents();
            // Unsubscribes from the previously cached Mover before re-fetching components. Calling
            // this again therefore leaves neither the old mover subscribed nor the same mover
            // subscribed twice.
            if (m_mover)
            {
                m_mover.OnMovementStarted.Unsubscribe(HandleStartsMoving);
                m_mover.OnMovementStopped.Unsubscribe(HandleStopsMoving);
            }

            m_mover = GetComponent<Mover>();
            m_equipment = GetComponent<Equipment>();
            m_scaledContent = GetComponent<ScaledContent>();
            m_aiController = GetComponent<AIController>();
            m_health = GetComponent<Health>();
            m_partyMember = GetComponent<PartyMember>();
            // Party membership here is decided only by whether a PartyMember component is present,
            // and the difficulty and level-scaling getters depend on it.
            IsPartyMember = m_partyMember != null;


            if (m_mover)
            {
                m_mover.OnMovementStarted.Subscribe(HandleStartsMoving);
                m_mover.OnMovementStopped.Subscribe(HandleStopsMoving);

                // Calls the matching handler once right away, so the moving state matches the
                // mover without waiting for its next start or stop event.
                if (m_mover.IsMoving)
                {
                    HandleStartsMoving(m_mover);
                }
                else
                {
                    HandleStopsMoving(m_mover);
                }
            }
        }

        protected override void OnyxDestroy()
        {
            // Clears the ability list and talents. It then removes the combat, level-scaling,
            // level-up and mover handlers and the status effect change handler, using the safe
            // unsubscribe helper for the events.
            if (AbilityList)
            {
                AbilityList.Clear();
            }
            m_talents.Clear();

            OnyxEventUtility.UnsubscribeSafe<System.Action>(GameState.OnCombatStart, HandleOnCombatStart);
            OnyxEventUtility.UnsubscribeSafe<System.Action>(GameState.OnCombatEnd, HandleOnCombatEnd);
            OnyxEventUtility.UnsubscribeSafe<Action<LevelScalingOption>>(GameState.OnLevelScalingChanged, OnLevelScalingChanged);

            if (GameState.PlayerCharacter != null && GameState.PlayerCharacter.Stats != null && GameState.PlayerCharacter.Stats == this)
            {
                OnLevelUp -= OnPlayerLeveledUp;
            }

            if (m_mover != null)
            {
                OnyxEventUtility.UnsubscribeSafe<Action<Mover>>(m_mover.OnMovementStarted, HandleStartsMoving);
                OnyxEventUtility.UnsubscribeSafe<Action<Mover>>(m_mover.OnMovementStopped, HandleStopsMoving);
            }

            if (m_statusEffectManager != null)
            {
                OnyxEventUtility.UnsubscribeSafe<Action<StatusEffectManager>>(m_statusEffectManager.OnStatusEffectsChanged, HandleStatusEffectsChanged);
            }

            base.OnyxDestroy();
        }

        private void BeginTurn()
        {
            // The recovery timer is cleared at turn start unless a stun, knockdown or paralysis
            // pauses it; the reload delay is always cleared. Then one full round of effect time
            // goes to OnTimeElapsed.
            if( GetPauseRecoveryTimer() == false )
            {
                RecoveryTimer = 0.0f;
            }
            InitiativeDelayFromReload = 0.0f;

            OnTimeElapsed(TacticalModeManager.EffectTimePerRound);
        }

        /// <summary>
        /// Advances recovery and the timers by deltaTime. BeginTurn calls it with one round's
        /// effect time, and being virtual lets subclasses add more time-based work.
        /// </summary>
        protected virtual void OnTimeElapsed(float deltaTime)
        {
            // Recover from time spent. All entities.
            UpdateRecovery(deltaTime);

            // Each timer is counted down only while it is 0 or more, so it can end at a small
            // negative value and then stays there until reset. The grimoire cooldown below is
            // instead clamped to exactly 0.
            if (m_weaponSwitchingTimer >= 0)
            {
                m_weaponSwitchingTimer -= deltaTime;
            }

            if (m_interruptTimer >= 0)
            {
                m_interruptTimer -= deltaTime;
            }

            if (m_invisibleLingerDuration >= 0)
            {
                m_invisibleLingerDuration -= deltaTime;
            }


            if (CurrentGrimoireCooldown > 0)
            {
                CurrentGrimoireCooldown -= deltaTime;
                if (CurrentGrimoireCooldown < 0)
                {
                    CurrentGrimoireCooldown = 0;
                }
            }
        }
        #endregion
    }
}
