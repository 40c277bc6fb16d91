/*
 * Static helpers for status effects, in four groups. The first folds every effect of one stat type
 * into an AdjustedValue and can record each contribution in a StatBreakdown. The second answers
 * yes/no questions over effect lists. The third decides whether an effect's attack filter and
 * target filter accept the attack being tested. The fourth builds cached predicates for searching
 * effect lists and converts between attributes, defenses and stat types. The filter methods read
 * the attack under test from the static FilterAttack field: the overloads that take an attack set
 * it, delegate, and reset it to Empty. The scratch list and the predicate caches are static, so
 * every caller shares them.
 */
using UnityEngine;
using System.Collections.Generic;
using Onyx;
using Game;
using Game.GameData;

public static class StatusEffectUtility
{
	/// <summary>
	/// Attack under test for the filter checks. The overloads that take an attack set it before
	/// checking and reset it to Empty in a finally block. The overloads without an attack parameter
	/// read whatever it currently holds.
	/// </summary>
	public static GameDataOrInstance<AttackBase, AttackBaseGameData> FilterAttack;

	/// <summary>
	/// Scratch buffer for the MarkedPrey lookup in DoesStatusEffectTargetFilterMatch, preallocated
	/// for 20 entries. It is cleared before and after each use, so it holds nothing between calls.
	/// </summary>
	private static List<StatusEffectInstance> s_statusEffectInstances = new List<StatusEffectInstance>(20);
	/// <summary>
	/// Caches one predicate per damage type, so repeated requests return the same delegate instead
	/// of allocating a new closure each time.
	/// </summary>
	private static Dictionary<DamageType, System.Predicate<StatusEffectInstance>> s_statusEffectDamageTypePredicates = DictionaryHelper.CreateWithEnumKey<DamageType, System.Predicate<StatusEffectInstance>>();
	/// <summary>
	/// Per-race predicate cache, filled on first request by GetStatusEffectRaceTypePredicate.
	/// </summary>
	private static Dictionary<RaceGameData, System.Predicate<StatusEffectInstance>> s_statusEffectRaceTypePredicates = new Dictionary<RaceGameData, System.Predicate<StatusEffectInstance>>();
	/// <summary>
	/// Per-class predicate cache, sized up front to the number of classes that CustomGameDataLookup
	/// returns.
	/// </summary>
	private static Dictionary<CharacterClassGameData, System.Predicate<StatusEffectInstance>> s_statusEffectCharacterClassPredicates = new Dictionary<CharacterClassGameData, System.Predicate<StatusEffectInstance>>(CustomGameDataLookup.GetAllClasses().Count);
	/// <summary>
	/// Affliction predicates are keyed by the affliction type's ID rather than by the data object,
	/// so two objects sharing an ID share one predicate.
	/// </summary>
	private static Dictionary<System.Guid, System.Predicate<StatusEffectInstance>> s_statusEffectAfflictionTypePredicates = new Dictionary<System.Guid, System.Predicate<StatusEffectInstance>>();

	#region CalculateStat
	/// <summary>
	/// Convenience overload that builds a default query with AllowInactive set to false.
	/// </summary>
	public static AdjustedValue CalculateValueForStat(AdjustedValue statValue, StatusEffectType stat, List<StatusEffectInstance> statusEffectList,
		StatBreakdown breakdown = null)
	{
		StatusEffectQueryParams query = new StatusEffectQueryParams() { AllowInactive = false };
		return CalculateValueForStat(statValue, stat, statusEffectList, query, breakdown);
	}

	/// <summary>
	/// Effects with ShouldStack true are applied to statValue as soon as they are met. Among
	/// non-stacking effects, only the largest value above the stat's neutral value and the smallest
	/// value below it are applied, after the loop. Example for an Add stat with neutral 0 and
	/// non-stacking values +2, +5, -3: +2 is held, then displaced by +5 and logged as suppressed,
	/// and -3 becomes the penalty. The result is statValue +5, then -3. A non-stacking value equal
	/// to the neutral value is neither applied nor logged.
	/// </summary>
	public static AdjustedValue CalculateValueForStat(AdjustedValue statValue, StatusEffectType stat, List<StatusEffectInstance> statusEffectList,
		StatusEffectQueryParams queryParams, StatBreakdown breakdown = null)
	{
		// The neutral value is 0 for additive stats and 1 for multiplicative ones. It separates
		// bonuses from penalties for the stacking rules.
		float defaultValueForStat = GetStatusEffectDefaultValue(stat);
		StackingStatusEffectData maxValueEffect = new StackingStatusEffectData();
		StackingStatusEffectData minValueEffect = new StackingStatusEffectData();

		for (int e = 0; e < statusEffectList.Count; e++)
		{
			StatusEffectInstance instance = statusEffectList[e];
			if (instance.GameData.StatusEffectType == stat)
			{
				// The value is computed before the IsApplied check so that suspended effects still
				// show their amount in the breakdown.
				float adjustedValue = (float)instance.CalculateValue();

				if (!instance.IsApplied)
				{
					AddInactiveEffectToBreakdown(instance, adjustedValue, breakdown, StatBreakdown.BonusState.SuspendedByEffect);
					continue;
				}

				// A result of None means every query condition passed; any other flags mean the
				// effect is skipped. Only a failed attack filter is logged as ConditionalFailed.
				// Other failures, and attack filters whose source is ParentEquippable, are skipped
				// without a breakdown entry.
				StatusEffectDataType conditional = queryParams.Match(instance);
				if (conditional != StatusEffectDataType.None)
				{
					if ((conditional & StatusEffectDataType.UsesAttackFilter) != 0)
					{
						// Ignore our attack filters
						if (instance.GameData.AttackFilter.Source == AttackOriginCategory.ParentEquippable)
						{
							continue;
						}

						AddInactiveEffectToBreakdown(instance, adjustedValue, breakdown, StatBreakdown.BonusState.ConditionalFailed);
					}
					continue;
				}

				if (instance.ShouldStack == false)
				{
					if (adjustedValue > defaultValueForStat)
					{
						// The comparison is strict, so on a tie the earlier effect keeps its place
						// and the later one is logged as suppressed.
						if (maxValueEffect.StatusEffect == null || adjustedValue > maxValueEffect.Value)
						{
							if (maxValueEffect.StatusEffect != null)
							{
								// The displaced effect is logged with a freshly calculated value,
								// because it no longer contributes to the result.
								AddInactiveEffectToBreakdown(
									maxValueEffect.StatusEffect, (float)maxValueEffect.StatusEffect.CalculateValue(),
									breakdown, StatBreakdown.BonusState.SuppressedByStackingRules);
							}
							maxValueEffect.StatusEffect = instance;
							maxValueEffect.Value = adjustedValue;
						}
						else
						{
							AddInactiveEffectToBreakdown(instance, adjustedValue, breakdown, StatBreakdown.BonusState.SuppressedByStackingRules);
						}
					}
					else if (adjustedValue < defaultValueForStat)
					{
						if (minValueEffect.StatusEffect == null || adjustedValue < minValueEffect.Value)
						{
							if (minValueEffect.StatusEffect != null)
							{
								AddInactiveEffectToBreakdown(
									minValueEffect.StatusEffect, (float)minValueEffect.StatusEffect.CalculateValue(),
									breakdown, StatBreakdown.BonusState.SuppressedByStackingRules);
							}
							minValueEffect.StatusEffect = instance;
							minValueEffect.Value = adjustedValue;
						}
						else
						{
							AddInactiveEffectToBreakdown(instance, adjustedValue, breakdown, StatBreakdown.BonusState.SuppressedByStackingRules);
						}
					}
				}
				else
				{
					// Stacking effects go straight into statValue, so they are applied in list
					// order and before the non-stacking winners.
					statValue = CalculateValueForStatusEffect(statValue, instance, adjustedValue, breakdown);
				}
			}
		}

		// The winning bonus is applied first, then the winning penalty; each is applied only if
		// one was found.
		if (maxValueEffect.StatusEffect != null)
		{
			statValue = CalculateValueForStatusEffect(statValue, maxValueEffect.StatusEffect, maxValueEffect.Value, breakdown);
		}
		if (minValueEffect.StatusEffect != null)
		{
			statValue = CalculateValueForStatusEffect(statValue, minValueEffect.StatusEffect, minValueEffect.Value, breakdown);
		}

		return statValue;
	}


	/// <summary>
	/// Chooses the operator from the effect's type data and applies the value returned by the
	/// StatBreakdown helper, which records the bonus as Active. MultiplySquareRoot multiplies by
	/// the square root: a value of 1.44 multiplies the stat by 1.2. Any other operator type leaves
	/// statValue unchanged.
	/// </summary>
	public static AdjustedValue CalculateValueForStatusEffect(AdjustedValue statValue, StatusEffectInstance instance, float adjustedValue, StatBreakdown breakdown = null)
	{
		StatusEffectStatModOperatorType op = StatusEffectManager.GetTypeData(instance.StatusEffectType).OperatorType;
		if (op == StatusEffectStatModOperatorType.Add)
		{
			statValue.Add(StatBreakdown.AddAdditiveBonus(breakdown, adjustedValue, instance, StatBreakdown.BonusState.Active));
		}
		else if (op == StatusEffectStatModOperatorType.Multiply)
		{
			statValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, adjustedValue, instance, StatBreakdown.BonusState.Active));
		}
		else if (op == StatusEffectStatModOperatorType.MultiplySquareRoot)
		{
			statValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, Mathf.Sqrt(adjustedValue), instance, StatBreakdown.BonusState.Active));
		}

		return statValue;
	}

	/// <summary>
	/// Uses the same operator dispatch as CalculateValueForStatusEffect but only records the entry
	/// with the given state and never changes a value. It serves suspended, conditional-failed and
	/// stacking-suppressed effects.
	/// </summary>
	public static void AddInactiveEffectToBreakdown(StatusEffectInstance instance, float adjustedValue, StatBreakdown breakdown, StatBreakdown.BonusState bonusState)
	{
		StatusEffectStatModOperatorType op = StatusEffectManager.GetTypeData(instance.StatusEffectType).OperatorType;
		if (op == StatusEffectStatModOperatorType.Add)
		{
			StatBreakdown.AddAdditiveBonus(breakdown, adjustedValue, instance, bonusState);
		}
		else if (op == StatusEffectStatModOperatorType.Multiply)
		{
			StatBreakdown.AddMultiplicativeBonus(breakdown, adjustedValue, instance, bonusState);
		}
		else if (op == StatusEffectStatModOperatorType.MultiplySquareRoot)
		{
			StatBreakdown.AddMultiplicativeBonus(breakdown, Mathf.Sqrt(adjustedValue), instance, bonusState);
		}
	}

	/// <summary>
	/// Overload for effect data rather than live instances; it builds a default query with
	/// AllowInactive set to false.
	/// </summary>
	public static AdjustedValue CalculateValueForStat(IStatusEffectOrigin origin, AdjustedValue statValue,
		StatusEffectType stat, List<StatusEffectGameData> statusEffectList, IDisplayName effectOwner, StatBreakdown breakdown = null)
	{
		StatusEffectQueryParams query = new StatusEffectQueryParams() { AllowInactive = false };
		return CalculateValueForStat(origin, statValue, stat, statusEffectList, query, effectOwner, breakdown);
	}

	/// <summary>
	/// Unlike the instance version, this applies no stacking rules: every matching effect is
	/// applied in list order. The operator is looked up once from the stat, values are calculated
	/// against origin, and breakdown entries are attributed to effectOwner.
	/// </summary>
	public static AdjustedValue CalculateValueForStat(IStatusEffectOrigin origin, AdjustedValue statValue,
		StatusEffectType stat, List<StatusEffectGameData> statusEffectList, StatusEffectQueryParams queryParams, IDisplayName effectOwner, StatBreakdown breakdown = null)
	{
		StatusEffectStatModOperatorType type = StatusEffectManager.GetTypeData(stat).OperatorType;
		for (int i = 0; i < statusEffectList.Count; ++i)
		{
			StatusEffectGameData effect = statusEffectList[i];
			if (effect.StatusEffectType == stat)
			{
				if (queryParams.Match(effect, origin))
				{
					// Each value is calculated against origin, so the same effect data can give
					// different values for different origins.
					float adjustedValue = (float)effect.CalculateValue(origin);

					if (type == StatusEffectStatModOperatorType.Add)
					{
						statValue.Add(StatBreakdown.AddAdditiveBonus(breakdown, adjustedValue, effectOwner));
					}
					else if (type == StatusEffectStatModOperatorType.Multiply)
					{
						statValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, adjustedValue, effectOwner));
					}
					else if (type == StatusEffectStatModOperatorType.MultiplySquareRoot)
					{
						statValue.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, Mathf.Sqrt(adjustedValue), effectOwner));
					}
				}
			}
		}

		return statValue;
	}
	#endregion

	#region ListComparer
	/// <summary>
	/// Convenience overload using a default query with AllowInactive set to false.
	/// </summary>
	public static bool HasStatusEffect(StatusEffectType stat, List<StatusEffectInstance> statusEffectList)
	{
		StatusEffectQueryParams query = new StatusEffectQueryParams() { AllowInactive = false };
		return HasStatusEffect(stat, statusEffectList, query);
	}

	/// <summary>
	/// Returns true at the first applied effect of the stat type that passes every query condition.
	/// An empty list gives false.
	/// </summary>
	public static bool HasStatusEffect(StatusEffectType stat, List<StatusEffectInstance> statusEffectList, StatusEffectQueryParams queryParams)
	{
		int count = statusEffectList.Count;
		for (int i = 0; i < count; ++i)
		{
			StatusEffectInstance instance = statusEffectList[i];
			if (instance.IsApplied && instance.GameData.StatusEffectType == stat && queryParams.Match(instance) == StatusEffectDataType.None)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Data version of the query: Match receives a null origin, so conditions that depend on an
	/// origin are evaluated without one.
	/// </summary>
	public static bool HasStatusEffect(StatusEffectType stat, List<StatusEffectGameData> statusEffectList, StatusEffectQueryParams queryParams)
	{
		int count = statusEffectList.Count;
		for (int i = 0; i < count; ++i)
		{
			StatusEffectGameData instance = statusEffectList[i];
			if (instance.StatusEffectType == stat && queryParams.Match(instance, null))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Only effects whose UseStatusEffectValueAs is Child can have children. The result is true
	/// when the game data of any entry in the list appears in effect's StatusEffectsValue; an empty
	/// list gives false.
	/// </summary>
	public static bool HasChildEffect(IStatusEffectDisplayCommon effect, List<IStatusEffectDisplayCommon> list)
	{
		if (effect.GameData.UseStatusEffectValueAs != StatusEffectChildUsageType.Child)
		{
			return false;
		}

		foreach (IStatusEffectDisplayCommon statusEffect in list)
		{
			if (effect.GameData.StatusEffectsValue.Contains(statusEffect.GameData))
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Gives 0 for Add stats and 1 for every other operator type, the value that leaves a stat
	/// unchanged under that operator.
	/// </summary>
	public static float GetStatusEffectDefaultValue(StatusEffectType effectType)
	{
		StatusEffectStatModOperatorType type = StatusEffectManager.GetTypeData(effectType).OperatorType;
		return (type == StatusEffectStatModOperatorType.Add) ? 0 : 1;
	}
	#endregion

	/// <summary>
	/// Extension method that returns true for a fixed set of thirteen attack, hit, damage, kill and
	/// interrupt event types, and false for all others.
	/// </summary>
	public static bool IsEventEnemyTarget(this StatusEffectEventType eventType)
	{
		return eventType == StatusEffectEventType.OnLaunchesAttack
			|| eventType == StatusEffectEventType.OnActivateAttack
			|| eventType == StatusEffectEventType.OnBeforeAttackRollCalculated
			|| eventType == StatusEffectEventType.OnScoringGrazeHitOrCriticalHit
			|| eventType == StatusEffectEventType.OnScoringHitOrCriticalHit
			|| eventType == StatusEffectEventType.OnScoringCriticalHit
			|| eventType == StatusEffectEventType.OnDealsDamage
			|| eventType == StatusEffectEventType.OnScoringKill
			|| eventType == StatusEffectEventType.OnPrimaryAttackHit
			|| eventType == StatusEffectEventType.OnSecondaryAttackHit
			|| eventType == StatusEffectEventType.OnPrimaryAttackCrit
			|| eventType == StatusEffectEventType.OnSecondaryAttackCrit
			|| eventType == StatusEffectEventType.OnSuccessfulInterrupt;
	}

	#region Filtering
	/// <summary>
	/// These single-argument predicates have the Predicate&lt;StatusEffectInstance&gt; shape, so
	/// they can be passed as method groups; the HasDOT check in the target filter passes
	/// IsStatusEffectDOT this way.
	/// </summary>
	public static bool IsStatusEffectHostile(StatusEffectInstance statusEffect)
	{
		return statusEffect.GameData.IsHostile;
	}

	public static bool IsStatusEffectBeneficial(StatusEffectInstance statusEffect)
	{
		return !statusEffect.GameData.IsHostile;
	}

	public static bool IsStatusEffectAffliction(StatusEffectInstance statusEffect)
	{
		// An affliction must be hostile; the same IsAffliction flag on a non-hostile effect counts
		// as an inspiration instead.
		return statusEffect.GameData.IsHostile && statusEffect.GameData.IsAffliction;
	}

	public static bool IsStatusEffectInspiration(StatusEffectInstance statusEffect)
	{
		return !statusEffect.GameData.IsHostile && statusEffect.GameData.IsAffliction;
	}

	public static bool IsStatusEffectDOT(StatusEffectInstance statusEffect)
	{
		return statusEffect.GameData.IsDOT;
	}

	public static bool IsStatusEffectNotFromSpell(StatusEffectInstance statusEffect)
	{
		return !IsStatusEffectFromSpell(statusEffect);
	}

	public static bool IsStatusEffectSummonWeapon(StatusEffectInstance statusEffect)
	{
		// Matches only the two summon-weapon types, one for each weapon slot.
		return statusEffect.GameData.StatusEffectType == StatusEffectType.SummonWeaponPrimarySlot
			|| statusEffect.GameData.StatusEffectType == StatusEffectType.SummonWeaponSecondarySlot;
	}

	public static bool IsStatusEffectFromAura(StatusEffectInstance statusEffect)
	{
		return statusEffect.HasOriginOfType<IAuraAbility>();
	}

	/// <summary>
	/// The finally block resets FilterAttack to Empty even when the check throws, so a stale attack
	/// does not leak into later calls.
	/// </summary>
	public static bool DoesStatusEffectAttackFilterMatch(StatusEffectInstance statusEffect, GameDataOrInstance<AttackBase, AttackBaseGameData> attack)
	{
		FilterAttack = attack;
		try
		{
			return DoesStatusEffectAttackFilterMatch(statusEffect);
		}
		finally
		{
			FilterAttack = GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty;
		}
	}

	public static bool DoesStatusEffectAttackFilterMatch(Game.GameData.StatusEffectGameData effectData, IStatusEffectOrigin origin, GameDataOrInstance<AttackBase, AttackBaseGameData> attack)
	{
		FilterAttack = attack;
		try
		{
			return DoesStatusEffectAttackFilterMatch(effectData, origin);
		}
		finally
		{
			FilterAttack = GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty;
		}
	}

	/// <summary>
	/// Effect types that do not use the attack filter always pass. For the rest, the attack filter
	/// is checked against the effect's own target object. If an attack instance exists, the target
	/// filter is then checked against that attack's owner and current target. Without an instance,
	/// any non-empty target filter fails because nothing is there to test.
	/// </summary>
	public static bool DoesStatusEffectAttackFilterMatch(StatusEffectInstance statusEffect)
	{
		if (StatusEffectManager.DoesStatusEffectTypeUseParameter(statusEffect.GameData.StatusEffectType, StatusEffectDataType.UsesAttackFilter))
		{
			GameObject target = statusEffect.Target.GetStatusEffectTargetGameObject();
			if (!DoesStatusEffectAttackFilterMatch(statusEffect.GameData, statusEffect.Origin, target))
			{
				return false;
			}
			if (FilterAttack.Instance != null)
			{
				if (!DoesStatusEffectTargetFilterMatch(statusEffect.GameData, FilterAttack.Instance.Owner, FilterAttack.Instance.CurrentTarget))
				{
					return false;
				}
			}
			else if (!statusEffect.GameData.AttackTargetFilter.IsEmpty)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Data-only variant with no target object. Because no owner or target is available, any
	/// non-empty target filter makes it fail.
	/// </summary>
	public static bool DoesStatusEffectAttackFilterMatch(Game.GameData.StatusEffectGameData effectData, IStatusEffectOrigin origin)
	{
		if (StatusEffectManager.DoesStatusEffectTypeUseParameter(effectData.StatusEffectType, StatusEffectDataType.UsesAttackFilter))
		{
			if (!DoesStatusEffectAttackFilterMatch(effectData, origin, (GameObject)null))
			{
				return false;
			}
			StatusEffectAttackTargetFilter filter = effectData.AttackTargetFilter;
			if (!filter.IsEmpty)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Each condition the filter sets must pass, and the first failure returns false. The chance
	/// roll comes first, so every call consumes a random roll, and a failed roll rejects the attack
	/// before any other condition is looked at.
	/// </summary>
	public static bool DoesStatusEffectAttackFilterMatch(Game.GameData.StatusEffectGameData effectData, IStatusEffectOrigin origin, GameObject target)
	{
		StatusEffectAttackFilter attackFilter = effectData.AttackFilter;

		if (!OEIRandom.Chance(attackFilter.ChanceToApply))
			return false;

		AttackBase instance = FilterAttack.Instance;
		AttackBaseGameData gameData = FilterAttack.GameData;

		// Keywords are checked on the attack instance and then on its game data. With And logic, a
		// keyword missing from either one fails at once. With Or logic, one hit on either passes.
		// With Not logic, any hit fails. Example: keywords A and B with And logic, where the
		// instance has both but the game data has only A: the check fails at B. Without game data,
		// any keyword list fails.
		if (!ICollectionUtils.IsNullOrEmpty(attackFilter.Keywords))
		{
			bool hasAppropriateValue = false;
			if (instance != null)
			{
				for (int i = 0; i < attackFilter.Keywords.Count; ++i)
				{
					if (instance.HasKeyword(attackFilter.Keywords[i]))
					{
						hasAppropriateValue = true;
						if (attackFilter.KeywordLogic != LogicalOperator.And)
						{
							break;
						}
					}
					else if (attackFilter.KeywordLogic == LogicalOperator.And) // needs all values
					{
						return false;
					}
				}
			}
			if (gameData != null)
			{
				for (int i = 0; i < attackFilter.Keywords.Count; ++i)
				{
					if (gameData.HasKeyword(attackFilter.Keywords[i]))
					{
						hasAppropriateValue = true;
						if (attackFilter.KeywordLogic != LogicalOperator.And)
						{
							break;
						}
					}
					else if (attackFilter.KeywordLogic == LogicalOperator.And) // needs all values
					{
						return false;
					}
				}
			}
			else
			{
				return false;
			}

			if (!hasAppropriateValue && attackFilter.KeywordLogic == LogicalOperator.Or)
			{
				return false;
			}
			else if (hasAppropriateValue && attackFilter.KeywordLogic == LogicalOperator.Not)
			{
				return false;
			}
		}
		// The race, kith and health conditions test the attacking owner's components, not the
		// effect's target. They fail when there is no attack instance.
		if (attackFilter.Race != Race.None)
		{
			CharacterStats characterTarget = instance != null ? ComponentUtils.GetComponent<CharacterStats>(instance.Owner) : null;
			if (characterTarget == null || attackFilter.Race != characterTarget.CharacterRace)
			{
				return false;
			}
		}
		if (attackFilter.IsKith)
		{
			CharacterStats characterTarget = instance != null ? ComponentUtils.GetComponent<CharacterStats>(instance.Owner) : null;
			if (characterTarget == null || !characterTarget.RaceData.IsKith)
			{
				return false;
			}
		}
		// A HealthPercentage of 0 disables this condition. Otherwise the owner's current health
		// ratio is compared with it using the filter's operator.
		if (attackFilter.HealthPercentage > 0.0f)
		{
			Health healthTarget = instance != null ? ComponentUtils.GetComponent<Health>(instance.Owner) : null;
			if (healthTarget == null || !Conditionals.CompareFloat(healthTarget.CurrentHealthRatio, attackFilter.HealthPercentage, attackFilter.HealthOperator))
			{
				return false;
			}
		}
		// Melee requires melee game data, and any other range requires non-melee game data. A
		// missing game data object counts as non-melee.
		if (attackFilter.Range != AttackRangeCategory.None && (attackFilter.Range == AttackRangeCategory.Melee) != (gameData is AttackMeleeGameData))
		{
			return false;
		}
		if (attackFilter.Source == AttackOriginCategory.Weapon)
		{
			if (instance == null || !instance.IsNormalAttack)
			{
				return false;
			}
		}
		else if (attackFilter.Source == AttackOriginCategory.TwoHandedWeapon)
		{
			if (instance == null || instance.EquippableOrigin == null || !instance.EquippableOrigin.IsTwoHanded)
			{
				return false;
			}
		}
		else if (attackFilter.Source == AttackOriginCategory.ProficientWeapon)
		{
			// The proficiency condition is enforced only when the target is an active party
			// member; for other targets it passes. Unarmed melee attacks need Unarmed proficiency.
			// Universal weapons pass without a proficiency check, and an attack with no weapon
			// fails.
			if (PartyManager.Instance.IsActivePartyMember(target))
			{
				StatusEffectManager sem = ComponentUtils.GetComponent<StatusEffectManager>(target);
				if (sem == null)
				{
					return false;
				}
				Weapon weaponOrigin = instance == null ? null : instance.WeaponOrigin;
				AttackMelee meleeInstance = instance as AttackMelee;
				if (meleeInstance != null && meleeInstance.AttackMeleeData.IsUnarmed)
				{
					if (!sem.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams() { WeaponType = WeaponType.Unarmed }))
					{
						return false;
					}
				}
				else if (weaponOrigin == null || !weaponOrigin.IsUniversalType && !sem.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams() { WeaponType = weaponOrigin.EquipmentType }))
				{
					return false;
				}
			}
		}
		else if (attackFilter.Source == AttackOriginCategory.NonproficientWeapon)
		{
			// Mirror of the proficient check, except that targets outside the active party fail.
			// Universal weapons, missing weapons and weapons the target is proficient with all
			// fail.
			if (PartyManager.Instance.IsActivePartyMember(target))
			{
				StatusEffectManager sem = ComponentUtils.GetComponent<StatusEffectManager>(target);
				if (sem == null)
				{
					return false;
				}
				Weapon weaponOrigin = instance == null ? null : instance.WeaponOrigin;
				AttackMelee meleeInstance = instance as AttackMelee;
				if (meleeInstance != null && meleeInstance.AttackMeleeData.IsUnarmed)
				{
					if (sem.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams() { WeaponType = WeaponType.Unarmed }))
					{
						return false;
					}
				}
				else if (weaponOrigin == null || weaponOrigin.IsUniversalType || sem.HasStatusEffect(StatusEffectType.WeaponProficiency, new StatusEffectQueryParams() { WeaponType = weaponOrigin.EquipmentType }))
				{
					return false;
				}
			}
			else
			{
				return false;
			}
		}
		else if (attackFilter.Source == AttackOriginCategory.Spell)
		{
			if (instance == null || instance.AbilityOrigin == null || !instance.AbilityOrigin.IsSpell)
			{
				return false;
			}
		}
		else if (attackFilter.Source == AttackOriginCategory.ParentEquippable)
		{
			// The attack must come from the same equippable that the effect originates from.
			if (instance == null || instance.EquippableOrigin == null || instance.EquippableOrigin != origin.GetOriginOfType<Equippable>())
			{
				return false;
			}
		}
		if (!DataObject.IsNullOrEmpty(attackFilter.ClassType))
		{
			if (instance == null || instance.AbilityOrigin == null || instance.AbilityOrigin.AbilityClass != attackFilter.ClassType)
			{
				return false;
			}
		}
		if (attackFilter.Empowered)
		{
			if (instance == null || !instance.Empowered)
			{
				return false;
			}
		}
		if (attackFilter.Disengagement)
		{
			if (instance == null || !instance.IsDisengagementAttack)
			{
				return false;
			}
		}
		// Stealth is tested on the target object: it passes when the target is in stealth mode or
		// invisible, with UseStealthLinger applied to both tests. An attack instance is still
		// required.
		if (attackFilter.Stealthed)
		{
			CharacterStats characterTarget = ComponentUtils.GetComponent<CharacterStats>(target);
			if (instance == null || characterTarget == null || (!Stealth.IsInStealthMode(target, attackFilter.UseStealthLinger) && !characterTarget.IsInvisible(attackFilter.UseStealthLinger)))
			{
				return false;
			}
		}
		// Single target and AOE are told apart only by whether the attack instance is an
		// AttackAOE.
		if (attackFilter.TargetType == AttackTargetCategory.SingleTarget)
		{
			if (instance == null || instance is AttackAOE)
			{
				return false;
			}
		}
		else if (attackFilter.TargetType == AttackTargetCategory.AOE)
		{
			if (instance == null || !(instance is AttackAOE))
			{
				return false;
			}
		}
		// A PowerLevel of 0 disables this condition. Otherwise the attack's owner-related power
		// level is compared with it using PowerLevelOperator.
		if (attackFilter.PowerLevel > 0)
		{
			if (instance == null || !Conditionals.CompareFloat(instance.GetOwnerRelatedPowerLevel(), attackFilter.PowerLevel, attackFilter.PowerLevelOperator))
			{
				return false;
			}
		}
		if (attackFilter.DefendedBy != DefenseType.None)
		{
			if (instance == null || instance.DefendedBy != attackFilter.DefendedBy)
			{
				return false;
			}
		}
		// Unlike the conditions above, this one passes when there is no attack instance. Hostility
		// is measured from the attack toward its TargetObject.
		if (attackFilter.AttackHostility != HostilityType.Default && instance != null)
		{
			bool isActualTargetHostile = instance.IsHostile(instance.TargetObject);
			if ((isActualTargetHostile && attackFilter.AttackHostility == HostilityType.NonHostile)
				|| (!isActualTargetHostile && attackFilter.AttackHostility == HostilityType.Hostile))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Tests the effect's target filter against a target seen from owner. Most conditions need
	/// CharacterStats on the target and fail without it. The distance and hostility conditions read
	/// owner directly, so owner must be non-null when either of them is set.
	/// </summary>
	public static bool DoesStatusEffectTargetFilterMatch(StatusEffectGameData effectData, GameObject owner, GameObject target)
	{
		StatusEffectAttackTargetFilter targetFilter = effectData.AttackTargetFilter;
		CharacterStats characterTarget = ComponentUtils.GetComponent<CharacterStats>(target);

		// A keyword matches if the target has it or carries any status effect with it. Without
		// CharacterStats the loop is skipped, so Or logic fails and Not logic passes.
		if (!ICollectionUtils.IsNullOrEmpty(targetFilter.Keywords))
		{
			bool hasAppropriateValue = false;
			if (characterTarget != null)
			{
				for (int i = 0; i < targetFilter.Keywords.Count; ++i)
				{
					if (characterTarget.HasKeyword(targetFilter.Keywords[i]) || characterTarget.StatusEffectManager.HasStatusEffectWithKeyword(targetFilter.Keywords[i]))
					{
						hasAppropriateValue = true;
						if (targetFilter.KeywordLogic != LogicalOperator.And)
						{
							break;
						}
					}
					else if (targetFilter.KeywordLogic == LogicalOperator.And) // needs all values
					{
						return false;
					}
				}
			}

			if (!hasAppropriateValue && targetFilter.KeywordLogic == LogicalOperator.Or)
			{
				return false;
			}
			else if (hasAppropriateValue && targetFilter.KeywordLogic == LogicalOperator.Not)
			{
				return false;
			}
		}
		if (targetFilter.Race != Race.None)
		{
			if (characterTarget == null || targetFilter.Race != characterTarget.CharacterRace)
			{
				return false;
			}
		}
		if (targetFilter.IsKith)
		{
			if (characterTarget == null || !characterTarget.RaceData.IsKith)
			{
				return false;
			}
		}
		if (targetFilter.HealthPercentage > 0.0f)
		{
			Health healthTarget = ComponentUtils.GetComponent<Health>(characterTarget);
			if (healthTarget == null || !Conditionals.CompareFloat(healthTarget.CurrentHealthRatio, targetFilter.HealthPercentage, targetFilter.HealthOperator))
			{
				return false;
			}
		}
		// Both movers' radii are added to the filter distance, so the test measures edge to edge.
		// Example: Distance 2 with radii 0.5 and 0.5 gives 3, and the squared 2D distance is
		// compared with 9, which avoids a square root.
		if (targetFilter.Distance > 0.0f)
		{
			if (characterTarget == null)
			{
				return false;
			}

			float radius = 0;
			Mover ownerMover = ComponentUtils.GetComponent<Mover>(owner);
			if (ownerMover)
			{
				radius += ownerMover.Radius;
			}

			Mover targetMover = ComponentUtils.GetComponent<Mover>(target);
			if (targetMover)
			{
				radius += targetMover.Radius;
			}

			float filterDist = targetFilter.Distance + radius;

			float dist = Math.Distance2DSquared(owner.transform.position, target.transform.position);
			if (!Conditionals.CompareFloat(dist, filterDist * filterDist, targetFilter.DistanceOperator))
			{
				return false;
			}
		}
		if (targetFilter.HasDOT)
		{
			// Passes IsStatusEffectDOT as a method group, so any damage-over-time effect on the
			// target satisfies the condition.
			if (characterTarget == null || !characterTarget.StatusEffectManager.HasStatusEffect(IsStatusEffectDOT))
			{
				return false;
			}
		}
		// The target must carry a MarkedPrey effect whose origin owner is owner or the summoner of
		// owner.
		if (targetFilter.IsMarked)
		{
			bool isMarkedByOwner = false;

			if (characterTarget != null)
			{
				// Clearing before and after the search keeps the shared scratch list empty for the
				// next caller.
				s_statusEffectInstances.Clear();
				characterTarget.StatusEffectManager.FindStatusEffectsByType(StatusEffectType.MarkedPrey, s_statusEffectInstances);

				int statusEffectCount = s_statusEffectInstances.Count;
				for (int i = 0; i < statusEffectCount; ++i)
				{
					StatusEffectInstance statusEffect = s_statusEffectInstances[i];
					if (statusEffect.Origin.GetStatusEffectOriginGameObjectOwner() == owner || statusEffect.Origin.GetStatusEffectOriginGameObjectOwner() == SummonedCharacter.FindSummoner(owner))
					{
						isMarkedByOwner = true;
						break;
					}
				}

				s_statusEffectInstances.Clear();
			}

			if (!isMarkedByOwner)
			{
				return false;
			}
		}
		// Both sides need a Faction, or the condition fails. Only a Hostile relationship counts as
		// hostile; every other relationship counts as non-hostile.
		if (targetFilter.TargetHostility != HostilityType.Default)
		{
			Faction ownerFaction = ComponentUtils.GetComponent<Faction>(owner);
			Faction targetFaction = ComponentUtils.GetComponent<Faction>(target);
			if (ownerFaction == null || targetFaction == null)
			{
				return false;
			}

			bool isTargetHostile = ownerFaction.GetRelationship(targetFaction) == Relationship.Hostile;

			if ((isTargetHostile && targetFilter.TargetHostility == HostilityType.NonHostile)
				|| (!isTargetHostile && targetFilter.TargetHostility == HostilityType.Hostile))
			{
				return false;
			}
		}

		return true;
	}
	#endregion

	public static bool IsStatusEffectFromSpell(StatusEffectInstance statusEffect)
	{
		// True only when the origin includes a GenericAbility that is a spell.
		GenericAbility abilityOrigin = statusEffect.Origin.GetOriginOfType<GenericAbility>();
		return abilityOrigin != null && abilityOrigin.IsSpell;
	}

	public static bool IsStatusEffectFromFood(StatusEffectInstance statusEffect)
	{
		// True only when the origin includes a Consumable whose type counts as food.
		Consumable consumableOrigin = statusEffect.Origin.GetOriginOfType<Consumable>();
		return consumableOrigin != null && Consumable.IsFoodType(consumableOrigin.ConsumableType);
	}

	/// <summary>
	/// The first request for a damage type creates a closure that captures it and stores it in the
	/// cache; later requests return that same delegate.
	/// </summary>
	public static System.Predicate<StatusEffectInstance> GetStatusEffectDamageTypePredicate(DamageType damageType)
	{
		System.Predicate<StatusEffectInstance> predicate;
		if (s_statusEffectDamageTypePredicates.TryGetValue(damageType, out predicate))
		{
			return predicate;
		}

		predicate = (StatusEffectInstance instance) =>
		{
			return IsStatusEffectDamageType(instance, damageType);
		};
		s_statusEffectDamageTypePredicates[damageType] = predicate;
		return predicate;
	}

	/// <summary>
	/// An override on the instance takes precedence over the game data: All matches every damage
	/// type, None matches none, and any other value must match exactly. Without an override, the
	/// game data's DamageTypeValue is judged by the same rules.
	/// </summary>
	public static bool IsStatusEffectDamageType(StatusEffectInstance statusEffect, DamageType damageType)
	{
		if (statusEffect.UseOverrideDamageType)
		{
			if (statusEffect.DamageTypeOverride == DamageType.All)
			{
				return true;
			}
			if (statusEffect.DamageTypeOverride == DamageType.None)
			{
				return false;
			}

			return statusEffect.DamageTypeOverride == damageType;
		}

		return IsStatusEffectDamageType(statusEffect.GameData, damageType);
	}

	public static bool IsStatusEffectDamageType(StatusEffectGameData effectData, DamageType damageType)
	{
		if (effectData.DamageTypeValue == DamageType.All)
		{
			return true;
		}
		if (effectData.DamageTypeValue == DamageType.None)
		{
			return false;
		}

		return effectData.DamageTypeValue == damageType;
	}

	public static bool IsStatusEffectKeywordValue(StatusEffectInstance statusEffect, KeywordGameData keywordData)
	{
		return IsStatusEffectKeywordValue(statusEffect.GameData, keywordData);
	}

	/// <summary>
	/// An effect with no keyword matches a query for no keyword; otherwise the two keyword objects
	/// must be equal.
	/// </summary>
	public static bool IsStatusEffectKeywordValue(StatusEffectGameData effectData, KeywordGameData keywordData)
	{
		return (DataObject.IsNullOrEmpty(effectData.KeywordValue) && DataObject.IsNullOrEmpty(keywordData)) || effectData.KeywordValue == keywordData;
	}

	public static System.Predicate<StatusEffectInstance> GetStatusEffectRaceTypePredicate(RaceGameData raceType)
	{
		System.Predicate<StatusEffectInstance> predicate;
		if (s_statusEffectRaceTypePredicates.TryGetValue(raceType, out predicate))
		{
			return predicate;
		}

		predicate = (StatusEffectInstance instance) =>
		{
			return IsStatusEffectRace(instance, raceType);
		};
		s_statusEffectRaceTypePredicates[raceType] = predicate;
		return predicate;
	}

	public static bool IsStatusEffectRace(StatusEffectInstance statusEffect, RaceGameData raceType)
	{
		return IsStatusEffectRace(statusEffect.GameData, raceType);
	}

	/// <summary>
	/// An effect whose RaceValue is None never matches. Otherwise raceType is compared through its
	/// explicit conversion to Race.
	/// </summary>
	public static bool IsStatusEffectRace(StatusEffectGameData effectData, RaceGameData raceType)
	{
		if (effectData.RaceValue == Race.None)
		{
			return false;
		}

		return effectData.RaceValue == (Race)raceType;
	}

	public static System.Predicate<StatusEffectInstance> GetStatusEffectCharacterClassPredicate(CharacterClassGameData classType)
	{
		System.Predicate<StatusEffectInstance> predicate;
		if (s_statusEffectCharacterClassPredicates.TryGetValue(classType, out predicate))
		{
			return predicate;
		}

		predicate = (StatusEffectInstance instance) =>
		{
			return IsStatusEffectCharacterClass(instance, classType);
		};
		s_statusEffectCharacterClassPredicates[classType] = predicate;
		return predicate;
	}

	public static bool IsStatusEffectCharacterClass(StatusEffectInstance statusEffect, CharacterClassGameData classType)
	{
		return IsStatusEffectCharacterClass(statusEffect.GameData, classType);
	}

	/// <summary>
	/// Unlike race and weapon type, an empty class on the effect matches every class.
	/// </summary>
	public static bool IsStatusEffectCharacterClass(StatusEffectGameData effectData, CharacterClassGameData classType)
	{
		if (DataObject.IsNullOrEmpty(effectData.ClassValue))
		{
			return true;
		}

		return effectData.ClassValue == classType;
	}

	public static bool IsStatusEffectWeaponType(StatusEffectInstance statusEffect, WeaponType weaponType)
	{
		return IsStatusEffectWeaponType(statusEffect.GameData, weaponType);
	}

	/// <summary>
	/// A WeaponTypeValue of None never matches, not even a query for None.
	/// </summary>
	public static bool IsStatusEffectWeaponType(StatusEffectGameData effectData, WeaponType weaponType)
	{
		if (effectData.WeaponTypeValue == WeaponType.None)
		{
			return false;
		}

		return effectData.WeaponTypeValue == weaponType;
	}

	public static bool IsStatusEffectStatusEffectTypeValue(StatusEffectInstance statusEffect, StatusEffectType typeValue)
	{
		return IsStatusEffectStatusEffectTypeValue(statusEffect.GameData, typeValue);
	}

	public static bool IsStatusEffectStatusEffectTypeValue(StatusEffectGameData effectData, StatusEffectType typeValue)
	{
		return effectData.StatusEffectTypeValue == typeValue;
	}

	public static bool IsStatusEffectEquippableReferenceValue(StatusEffectInstance statusEffect, EquippableGameData equippableType)
	{
		return IsStatusEffectEquippableReferenceValue(statusEffect.GameData, equippableType);
	}

	/// <summary>
	/// Compares by ID, so equippableType must be non-null.
	/// </summary>
	public static bool IsStatusEffectEquippableReferenceValue(StatusEffectGameData effectData, EquippableGameData equippableType)
	{
		return equippableType.ID == effectData.ItemValueID;
	}

	public static bool IsStatusEffectSkill(StatusEffectGameData statusEffect, SkillGameData skill)
	{
		return statusEffect.SkillValue.ID == skill.ID;
	}

	public static bool IsStatusEffectSkill(StatusEffectInstance statusEffect, SkillGameData skill)
	{
		return IsStatusEffectSkill(statusEffect.GameData, skill);
	}

	/// <summary>
	/// An AttackHitType of None on the effect matches every hit type.
	/// </summary>
	public static bool IsStatusEffectAttackHitType(StatusEffectGameData statusEffect, HitType hitType)
	{
		if (statusEffect.AttackHitType == HitType.None)
		{
			return true;
		}

		return statusEffect.AttackHitType == hitType;
	}

	public static bool IsStatusEffectAttackHitType(StatusEffectInstance statusEffect, HitType hitType)
	{
		return IsStatusEffectAttackHitType(statusEffect.GameData, hitType);
	}

	/// <summary>
	/// Because the cache is keyed by ID, the closure captures the first affliction object seen for
	/// that ID, and later objects with the same ID reuse it.
	/// </summary>
	public static System.Predicate<StatusEffectInstance> GetStatusEffectAfflictionTypePredicate(AfflictionTypeGameData afflictionType)
	{
		System.Predicate<StatusEffectInstance> predicate;
		if (s_statusEffectAfflictionTypePredicates.TryGetValue(afflictionType.ID, out predicate))
		{
			return predicate;
		}

		predicate = (StatusEffectInstance instance) =>
		{
			return IsStatusEffectAfflictionTypeReferenceValue(instance, afflictionType);
		};
		s_statusEffectAfflictionTypePredicates[afflictionType.ID] = predicate;
		return predicate;
	}

	public static bool IsStatusEffectAfflictionTypeReferenceValue(StatusEffectInstance statusEffect, AfflictionTypeGameData afflictionType)
	{
		return IsStatusEffectAfflictionTypeReferenceValue(statusEffect.GameData, afflictionType);
	}

	public static bool IsStatusEffectAfflictionTypeReferenceValue(StatusEffectGameData effectData, AfflictionTypeGameData afflictionType)
	{
		return afflictionType.ID == effectData.AfflictionTypeValueID;
	}

	public static bool StatusEffectHasStatusEffectValue(StatusEffectInstance effectData, StatusEffectGameData targetEffect)
	{
		return StatusEffectHasStatusEffectValue(effectData.GameData, targetEffect);
	}

	/// <summary>
	/// True when targetEffect equals any entry in the effect's StatusEffectsValue list; an empty
	/// list gives false.
	/// </summary>
	public static bool StatusEffectHasStatusEffectValue(StatusEffectGameData statusEffect, StatusEffectGameData targetEffect)
	{
		for (int i = 0; i < statusEffect.StatusEffectsValue.Count; ++i)
		{
			if (statusEffect.StatusEffectsValue[i] == targetEffect)
			{
				return true;
			}
		}

		return false;
	}

	public static bool IsStatusEffectDamageDealingExceptRaw(StatusEffectGameData statusEffect)
	{
		return statusEffect.IsDamageDealingExceptRaw;
	}

	/// <summary>
	/// Appends each non-null bundle that bundleBuffer does not already contain. The buffer is not
	/// cleared first, so entries already in it are kept and count as duplicates.
	/// </summary>
	public static void GetBundles(IList<StatusEffectInstance> statusEffects, IList<StatusEffectBundle> bundleBuffer)
	{
		for (int i = 0; i < statusEffects.Count; ++i)
		{
			if (statusEffects[i].Bundle != null && !bundleBuffer.Contains(statusEffects[i].Bundle))
			{
				bundleBuffer.Add(statusEffects[i].Bundle);
			}
		}
	}

	/// <summary>
	/// The scale resets to 1 on every call. A critical hit sets 1.5 and a graze sets 0.5. If both
	/// flags are set, the graze wins because it is checked last. A null hitInfo leaves the scale at
	/// 1.
	/// </summary>
	public static void SetupStatusEffectWithDamageInfo(StatusEffectInstance instance, DamageInfo hitInfo)
	{
		instance.DurationScale = 1.0f;
		if (hitInfo != null)
		{
			if (hitInfo.IsCriticalHit)
			{
				instance.DurationScale = 1.5f;
			}
			if (hitInfo.IsGraze)
			{
				instance.DurationScale = 0.5f;
			}
		}
	}

	/// <summary>
	/// Attribute types with no case here fall back to Dexterity.
	/// </summary>
	public static StatusEffectType AttributeTypeToStatMod(AttributeType type)
	{
		switch (type)
		{
			case AttributeType.Constitution:
				return StatusEffectType.Constitution;
			case AttributeType.Dexterity:
				return StatusEffectType.Dexterity;
			case AttributeType.Intellect:
				return StatusEffectType.Intellect;
			case AttributeType.Might:
				return StatusEffectType.Might;
			case AttributeType.Perception:
				return StatusEffectType.Perception;
			case AttributeType.Resolve:
				return StatusEffectType.Resolve;
			default:
				break;
		}

		return StatusEffectType.Dexterity;
	}

	/// <summary>
	/// Stats that are not attributes return AttributeType.Count instead of a real attribute.
	/// </summary>
	public static AttributeType StatModToAttributeScoreType(StatusEffectType stat)
	{
		switch (stat)
		{
			case StatusEffectType.Constitution:
				return AttributeType.Constitution;
			case StatusEffectType.Dexterity:
				return AttributeType.Dexterity;
			case StatusEffectType.Intellect:
				return AttributeType.Intellect;
			case StatusEffectType.Might:
				return AttributeType.Might;
			case StatusEffectType.Perception:
				return AttributeType.Perception;
			case StatusEffectType.Resolve:
				return AttributeType.Resolve;
			default:
				break;
		}

		return AttributeType.Count;
	}
	/// <summary>
	/// Stats that are not defenses return DefenseType.None.
	/// </summary>
	public static DefenseType StatModToDefenseType(StatusEffectType stat)
	{
		switch (stat)
		{
			case StatusEffectType.Deflection:
				return DefenseType.Deflect;
			case StatusEffectType.Reflex:
				return DefenseType.Reflex;
			case StatusEffectType.Fortitude:
				return DefenseType.Fortitude;
			case StatusEffectType.Will:
				return DefenseType.Will;
			default:
				break;
		}

		return DefenseType.None;
	}
	/// <summary>
	/// Defense types with no case here fall back to Deflection.
	/// </summary>
	public static StatusEffectType DefenseTypeToStatMod(DefenseType defense)
	{
		switch (defense)
		{
			case DefenseType.Deflect:
				return StatusEffectType.Deflection;
			case DefenseType.Reflex:
				return StatusEffectType.Reflex;
			case DefenseType.Fortitude:
				return StatusEffectType.Fortitude;
			case DefenseType.Will:
				return StatusEffectType.Will;
			default:
				break;
		}

		return StatusEffectType.Deflection;
	}

	/// <summary>
	/// extraValue is the left operand and the effect's ExtraValue the right, so the test reads as
	/// extraValue op ExtraValue.
	/// </summary>
	public static bool CompareExtraValue(StatusEffectInstance statusEffect, float extraValue, Operator op)
	{
		return Conditionals.CompareFloat(extraValue, statusEffect.GameData.ExtraValue, op);
	}
}
