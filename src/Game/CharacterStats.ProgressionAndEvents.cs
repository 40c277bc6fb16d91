/*
 * Handles a character's resource refills, invisibility counting, display name, recovery and attack
 * timing, starting levels, and its reactions to equipment, movement, status-effect and combat
 * events. The recovery-time chain starts at AdjustRecoveryTime, which first calls
 * AdjustAttackDuration and then multiplies in armor, status-effect, difficulty, ability and
 * weapon-style factors, each also recorded in an optional StatBreakdown. The event handlers share
 * a pattern: each walks the ability list, then the consumable abilities in the quickbar (or, for
 * combat start and end, the full inventory when there is no quickbar). Several handlers read and
 * update per-instance state such as the invisibility counter, the weapon-switch timer, the
 * recovery timer and the cached values refreshed after status effects change.
 */
using Onyx;
using System;
using System.Collections.Generic;
using System.Text;
using Game.GameData;
using UnityEngine;

namespace Game
{
    public partial class CharacterStats : OnyxBehavior, IPersistentData, IPersistentDataJson, IDisplayName, IGender, IAbilityTooltipContent, IStatusEffectTarget, IAttacker, IHasCharacterClasses, IGameDataSelectionListener, IGameDataOwner, IIcon, IUniqueID
    {
		#region Properties

        /// <summary>
        /// Refills roughly half of every class resource at once: each accrued-resource trait gets
        /// its own self-empower amount, each spell level of each class gets half its cast maximum
        /// rounded up, and each class power pool gets half its maximum rounded up. It then plays
        /// the empower effect, reports to analytics when that manager exists, and sets
        /// PerEncounterResetTimer.
        /// </summary>
        public void EmpowerResources()
        {
            foreach (AccruedResourceTrait trait in AbilityList.FindAbilitiesByType<AccruedResourceTrait>())
            {
                // Every AccruedResourceTrait owned by the character is refilled here, whatever
                // class it belongs to, before the per-class loop below.
                trait.RestoreResource(trait.GetSelfEmpowerRestoreCount());
            }

            var settings = GlobalGameSettingsGameData.Instance;

            // The loop covers all classes in the game data, not only the ones the character has,
            // so the restore counts rely on the max lookups for the other classes.
            var allCharacterClasses = CustomGameDataLookup.GetAllClasses();
            var maxSpellLevel = settings.MaxSpellLevel;
            foreach (var characterClass in allCharacterClasses)
            {
                // spells
                for (int spellLevel = 1; spellLevel <= maxSpellLevel; spellLevel++)
                {
                    // Ceil on odd numbers.
                    var newCasts = (SpellMax.GetSpellCastMax(this, characterClass, spellLevel) + 1) / 2;
                    // Example: a cast maximum of 5 gives (5 + 1) / 2 = 3 casts, and a maximum of 4
                    // gives 5 / 2 = 2. Integer division plus one is what rounds odd counts up.
                    RestoreSpellCasts(characterClass, spellLevel, newCasts);
                }

                //power pool
                var points = Mathf.CeilToInt(GetMaxPowerPoolPoints(characterClass, null) / 2f);
                // Example: a pool maximum of 7 gives CeilToInt(3.5) = 4 points, and a maximum of 0
                // adds nothing.
                AddClassAbilityPoolPoints(characterClass, points);
            }

            GameObject resourceRestoreEffectPrefab = ResourceManager.GetEffectsPrefab(settings.EmpowerSelfVfx, settings);
            GameUtilities.LaunchEffect(resourceRestoreEffectPrefab, 1f, transform, null);
            
            if (AnalyticsManager.Instance != null)
            {
                AnalyticsManager.Instance.EmpowerClassResources(this);
            }

            // Sets PerEncounterResetTimer to the post-combat refresh time, using the same setting
            // that applies after combat.
            PerEncounterResetTimer = settings.PostCombatRefreshTime;
        }

        /// <summary>
        /// Linear search that returns the first AccruedResourceTrait whose AbilityClass equals the
        /// given class, or null if none matches. Because it compares with ==, a null argument
        /// matches a trait whose AbilityClass is null.
        /// </summary>
        public AccruedResourceTrait GetAccruedResourceTrait(CharacterClassGameData characterClass)
        {
            List<GenericAbility> list = AbilityList.Abilities;
            for (int i = 0; i < list.Count; i++)
            {
                AccruedResourceTrait trait = list[i] as AccruedResourceTrait;
                if (trait != null && trait.AbilityClass == characterClass)
                {
                    return trait;
                }
            }

            return null;
        }

        /// <param name="characterClass">Null for none, otherwise finds instance based on ability class.</param>
        public void RestoreAccruedResource(CharacterClassGameData characterClass, int amount)
        {
            AccruedResourceTrait trait = GetAccruedResourceTrait(characterClass);
            if (trait != null)
            {
                // If no matching trait is found, the requested amount is silently dropped.
                trait.RestoreResource(amount);
            }
        }

        public void CoolDownGrimoire()
        {
            // Starts the grimoire cooldown at its full length, which GetGrimoireCooldown works out
            // each time it is called.
            CurrentGrimoireCooldown = GetGrimoireCooldown();
        }

        public float GetGrimoireCooldown()
        {
            GlobalGameSettingsGameData settings = GlobalGameSettingsGameData.Instance;
            // Example: a base cooldown of 10 and a GrimoireCooldownBonus total of -2 give 8. The
            // status value is added, not multiplied, and nothing here clamps the sum.
            return settings.GrimoireCooldownTime + StatusEffectManager.CalculateValueForStat(StatusEffectType.GrimoireCooldownBonus, null);
        }

        //Not a boolean to allow for different gameObjects to be invisible at the same time
        public void SetInvisible(bool state)
        {
            // Gets the AlphaControl, adding one if it is missing, so hiding works on characters
            // that were never set up for it.
            AlphaControl ac = ResourceManager.GetOrAddComponent<AlphaControl>(gameObject);

            if (state)
            {
                // m_invisState counts outstanding hide requests. Example: two sources call with
                // true, giving 2; the first false drops it to 1 and the character stays hidden;
                // only the second false reaches 0.
                ++m_invisState;
            }
            else
            {
                // The clamp keeps extra show requests from driving the count negative. A false
                // call made at 0 still reaches the branch below, so it restarts the linger and
                // calls Show again.
                m_invisState = Mathf.Max(0, m_invisState - 1);
                if (m_invisState == 0)
                {
                    // The linger only starts once the last hide request has been released, not
                    // when each one is.
                    StartInvisibleLinger();
                }
            }

            if (state)
            {
                // Every hide request calls Hide, even when the character is already hidden.
                ac.Hide();
            }
            else if (m_invisState == 0)
            {
                ac.Show();
            }
        }

        public void StartInvisibleLinger()
        {
            // Sets the linger duration to the full StealthLingerDuration, so calling this again
            // restarts the linger rather than adding to it.
            m_invisibleLingerDuration = GlobalGameSettingsGameData.Instance.StealthLingerDuration;
        }

        public bool IsNarrator()
        {
            // A character counts as the narrator only when its Speaker reference is set and its ID
            // equals the special narrator GUID.
            if (!DataObject.IsNullOrEmpty(Speaker)
                && Speaker.ID == SpecialCharacterInstanceID.NarratorGuid)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region IAbilityTooltipContent members

        public string GetTooltipContent(GameObject owner, bool advancedMode)
        {
            // Builds a plain-text block with colour tags: a header, one line per attribute in the
            // GUI display order, a blank line, a second header, then one line per skill whose
            // value is not zero.
            StringBuilder sb = new StringBuilder();

            sb.Append(UIGlobalColor.Instance.GetColorOpenTag(PresetColor.BrownNeutral));
            sb.Append(GuiStringTable.GetText(306));
            sb.AppendLine("</color>");

            for (int i = 0; i < GuiStringTable.AttributeDisplayOrder.Length; i++)
            {
                // This relies on every ID in AttributeDisplayOrder resolving to attribute data,
                // because att is used with no null check.
                AttributeGameData att = CustomGameDataLookup.GetAttributeGameDataObject(GuiStringTable.AttributeDisplayOrder[i]);

                sb.Append(att.GetDisplayName());
                sb.Append(": ");
                sb.AppendLine(CalculateAttribute(att).ToStringLocal());
            }

            sb.AppendLine();
            sb.Append(UIGlobalColor.Instance.GetColorOpenTag(PresetColor.BrownNeutral));
            sb.Append(GuiStringTable.GetText(901));
            sb.AppendLine("</color>");

            IList<SkillGameData> skills = CustomGameDataLookup.GetAllSkills();
            for (int i = 0; i < skills.Count; i++)
            {
                SkillGameData skill = skills[i];
                int skillValue = CalculateSkill(skill);

                // Skills at 0 are left out, so a character with no trained skills shows the second
                // header with nothing under it.
                if (skillValue == 0) continue;

                sb.Append(skill.GetDisplayName());
                sb.Append(": ");
                sb.AppendLine(skillValue.ToStringLocal());
            }

            // TrimEnd drops the trailing newline left by the last AppendLine, so the tooltip does
            // not end with an empty line.
            return sb.TrimEnd().ToString();
        }

        public SpriteKey GetSpriteIcon()
        {
            // Character stats have no tooltip icon of their own, so an empty key is returned.
            return SpriteKey.Empty;
        }

        #endregion

        #region IDisplayName Members

        /// <summary>
        /// Picks the name from the first source that is set: a literal override string, then a
        /// string-table override, then the character data's display name. When none is set,
        /// characters whose speaker is empty or the narrator get an empty string, and otherwise a
        /// Trap component's name is used if there is one. The gender argument is passed only to the
        /// Trap; the string-table lookups use this object's Gender property.
        /// </summary>
        public virtual string GetName(Gender gender)
        {
            // This placeholder is what comes back when nothing below supplies a name, for example
            // when no data is set and no Trap component exists.
            string displayName = "*CharacterStats:no name set*";

            //Override display name takes priority
            if (!string.IsNullOrEmpty(OverrideDisplayNameString)) 
            {
                displayName = OverrideDisplayNameString;
            }
            else if (OverrideDisplayName.IsValidString)
            {
                displayName = StringTableManager.GetText(OverrideDisplayName.GetStringTable(), OverrideDisplayName.StringID, Gender);
            }
            else if (!DataObject.IsNullOrEmpty(CharacterStatsData.Data)
                && CharacterStatsData.DisplayName >= 0)
            {
                // A negative DisplayName index means the data has no name entry, so the flow falls
                // through to the narrator and trap checks.
                displayName = StringTableManager.GetCharacterName(CharacterStatsData.Data, Gender);
            }
            else
            {
                if (!DataObject.IsNullOrEmpty(CharacterStatsData.Data)
                    && (CharacterStatsData.SpeakerID == System.Guid.Empty
                    || CharacterStatsData.SpeakerID == SpecialCharacterInstanceID.NarratorGuid))
                {
                    // Returns early, so an unnamed character with no speaker, or with the narrator
                    // as speaker, shows no name at all rather than the placeholder.
                    return string.Empty;
                }

                Trap component = GetComponent<Trap>();
                if (component != null)
                    displayName = component.GetName(gender);
            }

            return displayName;
        }
		
		#endregion


        /// <summary>
        /// The initiative starts from the base combat-entry recovery (recorded as the breakdown's
        /// base value) and then goes through the full recovery-time adjustment for whatever attack
        /// is currently being recovered from.
        /// </summary>
        public float CalculateInitiative(StatBreakdown breakdown = null)
        {
            float time = StatBreakdown.SetBaseValue(breakdown, TacticalModeManager.EnterCombatBaseRecovery);
            return (float)AdjustRecoveryTime((AdjustedValue)time, breakdown);
        }
        
        // All recovery adjustments should start here
        public AdjustedValue AdjustRecoveryTime(AdjustedValue time, StatBreakdown breakdown = null)
        {
            // Uses the attack stored in m_recoveringFromAttack and treats it as a weapon attack
            // only when that attack has a WeaponOrigin. With no stored attack, isWeapon is false.
            return AdjustRecoveryTime(time, (GameDataOrInstance<AttackBase, AttackBaseGameData>)m_recoveringFromAttack, m_recoveringFromAttack != null && m_recoveringFromAttack.WeaponOrigin != null, breakdown);
        }

        /// <summary>
        /// Applies, in order: the attack-speed factors through AdjustAttackDuration, the starting
        /// speed multiplier, the armor speed factor, recovery-time status effects, difficulty,
        /// ability mods and quick-item effects, and finally weapon-style effects. Each
        /// multiplicative step is also recorded in the breakdown when one is supplied, so tooltip
        /// entries appear in this same order.
        /// </summary>
        public AdjustedValue AdjustRecoveryTime(AdjustedValue time, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, bool isWeapon, StatBreakdown breakdown = null)
        {
            var att = attack.Instance;
            AttackBaseGameData attackData = attack.GameData;
            
            time = AdjustAttackDuration(time, att, breakdown);
            
            // This divides by the starting multiplier because a higher attack-speed multiplier
            // should shorten the time. Example: 1.25 turns 2.0 seconds into 1.6.
            time.Multiply(1f / CharacterStatsData.StartingAttackSpeedMultiplier);

            // Calculate armor speed factor.
            time.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, 1f / GetArmorSpeedFactor(), StringTableType.Gui, 1006));
            
            time = StatusEffectManager.CalculateStatValueForAttack(time, StatusEffectType.RecoveryTimeMultiplier, attack, breakdown);

            // Difficulty Speed Change
            time.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, DifficultyRecoveryTimeMult, GuiStringTable.GetDifficultyDatabaseString(GameState.Option.Difficulty)));

            bool isRanged = attackData is AttackRangedGameData;
            bool isMelee = attackData is AttackMeleeGameData;

            if (att != null && att.AbilityOrigin != null)
            {
                // Calculate ability attack speed modification.
                float abilityAttackModTimeMultiplier = (float)att.AbilityOrigin.AdjustValueByAbilityMods((AdjustedValue)1f, AbilityModType.AttackSpeedMultiplier, null);
                // The ability mod gives a speed multiplier starting from 1, and its inverse is
                // applied to the time. Example: a mod result of 1.5 multiplies the time by about
                // 0.667.
                time.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, 1f / abilityAttackModTimeMultiplier, att.AbilityOrigin));
                // Calculate quick item mod
                if (att.AbilityOrigin.ConsumableOrigin != null)
                {
                    time.Multiply(StatusEffectManager.CalculateValueForStat(StatusEffectType.QuickItemRecoveryMult,
                        breakdown));
                }
            }

            // Calculate various weapon attack speed modifications.
            if (isWeapon || (attackData != null && attackData.IsNormalAttack))
            {
                // For a weapon attack, the dual-wield and one-hand effects apply only when it is
                // the current primary or secondary attack. For a normal non-weapon attack they
                // apply whatever the attack is.
                if (m_equipment != null && (!isWeapon || PrimaryAttack == att || SecondaryAttack == att))
                {
                    // Dual-wielding weapon attacks.
                    if (m_equipment.IsDualWielding)
                    {
                        // The global dual-wield multiplier is skipped in tactical mode, but the
                        // dual-wield status effect on the next line still applies in both modes.
                        if (!TacticalModeManager.IsTacticalModeEnabled)
                        {
                            time.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, GlobalGameSettingsGameData.Instance.DualWeaponRecoveryMultiplier, StringTableType.Gui, 3619));
                        }
                        time = StatusEffectManager.CalculateStatValueForAttack(time, StatusEffectType.DualWieldWeaponRecoveryMultiplier, attack, breakdown);
                    }
                    // Single one-handed attacks.
                    else if (!m_equipment.IsWieldingTwoHandedWeapon)
                    {
                        time = StatusEffectManager.CalculateStatValueForAttack(time, StatusEffectType.SingleWeaponRecoveryMultiplier, attack, breakdown);
                    }
                }

                // The ranged and melee checks test the attack data's type, not the equipment, and
                // are independent of the wielding checks above.
                if (isRanged)
                {
                    time = StatusEffectManager.CalculateStatValueForAttack(time, StatusEffectType.RangedWeaponRecoveryMultiplier, attack, breakdown);
                }

                if (isMelee)
                {
                    time = StatusEffectManager.CalculateStatValueForAttack(time, StatusEffectType.MeleeWeaponRecoveryMultiplier, attack, breakdown);
                }
            }

            return time;
        }

        /// <summary>
        /// Multiplies the given value by the Dexterity-derived speed multiplier and then by the
        /// attack-speed status effects. Its result is a speed. Durations should go through
        /// AdjustAttackDuration instead.
        /// </summary>
        public AdjustedValue AdjustAttackSpeed(AdjustedValue speed, AttackBase instance, StatBreakdown breakdown = null)
        {
            speed.Multiply(StatBreakdown.AddMultiplicativeBonus(breakdown, StatAttackSpeedMultiplier, StringTableType.Gui, GuiStringTable.GetAttributeTypeID(AttributeType.Dexterity)));
            speed.Multiply(StatusEffectManager.CalculateStatValueForAttack(StatusEffectType.AttackSpeedMultiplier, (GameDataOrInstance<AttackBase, AttackBaseGameData>)instance, breakdown));

            return speed;
        }

        public AdjustedValue AdjustAttackDuration(AdjustedValue duration, AttackBase instance, StatBreakdown breakdown = null)
        {
            //Quick hack to not mess up the tool tip breakdown.
            if (breakdown != null)
                breakdown.InvertIncomingMultipliers = true;

            // The invert flag is set on both the value and the breakdown so that the speed
            // multipliers work against the duration and the tooltip shows them the same way. Both
            // flags are cleared after the call; otherwise the later Multiply steps in
            // AdjustRecoveryTime would be inverted too.
            duration.InvertIncomingMultipliers = true;
            duration = AdjustAttackSpeed(duration, instance, breakdown);

            if (breakdown != null)
                breakdown.InvertIncomingMultipliers = false;

            duration.InvertIncomingMultipliers = false;

            return duration;
        }

        /// <summary>
        /// Returns 1 (no slowdown) when there is no equipment, no chest item, or no armor
        /// component. Otherwise it returns the armor's SpeedFactor plus any ArmorSpeedFactorAdj
        /// status effects.
        /// </summary>
        private float GetArmorSpeedFactor()
        {
            var equipment = GetComponent<Equipment>();
            if (equipment == null || equipment.CurrentItems == null || equipment.CurrentItems.Chest == null)
                return 1.0f;

            var armorComp = equipment.CurrentItems.Chest.GetArmorComponent();
            if (armorComp == null)
                return 1.0f;

            float speedFactor = armorComp.SpeedFactor;
            // Example: a factor of 0.85 with a +0.2 adjustment gives 1.05, which the cap below
            // cuts to 1.0, so effects can cancel the armor penalty but never turn it into a speed
            // bonus.
            speedFactor += StatusEffectManager.CalculateValueForStat(StatusEffectType.ArmorSpeedFactorAdj, null);

            // We don't want to exceed 1.0 here.
            if (speedFactor > 1.0f)
                speedFactor = 1.0f;

            return speedFactor;
        }

        public bool HasTrapCooldownTimer(int trapID)
        {
            // The key is only tested for presence; the stored timer value is not checked here.
            return m_trapCooldownTimers.ContainsKey(trapID);
        }

        public void SetTrapCooldownTimer(int trapID)
        {
            // Only adds a trap that has no timer yet, so calling this while a timer is running
            // does not restart it at 1.0.
            if(!HasTrapCooldownTimer(trapID))
            {
                m_trapCooldownTimers.Add(trapID, 1.0f);
            }
        }

        #region Code Moved from Story Stats

        public void ClearInnBonuses()
        {
        }

        public float AdjustBeneficialEffectTime(float DurationAdj)
        {
            float TenPercentEffectMagnitude = 0;

            return TenPercentEffectMagnitude;
        }

        public void SpreadBeneficialEffectTime(float DurationAdj)
        {
        }

        public void AdjustEffectDurations(EffectType effectType, float mult)
        {
        }



        #endregion //Code Moved from Story Stats



        #region IAIDecisionTree Members

        /// <summary>
        /// Uses the progression table's default decision trees only when it has at least one.
        /// Otherwise it returns null, leaving callers to treat an empty list as none.
        /// </summary>
        public AIDecisionTreeCollectionItem[] GetDecisionTrees()
        {
            CharacterProgressionTableGameData characterProgression = ProgressionTable;
            if (characterProgression != null && characterProgression.DefaultDecisionTrees.Length > 0)
            {
                return characterProgression.DefaultDecisionTrees;
            }
            return null;
        }

        /// <summary>
        /// Follows the same rule as GetDecisionTrees: the table's selection type applies only when
        /// default trees exist, and RandomOrder is used otherwise.
        /// </summary>
        public AIDecisionTreeSelectionType GetDecisionTreeSelectionType()
        {
            CharacterProgressionTableGameData characterProgression = ProgressionTable;
            if (characterProgression != null && characterProgression.DefaultDecisionTrees.Length > 0)
            {
                return characterProgression.DecisionTreeSelectionType;
            }
            return AIDecisionTreeSelectionType.RandomOrder;
        }

        public System.Guid[] Editor_GetDecisionTreeGuids()
        {
            // The base references are assigned first so that the ID and each tree's ID are
            // resolved before they are read. The data is looked up through the editor lookup under
            // the "characters" category.
            CharacterStatsData.AssignBaseReference();
            GameData.CharacterStatsGameData data = GameDataLookupEditor.GameDataLookup.GetDataObject(CharacterStatsData.ID, "characters", false) as GameData.CharacterStatsGameData;
            if (data != null &&
                data.CharacterProgressionTable != null &&
                data.CharacterProgressionTable.DefaultDecisionTrees != null)
            {
                // The GUID array matches the DefaultDecisionTrees array index for index.
                System.Guid[] guids = new System.Guid[data.CharacterProgressionTable.DefaultDecisionTrees.Length];
                for (int i = 0; i < data.CharacterProgressionTable.DefaultDecisionTrees.Length; i++)
                {
                    data.CharacterProgressionTable.DefaultDecisionTrees[i].AIDecisionTree.AssignBaseReference();
                    guids[i] = data.CharacterProgressionTable.DefaultDecisionTrees[i].AIDecisionTree.ID;
                }
                return guids;
            }
            return null;
        }

        #endregion

        public bool IgnoreResources
        {
            get
            {
                // Characters without a progression table never ignore resources.
                CharacterProgressionTableGameData characterProgression = ProgressionTable;
                if (characterProgression != null)
                {
                    return characterProgression.IgnoreResources;
                }
                return false;
            }
        }

        #region Leveling/Experience

        /// <summary>
        /// Applies NPC progression only to characters outside the party that have no Player
        /// component, then syncs Experience to the threshold for the level they ended up at. Party
        /// members and player characters keep their progression and experience untouched.
        /// </summary>
        public void HandleStartingProgression()
        {
            if (PartyManager.Instance == null || PartyManager.Instance.GetPartyMemberStatus(this.gameObject) == PartyMemberStatus.NotInParty)
            {
                if (GetComponent<Player>() == null)
                {
                    CharacterProgression.HandleCharacterProgressionNPC(this, ProgressionTable, 0);
                    if (Level > 1)
                    {
                        // Experience is set to exactly the amount needed for Level, or for
                        // BaseLevel when Level is 1 and BaseLevel is higher. Characters at level 1
                        // keep their current experience.
                        Experience = CharacterStatsUtility.ExperienceNeededForLevel(Level);                        
                    }
                    else if (BaseLevel > 1)
                    {
                        Experience = CharacterStatsUtility.ExperienceNeededForLevel(BaseLevel);                        
                    }
                }
            }
        }

        /// <summary>
        /// Runs encounter-based progression only for characters that are not active party members.
        /// The experience sync below runs for every character, including active party members.
        /// </summary>
        public void HandleEncounterStartingProgression(Encounter encounter)
        {
            if (PartyManager.Instance == null || !PartyManager.Instance.IsActivePartyMember(this.gameObject))
            {
                CharacterProgression.HandleEncounterCharacterProgressionNPC(encounter, this, ProgressionTable);
            }

            if (Level > 1)
            {
                Experience = CharacterStatsUtility.ExperienceNeededForLevel(Level);                
            }
            else if (BaseLevel > 1)
            {
                Experience = CharacterStatsUtility.ExperienceNeededForLevel(BaseLevel);                
            }
        }

        public virtual void HandleLoadGameProgression()
        {
            // On load, progression is reapplied to characters outside the party. Unlike
            // HandleStartingProgression, this check does not exclude Player components, and
            // Experience is not resynced.
            if (PartyManager.Instance == null || PartyManager.Instance.GetPartyMemberStatus(this.gameObject) == PartyMemberStatus.NotInParty)
            {
                CharacterProgression.HandleCharacterProgressionNPC(this, ProgressionTable, 0);
            }
        }

        private void IncrementClassLevel(CharacterClassGameData characterClass)
        {
            // The class level is changed first, then the total level is recalculated, and only
            // then is OnClassChanged fired, so listeners see the new Level and title.
            IHasCharacterClassesUtility.IncrementClassLevel(this, characterClass);
            RecalculateCharacterLevel();
            OnClassChanged.Trigger(this);
        }

        private void DecrementClassLevel(CharacterClassGameData characterClass)
        {
            IHasCharacterClassesUtility.DecrementClassLevel(this, characterClass);
            RecalculateCharacterLevel();
            OnClassChanged.Trigger(this);
        }

        /// <summary>
        /// Recomputes the total character level and class title from the character's classes and
        /// marks the class-based max health as dirty, because that value depends on the total
        /// level.
        /// </summary>
        public void RecalculateCharacterLevel()
        {
            Level = this.GetCharacterLevel();
            m_classTitleStringID = this.GetClassTitleStringID();

            //Control whether or not maxHealth needs to be recalculated because it relies on the total level.
            m_baseMaxHealthFromClassDirty = true;

            if (IsPartyMember && AchievementTracker.Instance)
            {
                // Only party members feed the max-level achievement stat, and the tracker keeps
                // the larger of the stored value and the new Level.
                AchievementTracker.Instance.ForceSetTrackedStatIfLarger(TrackedAchievementStat.MaxLevelReached, Level);
            }
        }

        #endregion

        #region Private members

        
        

        private void HandleOnEquipmentChanged(GameObject sender, EquipmentChangedEventArgs e)
        {
            // Only real primary or secondary weapon changes count here. Swaps of summoned weapons
            // and changes in other slots skip the threat reset and the recovery penalty.
            if (!e.IsSwappingSummonedWeapon && (e.Slot == EquipmentSlot.PrimaryWeapon || e.Slot == EquipmentSlot.SecondaryWeapon))
            {
                if (e.OldEquippable != e.NewEquippable)
                {
                    //Player changed their weapon, don't want the enemy to run off to attack where the player used to be.
                    if (m_aiController != null)
                        m_aiController.CancelAllThreats();

                    if (e.EnforceRecoveryPenalty)
                    {
                        // The switch delay is the base switch time plus a status bonus, clamped at
                        // 0 before the difficulty multiplier is applied. Example: a base of 2 with
                        // a -3 bonus gives 0, not a negative delay.
                        float swapDelayTime = Mathf.Max(0, GlobalGameSettingsGameData.Instance.SwitchWeaponRecoveryTime + StatusEffectManager.CalculateValueForStat(StatusEffectType.WeaponSwitchCooldownBonus, null));

                        // Mutliply in difficulty Speed here
                        swapDelayTime *= DifficultyRecoveryTimeMult;

                        //Start the delay timer if we aren't already delayed.
                        if (m_weaponSwitchingTimer <= 0.0f)
                        {
                            m_weaponSwitchingTimer = swapDelayTime;
                        }
                        //Otherwise reset our timer and extend the recovery delay by the difference.
                        else
                        {
                            // When a switch timer is already running, the timer is reset to the
                            // full delay and only the difference is added to recovery. Example: a
                            // delay of 2 with 0.5 remaining restarts the timer at 2 and adds 1.5.
                            float oldSwitchTimer = swapDelayTime;
                            swapDelayTime -= m_weaponSwitchingTimer;
                            m_weaponSwitchingTimer = oldSwitchTimer;
                        }

                        if (RecoveryTimer > 0.0f)
                        {
                            // An ongoing recovery is extended by the delay; otherwise a new
                            // recovery of that length is started with no attack attached.
                            AdjustRemainingRecovery(RecoveryTimer + swapDelayTime);
                        }
                        else
                        {
                            StartRecovery(null, swapDelayTime);
                        }
                    }
                }
            }

            // On a real change to an item with an attack, its effect and projectile prefabs are
            // requested from ResourceManager. The results are not kept; the calls only make the
            // prefabs get fetched when the item is equipped.
            if (e.OldEquippable != e.NewEquippable && e.NewEquippable != null && e.NewEquippable.Attack != null)
            {
                AttackBaseGameData attack = e.NewEquippable.Attack.AttackData;

                // These should all be set if the attack is valid
                if (!DataObject.IsNullOrEmpty(attack))
                {
                    for (int j = 0; j < attack.VisualEffects.Length; j++)
                    {
                        ResourceManager.GetEffectsPrefab(attack.VisualEffects[j].VisualEffect, attack);
                    }

                    if (attack is AttackRangedGameData)
                    {
                        AttackRangedGameData data = attack as AttackRangedGameData;
                        if (!string.IsNullOrEmpty(data.ProjectilePrefab))
                        {
                            ResourceManager.GetProjectilePrefab(data.ProjectilePrefab);
                        }
                    }
                }
            }

            // Unarmed proficiency is refreshed on every equipment change, including slots and
            // swaps that the branches above skip.
            UpdateUnarmedProficiency();
        }

        private void HandleStartsMoving(Mover sender)
        {
            List<GenericAbility> list = AbilityList.Abilities;
            int count, i;
            // The count is read once before the loop, so abilities added to the list during the
            // callbacks are not visited in this pass.
            for (count = list.Count, i = 0; i < count; i++)
            {
                list[i].HandleOwnerStartsMoving();
            }

            // Consumables on the quickbar carry their own ability instances, which are not in
            // AbilityList, so they are notified separately.
            var qbInventory = ComponentUtils.GetComponentUnlikely<QuickbarInventory>(gameObject);
            if (qbInventory != null)
            {
                for (var itemIndex = 0; itemIndex < qbInventory.ItemList.Count; itemIndex++)
                {
                    Consumable consumable = qbInventory.ItemList[itemIndex] as Consumable;
                    if (consumable != null && consumable.Ability != null)
                    {
                        consumable.Ability.HandleOwnerStartsMoving();
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors HandleStartsMoving, sending the stop notice to the same abilities in the same
        /// order.
        /// </summary>
        private void HandleStopsMoving(Mover sender)
        {
            List<GenericAbility> list = AbilityList.Abilities;
            int count, i;
            for (count = list.Count, i = 0; i < count; i++)
            {
                list[i].HandleOwnerStopsMoving();
            }

            var qbInventory = ComponentUtils.GetComponentUnlikely<QuickbarInventory>(gameObject);
            if (qbInventory != null)
            {
                for (var itemIndex = 0; itemIndex < qbInventory.ItemList.Count; itemIndex++)
                {
                    Consumable consumable = qbInventory.ItemList[itemIndex] as Consumable;
                    if (consumable != null && consumable.Ability != null)
                    {
                        consumable.Ability.HandleOwnerStopsMoving();
                    }
                }
            }
        }

        /// <summary>
        /// Cached derived stats are refreshed only after initialization. Ability and quickbar
        /// notifications are sent every time, including before initialization.
        /// </summary>
        private void HandleStatusEffectsChanged(StatusEffectManager sender)
        {
            if (m_initialized)
            {
                m_cachedMaxHealth = CalculateMaxHealth();
                m_cachedEngageableCount = CalculateEngageableCount();
                m_cachedPauseRecovery = CalculatePauseRecovery();
                m_cachedDisableModalAbilities = CalculateDisableModalAbilities();
                m_cachedHideHealth = CalculateHideHealth();
                m_fogRevealRadiusBonus = CalculateFogRevealRadiusBonus();
                
                // The injury-free max health is cached only for party members, so for other
                // characters that cache is not refreshed here.
                if(IsPartyMember)
                    m_cachedMaxHealthNoInjuries = CalculateMaxHealthNoInjuries();
            }

            var abilityList = AbilityList;
            for (var abilityIndex = 0; abilityIndex < abilityList.Abilities.Count; abilityIndex++)
            {
                abilityList.Abilities[abilityIndex].HandleStatusEffectsChanged();
            }

            QuickbarInventory qbInventory = ComponentUtils.GetComponentUnlikely<QuickbarInventory>(this);
            if (qbInventory != null)
            {
                for (int i = 0; i < qbInventory.ItemList.Count; i++)
                {
                    Consumable consumable = qbInventory.ItemList[i] as Consumable;
                    if (consumable != null && consumable.Ability != null)
                    {
                        consumable.Ability.HandleStatusEffectsChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the ability is ready, or when none of the mask's reasons are set.
        /// Example: an ability blocked only by a reason outside the mask still counts as usable,
        /// while one with the Disabled or InvalidLevel bit set does not.
        /// </summary>
        public bool CanUseAbilityForScript(GenericAbility ability)
        {
            if (ability.Ready)
            {
                return true;
            }
            
            int notReadyMask = GenericAbility.NotReadyMask(NotReadyValue.Disabled) | GenericAbility.NotReadyMask(NotReadyValue.InvalidLevel);
            if (ability.UsesLongTermResource)
            {
                // AtMaxPer blocks script use only for abilities that spend a long-term resource.
                notReadyMask = notReadyMask | GenericAbility.NotReadyMask(NotReadyValue.AtMaxPer);
            }

            // If he is not disabled, not under level and not at max per (if he has max per, i.e. power points count as per), show him as available.
            if ((ability.WhyNotReady & notReadyMask) == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Notifies every ability that combat has started. Consumable abilities are then notified
        /// from the quickbar if the character has one, or from the full inventory otherwise, never
        /// from both.
        /// </summary>
        private void HandleOnCombatStart()
        {
            var abilityList = AbilityList;
            for (var abilityIndex = 0; abilityIndex < abilityList.Abilities.Count; abilityIndex++)
            {
                abilityList.Abilities[abilityIndex].HandleOnCombatStart();
            }

            QuickbarInventory qbInventory = GetComponent<QuickbarInventory>();
            if (qbInventory != null)
            {
                for (int i = 0; i < qbInventory.ItemList.Count; i++)
                {
                    Consumable consumable = qbInventory.ItemList[i] as Consumable;
                    if (consumable != null && consumable.Ability != null)
                    {
                        consumable.Ability.HandleOnCombatStart();
                    }
                }
            }
            else
            {
                Inventory inventory = GetComponent<Inventory>();
                if (inventory != null)
                {
                    for (int v = 0; v < inventory.ItemList.Count; v++)
                    {
                        Consumable consumable = inventory.ItemList[v] as Consumable;
                        if (consumable != null && consumable.Ability != null)
                        {
                            consumable.Ability.HandleOnCombatStart();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the combat-end notice along the same path as HandleOnCombatStart, then requests
        /// the party fatigue sound.
        /// </summary>
        private void HandleOnCombatEnd()
        {
            var abilityList = AbilityList;
            for (var abilityIndex = 0; abilityIndex < abilityList.Abilities.Count; abilityIndex++)
            {
                abilityList.Abilities[abilityIndex].HandleOnCombatEnd();
            }

            QuickbarInventory qbInventory = GetComponent<QuickbarInventory>();
            if (qbInventory != null)
            {
                for (int i = 0; i < qbInventory.ItemList.Count; i++)
                {
                    Consumable consumable = qbInventory.ItemList[i] as Consumable;
                    if (consumable != null && consumable.Ability != null)
                    {
                        consumable.Ability.HandleOnCombatEnd();
                    }
                }
            }
            else
            {
                Inventory inventory = GetComponent<Inventory>();
                if (inventory != null)
                {
                    for (int v = 0; v < inventory.ItemList.Count; v++)
                    {
                        Consumable consumable = inventory.ItemList[v] as Consumable;
                        if (consumable != null && consumable.Ability != null)
                        {
                            consumable.Ability.HandleOnCombatEnd();
                        }
                    }
                }
            }
            // This runs after the abilities have been notified, so the sound request comes last in
            // combat end.
            PlayPartyFatigueSoundIfAble();
        }

        /// <summary>
        /// Changing the level scaling reruns starting progression, but not during combat; a change
        /// made in combat is not reapplied here later.
        /// </summary>
        private void OnLevelScalingChanged(LevelScalingOption newScale)
        {
            if (!GameState.InCombat)
            {
                HandleStartingProgression();
            }
        }

        private void OnPlayerLeveledUp(object sender, EventArgs e)
        {
            // Caches the highest level this character can level up to on the game state every time
            // the level-up event fires.
            GameState.Instance.CachedPlayerLevel = GetMaxLevelCanLevelUpTo();
        }

        private void PlayPartyFatigueSoundIfAble()
        {
            // Nothing is requested while the fatigue sound timer is still running or while the
            // global variable is 0.
            if (AfflictionData.Instance.TravelFatigueSoundTimer > 0 || GlobalVariables.Instance.GetVariable("bPlayerWatcher") == 0) return;

            // Only raises a static flag; this method plays no sound itself.
            s_PlayFatigueSoundWhenNotLoading = true;
        }


        /// <summary>
        /// Starts the rest chatter for the given member only when that member exists, no load is in
        /// progress, the sound timer has run out and the global variable is not 0. It then sets the
        /// timer to fatigueSoundDelay so further requests are refused until the timer runs out
        /// again.
        /// </summary>
        private bool PlayPartyMemberFatigueSound(PartyMember partyMemberToSpeak)
        {
            if (partyMemberToSpeak && !GameState.IsLoading 
                && AfflictionData.Instance.TravelFatigueSoundTimer <= 0 
                && GlobalVariables.Instance.GetVariable("bPlayerWatcher") != 0)
            {
                ChatterManager.Instance.StartSoundSetChatter(ChatterEventType.Rest, partyMemberToSpeak.gameObject);
                AfflictionData.Instance.TravelFatigueSoundTimer = fatigueSoundDelay;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the shield's base bonus for the asked defense whenever equipment exists. The
        /// bonus-deflection status effect is added for Deflect, and for Reflex only under the
        /// reflex-extension effect, in which case the shield's base Deflect bonus is also added.
        /// </summary>
        private int GetShieldDefenseBonus(DefenseType defense, GameDataOrInstance<AttackBase, AttackBaseGameData> attack, StatBreakdown breakdown = null)
        {
            Equipment equipment = GetComponent<Equipment>();
            int baseShieldDefense = 0;

            if (equipment != null)
            {
                // This line runs before the HasShieldEquipped check, so any base bonus returned
                // for the defense counts even without a shield.
                baseShieldDefense += equipment.GetShieldBaseDefenseBonus(defense, breakdown);

                if (equipment.HasShieldEquipped())
                {
                    if (defense == DefenseType.Reflex && StatusEffectManager.HasStatusEffectByType(StatusEffectType.ShieldDeflectionExtendToReflex))
                    {
                        baseShieldDefense += (int) StatusEffectManager.CalculateStatValueForAttack(
                            StatusEffectType.BonusShieldDeflection, attack, breakdown);
                        baseShieldDefense += equipment.GetShieldBaseDefenseBonus(DefenseType.Deflect, breakdown);
                    }
                    else if (defense == DefenseType.Deflect)
                    {
                        baseShieldDefense += (int) StatusEffectManager.CalculateStatValueForAttack(
                            StatusEffectType.BonusShieldDeflection, attack, breakdown);
                    }
                }
            }

            return baseShieldDefense;
        }

        private bool IsEnemyDistant(GameObject enemy)
        {
            // Compares squared distance with 16 to avoid a square root, so an enemy counts as
            // distant when it is more than 4 units away. An enemy exactly 4 units away is not.
            return (transform.position - enemy.transform.position).sqrMagnitude > 16;
        }

        #endregion
    }
}
