/*
 * Keeps a static registry of AI behaviors, built from game data and from user files in a save
 * folder, and answers lookups over it. LoadAllCustomBehaviors fills the ability package list and
 * the behavior list, validates each behavior and then builds every decision tree. The lookup
 * methods only read these shared lists, so before loading they return empty arrays or null. Saving
 * writes only editable behaviors, to files named from the behavior's name, classes and guid. The
 * targeting helpers map an ability or action to targeting filters, and a filter to targeting
 * preferences, reading game data again on each call.
 */
using System;
using UnityEngine;
using System.IO;
using Path = System.IO.Path;
using System.Collections.Generic;
using Onyx;
using Game.GameData;

namespace Game
{
    public static class CustomAIBehaviorManager
    {
        #region Static Database

        /// <summary>
        /// Filled from game data by LoadAllCustomBehaviors and searched in list order by
        /// GetAbilityPackage.
        /// </summary>
        public static List<CustomAIAbilityPackageGameData> AllPreDefinedAbilityPackages = new List<CustomAIAbilityPackageGameData>();

        // List of CustomAIBehaviors
        public static List<CustomAIBehavior> CustomAIBehaviors = new List<CustomAIBehavior>();

        // Custom AI Behavior Folder
        public static string AISaveFolder = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, "CustomAIBehaviors");
        /// <summary>
        /// Used both as the search pattern when loading and as the suffix when saving, so changing
        /// it leaves files saved under the old extension unfound.
        /// </summary>
        public static string CustomBehaviorFileExtention = ".customai";

        #endregion

        #region Runtime Access

        /// <summary>
        /// Linear scan that returns a new array in registry order; an empty array if no behavior
        /// lists the class.
        /// </summary>
        public static CustomAIBehavior[] GetValidBehaviorsForClass(CharacterClassGameData characterClass)
        {
            var validBehaviors = new List<CustomAIBehavior>();

            for (int i = 0; i < CustomAIBehaviors.Count; ++i)
            {
                if (CustomAIBehaviors[i].SupportedClasses.Contains(characterClass))
                    validBehaviors.Add(CustomAIBehaviors[i]);
            }

            return validBehaviors.ToArray();
        }

        /// <summary>
        /// Merges the results for each of the character's classes, skipping entries already added,
        /// so a behavior supporting two of the character's classes appears once, in the position of
        /// the first class that yielded it.
        /// </summary>
        public static CustomAIBehavior[] GetValidBehaviorsForCharacter(CharacterStats character)
        {
            var validBehaviors = new List<CustomAIBehavior>();

            foreach (var characterClass in character.GetClasses())
            {
                var behaviors = GetValidBehaviorsForClass(characterClass);
                for (int i = 0; i < behaviors.Length; ++i)
                {
                    if (!validBehaviors.Contains(behaviors[i]))
                        validBehaviors.Add(behaviors[i]);
                }
            }

            return validBehaviors.ToArray();
        }

        /// <summary>
        /// First behavior with a matching guid wins; returns null when none matches, for example a
        /// guid whose file failed to load.
        /// </summary>
        public static CustomAIBehavior GetBehavior(Guid guid)
        {
            for (int i = 0; i < CustomAIBehaviors.Count; ++i)
            {
                if (CustomAIBehaviors[i].Guid == guid)
                    return CustomAIBehaviors[i];
            }

            return null;
        }

        /// <summary>
        /// Returns the first package, in list order, that contains the ability; null or empty
        /// entries inside a package are skipped, and null is returned if no package holds it.
        /// </summary>
        public static CustomAIAbilityPackageGameData GetAbilityPackage(GenericAbilityGameData ability)
        {
            for (int i = 0; i < AllPreDefinedAbilityPackages.Count; ++i)
            {
                CustomAIAbilityPackageGameData package = AllPreDefinedAbilityPackages[i];
                for (int j = 0; j < package.Abilities.Count; ++j)
                {
                    GenericAbilityGameData packageAbility = package.Abilities[j];
                    if (!DataObject.IsNullOrEmpty(packageAbility) && ability == packageAbility)
                        return package;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces every behavior's tree with a freshly generated one; run it after behaviors
        /// change so their trees match their data.
        /// </summary>
        public static void RegenerateDecisionTrees()
        {
            for (int i = 0; i < CustomAIBehaviors.Count; ++i)
            {
                CustomAIBehaviors[i].GeneratedDecisionTree = CustomAIBehaviors[i].GenerateDecisionTree();
            }
        }

        #endregion

        #region File io

        /// <summary>
        /// Game data behaviors are added before the files from the save folder, and both are
        /// appended to CustomAIBehaviors without clearing it first.
        /// </summary>
        public static void LoadAllCustomBehaviors()
        {
            ResourceManager.GetGameDataObjects(AllPreDefinedAbilityPackages);

            var behaviors = new List<CustomAIDefinitionGameData>();
            ResourceManager.GetGameDataObjects(behaviors);

            for (int i = 0; i < behaviors.Count; ++i)
            {
                // Each definition is built in its own try block, so one failing definition is
                // logged and skipped while the rest still load.
                try
                {
                    CustomAIBehavior behavior = new CustomAIBehavior(behaviors[i]);
                    behavior.ValidateBehavior();
                    CustomAIBehaviors.Add(behavior);
                }
                catch (Exception ex)
                {
                    Debug.LogError("Failure to load Default Custom AI: " + behaviors[i].DebugName);
                    Debug.LogException(ex);
                }
            }

            // Finding all behaviors in the custom AI folder
            if (Directory.Exists(AISaveFolder))
            {
                // AllDirectories makes the search include subfolders of the save folder.
                string[] filePaths = Directory.GetFiles(AISaveFolder, "*" + CustomBehaviorFileExtention, SearchOption.AllDirectories);
                for (int i = 0; i < filePaths.Length; ++i)
                {
                    try
                    {
                        CustomAIBehavior behavior = LoadCustomAIBehaviorData(filePaths[i]);
                        // The loader's result is cast with as, so a file holding some other
                        // structure gives null and is skipped silently.
                        if (behavior != null)
                        {
                            behavior.ValidateBehavior();
                            // Recording the source path lets a later save delete this file before
                            // writing under a possibly new name.
                            behavior.FileName = filePaths[i];
                            CustomAIBehaviors.Add(behavior);
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError("Failure to load Custom AI: " + filePaths[i]);
                        Debug.LogException(ex);
                    }
                }
            }

            // Generate decision trees
            RegenerateDecisionTrees();
        }

        /// <summary>
        /// Behaviors whose CanEdit is false are never written to disk.
        /// </summary>
        public static void SaveAllCustomBehaviors()
        {
            for (int i = 0; i < CustomAIBehaviors.Count; ++i)
            {
                if (CustomAIBehaviors[i].CanEdit)
                {
                    SaveCustomAIBehaviorData(CustomAIBehaviors[i]);
                }
            }
        }

        /// <summary>
        /// The file name depends on the name, the classes and the guid, so the old file is deleted
        /// first; otherwise renaming a behavior or changing its classes would leave a stale copy
        /// that is loaded again next time.
        /// </summary>
        public static void SaveCustomAIBehaviorData(CustomAIBehavior behavior)
        {
            // Ensure folder exists
            if (!Directory.Exists(AISaveFolder))
                Directory.CreateDirectory(AISaveFolder);

            // File.Exists returns false for a null or empty path, so a behavior that has never
            // been saved skips this delete.
            if (File.Exists(behavior.FileName))
                File.Delete(behavior.FileName);

            // Write file name
            string fileName = behavior.Name;
            // Splitting on invalid characters and joining with underscores replaces each one; for
            // example, the name A/B with two classes whose ToString gives X and Y becomes A_B (X
            // Y) (guid) followed by the extension.
            fileName = string.Join("_", fileName.Split(Path.GetInvalidFileNameChars()));
            fileName += " (";
            for (int i = 0; i < behavior.SupportedClasses.Count; i++)
            {
                if (i > 0)
                    fileName += " ";

                fileName = fileName + behavior.SupportedClasses[i].ToString();
            }
            // The guid keeps file names distinct when two behaviors share a name and class list.
            fileName = fileName + ") (" + behavior.Guid.ToString() + ")" + CustomBehaviorFileExtention;

            behavior.FileName = FileUtility.CombinePath(AISaveFolder, fileName);

            // Save the data
            if (File.Exists(behavior.FileName))
                File.Delete(behavior.FileName);

            // The second delete clears any file that already sits at the newly built path before
            // the structure is written.
            SaveLoadManager.SaveAllPersistentDataForStructure(behavior, behavior.FileName);
        }

        /// <summary>
        /// Returns null when the file holds something other than a CustomAIBehavior; exceptions
        /// from the loader reach the caller, which LoadAllCustomBehaviors catches and logs.
        /// </summary>
        public static CustomAIBehavior LoadCustomAIBehaviorData(string fileName)
        {
            return SaveLoadManager.LoadPersistentStructureFromFile(fileName) as CustomAIBehavior;
        }
        #endregion

        /// <summary>
        /// Delegates to the ability overload, which returns an empty list when the consumable's
        /// ability is null.
        /// </summary>
        public static List<CustomAITargetingFilterGameData> GetSupportedTargetingFiltersForConsumable(ConsumableGameData consumable)
        {
            return GetSupportedTargetingFiltersForAbility(consumable.Ability);
        }

        /// <summary>
        /// Attack maps to Hostile; the weapon swaps and any other action keep the Self default. At
        /// most one filter is returned: the first game data filter with that targeting value, or an
        /// empty list if there is none.
        /// </summary>
        public static List<CustomAITargetingFilterGameData> GetSupportedTargetFiltersForAction(CustomAIActionType actionType)
        {
            List<CustomAITargetingFilterGameData> abilityTypes = new List<CustomAITargetingFilterGameData>();
            CustomAISupportedTargetingFiltersForAbilityGameData mapping = CustomAISupportedTargetingFiltersForAbilityGameData.Instance;

            var supportedTargeting = new List<CustomAITargetingFilterGameData>();
            ResourceManager.GetGameDataObjects(supportedTargeting);

            AutoTargetingType autoTargetingType = AutoTargetingType.Self;

            switch (actionType)
            {
                case CustomAIActionType.Attack:
                    autoTargetingType = AutoTargetingType.Hostile;
                    break;

                case CustomAIActionType.SwapToWeaponSetOne:
                case CustomAIActionType.SwapToWeaponSetTwo:
                case CustomAIActionType.SwapToWeaponSetThree:
                case CustomAIActionType.SwapToWeaponSetFour:
                    autoTargetingType = AutoTargetingType.Self;
                    break;
            }

            for (int j = 0; j < supportedTargeting.Count; ++j)
            {
                if (supportedTargeting[j].TargetingFilter == autoTargetingType)
                {
                    // Found one
                    abilityTypes.Add(supportedTargeting[j]);
                    return abilityTypes;
                }
            }
            return abilityTypes;
        }

        /// <summary>
        /// Order of precedence: a null ability gives an empty list; an ability without an attack
        /// gives the first Hostile filter for weapon attacks or the first Self filter otherwise; if
        /// not, forced target mappings are used, and the target type mappings only when those found
        /// nothing.
        /// </summary>
        public static List<CustomAITargetingFilterGameData> GetSupportedTargetingFiltersForAbility(GenericAbilityGameData ability)
        {
            var abilityTypes = new List<CustomAITargetingFilterGameData>();
            CustomAISupportedTargetingFiltersForAbilityGameData mapping = CustomAISupportedTargetingFiltersForAbilityGameData.Instance;

            if (ability == null)
                return abilityTypes;
            
            // Null attack override
            if (DataObject.IsNullOrEmpty(ability.Attack))
            {
                var supportedTargeting = new List<CustomAITargetingFilterGameData>();
                ResourceManager.GetGameDataObjects(supportedTargeting);

                AutoTargetingType autoTargetingType = AutoTargetingType.Self;

                if (ability is WeaponAttackAbilityGameData)
                    autoTargetingType = AutoTargetingType.Hostile;

                for (int j = 0; j < supportedTargeting.Count; ++j)
                {
                    if (supportedTargeting[j].TargetingFilter == autoTargetingType)
                    {
                        // Found one
                        abilityTypes.Add(supportedTargeting[j]);
                        return abilityTypes;
                    }
                }
            }

            for (int j = 0; ability != null && j < mapping.AttackForcedTargetMappings.Length; ++j)
            {
                if (mapping.AttackForcedTargetMappings[j].AttackedForcedTargetValue == ability.Attack.ForcedTarget)
                {
                    // Every matching mapping is appended, so two matching entries concatenate
                    // their filters and may repeat one.
                    abilityTypes.AddRange(mapping.AttackForcedTargetMappings[j].SupportedTargetingFilters);
                }
            }

            // For example, if the forced target mappings yield two filters, those two are returned
            // and the affected target type is never consulted.
            if (abilityTypes.Count > 0)
                return abilityTypes;

            for (int j = 0; ability != null && j < mapping.TargetTypeMappings.Length; ++j)
            {
                if (mapping.TargetTypeMappings[j].TargetTypeValue == ability.Attack.AffectedTargetType)
                {
                    abilityTypes.AddRange(mapping.TargetTypeMappings[j].SupportedTargetingFilters);
                }
            }

            return abilityTypes;
        }

        /// <summary>
        /// Reloads all preferences on each call and keeps those whose filter list contains the
        /// given filter; preferences with a null list are skipped.
        /// </summary>
        public static List<AITargetingPreferenceGameData> GetSupportedTargetingPreferencesForTargetingType(CustomAITargetingFilterGameData targetingType)
        {
            var targetingPreferences = new List<AITargetingPreferenceGameData>();

            var allTargetingPreferences = new List<AITargetingPreferenceGameData>();
            ResourceManager.GetGameDataObjects(allTargetingPreferences);

            for (int i = 0; i < allTargetingPreferences.Count; ++i)
            {
                if (allTargetingPreferences[i].SupportedTargetingFilters == null)
                    continue;

                if (allTargetingPreferences[i].SupportedTargetingFilters.Contains(targetingType))
                    targetingPreferences.Add(allTargetingPreferences[i]);
            }

            return targetingPreferences;
        }

    }
}
