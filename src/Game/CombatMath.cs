using System;
using Game.GameData;
using Game.UI;
using UnityEngine;
using GameDataAttack = Game.GameData.AttackBaseGameData;
using InstanceAttack = Game.AttackBase;
using Game;

namespace Game
{
  public static class CombatMath
  {
    /// <summary>
    /// Adjusts the specified accuracy using status effects.
    /// </summary>
    /// <param name="context">The combat context.</param>
    /// <param name="accuracy">If passed in as an 'int' type will automatically truncate at the end.</param>
    /// <param name="attacker">The attacker.</param>
    /// <param name="enemy">The enemy.</param>
    /// <param name="attack">The attack, prefab or instance.</param>
    /// <param name="breakdown">Broken down stat sources to present in the UI.</param>
    public static int AdjustAccuracyByStatusEffects(
      StatusEffectContext context,
      AdjustedValue accuracy,
      GameObject attacker,
      GameObject enemy,
      GameDataOrInstance<InstanceAttack, GameDataAttack> attack,
      StatBreakdown breakdown = null)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      var attackData = attack.GameData;

      // apply all accuracy
      accuracy.Add(context.CalculateStatValueForAttack(StatusEffectType.AllAccuracy, attack, breakdown));

      // if melee, apply melee accuracy
      var meleeAttack = attackData as AttackMeleeGameData;
      if (meleeAttack != null)
      {
        accuracy.Add(context.CalculateStatValueForAttack(StatusEffectType.MeleeAccuracy, attack, breakdown));

        // if melee and unarmed, apply unarmed accuracy
        if (meleeAttack.IsUnarmed)
        {
          accuracy.Add(context.CalculateStatValueForAttack(StatusEffectType.UnarmedAccuracy, attack, breakdown));
        }
      }
      else if (attackData is AttackRangedGameData || attackData is AttackBeamGameData)
      {
        // else if ranged, apply ranged accuracy
        accuracy.Add(context.CalculateStatValueForAttack(StatusEffectType.RangedAccuracy, attack, breakdown));
      }

      var enemyStats = ComponentUtils.GetComponent<CharacterStats>(enemy);
      if (enemyStats != null)
      {
        // standard usage statuses
        accuracy.Add(context.CalculateStatValueForAttack(
          StatusEffectType.AccuracyAgainstRace,
          attack,
          new StatusEffectQueryParams { Race = enemyStats.RaceData },
          breakdown));
      }

      return (int) (float) accuracy;
    }

    /// <summary>
    /// Adjusts damage using status effects.
    /// </summary>
    /// <param name="context">The action context.</param>
    /// <param name="damage">The base damage.</param>
    /// <param name="attacker">The attacker.</param>
    /// <param name="enemy">The enemy.</param>
    /// <param name="damageType">Type of the damage.</param>
    /// <param name="attack">The attack, prefab or instance.</param>
    /// <param name="breakdown">Broken down stat sources to present in the UI.</param>
    public static AdjustedValue AdjustDamageByStatusEffects(
      StatusEffectContext context,
      AdjustedValue damage,
      GameObject attacker,
      GameObject enemy,
      DamageType damageType,
      GameDataOrInstance<InstanceAttack, GameDataAttack> attack,
      StatBreakdown breakdown = null)
    {
      if (context == null)
      {
        throw new ArgumentNullException("context");
      }

      var attackInstance = attack.Instance;
      var attackData = attack.GameData;
      var enemyStats = ComponentUtils.GetComponent<CharacterStats>(enemy);
      var attackerStats = ComponentUtils.GetComponent<CharacterStats>(attacker);

      // 1. damage modifiers and bonuses; multipliers are multiplied with the damage, while bonuses are added to it
      // apply all damage multiplier
      damage.Multiply(context.CalculateStatValueForAttack(StatusEffectType.DamageMultiplier, attack,
        new StatusEffectQueryParams { DamageType = damageType }, breakdown));

      // if melee, apply melee status stat modifiers
      {
        var meleeAttack = attackData as AttackMeleeGameData;
        if (meleeAttack != null)
        {
          damage.Multiply(context.CalculateStatValueForAttack(StatusEffectType.MeleeDamageMultiplier, attack,
            breakdown));
          damage.Add(context.CalculateStatValueForAttack(StatusEffectType.BonusMeleeDamage, attack, breakdown));

          // if melee and unarmed, apply unarmed status stat modifiers
          if (meleeAttack.IsUnarmed)
          {
            damage.Add(context.CalculateStatValueForAttack(StatusEffectType.BonusUnarmedDamage, attack, breakdown));
          }
        }

        // NOTE: this supports player-equipped weapons as well as equipment weapons
        if (attackInstance != null && attackInstance.EquippableOrigin is Weapon)
        {
          if (meleeAttack != null)
          {
            damage.Multiply(context.CalculateStatValueForAttack(StatusEffectType.MeleeWeaponDamageMultiplier, attack,
              breakdown));
          }
          else
          {
            damage.Multiply(context.CalculateStatValueForAttack(StatusEffectType.RangedWeaponDamageMultiplier, attack,
              breakdown));
          }
        }

        // Applying the percentage damage bonus that occurs after adjustment of base damage by multipliers
        if (attackerStats != null)
        {
          var preMultiplyValue = damage.BaseValue * attackerStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.UnadjustedDamageBonus, attack, null);
          damage.Add(preMultiplyValue, StatBreakdown.AdditiveStage.AddPostMultiply);
        }

        if (enemyStats != null)
        {
          // additional target-based statuses
          damage.Multiply(context.CalculateStatValueForAttack(StatusEffectType.DamageMultiplierByRace, attack,
            new StatusEffectQueryParams { Race = enemyStats.RaceData, DamageType = damageType }, breakdown));
          damage.Multiply(enemyStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.EnemyDamageMultiplier, attack,
            new StatusEffectQueryParams { DamageType = damageType }, breakdown));
        }

        return damage;
      }
    }

    /// <summary>
    /// Computes the hit type.
    /// DO NOT CALL THIS IF THE ATTACK MISSED!
    /// </summary>
    /// <param name="hitValue">The hit value (i.e. Damage value including Accuracy - Defense)</param>
    /// <param name="ownerStats">The attacker's stats</param>
    /// <param name="enemyStats">The enemy's stats</param>
    /// <param name="damage">The damage info to update.</param>
    public static void ComputeHitType(
      int hitValue,
      CharacterStats ownerStats,
      CharacterStats enemyStats,
      DamageInfo damage)
    {
      if (damage.Immune)
      {
        var damageTypeSprite = UICharacterStatIconGetter.GetDamageTypeSpriteTag(damage.Damage.DamageType);
        var flagText = GuiStringTable.GetText(2188) + " " + damageTypeSprite;
        UIPopcornTextManager.ShowNotice(flagText, enemyStats.gameObject, 1.0f);
        return;
      }

      var minCrit = ownerStats ? ownerStats.MinimumRollToCrit : GlobalGameSettingsGameData.Instance.GetMinimumRollToCrit();
      var minHit = ownerStats ? ownerStats.MinimumRollToHit : GlobalGameSettingsGameData.Instance.GetMinimumRollToHit();
      var minGraze = ownerStats ? ownerStats.MinimumRollToGraze : GlobalGameSettingsGameData.Instance.GetMinimumRollToGraze();
      var destructible = ComponentUtils.GetComponent<Destructible>(enemyStats);

      // compute hit type
      if (hitValue >= minCrit && damage.Attack != null && damage.Attack.CanCrit)
      {
        damage.OriginalHitType = HitType.Crit;
        damage.IsCriticalHit = true;
      }
      else if (hitValue >= minHit || GameState.DebugNoMiss)
      {
        damage.OriginalHitType = HitType.Hit;
        damage.IsPlainHit = true;
      }
      else if (((hitValue >= minGraze && damage.Attack != null && damage.Attack.CanGraze) || destructible != null))
      {
        damage.OriginalHitType = HitType.Graze;
        damage.IsGraze = true;
      }
      else
      {
        damage.OriginalHitType = HitType.Miss;
        damage.IsMiss = true;
      }

      if (ownerStats != null)
      {
        ownerStats.AdjustHitTypeOfOutgoingAttack(damage);
      }

      if (enemyStats != null)
      {
        enemyStats.AdjustHitTypeOfIncomingAttack(damage);
      }
    }

    /// <summary>
    /// Computes the secondary attack that may occur on melee weapon kills. This function will compute random hits against defenses provided.
    /// If the defense is None, this function will always hit. 
    /// </summary>
    /// <param name="attacker">The attacker.</param>
    /// <param name="attack">The attack.</param>
    /// <param name="enemy">The enemy.</param>
    /// <param name="defendedBy">The opposed defense.</param>
    public static DamageInfo ComputeSecondaryAttack(
      IAttacker attacker,
      AttackBase attack,
      GameObject enemy,
      DefenseType defendedBy)
    {
      if (enemy == null)
      {
        throw new ArgumentNullException("enemy");
      }

      if (attacker == null)
      {
        throw new ArgumentNullException("attacker");
      }

      var damageInfo = new DamageInfo(enemy, 0f, attack);
      damageInfo.IsSecondary = true;
      damageInfo.Attacker = ComponentUtils.GetGameObject(attacker as Component);
      damageInfo.AttackIsHostile = true;
      damageInfo.DefendedBy = defendedBy;

      if (defendedBy == DefenseType.None)
      {
        damageInfo.HitType = HitType.Hit;
      }
      else
      {
        var indvToAttack = enemy.GetComponent<CharacterStats>();

        if (indvToAttack == null)
        {
          damageInfo.HitType = HitType.Hit;
        }
        else
        {
          // determine if we hit the enemy or not
          var rawRoll = OEIRandom.DieRoll(100);
          var toAdd = new StatBreakdown(StringTableType.Gui, 369, "CS_Accuracy");
          var toAdd2 = new StatBreakdown(
            GuiStringTable.GetDefenseTypeDatabaseString(defendedBy),
            UICharacterStatIconGetter.GetDefenseTypeSprite(defendedBy));

          // calc our params
          var accuracy = attacker.CalculateAccuracy(attack, enemy, toAdd);
          var defense = indvToAttack.CalculateDefense(defendedBy, attack, enemy, true, true, toAdd2);
          var value = rawRoll + accuracy - defense;

          ComputeHitType(value, attacker as CharacterStats, indvToAttack, damageInfo);
          damageInfo.RawHitRoll = rawRoll;

          damageInfo.RememberAccuracy(accuracy, toAdd);
          damageInfo.RememberDefense(defense, toAdd2);
        }

        var attackerStats = damageInfo.Attacker.GetComponent<CharacterStats>();
        if (attackerStats)
        {
          attackerStats.RevealSecondaryDefense(enemy, defendedBy);
        }
      }

      return damageInfo;
    }

    /// <summary>
    /// Given an armor rating and a penetration rating for some attack, computes the modifier
    /// that should be applied to the damage.  Result will be always positive, where 1.0 means
    /// the damage is unmodified, >1.0 means the damage is magnified (good), and 0.0 <= adjusted <
    /// 1.0 means the damage is decreased (bad).
    /// </summary>
    /// <param name="penetrationRating">DamagePenetration.</param>
    /// <param name="armorRating">ArmorRating.</param>
    public static float CalculatePenetrationRatio(float penetrationRating, float armorRating)
    {
      penetrationRating = Mathf.Max(0f, penetrationRating);
      armorRating = Mathf.Max(0f, armorRating);

      if (penetrationRating == armorRating)
      {
        return 1f;
      }

      if (armorRating == 0f)
      {
        return float.PositiveInfinity;
      }

      return penetrationRating / armorRating;
    }
  }
}
