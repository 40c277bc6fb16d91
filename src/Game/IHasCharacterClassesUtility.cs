/*
 * Extension methods over any IHasCharacterClasses that read and edit the per-class level map
 * returned by GetAllClassLevelData. Lookups go through TryGetLevelData, which looks up a null
 * class under the Empty key, and edits change the CharacterClassLevelData entries in place.
 * Counting helpers only consider entries with a non-empty key whose level data reports HasClass.
 * The primary/secondary pick, title, multiclass and power-level queries build on that count and on
 * the highest class level, and pass the results to CharacterProgressionGameData.
 */
using Game.GameData;
using Onyx;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game
{
    public static class IHasCharacterClassesUtility
    {
        public static bool TryGetLevelData(this IHasCharacterClasses classData, CharacterClassGameData characterClass, out CharacterClassLevelData value)
        {
            // A null class is looked up as the Empty key instead of as null, so GetSubClass,
            // GetClassLevel and HasClass can be passed null and simply get the Empty entry, if
            // there is one.
            if (characterClass == null)
                characterClass = CharacterClassGameData.Empty;
            return classData.GetAllClassLevelData().TryGetValue(characterClass, out value);
        }

        public static void SetCharacterLevel(this IHasCharacterClasses classData, int level)
        {
            foreach (var pair in classData.GetAllClassLevelData())
            {
                // Only entries that already report a class are changed, and each gets the same
                // level, so a two-class character set to 4 ends with both classes at 4.
                if (pair.Value.HasClass())
                {
                    pair.Value.ClassLevel = level;
                }
            }
        }

        public static void IncrementClassLevel(this IHasCharacterClasses classData, CharacterClassGameData characterClass)
        {
            if (characterClass == null)
                throw new ArgumentNullException("characterClass");

            var allClasses = classData.GetAllClassLevelData();
            CharacterClassLevelData charClass = null;
            // A class with no entry yet gets a new one stored in the map, so the increment is kept
            // on the character rather than on a throwaway object.
            if (!allClasses.TryGetValue(characterClass, out charClass))
            {
                allClasses[characterClass] = charClass = new CharacterClassLevelData(characterClass);
            }
            charClass.ClassLevel += 1;
        }

        public static void DecrementClassLevel(this IHasCharacterClasses classData, CharacterClassGameData characterClass)
        {
            if (characterClass == null)
                throw new ArgumentNullException("characterClass");

            var allClasses = classData.GetAllClassLevelData();
            CharacterClassLevelData charClass = null;
            if (!allClasses.TryGetValue(characterClass, out charClass))
            {
                allClasses[characterClass] = charClass = new CharacterClassLevelData(characterClass);
            }
            charClass.ClassLevel -= 1;
            // Once the level drops to zero or below, the subclass is reset to the None subclass,
            // so a class that has been levelled away does not keep its old subclass choice.
            if (charClass.ClassLevel <= 0)
            {
                charClass.CharacterSubClass = GlobalReferencesGameData.Instance.NoneSubclass;
            }
        }

        public static void ClearCharacterClassProgress(this IHasCharacterClasses classData)
        {
            var allClasses = classData.GetAllClassLevelData();
            foreach (var pair in allClasses)
            {
                // Each entry is cleared in place; the keys stay in the map.
                pair.Value.Clear();
            }
        }

        public static CharacterSubClassGameData GetSubClass(this IHasCharacterClasses classData, CharacterClassGameData characterClass)
        {
            if (classData.TryGetLevelData(characterClass, out CharacterClassLevelData value))
            {
                return value.CharacterSubClass;
            }

            // A class with no entry gives the Empty subclass.
            return CharacterSubClassGameData.Empty;
        }

        /// <summary>
        /// This is count the max level from all character classes.
        /// Use this only to display the level on the UI.
        /// </summary>
        public static int GetCharacterLevel(this IHasCharacterClasses classData)
        {
            var allClasses = classData.GetAllClassLevelData();

            // Find the max class level
            int level = 0;
            foreach (var pair in allClasses)
            {
                var classLevel = pair.Value.GetClassLevel();
                level = Mathf.Max(level, classLevel);
            }
            return level;
        }

        public static void GetPrimarySecondaryClasses(this IHasCharacterClasses classData, out CharacterClassGameData primary, out CharacterClassGameData secondary)
        {
            primary = CharacterClassGameData.Empty;
            secondary = CharacterClassGameData.Empty;

            // Both start at -1 so that even an entry at level 0 beats them. For example, in
            // iteration order: A at 3 becomes primary; B at 5 pushes A to secondary and becomes
            // primary; C at 4 is not above 5 but is above 3, so it replaces A as secondary. With
            // equal levels the earlier entry stays primary, because the later one is only greater
            // than the secondary.
            int primaryLevel = -1;
            int secondaryLevel = -1;

            var classesData = classData.GetAllClassLevelData();
            foreach (var pair in classesData)
            {
                // Skip if empty
                if (!DataObject.IsNullOrEmpty(pair.Key) && pair.Value.HasClass())
                {
                    // Find the highest level class
                    if (pair.Value.GetClassLevel() > primaryLevel)
                    {
                        secondary = primary;
                        secondaryLevel = primaryLevel;
                        primary = pair.Key;
                        primaryLevel = pair.Value.GetClassLevel();
                    }
                    // Find the secondary highest level class
                    else if (pair.Value.GetClassLevel() > secondaryLevel)
                    {
                        secondary = pair.Key;
                        secondaryLevel = pair.Value.GetClassLevel();
                    }
                }
            }
        }

        public static int GetClassTitleStringID(this IHasCharacterClasses classData)
        {
            CharacterClassGameData primary = CharacterClassGameData.Empty;
            CharacterClassGameData secondary = CharacterClassGameData.Empty;

            classData.GetPrimarySecondaryClasses(out primary, out secondary);

            // No class at all gives -1, one class gives that class's display name ID, and two
            // classes ask for the hybrid title of the ordered primary and secondary pair.
            if (DataObject.IsNullOrEmpty(primary))
            {
                return -1;
            }

            if (DataObject.IsNullOrEmpty(secondary))
            {
                return primary.DisplayName;
            }

            var titleID = CharacterProgressionGameData.Instance.GetHybridClassTitleID(primary, secondary);
            return titleID;
        }

        public static CharacterClassGameData GetSingleClass(this IHasCharacterClasses classData)
        {
            CharacterClassGameData singleClass = CharacterClassGameData.Empty;

            var classesData = classData.GetAllClassLevelData();
            foreach (var pair in classesData)
            {
                if (!DataObject.IsNullOrEmpty(pair.Key) && pair.Value.HasClass())
                {
                    // Finding a second class ends the search, so the result is Empty both for no
                    // class and for two or more.
                    if (!DataObject.IsNullOrEmpty(singleClass))
                    {
                        // More than one class found so return empty
                        return CharacterClassGameData.Empty;
                    }
                    else
                    {
                        singleClass = pair.Key;
                    }
                }
            }
            return singleClass;
        }

        /// <summary>
        /// Warning, this is only based on the number of classes the character has.
        /// If the character only has one class but its class level is 3, this will return false.
        /// </summary>
        public static bool IsMulticlassed(this IHasCharacterClasses classData)
        {
            return classData.GetClassCount() > 1;
        }

        public static int GetClassLevel(this IHasCharacterClasses classData, CharacterClassGameData characterClass)
        {
            if (classData.TryGetLevelData(characterClass, out CharacterClassLevelData value))
            {
                return value.ClassLevel;
            }
            // A class with no entry counts as level 0.
            return 0;
        }

        /// <summary>
        /// Counts the number of classes the character has.
        /// </summary>
        public static int GetClassCount(this IHasCharacterClasses classData)
        {
            if (classData == null)
                throw new ArgumentNullException("classData");
            
            var allClasses = classData.GetAllClassLevelData();
            if (allClasses == null)
                return 0;

            int count = 0;
            foreach (var pair in allClasses)
            {
                // Skip if empty
                if (!DataObject.IsNullOrEmpty(pair.Key) && pair.Value.HasClass())
                {
                    count++;
                }
            }

            // More than two classes is only logged, and the full count is still returned.
            if (count > 2)
            {
                Debug.LogError("A character has more than two classes. This is not supported.");
            }

            return count;
        }

        public static bool HasClass(this IHasCharacterClasses classData, CharacterClassGameData charClass)
        {
            // False for a null character, for a class with no entry, or for an entry that does not
            // report a class.
            return classData != null && classData.TryGetLevelData(charClass, out CharacterClassLevelData value) && value.HasClass();
        }

        public static bool HasClass(this IHasCharacterClasses classData, Predicate<CharacterClassGameData> classPredicate)
        {
            var allClasses = classData.GetAllClassLevelData();
            foreach (var pair in allClasses)
            {
                // Skip if empty
                if (!DataObject.IsNullOrEmpty(pair.Key) && pair.Value.HasClass())
                {
                    // The predicate only sees non-empty classes the character has, and the search
                    // stops at the first match.
                    if (classPredicate(pair.Key))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Warning, this only takes into account the class level progression, not the character level.
        /// For example, if the character has a character level of 5 but is single classed at level 2, it will return a power level of 2.
        /// </summary>
        public static int GetClassPowerLevel(this IHasCharacterClasses classData, CharacterClassGameData characterClass)
        {
            // The progression data is given whether the character is multiclassed and this class's
            // own level; a class without an entry passes 0.
            return CharacterProgressionGameData.Instance.GetClassPowerLevel(classData.IsMulticlassed(), classData.GetClassLevel(characterClass));
        }

        public static bool DoesPowerLevelIncreasesAtCurrentLevel(this IHasCharacterClasses classData)
        {
            // Uses the highest class level as the character level, together with the multiclass
            // flag.
            return CharacterProgressionGameData.Instance.PowerLevelIncreasesAtLevel(classData.IsMulticlassed(), classData.GetCharacterLevel());
        }
    }
}
