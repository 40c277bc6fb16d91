using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Onyx;
using Game.GameData;
using OEIFormats.FlowCharts;
using Game;
using Newtonsoft.Json;

namespace Game
{
    // Base class holding core Character data
    // Any base properties, like unique ID, Culture, Stats, etc should not require an AIController and such to function
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
    {
#region Statistics Updates
        /// <summary>
        /// Run a search for detectable objects that are not yet discovered.
        /// </summary>
        void UpdateDetection(float deltaTime)
        {
            if (!CanDetect)
            {
                return;
            }

            m_detectTimer -= deltaTime;
            if (m_detectTimer <= 0)
            {
                Transform ourTransform = transform;
                int perception = Perception;
                List<Detectable> detectables = Detectable.ActiveDetectables;
                for (int i = 0, icount = detectables.Count; i < icount; ++i)
                {
                    Detectable detectable = detectables[i];
                    // NOTE: detectable can technically get destroyed and be null, as ut can be any random object (think APC mods)
                    if (detectable && detectable.IsDetected == false)
                    {
                        float detectionRange = GetDetectionRange(perception, detectable);
                        if (detectionRange > 0)
                        {
                            GameObject detectableGameObject = detectable.gameObject;
                            Trap detectableTrap = detectable.Trap;
                            Usable detectableUsable = detectable.Usable;

                            // If this is a Trap on an object, check line of sight to that object, not the Trap
                            if (detectableTrap != null && detectableTrap.OCLOwner != null)
                            {
                                detectableGameObject = detectableTrap.OCLOwner.gameObject;
                                detectableUsable = detectableTrap.OCLOwner;
                            }

                            Vector3 detectableInteractionPoint = detectableGameObject.transform.position;
                            if (detectableUsable != null)
                            {
                                detectableInteractionPoint = detectableUsable.BaseGetClosestInteractionPoint(ourTransform.position, 0.0f, gameObject);
                                detectionRange += detectableUsable.UsableRadius;
                            }

                            // NOTE: this is squared distance check
                            if ((ourTransform.position - detectableInteractionPoint).sqrMagnitude <= (detectionRange * detectionRange) && GameUtilities.LineofSight(ourTransform.position, detectableInteractionPoint))
                            {
                                detectable.Detect(gameObject);
                                ChatterManager.Instance.StartSoundSetChatter(GameData.ChatterEventType.DetectableFound, gameObject, false);
                            }
                        }
                    }
                }

                // Set delay to next update
                m_detectTimer = 0.1f;    // 10x/s
            }
        }

        /// <summary>
        /// Returns the detection range of this character in meters.
        /// </summary>
        public float GetDetectionRange(Detectable detectable)
        {
            return GetDetectionRange(Perception, detectable);
        }

        /// <summary>
        /// Returns the detection range of character with perception score in meters.
        /// </summary>
        public float GetDetectionRange(int perception, Detectable detectable)
        {
            float detectionRange = perception;
            ++detectionRange;

            // Apply difficulty of traps
            if (detectable != null)
            {
                detectionRange -= detectable.GetDifficulty();
            }

            // Clamp to max range
            detectionRange = Mathf.Min(detectionRange, GlobalGameSettingsGameData.Instance.MaxDetectionRange);

            if (m_partyMember != null && m_partyMember.FogOfWarRevealer != null)
            {
                // Calculate LOSDistance for our current status effects, degrades correctly if applicable
                detectionRange = Mathf.Min(detectionRange, m_partyMember.FogOfWarRevealer.LOSDistance);
            }

            return detectionRange;
        }
#endregion

#region Calculate Accuracy
        /// <summary>
        /// Calculates accuracy for UI.
        /// </summary>
        public int CalculateAccuracyForUi(GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GenericAbility ability = null, GameObject enemy = null, StatBreakdown breakdown = null)
        {
            int accuracy = CalculateAccuracy(null, ability, attack, enemy, breakdown);
            if (attack.Instance == null)
            {
                for(int i = 0; i < AbilityList.Abilities.Count; ++i)
                {
                    accuracy += AbilityList.Abilities[i].UIGetBonusAccuracyOnAttack(gameObject, attack, breakdown);
                }
            }
            if(breakdown != null)
            {
                breakdown.Total = accuracy;
            }
            return accuracy;
        }

        /// <summary>
        /// Calculate Accuracy. 
        /// </summary>
        public int CalculateAccuracy(StatBreakdown breakdown = null)
        {
            return CalculateAccuracy(null, null, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, null, breakdown);
        }

        /// <summary>
        /// Calculates Accuracy.
        /// </summary>
        /// <param name="attack">Attack reference.</param>
        /// <param name="enemy">Enemy target.</param>
        /// <param name="breakdown">Stat breakdown.</param>
        public int CalculateAccuracy(GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, StatBreakdown breakdown = null)
        {
            return CalculateAccuracy(null, null, attack, enemy, breakdown);
        }

        /// <summary>
        /// Calculates Accuracy.
        /// </summary>
        /// <param name="context">The status effect container through which to resolve stat values.</param>
        /// <param name="attack">Attack reference.</param>
        /// <param name="enemy">Enemy target.</param>
        /// <param name="breakdown">Stat breakdown.</param>
        public int CalculateAccuracy(StatusEffectContext context, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, StatBreakdown breakdown = null)
        {
            return CalculateAccuracy(context, null, attack, enemy, breakdown);
        }

        /// <summary>
        /// Calculates Accuracy.
        /// </summary>
        /// <param name="context">The status effect container through which to resolve stat values.</param>
        /// <param name="ability">Ability reference, used inside Ability Lists.</param>
        /// <param name="attack">Attack reference.</param>
        /// <param name="enemy">Enemy target.</param>
        /// <param name="breakdown">Stat breakdown.</param>
        public int CalculateAccuracy(StatusEffectContext context, GenericAbility ability, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, StatBreakdown breakdown = null)
        {
            if (context == null)
            {
                context = StatusEffectManager.Context;
            }

            AttackBase        attackInstance = attack.Instance;
            AttackBaseGameData attackData          = attack.GameData;

            AIController      enemyAi        = ComponentUtils.GetComponent<AIController>(enemy);
            int               accuracy       = 0;

            // if the owner is the character, or it is not from an item and not part of an Ability List,
            // then add in Perception. Consumables should not be adding in Perception.
            if ((attackInstance == null || attackInstance.AbilityOrigin == null || attackInstance.AbilityOrigin.ConsumableOrigin == null))
            {
                accuracy += StatBreakdown.AddAdditiveBonus(breakdown, StatBonusAccuracy,
                    StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Perception));
            }
            accuracy += StatBreakdown.AddAdditiveBonus(breakdown, AccuracyBonusFromLevel,
                StringTableType.Gui, 373);

            if (attackInstance != null)
            {
                accuracy += attackInstance.GetAccuracyBonus(ability, breakdown);
            }
            else if (!DataObject.IsNullOrEmpty(attackData))
            {
                accuracy += attackData.GetAccuracyBonus(breakdown);
            }

            accuracy = CombatMath.AdjustAccuracyByStatusEffects(context, accuracy, gameObject, enemy, attack, breakdown);

            if (breakdown != null && IHasCharacterClassesUtility.GetClassTitleStringID(this) >= 0)
            {
                breakdown.OverrideBaseValueString = CharacterClassTitle;
            }

            if (attackData is AttackRangedGameData || attackData is AttackBeamGameData)
            {
                // grab from the creature type base stats if this character is (or has) a creature
                int rangedAccuracy = 0;
                if (!DataObject.IsNullOrEmpty(CreatureType))
                {
                    rangedAccuracy = CreatureType.BaseStats.RangedAccuracyBonus;
                }
                else
                {
                    // get average value over all classes
                    int numClasses = 0;
                    foreach (CharacterClassGameData characterClass in GetClasses())
                    {
                        if (!DataObject.IsNullOrEmpty(characterClass))
                        {
                            rangedAccuracy += characterClass.BaseStats.RangedAccuracyBonus;
                            numClasses++;
                        }
                    }
                    if (numClasses > 0)
                    {
                        rangedAccuracy /= numClasses;
                    }
                }

                accuracy += StatBreakdown.SetBaseValue(breakdown, rangedAccuracy);

                if (enemy != null)
                {
                    // Accuracy bonus against the Distant enemies.
                    if (IsEnemyDistant(enemy))
                    {
                        accuracy += (int)context.CalculateStatValueForAttack(StatusEffectType.DistantEnemyBonus, attack, breakdown);

                        if (attackInstance != null && attackInstance.IsNormalAttack)
                        {
                            accuracy += (int)context.CalculateStatValueForAttack(StatusEffectType.DistantEnemyWeaponAccuracyBonus, attack, breakdown);
                        }
                    }
                }
            }
            else
            {
                // grab from the creature type base stats if this character is (or has) a creature
                int meleeAccuracy = 0;
                if (!DataObject.IsNullOrEmpty(CreatureType))
                {
                    meleeAccuracy = CreatureType.BaseStats.MeleeAccuracyBonus;
                }
                else
                {
                    // get average value over all classes
                    int numClasses = 0;
                    foreach (CharacterClassGameData characterClass in GetClasses())
                    {
                        if (!DataObject.IsNullOrEmpty(characterClass))
                        {
                            meleeAccuracy += characterClass.BaseStats.MeleeAccuracyBonus;
                            numClasses++;
                        }
                    }
                    if (numClasses > 0)
                    {
                        meleeAccuracy /= numClasses;
                    }
                }

                accuracy += StatBreakdown.SetBaseValue(breakdown, meleeAccuracy);
            }

            if (attackInstance != null)
            {
                // Accuracy bonus on disengagement attack.
                if (attackInstance.IsDisengagementAttack)
                {
                    accuracy += StatBreakdown.AddAdditiveBonus(breakdown, GlobalGameSettingsGameData.Instance.DisengagementAccuracyBonus, 
                        StringTableType.Gui, 2150);

                    accuracy += (int)context.CalculateStatValueForAttack(StatusEffectType.DisengagementAccuracy, attack, breakdown);

                    // Bonus accuracy from difficulty
                    accuracy += StatBreakdown.AddAdditiveBonus(breakdown, DifficultyDisengagementAccuracyBonus, 
                        GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty));
                }
            }

            if (enemyAi != null)
            {
                // Accuracy bonus for attacking from behind, on idle enemies only.
                Vector3 faceDir       = (enemy.transform.position - transform.position).normalized;
                float   dot           = Vector3.Dot(enemy.transform.forward, faceDir);
                if (enemyAi.CurrentTarget == null && dot > 0)
                {
                    accuracy += (int)context.CalculateStatValueForAttack(StatusEffectType.BackstabAccuracy, attack, breakdown);
                }
            }

            // If we are doing a normal attack, adjust accuracy and deflection.  These don't apply to abilities (even if they're normal attacks).
            if (m_equipment != null)
            {
                // Accuracy bonus if character has shield.
                accuracy += m_equipment.GetShieldAccuracyBonus(breakdown);

                // Single weapon bonus, acc and def. No weapon applies as well.
                if (attackInstance == null || attackInstance.IsNormalAttack)
                {
                    if (!m_equipment.IsWieldingTwoHandedWeapon && !m_equipment.IsDualWielding && !m_equipment.HasShieldEquipped())
                    {
                        // Is this the primary attack for the character?
                        if (PrimaryAttack != null && PrimaryAttack.AttackData == attackData)
                        {
                            // Add single-weapon bonus
                            accuracy += StatBreakdown.AddAdditiveBonus(breakdown, GlobalGameSettingsGameData.Instance.SingleWeaponAccuracyBonus,
                                StringTableType.Gui, 1806);
                        }
                    }
                }
            }

            // Bonus accuracy from difficulty
            accuracy += StatBreakdown.AddAdditiveBonus(breakdown, DifficultyAccuracyBonus, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty));

            return accuracy;
        }


        /// <summary>
        /// DEPRECATED: Bonus Accuracy when you are within a certain distance of an enemy prefab.
        /// </summary>
        [System.Obsolete("Removed because it's slow and not used.")]
        int NearestAllyWithSharedTarget(GameObject enemy, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
        {
            List<Faction> allies = new List<Faction>();
            GameUtilities.GetCreaturesInRange(allies, CreaturesInRangeParams.FriendliesInRange(gameObject, 30.0f));

            Dictionary<GameObject, int> allAllies = new Dictionary<GameObject, int>();

            foreach (Faction unit in allies)
            {
                CharacterStats currentUnitStats = unit.CharacterStats;
                if (currentUnitStats != null)
                {
                    int accuracyEffect = (int)currentUnitStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.BonusAccuracyForNearestAllyOnSameEnemy, attack, null);
                    if (accuracyEffect != 0)
                    {
                        AIController currentUnitAIController = unit.AIController;
                        if (currentUnitAIController != null && currentUnitAIController.CurrentTarget == enemy)
                        {
                            allAllies.Add(unit.gameObject, accuracyEffect);
                        }
                    }
                }
            }

            if (allAllies.Count == 0)
            {
                return 0;
            }

            foreach (var pair in allAllies.OrderByDescending(pair => pair.Value))
            {
                GameObject allyWithStatusEffect = pair.Key;
                GameObject nearestToMe = gameObject;

                float minDistance = (allyWithStatusEffect.transform.position - transform.position).sqrMagnitude;
                foreach (Faction unit in allies)
                {
                    if (unit != null && unit.gameObject != allyWithStatusEffect)
                    {
                        AIController unitAIController = unit.AIController;
                        if (unitAIController != null && unitAIController.CurrentTarget == enemy)
                        {
                            float currentDistance = (allyWithStatusEffect.transform.position - unit.transform.position).sqrMagnitude;
                            if (currentDistance < minDistance)
                            {
                                nearestToMe = unit.gameObject;
                                minDistance = currentDistance;
                            }
                        }
                    }
                }

                if(nearestToMe == gameObject)
                {
                    return pair.Value;
                }
            }

            return 0;
        }

        #endregion
        #region Calculate Defense

        public bool TryGetRedirectDefense(DefenseType defenseType, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, bool isSecondary, out int defense)
        {
            // Embodiment of Treabic, etc.
            if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.SharedDefense))
            {
                StatusEffectInstance combinedEffectInstance = StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.SharedDefense);
                if (combinedEffectInstance != null)
                {
                    LinkedEffectAbility combinedDefenseManager = combinedEffectInstance.Origin.GetOriginOfType<LinkedEffectAbility>();
                    if (combinedDefenseManager != null)
                    {
                        int maxDefense = CalculateDefense(defenseType, attack, enemy, isSecondary, false);

                        for (int i = 0; i < combinedDefenseManager.LinkedEffects.Count; ++i)
                        {
                            CharacterStats targetStats = ComponentUtils.GetComponent<CharacterStats>(combinedDefenseManager.LinkedEffects[i].Target.GetStatusEffectTargetGameObject());
                            if (targetStats != null)
                            {
                                maxDefense = Mathf.Max(maxDefense, targetStats.CalculateDefense(defenseType, attack, enemy, isSecondary, false));
                            }
                        }
                        defense = maxDefense;
                        return true;
                    }
                }
            }
            defense = 0;
            return false;
        }
        
        /// <summary>
        /// Calculates total amount of defense for the character.
        /// </summary>
        public int CalculateDefense(DefenseType defenseType)
        {
            return CalculateDefense(defenseType, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, null, false, true, null);
        }

        /// <summary>
        /// Calculates total amount of defense for the character, with combat context.
        /// </summary>
        /// <param name="defenseType">Defense Type</param>
        /// <param name="attack">Attack Reference.</param>
        /// <param name="enemy">Enemy Reference.</param>
        public int CalculateDefense(DefenseType defenseType, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy)
        {
            return CalculateDefense(defenseType, attack, enemy, false, true, null);
        }

        /// <summary>
        /// Calculates total amount of defense for the character, with combat context.
        /// </summary>
        /// <param name="defenseType">Defense Type</param>
        /// <param name="attack">Attack Reference.</param>
        /// <param name="enemy">Enemy Reference.</param>
        /// <param name="isSecondary">Secondary attack flag.</param>
        public int CalculateDefense(DefenseType defenseType, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, bool isSecondary)
        {
            return CalculateDefense(defenseType, attack, enemy, isSecondary, true, null);
        }

        /// <summary>
        /// Calculates total amount of defense for the character, with combat context.
        /// </summary>
        /// <param name="defenseType">Defense Type</param>
        /// <param name="attack">Attack Reference.</param>
        /// <param name="enemy">Enemy Reference.</param>
        /// <param name="isSecondary">Secondary attack flag.</param>
        /// <param name="allowRedirect">Describe if we want to query other targetse</param>
        public int CalculateDefense(DefenseType defenseType, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, GameObject enemy, bool isSecondary, bool allowRedirect, StatBreakdown breakdown = null)
        {
            int redirectDefense;
            if (allowRedirect && TryGetRedirectDefense(defenseType, attack, enemy, isSecondary, out redirectDefense))
            {
                return redirectDefense;
            }

            AttackBase    attackInstance = attack.Instance;
            AttackBaseGameData attackData     = attack.GameData;

            StatusEffectManager statusEffectManager = StatusEffectManager;
            int defense = 0;
            // BASE DEFENSES

            defense 
                += CharacterStatsData.Data.CalculateBaseDefense(defenseType, this, breakdown);

            // Gets global status effects
            defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.AllDefense, attack, breakdown);

            defense += GetShieldDefenseBonus(defenseType, attack, breakdown);
            
            // Defense specific bonuses
            switch (defenseType)
            {
                case DefenseType.Deflect:
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.Deflection, attack, breakdown);
                    if (enemy != null)
                    {
                        // Deflection bonus against the distant enemy.
                        if (IsEnemyDistant(enemy))
                        {
                            defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.DistantEnemyBonus, attack, breakdown);
                        }
                    }


                    AttackRangedGameData rangedAttack = attackData as AttackRangedGameData;
                    if (rangedAttack != null && !rangedAttack.IgnoreMagicDefense)
                    {
                        defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.VeilDeflection, attack, breakdown);
                    }
                    break;
                case DefenseType.Fortitude:
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.Fortitude, attack, breakdown);
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.AllDefenseExceptDeflection, attack, breakdown);
                    break;
                case DefenseType.Reflex:
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.Reflex, attack, breakdown);
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.AllDefenseExceptDeflection, attack, breakdown);
                    if (enemy != null)
                    {
                        // Reflex bonus against the distant enemy.
                        if (IsEnemyDistant(enemy))
                        {
                            defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.DistantEnemyBonus, attack, breakdown);
                        }
                    }
                    break;
                case DefenseType.Will:
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.Will, attack, breakdown);
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.AllDefenseExceptDeflection, attack, breakdown);
                    break;
            }

            if (attackInstance != null)
            {
                // Add in status effect defenses. Iterate rather than query each one, a lot may be very slow.
                for (int i = 0; i < statusEffectManager.StatusEffects.Count; ++i)
                {
                    StatusEffectInstance instance = statusEffectManager.StatusEffects[i];
                    if (instance.IsApplied && instance.GameData.StatusEffectType == StatusEffectType.StatusEffectDefense && attackInstance.HasStatusEffect(instance.GameData.StatusEffectTypeValue))
                    {
                        defense += StatBreakdown.AddAdditiveBonus(breakdown, (int)instance.CalculateValue(null), instance);
                    }
                }

                // Add in push def for pushes
                if (attackInstance.PushDistance != 0.0f || attackInstance.HasStatusEffect(StatusEffectType.Push))
                {
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.PushDefense, attack, breakdown);
                }

                // Check for disengagement attack
                if (attackInstance.IsDisengagementAttack)
                {
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.DisengagementDefense, attack, breakdown);
                }
            }

            // Bonus deflection for 2-handed weapons.
            if (defenseType == DefenseType.Deflect && m_equipment != null)
            {
                if (m_equipment.IsWieldingTwoHandedWeapon)
                {
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.TwoHandedDeflectionBonus, attack, breakdown);
                }
            }

            // Add in bonus defenses for AOE attacks
            AttackAOEGameData aoeAttack = attackData as AttackAOEGameData;
            if (aoeAttack != null)
            {
                defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.AOEDefense, attack, breakdown);
            }

            AnimationController animCont = GetComponent<AnimationController>();
            if(animCont != null)
            {     
                // Add in bonus defense if the character is stunned or knocked down:
                // Knocked down
                if (animCont.CurrentReaction == ReactionType.Knockdown)
                {
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.WhileKnockedDownDefense, attack, breakdown);
                }
                
                // Stunned
                if (animCont.CurrentReaction == ReactionType.Stun)
                {
                    defense += (int)statusEffectManager.CalculateStatValueForAttack(StatusEffectType.WhileStunnedDefense, attack, breakdown);
                }
            }

            if (calculateDefenseCheatsListener != null)
            {
                int preProcessed = 0;
                calculateDefenseCheatsListener(defenseType, attackInstance, enemy, isSecondary, ref preProcessed);
                defense += preProcessed;
            }

            defense += StatBreakdown.AddAdditiveBonus(breakdown, DifficultyDefenseBonus, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty));
            return defense;
        }
#endregion

        // Gets the roll override of how attackers roll against this character. -1 is no override, otherwise it's a d20 roll from 1-20.
        public int GetAttackerToHitRollOverride(int roll)
        {
            return AttackerToHitRollOverride == -1 ? roll : AttackerToHitRollOverride;
        }

        /// <summary>
        /// Returns true if the target has an applicable immunity for the specified attack.
        /// </summary>
        public bool CalculateIsImmune(AttackBase attack)
        {
            // Immunities that are keyword specific.
            if (StatusEffectManager.HasStatusEffectForAttack(StatusEffectType.Immunity, attack))
            {
                return true;
            }

            // Inverse keyword immunities
            s_statusEffectInstances.Clear();
            StatusEffectManager.FindStatusEffectsByType(StatusEffectType.InverseKeywordImmunity, s_statusEffectInstances);
            for (int i = 0, imax = s_statusEffectInstances.Count; i < imax; ++i)
            {
                StatusEffectInstance instance = s_statusEffectInstances[i];
                if (!attack.HasKeyword(instance.GameData.KeywordValue))
                {
                    return true;
                }
            }

            s_statusEffectInstances.Clear();
            return false;
        }

        /// <summary>
        /// Calculates damage accounting for buffs/debuffs that increase Critical Hit Damage
        /// </summary>
        public AdjustedValue AdjustCriticalDamage(AdjustedValue damageValue, GameObject enemy, AttackBase attack, StatBreakdown breakdown = null)
        {
            // apply character crit multiplier modifications
            damageValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, CritMultiplier, StringTableType.Gui, 56) );

            // apply this character's crit damage and crit resist modifications
            damageValue = StatusEffectManager.CalculateStatValueForAttack(damageValue, StatusEffectType.CriticalDamageMultiplier, attack, breakdown);

            // apply enemy's crit multiplier modifications
            StatusEffectManager statusManager = ComponentUtils.GetComponent<StatusEffectManager>(enemy);
            if (statusManager != null)
            {
                damageValue = statusManager.CalculateStatValueForAttack(damageValue, StatusEffectType.EnemyCriticalDamageMultiplier, attack, breakdown);
            }
            return damageValue;
        }

        /// <summary>
        /// Calculate Healing taking into account proc healing modifiers.
        /// </summary>
        public AdjustedValue AdjustHealing(StatusEffectContext context, AdjustedValue amount, AttackBase attack, StatBreakdown breakdown = null)
        {
            if(context == null)
            {
                context = StatusEffectManager;
            }

            if (attack == null || attack.AbilityOrigin == null || attack.AbilityOrigin.ConsumableOrigin == null)
            {
                amount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatDamageHealMultiplier, 
                    CustomGameDataLookup.GetAttributeGameDataObject(AttributeType.Might)));
            }

            // Adjust bonus from status effects (e.g. NearbyHealingMultUnseen)
            amount.Multiply(context.CalculateValueForStat(StatusEffectType.BonusHealingGivenMult, breakdown));

            return amount;
        }

        /// <summary>
        /// Calculate the amount of damage taking into account player character modifiers.
        /// </summary>
        public AdjustedValue AdjustDamage(StatusEffectContext context, AdjustedValue amount, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, DamageType damageType, GameObject enemy, StatBreakdown breakdown = null)
        {
            if(context == null)
            {
                context = StatusEffectManager;
            }

            AttackBase attackInstance = attack.Instance;
            if (attackInstance == null || attackInstance.AbilityOrigin == null || attackInstance.AbilityOrigin.ConsumableOrigin == null)
            {
                amount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatDamageHealMultiplier, 
                    CustomGameDataLookup.GetAttributeGameDataObject(AttributeType.Might)));
            }
            
            // modify damage by weapons damage bonus for specific investment
            amount = WeaponSpecializationData.AddWeaponSpecialization(amount, this, attackInstance, breakdown);
            
            amount = CombatMath.AdjustDamageByStatusEffects(context, amount, gameObject, enemy, damageType, attack, breakdown);

            if (attackInstance != null)
            {
                if (attackInstance.IsDisengagementAttack)
                {
                    amount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, GlobalGameSettingsGameData.Instance.DisengagementDamageBonus, 
                        StringTableType.Gui, 2150));
                    amount.Add(context.CalculateStatValueForAttack(StatusEffectType.DisengagementDamage, attack, breakdown));
                }

                if (attackInstance.IsFullAttack)
                {
                    // Bonus damage per full attack while dual wielding.
                    Equipment equipment = ComponentUtils.GetComponent<Equipment>(gameObject);
                    if (equipment != null && equipment.IsDualWielding && AIController.AreAttacksCompatible(equipment.PrimaryAttack, equipment.SecondaryAttack))
                    {
                        amount.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, GlobalGameSettingsGameData.Instance.DualWeaponFullAttackDamageMultiplier, 
                            StringTableType.Gui, 3619));
                    }
                }

                Equippable equippable = attackInstance.EquippableOrigin;
                if (equippable != null && !(attackInstance is AttackMelee) && enemy != null && !IsEnemyDistant(enemy))
                {
                    amount.Multiply(context.CalculateStatValueForAttack(StatusEffectType.BonusRangedWeaponCloseEnemyDamageMult, attack, breakdown));
                }
            }

            return amount;
        }

        /// <summary>
        /// A version of Deal Damage that is designed to allow the designer to specify what effect conditions they want to check against for damage bonuses,
        /// as well as apply damage in non-standard amounts.
        /// </summary>
        /// <param name="enemy">The target of the damage.</param>
        /// <param name="damage">The damage object containing the attack instance, data and damage type.</param>
        /// <param name="breakdown">Stat breakdown.</param>
        public void AdjustDamageDealt(GameObject enemy, DamageInfo damage, StatBreakdown breakdown = null)
        {
            CharacterStats enemyStats = ComponentUtils.GetComponent<CharacterStats>(enemy);

            // Adjust damage outputs if it's not a miss
            if (!damage.IsMiss)
            {
                // handle adjusting damage based on attack and target
                damage.DamageAmount = AdjustDamage(null, damage.DamageAmount, damage.AttackOrData, damage.DamageType, enemy, breakdown);

                // Apply item mod damage procs
                if (damage.Attack != null)
                {
                    Equippable equippable = damage.Attack.EquippableOrigin;
                    if (equippable != null)
                    {
                        equippable.ApplyItemModDamageProcs(damage);
                    }

                    // Get proc values from status effects
                    s_statusEffectInstances.Clear();
                    StatusEffectManager.FindStatusEffectsByType(StatusEffectType.BonusDamageProc, s_statusEffectInstances);
                    for (int i = 0, imax = s_statusEffectInstances.Count; i < imax; ++i)
                    {
                        StatusEffectInstance instance = s_statusEffectInstances[i];
                        if (StatusEffectUtility.DoesStatusEffectAttackFilterMatch(instance, damage.AttackOrData))
                        {
                            damage.AdditionalProcs.Add(new DamageProc(instance.GameData.DamageTypeValue, instance.CalculateValue(null)));
                        }
                    }

                    s_statusEffectInstances.Clear();
                }

                // Report any armor and damage procs if this character was hit by a party member
                if (IsPartyMember && enemyStats)
                {
                    enemyStats.RevealArmorRating(damage.DamageType);

                    damage.GetDamageProcs(s_damageProcs);
                    for (int i = 0, imax = s_damageProcs.Count; i < imax; ++i)
                    {
                        enemyStats.RevealArmorRating(s_damageProcs[i].DamageType);
                    }
                    s_damageProcs.Clear();
                }
            }

            // Notifiy that damage has occurred (ScriptVariable... etc)
            OnPostDamageDealt.Trigger(gameObject, new CombatEventArgs(damage, gameObject, enemy));
        }

        /// <summary>
        /// Retrieve the keywords this character has.
        /// </summary>
        public bool HasKeyword(KeywordGameData keyword)
        {
            if (DataReference.IsNullOrEmpty(CharacterStatsData))
                return false;

            return CharacterStatsData.Keywords.Contains(keyword);
        }
                
        #region Attribute Methods.
        /// <summary>
        /// Returns the race bonus for the attribute specified.
        /// </summary>
        public int GetAttributeRaceBonus(AttributeType attribute, StatBreakdown breakdown = null)
        {
            RaceGameData race = RaceData;
            if (race != null)
            {
                return StatBreakdown.AddAdditiveBonus(breakdown, race.GetAttributeBonus(attribute), 
                    race.RaceComponent.DisplayNameStringTable, race.DisplayName);
            }
            return 0;
        }

        /// <summary>
        /// Returns the culture bonus for the attribute specified.
        /// </summary>
        public int GetAttributeCultureBonus(AttributeType attribute, StatBreakdown breakdown = null)
        {
            CultureGameData culture = Culture;
            if (culture != null)
            {
                return StatBreakdown.AddAdditiveBonus(breakdown, culture.GetAttributeBonus(attribute), 
                    culture.CultureComponent.DisplayNameStringTable, culture.DisplayName);
            }
            return 0;
        }

        /// <summary>
        /// Calculates the racial bonuses and culture bonuses for the attribute.
        /// </summary>
        public int GetAttributeRaceCultureBonus(AttributeType attribute, StatBreakdown breakdown = null)
        {
            return GetAttributeRaceBonus(attribute, breakdown) + GetAttributeCultureBonus(attribute, breakdown);
        }

        /// <summary>
        /// Calculates level, race and culture for the attribute.
        /// </summary>
        public int CalculateAttribute(AttributeType attribute, StatBreakdown breakdown = null)
        {
            return CalculateAttribute(attribute, null, breakdown);
        }

        /// <summary>
        /// Calculates level, race and culture for the attribute.
        /// </summary>
        public int CalculateAttribute(AttributeType attribute, Predicate<StatusEffectInstance> effectFilter, StatBreakdown breakdown = null)
        {
            int points = 0;

            // Attribute starting points
            points += StatBreakdown.SetBaseValue(breakdown, GetBaseAttribute(attribute));

            StatusEffectQueryParams query = new StatusEffectQueryParams { Filter = effectFilter };

            // Apply any status effects
            points += (int)StatusEffectManager.CalculateValueForStat(StatusEffectUtility.AttributeTypeToStatMod(attribute), query, breakdown);

            // Attribute Race Bonus
            points += GetAttributeRaceBonus(attribute, breakdown);

            // Attribute Culture Bonus
            points += GetAttributeCultureBonus(attribute, breakdown);

            // Apply level scaling for non-party creatures
            if (!IsPartyMember && m_scaledContent)
            {
                points += DifficultyScaling.Instance.GetScaleAdditive((DifficultyScaler)m_scaledContent, (scaleData) => scaleData.CreatureAttributeBonus, breakdown);
            }

            GlobalGameSettingsGameData global = GlobalGameSettingsGameData.Instance;

            if (global.MaxAttributeScore > 0)
            {
                return Mathf.Clamp(points, 1, global.MaxAttributeScore);
            }

            return Mathf.Max(1, points);
        }

        public int GetBaseAttribute(AttributeType attributeType)
        {
            switch (attributeType)
            {
                case AttributeType.Resolve:
                    return BaseResolve;
                case AttributeType.Might:
                    return BaseMight;
                case AttributeType.Dexterity:
                    return BaseDexterity;
                case AttributeType.Intellect:
                    return BaseIntellect;
                case AttributeType.Constitution:
                    return BaseConstitution;
                case AttributeType.Perception:
                    return BasePerception;
                default:
                    throw new NotSupportedException("GetBaseAttribute: no known attribute '" + attributeType + "'.");
            }
        }
        #endregion // Attribute Methods.
    }
}
