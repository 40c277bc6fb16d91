/*
 * Rebuilds the levels, abilities, skills and auto-attack AI of party companions and NPCs from a
 * progression table. For a party member, ResetCharacter wipes the character first. It then gets
 * experience keyed to the player's highest reachable level, and either replays the table one level
 * at a time or drops every held class to level 1. An NPC goes through
 * HandleCharacterProgressionNPC, which takes a given level or derives one from its base level plus
 * offsets selected by GetLevelScaleType and the level-scaling option.
 * HandleEncounterCharacterProgressionNPC works out an encounter-specific level first and passes it
 * in. Both rebuild paths refill health and rebuild any animal companion at level 1 before
 * levelling it up to match its owner.
 */
using Game.GameData;
using Game.UI;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public static class CharacterProgression
    {
        /// <summary>
        /// Which level-adjustment curve applies to NPCs on the current map; None means no
        /// player-level or party-size offsets are added.
        /// </summary>
        public enum LevelScalingType
        {
            None,
            CritPath,
            SideContent
        }

        /// <summary>
        /// Strips experience, and optionally progression abilities, talents and class levels, from
        /// a character and from its animal companion. With respec set, auto grants and level-1
        /// abilities are granted again; without it, the level-1 ability lists are emptied instead.
        /// Skills are reset only when the stats object is a CharacterStatsMutable.
        /// </summary>
        public static void ResetCharacter(CharacterStats stats, bool respec, bool clearAbilities, bool clearClasses)
        {
            stats.Experience = 0;
            if (clearAbilities)
            {
                stats.ClearAllProgressionAbilitiesAndTalents(respec);
                // Permanent and racial abilities are re-added straight after the clear so that a
                // reset never leaves the character without them.
                stats.AbilityList.AddPermanentAbilities();
                stats.RefreshRacialAbilities();

                if (respec)
                {
                    stats.AddNewAutoGrants();
                    stats.RefreshLevel1Abilities();
                }
                else
                {
                    stats.AbilityList.AbilitiesLevel1.Clear();
                }
            }

            if (clearClasses)
                stats.ClearClassLevelData();

            CharacterStatsMutable mutCharStats = stats as CharacterStatsMutable;
            if (mutCharStats != null)
                mutCharStats.ResetAllSkills();

            CharacterStats animalCompStats = null;
            // The companion is found through the owner's AnimalCompanionManager, and its abilities
            // and class data are cleared under the same flags as the owner's.
            AnimalCompanionManager comp = stats.GetComponent<AnimalCompanionManager>();
            if (comp)
            {
                animalCompStats = comp.AnimalCompanion.GetComponent<CharacterStats>();
                if (clearAbilities)
                {
                    comp.ClearAllProgressionAbilities();

                    if (animalCompStats)
                        animalCompStats.RefreshRacialAbilities();

                    if (!respec)
                        comp.AbilitiesLevel1.Clear();
                }
                // Class data on the companion is cleared whenever clearClasses is set, even if
                // clearAbilities is not.
                if (animalCompStats)
                {
                    if (clearClasses)
                        animalCompStats.ClearClassLevelData();
                }
            }
        }

        /// <summary>
        /// Grants one point to the active skill and one to the passive skill for each level from 2
        /// up to the owner's Level, so level 1 gives nothing. For example, at Level 4 the loop
        /// visits levels 2, 3 and 4, adding up to three points to each kind. A level with no table
        /// entry logs an error and grants nothing for that level; a missing active or passive skill
        /// skips only that point.
        /// </summary>
        private static void AddSkillPoints(CharacterStatsMutable ownerStats, CharacterProgressionTableGameData progressionTable)
        {
            for (int i = 2; i <= ownerStats.Level; i++)
            {
                ProgressionSkillChoice skillData = null;

                for (int j = 0; j < progressionTable.Skills.Length; j++)
                {
                    // There is no break here, so if the table lists a level twice, the last
                    // matching entry is the one used.
                    if (progressionTable.Skills[j].Level == i)
                    {
                        skillData = progressionTable.Skills[j];
                    }
                }

                if (skillData == null)
                {
                    Debug.LogError("Progression Table '" + progressionTable.DebugName + "' has no skills at level '" + i + "'.");
                    continue;
                }

                // Add to active skills
                if (!DataObject.IsNullOrEmpty(skillData.ActiveSkill))
                {
                    ownerStats.AddToSkill(skillData.ActiveSkill, 1);
                }
                else
                {
                    Debug.LogError("Progression Table '" + progressionTable.DebugName + "' has no Active Skill at level '" +
                        skillData.Level + "'.");
                }

                // Add to passive skills
                if (!DataObject.IsNullOrEmpty(skillData.PassiveSkill))
                {
                    ownerStats.AddToSkill(skillData.PassiveSkill, 1);
                }
                else
                {
                    Debug.LogError("Progression Table '" + progressionTable.DebugName + "' has no Passive Skill at level '" +
                        skillData.Level + "'.");
                }
            }
        }

        /// <summary>
        /// Rebuilds a companion to follow the player's progress and returns early if the player has
        /// no CharacterStatsMutable. Class levels are cleared only when a progression table is
        /// given, so without one the existing classes are kept and reset to level 1.
        /// </summary>
        public static void HandleCharacterProgressionPartyMember(CharacterStats stats,
            CharacterProgressionTableGameData progressionTable, bool respec = false, bool forceFromStartingLevel = false)
        {
            CharacterStatsMutable player = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
            if (!player)
                return;

            CharacterStats toCopy = stats;
            if (!toCopy)
                return;

            // The target level is the highest level the player can currently level up to, not the
            // player's present level.
            int playerLevel = player.GetMaxLevelCanLevelUpTo();

            // Reset previous data 
            ResetCharacter(toCopy, respec, true, !DataObject.IsNullOrEmpty(progressionTable));

            if (!DataObject.IsNullOrEmpty(progressionTable))
            {
                foreach (CharacterSubClassGameData subData in progressionTable.Subclasses)
                    stats.SetSubclass(subData.ForClass, subData);
            }

            // newLevel is always set equal to playerLevel, so the experience top-up below always
            // runs.
            int newLevel = playerLevel;
            toCopy.Experience = CharacterStatsUtility.ExperienceNeededForLevel(newLevel);
            if (newLevel == playerLevel)
            {
                // The companion gets 90% of the player's experience beyond that level's threshold,
                // truncated toward zero. For example, at level 3 the threshold is 2 × 3 × 500 =
                // 3000; if the player has 4000, then 1000 × 0.9 = 900 is added, for 3900 in total.
                int expOffset = (int)((player.Experience - CharacterStatsUtility.ExperienceNeededForLevel(playerLevel)) * 0.9f);
                toCopy.Experience += expOffset;
            }

            // Companions are built up to the target level only when the auto-level option is on
            // and neither forceFromStartingLevel nor respec is set; otherwise they start from
            // level 1.
            int maxLevel = GameState.Option.GetOption(GameOption.BoolOption.AUTO_LEVEL_COMPANIONS) && !forceFromStartingLevel && !respec ? newLevel : 1;
            // The else branch, which clears the grimoire, runs only when the computed level is
            // zero or below.
            if (maxLevel > 0)
            {
                if (!DataObject.IsNullOrEmpty(progressionTable))
                {
                    // Apply our progression table
                    List<UnlockableAbility> abilities = new List<UnlockableAbility>();
                    // Replays each level from 1 upward, so GetAbilities sees class level i on each
                    // pass and grants that level's abilities. The list is reused and cleared on
                    // every pass.
                    for (int i = 1; i <= maxLevel; i++)
                    {
                        toCopy.SetClassLevel(progressionTable.DefaultClass, i);
                        if (!DataObject.IsNullOrEmpty(progressionTable.MultiClass))
                        {
                            toCopy.SetClassLevel(progressionTable.MultiClass, i);
                        }

                        abilities.Clear();
                        progressionTable.GetAbilities(abilities, toCopy, BaseProgressionTableGameData.AllCategoryFlags, BaseProgressionTableGameData.DefaultAutoGrantFilterFlags);
                        foreach (UnlockableAbility unlock in abilities)
                        {
                            BaseProgressionTableGameData.AddAbilityToCharacter(unlock, toCopy, AbilitySource.Progression);
                        }
                    }

                    // Skill points need the mutable stats type; for other stats types the table's
                    // skills are not applied.
                    if (toCopy is CharacterStatsMutable)
                        AddSkillPoints((CharacterStatsMutable)toCopy, progressionTable);
                }
                else
                {
                    // Simple level copy
                    foreach (var kvp in stats.GetAllClassLevelData())
                    {
                        // Without a table, every class the character holds is set to level 1, and
                        // the character's overall level is then recomputed from those class
                        // levels.
                        if (kvp.Value.HasClass())
                            kvp.Value.ClassLevel = 1;
                    }

                    stats.RecalculateCharacterLevel();
                }
            }
            else
            {
                // player cannot level up any companions, clear out companion's spells
                Grimoire grimoire = Grimoire.Find(toCopy.gameObject);
                if (grimoire != null)
                {
                    grimoire.Clear();
                }
            }

            Health health = stats.GetComponent<Health>();
            if (health)
            {
                // Cached stats are reset before the refill so that MaxHealth reflects the rebuilt
                // levels.
                health.ResetCachedStats();
                health.SetCurrentHealth(health.MaxHealth);
            }

            GameObject animalCompObject = GameUtilities.FindAnimalCompanion(toCopy.gameObject);
            if (animalCompObject != null)
            {
                CharacterStats stat = animalCompObject.GetComponent<CharacterStats>();
                if (stat)
                {
                    // The companion is rebuilt as an NPC at level 1 and then raised to the same
                    // maxLevel used for its owner.
                    HandleCharacterProgressionNPC(stat, stat.ProgressionTable, 1);
                    stat.LevelUpToLevel(maxLevel);
                }
            }
            stats.HandleAttackMeleeAttachment(true);

            // The AI is applied last so that it reads the class levels set above.
            ApplyDefaultCustomAI(stats, false);
        }

        /// <summary>
        /// Fills the PartyMember's auto-attack decision trees. If the table names a
        /// DefaultCustomAI, that behaviour is used, plus DefaultCustomAI2 when present, with the
        /// table's selection type. Otherwise the default AI of each held class's progression table
        /// is gathered and used in random order. A behaviour the manager cannot find is skipped, so
        /// the resulting array can be empty.
        /// </summary>
        public static void ApplyDefaultCustomAI(CharacterStats stats, bool ignoreDifficultyRequirements = false)
        {
            if (!stats)
                return;

            CharacterProgressionTableGameData data = stats.ProgressionTable;
            if (!DataObject.IsNullOrEmpty(data.DefaultCustomAI))
            {
                List<AIDecisionTreeData> aiData = new List<AIDecisionTreeData>();
                CustomAIBehavior behavior = CustomAIBehaviorManager.GetBehavior(data.DefaultCustomAI.ID);
                if (behavior != null)
                    aiData.Add(behavior.GeneratedDecisionTree);

                if (!DataObject.IsNullOrEmpty(data.DefaultCustomAI2))
                {
                    behavior = CustomAIBehaviorManager.GetBehavior(data.DefaultCustomAI2.ID);
                    if (behavior != null)
                        aiData.Add(behavior.GeneratedDecisionTree);
                }

                PartyMember partyMember = stats.GetComponent<PartyMember>();
                partyMember.AutoAttackSettings.DecisionTrees = aiData.ToArray();
                partyMember.AutoAttackSettings.DecisionTreeSelectionType = data.DecisionTreeSelectionType;
            }
            else
            {
                List<AIDecisionTreeData> aiData = new List<AIDecisionTreeData>();
                foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> kvp in stats.GetAllClassLevelData())
                {
                    if (kvp.Value.HasClass())
                    {
                        // One class progression table is looked up per held class; a class without
                        // one adds no tree.
                        ClassProgressionTableGameData classData = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(kvp.Key);
                        if (classData != null)
                        {
                            CustomAIBehavior behavior = CustomAIBehaviorManager.GetBehavior(classData.DefaultCustomAI.ID);
                            if (behavior != null)
                                aiData.Add(behavior.GeneratedDecisionTree);
                        }
                    }
                }

                PartyMember partyMember = stats.GetComponent<PartyMember>();
                partyMember.AutoAttackSettings.DecisionTrees = aiData.ToArray();
                partyMember.AutoAttackSettings.DecisionTreeSelectionType = AIDecisionTreeSelectionType.RandomOrder;
            }
        }

        /// <summary>
        /// Crit-path content scales unless the option is None, and all other content scales only
        /// when the option is All. No loaded map means no scaling.
        /// </summary>
        public static LevelScalingType GetLevelScaleType()
        {
            if (GameState.Instance.CurrentMap == null)
            {
                return LevelScalingType.None;
            }
            else if (GameState.Instance.CurrentMap.IsRandomEncounterMap)
            {
                // On random-encounter maps the active encounter's IsCritPath decides; with no
                // active encounter, the map is treated as side content.
                if (RandomEncounterManager.Instance.ActiveEncounter != null && RandomEncounterManager.Instance.ActiveEncounter.IsCritPath)
                    return GameState.Option.LevelScaling == LevelScalingOption.None ? LevelScalingType.None : LevelScalingType.CritPath;
                else
                    return GameState.Option.LevelScaling == LevelScalingOption.All ? LevelScalingType.SideContent : LevelScalingType.None;
            }
            else if (GameState.Instance.CurrentMap.IsCritPathArea)
                return GameState.Option.LevelScaling == LevelScalingOption.None ? LevelScalingType.None : LevelScalingType.CritPath;
            else
                return GameState.Option.LevelScaling == LevelScalingOption.All ? LevelScalingType.SideContent : LevelScalingType.None;
        }

        /// <summary>
        /// Levels an NPC through its progression table. A positive adjustedLevel is used as given;
        /// zero or less means the level is derived from BaseLevel, scaling offsets and the stats
        /// data's clamp. The player is never processed, and class levels are always cleared first.
        /// </summary>
        public static void HandleCharacterProgressionNPC(CharacterStats stats,
                    CharacterProgressionTableGameData progressionTable, int adjustedLevel)
        {
            CharacterStats toCopy = stats;
            if (!toCopy)
                return;

            CharacterStatsMutable player = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
            if (!player || toCopy == player)
                return;

            ResetCharacter(toCopy, false, true, true);

            foreach (CharacterSubClassGameData subData in progressionTable.Subclasses)
                stats.SetSubclass(subData.ForClass, subData);

            int levelOffset = 0;
            int levelWarpingOffset = 0;
            LevelScalingType scalingType = GetLevelScaleType();
            if (scalingType != LevelScalingType.None)
            {
                // Offsets stay at zero when the character has no Persistence, when there is no
                // character-creation manager, or when its prefab path contains the new-companion
                // prefab string.
                bool skipCompanionCheck = stats.GetComponent<Persistence>() == null
                    || UICharacterCreationManager.Instance == null
                    || stats.GetComponent<Persistence>().Prefab.Contains(
                    UICharacterCreationManager.Instance.NewCompanionPrefabString);

                if (!skipCompanionCheck)
                {
                    // The expected level comes from the active random encounter if there is one,
                    // otherwise from the map's expected player level.
                    int expectedLevel = GameState.Instance.CurrentMap.IsRandomEncounterMap && RandomEncounterManager.Instance.ActiveEncounter != null
                        ? RandomEncounterManager.Instance.ActiveEncounter.EncounterLevel : GameState.Instance.CurrentMap.ExpectedPlayerLevel;

                    // Named characters use their own adjustment curve, whatever the scaling type.
                    if (toCopy.CharacterStatsData.IsNamedCharacter)
                    {
                        levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetNamedCharacterLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, expectedLevel);
                    }
                    else
                    {
                        switch (scalingType)
                        {
                            case LevelScalingType.CritPath:
                                levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, expectedLevel);
                                break;
                            case LevelScalingType.SideContent:
                                levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetSideContentLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, expectedLevel);
                                break;
                        }
                    }

                    // A party-size adjustment is added on top, comparing the current party size
                    // with the map's expected size.
                    levelWarpingOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPartySize(PartyManager.Instance.GetNumPartyMembers(),
                        GameState.Instance.CurrentMap.ExpectedPartySize);
                }
            }

            if (adjustedLevel <= 0)
            {
                // Example: BaseLevel 5, offset +2 and party offset -1 give 6. With
                // MaxLevelAdjustment 3 the cap is 8; with MinLevelAdjustment -2 the floor is 3, or
                // 5 under LevelScaleUpOnly, so the result is 6. The floor of 1 is applied before
                // the clamp, so the clamp bounds decide the final value.
                adjustedLevel = Mathf.Max(1, toCopy.BaseLevel + levelOffset + levelWarpingOffset);
                int maxLevel = toCopy.BaseLevel + toCopy.CharacterStatsData.MaxLevelAdjustment;
                int minLevel = GameState.Instance.LevelScaleUpOnly ? toCopy.BaseLevel : toCopy.BaseLevel + toCopy.CharacterStatsData.MinLevelAdjustment;
                adjustedLevel = Mathf.Clamp(adjustedLevel, minLevel, maxLevel);
            }

            // Apply our progression table
            List<UnlockableAbility> abilities = new List<UnlockableAbility>();
            // Class levels are set on every pass, even when the table is empty; only the ability
            // grants depend on the table.
            for (int i = 1; i <= adjustedLevel; i++)
            {
                toCopy.SetClassLevel(progressionTable.DefaultClass, i);
                toCopy.SetClassLevel(progressionTable.MultiClass, i);

                if (!DataObject.IsNullOrEmpty(progressionTable))
                {
                    abilities.Clear();
                    progressionTable.GetAbilities(abilities, toCopy, BaseProgressionTableGameData.AllCategoryFlags, BaseProgressionTableGameData.DefaultAutoGrantFilterFlags);
                    foreach (UnlockableAbility unlock in abilities)
                    {
                        BaseProgressionTableGameData.AddAbilityToCharacter(unlock, toCopy, AbilitySource.Progression);
                    }
                }
            }

            Health health = stats.GetComponent<Health>();
            if (health)
            {
                health.ResetCachedStats();
                health.SetCurrentHealth(health.MaxHealth);
            }

            GameObject animalCompObject = GameUtilities.FindAnimalCompanion(toCopy.gameObject);
            if (animalCompObject != null)
            {
                CharacterStats stat = animalCompObject.GetComponent<CharacterStats>();
                if (stat)
                {
                    HandleCharacterProgressionNPC(stat, stat.ProgressionTable, 1);
                    // The companion matches the owner's resulting Level rather than adjustedLevel.
                    stat.LevelUpToLevel(toCopy.Level);
                }
            }
        }

        /// <summary>
        /// Works out an NPC level for a specific encounter and hands it to
        /// HandleCharacterProgressionNPC. When scaling is off or the encounter's ExpectedLevel is
        /// zero or below, it passes 0, so that method derives the level from the map instead,
        /// without the god-challenge multipliers.
        /// </summary>
        public static void HandleEncounterCharacterProgressionNPC(Encounter encounter, CharacterStats stats,
             CharacterProgressionTableGameData progressionTable)
        {
            CharacterStats toCopy = stats;
            if (!toCopy)
                return;

            CharacterStatsMutable player = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
            if (!player || toCopy == player)
                return;

            int adjustedLevel = 0;
            LevelScalingType scalingType = GetLevelScaleType();
            // The base level is multiplied by the enemy level multiplier of each enabled god
            // challenge in turn; the product is used only when scaling applies.
            AdjustedValue v = toCopy.BaseLevel;
            foreach (GodChallengeGameData data in GameState.Option.EnabledGodChallenges)
            {
                v = v * data.EnemyLevelMultiplier;
            }
            if (scalingType != LevelScalingType.None && encounter.ExpectedLevel > 0)
            {
                int levelOffset = 0;
                int levelWarpingOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPartySize(PartyManager.Instance.GetNumPartyMembers(),
                    GameState.Instance.CurrentMap.ExpectedPartySize);
                if (toCopy.CharacterStatsData.IsNamedCharacter)
                {
                    levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetNamedCharacterLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, encounter.ExpectedLevel);
                }
                else
                {
                    // The encounter's own setting overrides the map's; Default falls back to the
                    // scaling type chosen for the map.
                    switch (encounter.LevelScalingType)
                    {
                        case Encounter.LevelScaleSetting.Default:
                            switch (scalingType)
                            {
                                case LevelScalingType.CritPath:
                                    levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, encounter.ExpectedLevel);
                                    break;
                                case LevelScalingType.SideContent:
                                    levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetSideContentLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, encounter.ExpectedLevel);
                                    break;
                            }
                            break;
                        case Encounter.LevelScaleSetting.CritPath:
                            levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, encounter.ExpectedLevel);
                            break;
                        case Encounter.LevelScaleSetting.SideContent:
                            levelOffset = GlobalGameSettingsGameData.Instance.CombatSettingsComponent.GetSideContentLevelAdjustmentBasedOnPlayerLevel(GameState.Instance.CachedPlayerLevel, encounter.ExpectedLevel);
                            break;
                    }
                }

                // The multiplied base level is rounded up, so a product of 6.25 becomes 7. Both
                // clamp bounds are built from this rounded value.
                int baseLevel = Mathf.CeilToInt((float)v);
                adjustedLevel = Mathf.Max(1, baseLevel + levelOffset + levelWarpingOffset);
                int maxLevel = baseLevel + toCopy.CharacterStatsData.MaxLevelAdjustment;
                int minLevel = GameState.Instance.LevelScaleUpOnly ? baseLevel : baseLevel + toCopy.CharacterStatsData.MinLevelAdjustment;
                adjustedLevel = Mathf.Clamp(adjustedLevel, minLevel, maxLevel);
            }

            HandleCharacterProgressionNPC(stats, progressionTable, adjustedLevel);
        }
    }
}
