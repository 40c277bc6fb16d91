using System;
using System.Collections.Generic;
using Game.UI;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, 
    IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
{
    /// <summary>
    /// This method will adjust the damage before moving it through the damage resistances and all the other 
    /// hopes and prayers that our damage system mustered up in its millions of calls.
    /// </summary>
    /// <param name="damage">The damageInfo package coming out of the combat system.</param>
    /// <returns>Returns the damage after being passed through the dt system.</returns>
    public float CalculateDamageTaken(DamageInfo damageInfo)
    {
        if (damageInfo == null)
            throw new ArgumentNullException("damageInfo");

        StatBreakdown breakdown = damageInfo.DamageBreakdown;
        var instigator = damageInfo.Attacker;
        var attackerStats = ComponentUtils.GetComponent<CharacterStats>(instigator);
        var eventArgs = new CombatEventArgs(damageInfo, instigator, gameObject);
        
        // NOTE - we do attacker's OnPreCalculateDamageDealt first because it could cause our OnPreCalculateDamageTaken to matter!
        if (attackerStats != null)
            attackerStats.OnPreCalculateDamageDealt.Trigger(gameObject, eventArgs);
        this.OnPreCalculateDamageTaken.Trigger(gameObject, new CombatEventArgs(damageInfo, instigator, gameObject));
            
        // NOTE: we DO want to call the above two events, mostly because they may set properties that the designers will want to use for
        // abilities with this effect (an example is whether the damage would critically hit or not).
        if (damageInfo.AttackAbsorbed)
            return 0f;

        // [1] Since we want to seperate the Aps and the stat / status effect system's (socalled) physical resistance,
        // we need to figure out what kind of attack we are
        // [2] We then need to find aps of that kind, and apply the power to this instance of damage.
        // [3] The calculated damage is then modified by the resistances of the defender
        // [4] The final number goes back to the combat system, so it can reduce this defending character's health.
        if (attackerStats != null && damageInfo.Attack is AttackAOE)
        {
            damageInfo.DamageAmount.Multiply(attackerStats.StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.AOEDamageMultiplier, damageInfo.Attack, breakdown));
        }
        
        float postDamage = (float)damageInfo.DamageAmount;

        // The dt system pre-dt changes (mostly damage conversions)
        float dtDmg = AdjustDamageByArmorRating(damageInfo, damageInfo.DamageBreakdown);
        var targetHealth = ComponentUtils.GetComponent<Health>(damageInfo.Target);

        if (!PartyManager.Instance.IsActivePartyMember(attackerStats))
        {
            damageInfo.PostDtDamageMult = GetEnemyDamageMultiplierForDifficulty(targetHealth);
        }
        dtDmg *= damageInfo.PostDtDamageMult;

        damageInfo.ArmorAdjustedDamage = dtDmg;

        // Calculate secondary damage.
        if (damageInfo.Damage != null)
        {
            damageInfo.GetDamageProcs(s_damageProcs);

            for (int i = 0, length = s_damageProcs.Count; i < length; ++i)
            {
                DamageProc proc = s_damageProcs[i];

                // Get the secondary damage.
                float secondaryDamage = postDamage * proc.PercentOfBaseDamage;
                secondaryDamage = AdjustSecondaryDamageByArmorRating(secondaryDamage, proc.DamageType, damageInfo, false, null);

                // For now, don't let the proc heal the target by accident.
                if (secondaryDamage > 0f)
                {
                    dtDmg += secondaryDamage;

                    // Track per-DamageType damage.
                    if (damageInfo != null)
                        damageInfo.ProcDamage[(int)proc.DamageType] += secondaryDamage;
                }
            }
            
            s_damageProcs.Clear();
        }
        
        damageInfo.FinalAdjustedDamage = dtDmg;
        for (int i = StatusEffectManager.StatusEffects.Count - 1; i >= 0; i--)
            StatusEffectManager.StatusEffects[i].NotifyOnBeforeDamageCalculation(gameObject, eventArgs);

        // Feedback for party members attacking enemies.
        // USING MinDamage because some feats increase minimum damage.
        if (PartyManager.Instance.IsActivePartyMember(attackerStats) == true && PartyManager.Instance.IsActivePartyMember(damageInfo.Target) == false && damageInfo.AttackIsHostile && damageInfo.MinDamage > 0f)
        {
            if (damageInfo.IsCriticalHit || damageInfo.IsPlainHit)
            {
                if (damageInfo.IsIneffective)
                {
                    // Show enemy sway for filtered hits.
                    if (damageInfo.Attack is AttackMelee || damageInfo.Attack is AttackRanged || damageInfo.Attack is AttackFirearm)
                    {
                        // Make sure the party member still has verbal feedback
                        ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.TargetImmune, instigator, forced : false);
                        GameState.AutoPause(AutoPauseOptions.PauseEvent.WeaponIneffective, instigator, gameObject);
                    }
                }
            }
        }

        // Post-Dt tasks as a child.
        if(attackerStats != null)
            attackerStats.OnPostCalculateDamageDealt.Trigger(gameObject, eventArgs);
        OnPostCalculateDamageTaken.Trigger(gameObject, eventArgs);

        return damageInfo.FinalAdjustedDamage;
    }


    /// <summary>
    /// Notifies the character of a kill it has made upon another object.
    /// </summary>
    /// <param name="victim"></param>
    /// <param name="damageInfo"></param>
    public void NotifyKill(GameObject victim, DamageInfo damageInfo)
    {
        if (victim != null)
        {
            OnKill.Trigger(gameObject, new CombatEventArgs(damageInfo, gameObject, victim));
        }
    }

    /// <summary>
    /// Notifies the character that an attack roll was just performed.
    /// </summary>
    /// <param name="eventArgs">The CombatEvent that encapsulates this attack roll.</param>
    public void NotifyPreAttackRollCalculated(CombatEventArgs eventArgs)
    {
        OnPreAttackRollCalculated.Trigger(eventArgs);
    }

    /// <summary>
    /// Notifies the character that an incoming attack roll was just calculated.
    /// </summary>
    /// <param name="eventArgs">The CombatEvent that encapsulates this attack roll.</param>
    public void NotifyPreIncomingAttackRollCalculated(CombatEventArgs eventArgs)
    {
        OnPreIncomingAttackRollCalculated.Trigger(eventArgs);
    }

    /// <summary>
    /// Notifies the character that an incoming attack roll was just calculated.
    /// </summary>
    /// <param name="eventArgs">The CombatEvent that encapsulates this attack roll.</param>
    public void NotifyPostIncomingAttackRollCalculated(CombatEventArgs eventArgs)
    {
        OnPostIncomingAttackRollCalculated.Trigger(gameObject, eventArgs);
    }

    /// <summary>
    /// Notifies the character that an attack roll was just calculated.
    /// </summary>
    /// <param name="e">The CombatEvent that encapsulates this attack roll.</param>
    public void NotifyAttackRollCalculated(CombatEventArgs e)
    {
        OnAttackRollCalculated.Trigger(this, e);
    }


    /// <summary>
    /// Notifies the character that this character has dealt damage to another character.
    /// </summary>
    /// <param name="args">Combat event args about the exchange.</param>
    public void NotifyDamageDealt(CombatEventArgs args)
    {
        OnDamageDealt.Trigger(gameObject, args);
    }
    
    /// <summary>
    /// Adjusts the passed in damage amount based on this CharacterStats instance's ApsSet, modfied
    /// by the type of damage.
    /// </summary>
    /// <param name="damage">The damage info with the passed in damage amount from an attack.</param>
    /// <param name="breakdown">The breakdown for telling us how our resistance was calculated.</param>
    /// <returns>The adjusted damage after being passed through the Aps.</returns>
    public float AdjustDamageByArmorRating(DamageInfo damage, StatBreakdown breakdown = null)
    {
        DamageType dmgType = damage.DamageType;

        // If it's an ability and we have the option of an alternate damage type
        if (damage != null && damage.Damage != null && (damage.Damage.AlternateDamageType != DamageType.None) && damage.Damage.AlternateDamageType != dmgType)
        {
            // Need to determine the dt for both and get the lowest
            float currDmgType = AdjustDamageForArmorHelper(damage.DamageAmount, dmgType, damage, true);
            float altDmgType = AdjustDamageForArmorHelper(damage.DamageAmount, damage.Damage.AlternateDamageType, damage, true);
            
            if (currDmgType < altDmgType)
            {
                dmgType = damage.Damage.AlternateDamageType;
                damage.DamageType = dmgType;
            }
            else if (currDmgType == altDmgType)
            {
                // If the effective dt values are the same, use the damage type with the lower armor rating
                float currAps = CalculateArmorRating(dmgType, damage.AttackOrData);
                float altAps = CalculateArmorRating(damage.Damage.AlternateDamageType, damage.AttackOrData);
                if (currAps > altAps)
                {
                    dmgType = damage.Damage.AlternateDamageType;
                    damage.DamageType = dmgType;
                }
            }
        }

        return AdjustDamageForArmorHelper(damage.DamageAmount, dmgType, damage, false, false, breakdown);
    }

    /// <summary>
    /// Adjusts the passed in damage amount based on this CharacterStats instance's ApsSetClass, modfied
    /// by the type of damage.
    /// </summary>
    /// <param name="amount">The damage amount to be adjusted.</param>
    /// <param name="attackSource">The source of the damage, to take into account Die Rule overrides.</param>
    /// <param name="breakdown">The breakdown for telling us how our resistance was calculated.</param>
    /// <returns>The float damage of a given dt after being passed through the APS system.</returns>
    public float AdjustSecondaryDamageByArmorRating(float amount, DamageType dmgType,
        DamageInfo damageInfo, bool isTesting, StatBreakdown breakdown = null)
    {
        return AdjustDamageForArmorHelper(amount, dmgType, damageInfo, isTesting, true, breakdown);
    }

    /// <summary>
    /// Calculates the armor rating for the provided dt.
    /// </summary>
    /// <param name="dmgType">Dmg type to check for armor rating</param>
    public float CalculateArmorRating(DamageType dmgType, StatBreakdown breakdown = null)
    {
        return CalculateArmorRating(dmgType, GameDataOrInstance<AttackBase, AttackBaseGameData>.Empty, breakdown);
    }

    /// <summary>
    /// Calculates the armor rating for the provided dt.
    /// 
    /// NOTE: The usage or source is to help determine ability overrides, such as "Shattering Strikes". Currently, we can only
    /// check for types of (normal) weapons and unarmed strikes.
    /// </summary>
    /// <param name="dmgType">Dmg type to check for armor rating</param>
    /// <param name="source">The attack that resistance will be calculated for.</param>
    /// <param name="breakdown">A breakdown of the DR/ARR system for selecting the correct dt damage</param>
    /// <returns>The value of the dt system for that damage type.</returns>
    public float CalculateArmorRating(DamageType dmgType, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
    {
        // Get base APS
        if (m_equipment == null)
        {
            m_equipment = GetComponent<Equipment>();
        }

        AdjustedValue dt = m_equipment != null ? m_equipment.CalculateArmorRating(dmgType, gameObject, breakdown) : 0f;

        // Apply status effect modifiers
        dt.Add(StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.ArmorRating, attack,
            new StatusEffectQueryParams(){DamageType = dmgType}, breakdown));
        
        dt.Add(StatBreakdown.AddAdditiveBonus(breakdown, DifficultyArmorBonus, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty)));
        dt.Add(StatBreakdown.AddAdditiveBonus(breakdown, LevelScalingArmorBonus, GuiStringTable.GetText(3498)));
        
        return Mathf.Max(0f, dt);
    }
    
    /// <summary>
    /// Returns whether this character is immune to the passed in DamageType.
    /// For example if Evasion is immune to Lightning, the following returns true: EvasionDameMgr.IsImmuneToDamageType(DamageType.Lightning)
    /// </summary>
    /// <param name="damageType"></param>
    /// <returns></returns>
    public bool IsImmuneToDamageType(DamageType damageType)
    {
        // Check the equipment for immunity
        if (m_equipment && m_equipment.IsImmuneToDamageType(damageType))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the experience needed for the higher of the character's level and the player level cap.
    /// </summary>
    public int GetMaxExperienceObtainable()
    {
        return CharacterStatsUtility.ExperienceNeededForLevel(Mathf.Max(Level, PlayerLevelCap));
    }

    /// <summary>
    /// Adds experience to the CharacterStats
    /// </summary>
    /// <param name="xp">The</param>
    public void AddExperience(int xp)
    {
        AdjustedValue adjustedXp = xp;

        foreach(GodChallengeGameData godChallenge in GameState.Option.EnabledGodChallenges)
        {
            adjustedXp *= godChallenge.ExperienceMultiplier;
        }

        Experience += Mathf.CeilToInt(adjustedXp);
    }

    /// <summary>
    /// Check to see if you can level up to a new character level.
    /// If so, it will post a line message to the console, letting you know you
    /// can.
    /// </summary>
    void CheckNotifyLevelUp()
    {
        // See if you can level up, and if so, 
        // Okay, we know now that you can level up.
        // If you haven't been told that you can level up yet, tell him.
        // Only send the chat if the required xp is something different from the last notification. (we keep track of each level individually)
        int maxLevelCanLevelUpTo = GetMaxLevelCanLevelUpTo();
        if (maxLevelCanLevelUpTo > Level && maxLevelCanLevelUpTo > m_notifiedLevel)
        {
            m_notifiedLevel = maxLevelCanLevelUpTo;
            
            // Do not send the chat for summons or for NPC characters that are not part of the party
            if (SummonedCharacter.IsSummon(gameObject) || IsPartyMember == false)
            {
                return;
            }

            Console.AddMessage(Console.Format(GuiStringTable.GetTextWithLinks(1315, Gender.Neuter), 
                    CharacterStatsUtility.NameColored(this)), 
                gameObject, 
                UIGlobalColor.SGet(PresetColor.ConsoleSystemMessage));
            
            PlayLevelUpEffect();
        }
    }

    /// <summary>
    /// Actually plays the level up effect for this character.
    /// </summary>
    private void PlayLevelUpEffect()
    {
        if (!GameState.IsLoading)
        {
            UIAudioManager.Instance.Play(UIAudioEventType.LevelUp);
            GameUtilities.LaunchEffect(InGameHUD.Instance.LevelUpVfx, 1f, transform);
            UIPopcornTextManager.ShowNotice(GuiStringTable.GetText(807), gameObject);
            TutorialManager.STriggerTutorialsOfType(TutorialEventType.LevelUpAvailable);
        }

        m_notifyLevelUpAt = Time.realtimeSinceStartup + 180;
    }
    
    /// <summary>
    /// This method will determine the max level you can level up to, based on the amount of
    /// experience you have.
    /// </summary>
    /// <returns>Returns the max level you can level up to.</returns>
    public int GetMaxLevelCanLevelUpTo()
    {
        int maxLevel = Level;

        while (CharacterStatsUtility.ExperienceNeededForNextLevel(maxLevel) <= Experience)
        {
            maxLevel++;
        }

        return maxLevel;
    }

    public int GetLevelBasedOnExperience()
    {
        int experienceLevel = 1;

        while (CharacterStatsUtility.ExperienceNeededForNextLevel(experienceLevel) <= Experience)
        {
            experienceLevel++;
        }

        return experienceLevel;
    }

    public bool LevelUpAvailable()
    {
        return (GetMaxLevelCanLevelUpTo() > Level);
    }

    public void FinishLevelUp()
    {
        // Add inherent bonus talents.
        AddNewAutoGrants();

        HandleAttackMeleeAttachment(true);

        // Fire off post feat select stuff
        if (LevelUpCompleted != null)
        {
            LevelUpCompleted(this, null);
        }

        if(IsPartyMember && MaxSuperChargesAllowed > 0)
        {
            TutorialManager.STriggerTutorialsOfType(TutorialEventType.PartyMemberHasEmpower);
        }
    }
    
    /// <summary>
    /// This is only meant for random generation of character levels.
    /// It will also not validate talents, honestly, that would just take way too long and we can just click the rest of the way there.
    /// </summary>
    /// <param name="level">The level to level up the character to.</param>
    public void LevelUpToLevel(int level)
    {
        int numberOfLevelups = level - Level;

        foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> keyValue in m_allClassLevelData)
        {
            if (!DataObject.IsNullOrEmpty(keyValue.Key) && keyValue.Value.HasClass())
            {
                for (int i = numberOfLevelups; i > 0; i--)
                {
                    IncrementClassLevel(keyValue.Key);
                    AddNewAutoGrants();
                }
            }
        }

        if (LevelUpCompleted != null)
        {
            LevelUpCompleted(this, null);
        }
    }

    /// <summary>
    /// This is a god mode method that will take this character from its current level to its max possible
    /// level based on its current experience. It shouldn't be used in in normal gameplay, and is mostly
    /// for debugging purposes.
    /// </summary>
    public void LevelUpToMaxPossibleLevel()
    {
        // Just quit here if we just don't have enough experience to level up right now. This
        // is a god-mode method after all, so doing nothing just seems right.
        if (LevelUpAvailable() == false)
        {
            return;
        }

        // The idea is to step through each level, increasing the class level as we go. This is because
        // the level granting depends entirely on the character level. So we must raise the level first
        // so as to get the correct benefit for that level.
        while (CharacterStatsUtility.ExperienceNeededForNextLevel(Level) <= Experience)
        {
            // Increment every class level that has actual classes.
            bool gotLevel = false;

            foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> keyValue in m_allClassLevelData)
            {
                if (keyValue.Value.HasClass())
                {
                    keyValue.Value.ClassLevel++;

                    gotLevel = true;
                }
            }

            // If we didn't get any class levels, we need to break out here, because we are in for an infinite loop that we want to prevent.
            if (gotLevel == false)
            {
                UIDebug.LogOnScreenWarning("Attempted to level up '" + name + "' but failed to determine its class.", this, UIDebug.Department.Design, 10.0f);

                break;
            }

            // Just as we would have normally, increase our current level to match the total class levels.
            RecalculateCharacterLevel();

            // Now add the grants for the level based on our total level.
            AddNewAutoGrants();
        }

        // NOTE: LevelUpCompleted can be null.
        if (LevelUpCompleted != null)
        {
            LevelUpCompleted(this, null);
        }
    }

    public void NotifyActivateAbility(GenericAbility ability, GameObject target)
    {
        OnActivateAbility.Trigger(ability, new CombatEventArgs(gameObject, target));
        
        //Send to analytics
        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.CombatAbilityUsed(gameObject, IsPartyMember, ability, target, target.transform.position);
        }
    }

    public void NotifyActivateAbility(GenericAbility ability, Vector3 target)
    {
        OnActivateAbility.Trigger(ability, new CombatEventArgs(gameObject, target));
        
        //Send to analytics
        if(AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.CombatAbilityUsed(gameObject, IsPartyMember, ability, null, target);
        }
    }

    public void DeactivateAbility(GenericAbility ability)
    {
        OnDeactivateAbility.Trigger(ability, new CombatEventArgs(gameObject, null));
    }

    public virtual int GetBaseSkillLevel(SkillGameData skill, StatBreakdown breakdown = null)
    {
        for (int i = 0; i < CharacterStatsData.SkillsList.Length; ++i)
        {
            if (CharacterStatsData.SkillsList[i].Skill == skill)
            {
                return StatBreakdown.SetBaseValue(breakdown, CharacterStatsData.SkillsList[i].Value);
            }
        }

        return StatBreakdown.SetBaseValue(breakdown, 0);
    }

    protected int CalculateSkillLevel(SkillGameData skill, int change = 0, StatBreakdown breakdown = null)
    {
        #region Special-case to fix autostealth companions finding stealth bonuses.
        
        // Special-case to fix autostealth companions finding stealth bonuses.
        // This isn't required upon AnimalCompanion logic but does benefit from no StatusEffectAdds on the AnimalCompanion species.
        
        CharacterStats curSummoner = ComponentUtils.GetComponent<CharacterStats>(SummonedCharacter.FindAnimalCompanionSummoner(gameObject));
        if (curSummoner != null && skill == SkillManager.StealthSkill)
        {
            return curSummoner.CalculateSkillLevel(skill, change, breakdown);
        }
 
        #endregion
        
        // Get Base skill
        int totalLevel = GetBaseSkillLevel(skill, breakdown);

        return CalculateSkillInternal(skill, totalLevel + change, breakdown);
    }

    /// <summary>
    /// Gets the total of a specific skill on the Character.
    /// </summary>
    /// <param name="skill">Skill to lookup</param>
    /// <returns>value of skill, including modifiers</returns>
    public int CalculateSkill(SkillGameData skill, StatBreakdown breakdown = null)
    {
        return CalculateSkillLevel(skill, breakdown: breakdown);
    }

    /// <summary>
    /// Returns the skill skill value with assists, if this character is part of the current party.
    /// </summary>
    /// <param name="skill">Skill to lookup</param>
    /// <returns>value of skill, including modifiers</returns>
    public int CalculateSkillWithAssists(SkillGameData skill, StatBreakdown breakdown = null)
    {
        return CalculateSkillWithAssists(skill, 0, breakdown);
    }

    /// <summary>
    /// Returns the skill skill value +/- a change with assists, if this character is part of the current party.
    /// </summary>
    /// <param name="skill">Skill to lookup</param>
    /// <param name="change">Change to the skill's value</param>
    /// <returns>skill value, plus change, including modifiers</returns>
    public int CalculateSkillWithAssists(SkillGameData skill, int change, StatBreakdown breakdown = null)
    {
        int assist;
        int bank;
        int nextLevel;

        return CalculateSkillWithAssists(skill, out assist, out bank, out nextLevel, change, breakdown);
    }

    /// <summary>
    /// Returns the skill skill value with assists, if this character is part of the current party.
    /// </summary>
    /// <param name="skill">Skill to lookup</param>
    /// <param name="assistBonus">The total assist bonus</param>
    /// <param name="leftoverAssistPoints">The assist bank for this skill</param>
    /// <param name="pointsUntilNextLevel">The points until the next level increase for this skill</param>
    /// <param name="change">Change to the skill's value</param>
    /// <param name="breakdown">Optional break down incrementally to debug how value was calculated</param>
    /// <returns>value of skill, including modifiers</returns>
    public int CalculateSkillWithAssists(SkillGameData skill, out int assistBonus, out int leftoverAssistPoints, out int pointsUntilNextLevel, int change = 0, StatBreakdown breakdown = null)
    {
        assistBonus = SkillManager.GetAssistValue(skill, this, out leftoverAssistPoints, out pointsUntilNextLevel, breakdown);

        return CalculateSkillLevel(skill, change, breakdown) + assistBonus;
    }

    public int GetClassSkillBonus(SkillGameData skill, StatBreakdown breakdown = null)
    {
        int classValue = 0;
        bool isMulticlassed = this.IsMulticlassed();
        foreach(CharacterClassGameData characterClass in GetClasses())
        {
            // Sanity check
            if (DataObject.IsNullOrEmpty(characterClass)) continue;
            
            if (isMulticlassed)
            {
                string multiclassString = IDisplayNameUtilities.GetName(characterClass) + GuiStringTable.Format(1731, GuiStringTable.GetText(3099));
                classValue += StatBreakdown.AddAdditiveBonus(breakdown, characterClass.GetMulticlassedSkillBonus(skill), multiclassString);
            }
            else
            {
                classValue += StatBreakdown.AddAdditiveBonus(breakdown, characterClass.GetSkillBonus(skill), characterClass);
            }
        }

        return classValue;
    }

    public int GetBackgroundSkillBonus(SkillGameData skill, StatBreakdown breakdown = null)
    {
        var background = Background;

        return background!=null ? StatBreakdown.AddAdditiveBonus(breakdown, background.GetSkillBonus(skill), background.BackgroundComponent.DisplayNameStringTable, background.DisplayName) : 0;
    }

    public int GetClassBackgroundSkillBonus(SkillGameData skill, StatBreakdown breakdown = null)
    {
        return GetClassSkillBonus(skill, breakdown) + GetBackgroundSkillBonus(skill, breakdown);
    }

    public int GetEngageableEnemyCount()
    {
        int count = 0;

            if (m_initialized)
            {
                if (m_cachedEngageableCount < 0.0f)
                {
                    m_cachedEngageableCount = CalculateEngageableCount();
                }

                count = m_cachedEngageableCount;
            }
            else
            {
                count = CalculateEngageableCount();
            }

        return count;
    }

    public float CalculateFogRevealRadiusBonus()
    {
        return StatusEffectManager.CalculateValueForStat(StatusEffectType.FogRevealRadiusBonus, null);
    }

    public int GetMinimumLevelThatCanEngageMe()
    {
        if (StatusEffectManager.HasStatusEffectByType(StatusEffectType.NonEngageableByLowerLevel))
        {
            return Level;
        }

        return 0;
    }

    public void NotifyEngagement(AIController other)
    {
        if (OnEngagement.IsUsed)
        {
            DamageInfo info = new DamageInfo();
            info.Attacker = other.gameObject;
            info.Target = gameObject;
            info.AttackIsHostile = true;

            OnEngagement.Trigger(gameObject, new CombatEventArgs(info, info.Attacker, info.Target));
        }
    }

    public void NotifyEngagedByOther(AIController other)
    {
        if(IsPartyMember)
        {
            TutorialManager.Instance.TriggerTutorialsOfType(TutorialEventType.PartyMemberEngaged);
            GameState.AutoPause(AutoPauseOptions.PauseEvent.MeleeEngaged, gameObject, other.gameObject);
        }

        CheckToAddFlanked(other);

        if (OnEngagedByOther.IsUsed)
        {
            DamageInfo info = new DamageInfo();
            info.Attacker = other.gameObject;
            info.Target = gameObject;
            info.AttackIsHostile = true;

            OnEngagedByOther.Trigger(gameObject, new CombatEventArgs(info, info.Attacker, info.Target));
        }
    }

    public void NotifyEngagementBreak(AIController other)
    {
        if (OnEngagementBreak.IsUsed)
        {
            DamageInfo info = new DamageInfo();
            info.Attacker = other.gameObject;
            info.Target = gameObject;
            info.AttackIsHostile = true;

            OnEngagementBreak.Trigger(gameObject, new CombatEventArgs(info, info.Attacker, info.Target));
        }
    }

    public void NotifyEngagementByOtherBroken(AIController other)
    {
        CheckToRemoveFlanked(other);

        if (OnEngagementByOtherBroken.IsUsed)
        {
            DamageInfo info = new DamageInfo();
            info.Attacker = other.gameObject;
            info.Target = gameObject;
            info.AttackIsHostile = true;

            OnEngagementByOtherBroken.Trigger(gameObject, new CombatEventArgs(info, info.Attacker, info.Target));
        }
    }

    public void NotifyThreat(AIController other)
    {
        OnThreat.Trigger(other.GetGameObject());
    }

    public void NotifyThreatenedByOther(AIController other)
    {
        CheckToAddFlanked(other);
        OnThreatenedByOther.Trigger(other.GetGameObject());
    }

    public void NotifyThreatBreak(AIController other)
    {
        OnThreatBreak.Trigger(other.GetGameObject());
    }

    public void NotifyThreatenedByOtherBroken(AIController other)
    {
        CheckToRemoveFlanked(other);
        OnThreatenedByOtherBroken.Trigger(other.GetGameObject());
    }

    /// <summary>
    /// Notify a character that they've suffered another wound.
    /// </summary>
    public void WoundAdded()
    {
        if (WoundUpdated != null)
        {
            WoundUpdated(this, EventArgs.Empty);
        }
    }

    // Method to retrieve whether the modal group has recovery time left
    // We don't really need a reset modal method.  This will do the same thing
    // as long as we don't go overboard, and gives us the flexibility to easily
    // scale (delay between modals)
    public bool InModalRecovery(ModalGroupGameData group)
    {
        return GetModalRecovery(group) > 0.0f;
    }
    
    public void SetModalRecovery(ModalGroupGameData grp)
    {
        if (!DataObject.IsNullOrEmpty(grp))
        {
            ModalCooldownTimers[grp] = GlobalGameSettingsGameData.Instance.ModalRecoveryTime;
        }
    }
    
    public float GetModalRecovery(ModalGroupGameData group)
    {
        float recovery = 0.0f;

        ModalCooldownTimers.TryGetValue(group, out recovery);

        return recovery;
    }

    public GenericAbility GetActiveModal(ModalGroupGameData group)
    {
        // we can just walk the ability list and look for actives and their groups
        List<GenericAbility> abilities = AbilityList.Abilities;

        int count = abilities.Count;

        for (int i = 0; i < count; i++)
        {
            GenericAbility ability = abilities[i];

            if (ability != null && ability.IsActive)
            {
                GenericAbilityGameData data = ability.GenericAbilityData;

                if (data.IsModal && data.ModalGroup.Equals(group))
                {
                    return ability;
                }
            }
        }

        return null;
    }
    

    public bool HasConcentration()
    {
        return StatusEffectManager.HasStatusEffectByType(StatusEffectType.Concentration);
    }

    // This is intentionally a separate method from HasConcentration
    // in case there are concentration effects with more than 1 stack.
    public int GetConcentrationStacks()
    {
        return StatusEffectManager.CountStatusEffects(StatusEffectType.Concentration);
    }

    /// <summary>
    /// Removes the concentration status effect if there is one
    /// active on this Character's StatusEffectManager.
    /// </summary>
    /// <returns>True if a concentration status effect was found and removed, otherwise false.</returns>
    public bool ExpendConcentration()
    {
        StatusEffectInstance instance = StatusEffectManager.FindFirstStatusEffectByType(StatusEffectType.Concentration);

        if (instance != null)
        {            
            instance.Remove();

            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Returns the amount of bonus casts available on the given level. Accumulates the
    /// Status Effects of type SpellCastBonus on this character for the given class whose extra value
    /// equals the given level.
    /// </summary>
    /// <param name="level"></param>
    public int GetBonusSpellCasts(CharacterClassGameData characterClass, int level)
    {
        // Get the status effects for the given characterClass whose extra value matches the level.
        var query = new StatusEffectQueryParams() { 
                    Class = characterClass, 
                    CompareExtraValue = true, 
                    ExtraValue = level, 
                    ExtraValueOperator = Operator.EqualTo };        
        
        float bonusSpellCasts = StatusEffectManager.CalculateValueForStat(StatusEffectType.SpellCastBonus, query);

        return Mathf.RoundToInt(bonusSpellCasts);
    }

    public void RestoreSpellCasts(CharacterClassGameData spellClass, int spellLevel, OnyxInt quantity)
    {
        if (spellLevel < 1 || spellLevel > GlobalGameSettingsGameData.Instance.MaxSpellLevel)
            throw new ArgumentOutOfRangeException("spellLevel", spellLevel, "The spell level must be in the range [1," + GlobalGameSettingsGameData.Instance.MaxSpellLevel + "].");

        // Decrement the level so that it matches its array index.
        spellLevel--;

        // Check for an array.
        IntArray used;
        if (SpellCastsUsed.TryGetValue(spellClass, out used) == false)
            SpellCastsUsed[spellClass] = used = new IntArray(GlobalGameSettingsGameData.Instance.MaxSpellLevel);

        // Resize the array.
        if (spellLevel >= used.Length)
            used.Resize(spellLevel + 1);

        // Check that the amount to expend is valid (don't expend below 0).
        used[spellLevel] = OnyxInt.Max(0, used[spellLevel] - quantity);
        PerEncounterResetTimer = GlobalGameSettingsGameData.Instance.PostCombatRefreshTime;

        // Notify clients of invocation.
        OnSpellcastsChanged.Trigger(spellClass, spellLevel + 1);
    }

    /// <summary>
    /// Decrements the number of times the character can invoke spells of a particular level and class.
    /// </summary>
    /// <param name="player"></param>
    public void ExpendSpellCast(CharacterClassGameData spellClass, int spellLevel)
    {
        if (spellLevel < 1 || spellLevel > GlobalGameSettingsGameData.Instance.MaxSpellLevel)
            throw new ArgumentOutOfRangeException("spellLevel", spellLevel, "The spell level must be in the range [1," + GlobalGameSettingsGameData.Instance.MaxSpellLevel + "].");

        // Decrement the level so that it matches its array index.
        spellLevel--;

        // Check for an array.
        IntArray used;
        if (SpellCastsUsed.TryGetValue(spellClass, out used) == false)
            SpellCastsUsed[spellClass] = used = new IntArray(GlobalGameSettingsGameData.Instance.MaxSpellLevel);

        // Resize the array.
        if (spellLevel >= used.Length)
            used.Resize(spellLevel + 1);

        used[spellLevel]++;
        PerEncounterResetTimer = GlobalGameSettingsGameData.Instance.PostCombatRefreshTime;

        // Notify clients of invocation.
        OnSpellcastsChanged.Trigger(spellClass, spellLevel + 1);
    }

    /// <summary>
    /// Gets the total spell casts consumed for a give character class and spell level.
    /// </summary>
    public int GetSpellCastsConsumed(CharacterClassGameData spellClass, int spellLevel)
    {
        if(spellLevel < 1)
            throw new ArgumentOutOfRangeException("spellLevel", spellLevel, string.Empty);

        // Check if we're ignoring limits.
        if (GameState.Instance.IgnoreResourceLimits)
            return 0;
        
        IntArray used;
        if(SpellCastsUsed.TryGetValue(spellClass, out used))
            return used[spellLevel-1];

        return 0;
    }

    /// <summary>
    /// Whether there are any spell casts of any type at the given level are available. This does not incorporate
    /// other factors such as intelligence requirements, and so this is NOT indicative of castability.
    /// </summary>
    public bool HasAnySpellCastsRemainingAtLevel(int spellLevel)
    {
        foreach (CharacterClassGameData cc in GetClasses())
        {
            if (GetSpellCastsRemaining (cc, spellLevel) > 0)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the total spell casts remaining for the given spell class and level. Note that the number returned
    /// may be negative (if this character can still use spells at this level but they are overtaxed.) This does not
    /// take into consideration minimum statistics, and so this is NOT indicative of castability.
    /// </summary>
    /// <returns></returns>
    public OnyxInt GetSpellCastsRemaining(CharacterClassGameData spellClass, int spellLevel)
    {
        if(spellLevel < 1)
            throw new ArgumentOutOfRangeException("spellLevel", spellLevel, string.Empty);

        // Check if we're ignoring limits.
        if (GameState.Instance.IgnoreResourceLimits)
            return OnyxInt.PositiveInfinity;

        // Get the per-encounter max.
        OnyxInt max = SpellMax.GetSpellCastMax(this, spellClass, spellLevel);

        // Consumed spell casts.
        IntArray used;
        if(SpellCastsUsed.TryGetValue(spellClass, out used))
            return OnyxInt.Max(0, max - used[spellLevel - 1]);

        return max;
    }

    /// <summary>
    /// Restores a random spell casts for the class.
    /// </summary>
    /// <param name="spellClass">Type of merit to affect.</param>
    public void RestoreRandomSpellCast(CharacterClassGameData spellClass, int value, int maxLevel = 0)
    {
        IntArray used;
        List<int> potentialLevels = new List<int>();

        if (SpellCastsUsed.TryGetValue(spellClass, out used))
        {
            for (int i = 0; i < used.Length; ++i)
            {
                if (used[i] > 0)
                {
                    if (maxLevel == 0 || i < maxLevel)
                        potentialLevels.Add(i);
                }
            }
        }

        if(potentialLevels.Count > 0)
        {
            int randomLevel = OEIRandom.Element(potentialLevels);
            RestoreSpellCasts(spellClass, randomLevel + 1, value);
        }
    }

    // Returns the amount of a given accruible resource is left
    public OnyxInt GetAccruedResource(CharacterClassGameData characterClass)
    {

        AccruedResourceTrait classAccrueTrait = GetAccruedResourceTrait(characterClass);

        // Check if we're ignoring limits
        if (GameState.Instance && GameState.Instance.IgnoreResourceLimits)
            return OnyxInt.PositiveInfinity;
        
        if (classAccrueTrait != null)
        {
            return classAccrueTrait.GetResource();
        }

        return 0;
    }

    // Returns the max amount of a given accruible resource
    public OnyxInt GetAccruedResourceMax(CharacterClassGameData characterClass)
    {
        AccruedResourceTrait classAccrueTrait = GetAccruedResourceTrait(characterClass);

        return classAccrueTrait == null ? 0 : classAccrueTrait.GetResourceMax();
    }

    // Spends a given amount of an accruable resource, resets per encounter timer
    public void ExpendAccruedResource(CharacterClassGameData characterClass, int amount)
    {
        AccruedResourceTrait classAccrueTrait = GetAccruedResourceTrait(characterClass);

        if (classAccrueTrait != null)
        {
            classAccrueTrait.ExpendResource((OnyxInt)amount);
            PerEncounterResetTimer = GlobalGameSettingsGameData.Instance.PostCombatRefreshTime;
        }
    }

    /// <summary>
    /// Check to see if this Character is missing any amount of "empower" resource,
    /// which includes accrued resource, spell casts, or power points.
    /// </summary>
    public bool IsMissingAnyEmpowerResource
    {
        get
        {
            // Check accrued resources
            IEnumerable<AccruedResourceTrait> abilities = AbilityList.FindAbilitiesByType<AccruedResourceTrait>();
            foreach (AccruedResourceTrait abl in abilities)
            {
                if (abl.GetResource() < abl.GetResourceMax())
                {
                    return true;
                }
            }

            // Loop through the different CharacterClasses the player can have, and their
            // special resource (i.e. spell casts and AP).
            //
            // The reason for the two foreach loops is to provide the easier lookup of 
            // resources by level from CustomGameDataLookup, even though CharacterClasses
            // should probably provide their own resource at some point.
            GlobalGameSettingsGameData globalGameSettings = GlobalGameSettingsGameData.Instance;
            foreach (CharacterClassGameData characterClass in CustomGameDataLookup.GetAllClasses())
            {
                for (int spellLevel = 1; spellLevel <= globalGameSettings.MaxSpellLevel; ++spellLevel)
                {
                    if (GetSpellCastsConsumed(characterClass, spellLevel) > 0)
                    {
                        return true;
                    }
                }

                if (GetPowerPointsUsed(characterClass) > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
}
