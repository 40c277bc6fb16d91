/*
 * Reads character progression rules from a global game data object and its progression component:
 * power level, weapon proficiency points and super charge counts per character level, plus valid
 * creation choices and hybrid class titles. AssignComponentLinks has to run before the accessors
 * are read, since they all go through the linked component. Lookups take one-based character
 * levels and map them to zero-based list indices. The per-level proficiency method applies
 * subclass bonuses and caps, and the total method sums its results level by level.
 */
using System;
using System.Collections.Generic;

using Onyx;
using UnityEngine;

namespace Game.GameData
{
	public class CharacterProgressionGameData : GameDataObject
	{
		public const string DataTypeID = "4048a2b8-88d2-44ce-be76-09f36caaac0a";
        public const string BundleName = "global";

		// singleton to signify empty
		private static CharacterProgressionGameData s_empty;
		public static CharacterProgressionGameData Empty
		{
			get
			{ 
				if (s_empty == null)
				{ 
					s_empty = new CharacterProgressionGameData(); 
					s_empty.InitEmptyGameDataObject();
				} 
				return s_empty; 
			}
		}

		/// <summary>
		/// Cached after the first successful lookup; while the lookup returns null, every access of
		/// Instance tries again.
		/// </summary>
		private static CharacterProgressionGameData s_instance;
		public static CharacterProgressionGameData Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = ResourceManager.GetFirstGameDataObject<CharacterProgressionGameData>();
				}
				return s_instance;
			}
		}

		// data management interface impl
		public CharacterProgressionDataComponent CharacterProgressionDataComponent { get; private set; }

		// accessor
		public int MaxClasses { get { return CharacterProgressionDataComponent.MaxClasses; } }

		// accessor
		public List<int> SuperChargeCountByCharacterLevel { get { return CharacterProgressionDataComponent.SuperChargeCountByCharacterLevel; } }

		// accessor
		public List<int> WeaponProficiencyPointsByCharacterLevel { get { return CharacterProgressionDataComponent.WeaponProficiencyPointsByCharacterLevel; } }

		// accessor
		public List<int> BaseMaxPowerPoolByPowerLevel { get { return CharacterProgressionDataComponent.BaseMaxPowerPoolByPowerLevel; } }

		// accessor
		public List<RaceGameData> CharacterCreationValidRaces { get { return CharacterProgressionDataComponent.CharacterCreationValidRaces; } }
			
		// accessor
		public List<CultureGameData> CharacterCreationValidCultures { get { return CharacterProgressionDataComponent.CharacterCreationValidCultures; } }
			
		// accessor
		public List<GenderGameData> CharacterCreationValidGenders { get { return CharacterProgressionDataComponent.CharacterCreationValidGenders; } }

		// accessor
		public List<int> SingleClassPowerLevelByCharacterLevel { get { return CharacterProgressionDataComponent.SingleClassPowerLevelByCharacterLevel; } }
			
		// accessor
		public List<int> MultiClassPowerLevelByCharacterLevel { get { return CharacterProgressionDataComponent.MultiClassPowerLevelByCharacterLevel; } }

		// required implementation for inheriting from IGameDataComponentContainer		
		public override void AssignComponentLinks()
		{
			base.AssignComponentLinks();

			CharacterProgressionDataComponent = GetComponent(typeof(CharacterProgressionDataComponent)) as CharacterProgressionDataComponent;
			// A missing component is replaced with the component type's Empty instance, so the
			// accessors and methods below read from an object rather than null.
			if (CharacterProgressionDataComponent == null) { CharacterProgressionDataComponent = Game.GameData.CharacterProgressionDataComponent.Empty; }
		}

		public int GetClassPowerLevel(bool isMulticlassed, int characterLevel)
		{
			// Character level 1 maps to list index 0; levels of 0 or below return power level 0.
			int index = characterLevel - 1;
			if (index < 0)
			{
				return 0;
			}

			if (isMulticlassed)
			{
				if (index >= MultiClassPowerLevelByCharacterLevel.Count)
				{
					UIDebug.LogOnScreenWarning("Multi Class Power Level By Character Level list only has " + MultiClassPowerLevelByCharacterLevel.Count + " entries. Trying to lookup character with class level: " + characterLevel, UIDebug.Department.Design, 10);
					// Levels past the end of the table log an on-screen warning and reuse the last
					// entry, so for example level 25 on a 20-entry table gets the level 20 value.
					return MultiClassPowerLevelByCharacterLevel[MultiClassPowerLevelByCharacterLevel.Count-1];
				}
				return MultiClassPowerLevelByCharacterLevel[index];
			}
			else
			{
				if (index >= SingleClassPowerLevelByCharacterLevel.Count)
				{
					UIDebug.LogOnScreenWarning("Single Class Power Level By Character Level list only has " + SingleClassPowerLevelByCharacterLevel.Count + " entries. Trying to lookup character with class level: " + characterLevel, UIDebug.Department.Design, 10);
					return SingleClassPowerLevelByCharacterLevel[SingleClassPowerLevelByCharacterLevel.Count-1];
				}
				return SingleClassPowerLevelByCharacterLevel[index];
			}
		}

		public bool PowerLevelIncreasesAtLevel(bool isMulticlassed, int characterLevel)
		{
			// Compares with the previous level; for level 1 the previous lookup is level 0, which
			// returns 0, so level 1 counts as an increase whenever its power level is above 0.
			return GetClassPowerLevel(isMulticlassed, characterLevel) > GetClassPowerLevel(isMulticlassed, characterLevel - 1);
		}

		//return value is one based (i.e. power level 1 will return character level 1)
		public int PowerLevelIncreasesAtWhatCharacterLevel(int powerLevel, bool isMulticlassed)
		{
			// Returns the first character level whose table entry equals powerLevel exactly, e.g.
			// table [1,1,2] and power level 2 gives level 3; a value found at no level returns 0.
			if (isMulticlassed)
			{
				for (int index = 0; index < MultiClassPowerLevelByCharacterLevel.Count; ++index)
				{
					if (MultiClassPowerLevelByCharacterLevel[index] == powerLevel)
					{
						return index + 1;
					}
				}
			}
			else
			{
				for (int index = 0; index < SingleClassPowerLevelByCharacterLevel.Count; ++index)
				{
					if (SingleClassPowerLevelByCharacterLevel[index] == powerLevel)
					{
						return index + 1;
					}
				}
			}

			return 0;
		}

		public int GetWeaponProficiencyPoints(IHasCharacterClasses character)
		{
			return GetWeaponProficiencyPoints(character, character.GetCharacterLevel());
		}

		public int GetWeaponProficiencyPoints(IHasCharacterClasses character, int characterLevel)
		{
			//subclass granted proficiency points only apply to the character level where it was acquired
			int weaponPointsIndex = Mathf.Max(0, characterLevel - 1);
			// Levels of 0 or below clamp to index 0 and are treated as level 1; levels past the
			// table give no points.
			if (weaponPointsIndex >= WeaponProficiencyPointsByCharacterLevel.Count)
			{
				return 0; //we've reached the end
			}

			int maxPointsCap = int.MaxValue;
			int subClassBonusProficiencies = 0;
			// Bonus first-level points are summed across every class that has a subclass, while
			// the cap is the smallest non-negative MaximumProficiencies among them.
			foreach (KeyValuePair<CharacterClassGameData, CharacterClassLevelData> kvp in character.GetAllClassLevelData())
			{
				CharacterClassLevelData classLevelData = kvp.Value;
				if (classLevelData.HasClass() && !DataObject.IsNullOrEmpty(classLevelData.CharacterSubClass))
				{
					CharacterSubClassGameData characterSubClass = classLevelData.CharacterSubClass;
					subClassBonusProficiencies += characterSubClass.BonusFirstLevelProficiencies;

					//-1 indicates uncapped
					if (characterSubClass.MaximumProficiencies >= 0)
					{
						maxPointsCap = Mathf.Min(maxPointsCap, characterSubClass.MaximumProficiencies);
					}
				}
			}

			int weaponPointsForLevel = WeaponProficiencyPointsByCharacterLevel[weaponPointsIndex];
			//bonus proficiencies only go on first level
			if (weaponPointsIndex == 0)
			{
				weaponPointsForLevel += subClassBonusProficiencies;
			}

			// Recomputes the running total for all earlier levels, bonus included, so this level's
			// award is whatever still fits under the cap.
			int totalForPreviousLevels = 0;
			for (int prevLevelIndex = 0; prevLevelIndex < weaponPointsIndex && prevLevelIndex < WeaponProficiencyPointsByCharacterLevel.Count; ++prevLevelIndex)
			{
				//bonus proficiencies only go on first level
				if (prevLevelIndex == 0)
				{
					totalForPreviousLevels += subClassBonusProficiencies;
				}

				totalForPreviousLevels += WeaponProficiencyPointsByCharacterLevel[prevLevelIndex];
			}

			// Trace with table [2,1,1], bonus 1, cap 3: level 1 gives min(3,3)-0 = 3; level 2 has
			// previous total 3, so min(3,4)-3 = 0; level 3 has previous total 4, so min(3,5)-4 =
			// -1, clamped to 0.
			weaponPointsForLevel = Mathf.Max(0, Mathf.Min(maxPointsCap, (totalForPreviousLevels + weaponPointsForLevel)) - totalForPreviousLevels);

			return weaponPointsForLevel;
		}

		public int GetTotalWeaponProficiencyPoints(IHasCharacterClasses character, int characterLevel)
		{
			int pointTotal = 0;
			// Sums per-level awards from level 1 up to characterLevel, so the subclass bonus and
			// cap apply; a level of 0 or below returns 0.
			for (int levelIndex = 1; levelIndex <= characterLevel; ++levelIndex)
			{
				//need to call above GetWeaponProficiencyPoints since we handle sub class bonuses in there.
				pointTotal += GetWeaponProficiencyPoints(character, levelIndex);
			}
			return pointTotal;
		}

		// Removed powerpoints
		[Obsolete("Power Points are not used.")]
		public int GetPowerLevelFromPointCount(int pointCount)
		{
			throw new System.InvalidOperationException();
		}
		// Removed powerpoints
		[Obsolete("Power Points are not used.")]
		public int GetMinPowerPointsNeededForLevel(int classLevel)
		{
			throw new System.InvalidOperationException();
		}

		public int GetNumSuperChargesAllowed(int characterLevel)
		{
			int numSuperChargesAllowed = 0;
			// Adds the per-level entries for the first characterLevel levels, e.g. [1,0,1] at
			// level 2 gives 1; levels beyond the table add nothing.
			for(int i = 0; i < SuperChargeCountByCharacterLevel.Count && i < characterLevel; ++i)
			{
				numSuperChargesAllowed += SuperChargeCountByCharacterLevel[i];
			}
			return numSuperChargesAllowed;
		}

        public string GetHybridClassTitle(CharacterClassGameData class1, CharacterClassGameData class2)
        {
            return GuiStringTable.GetText(GetHybridClassTitleID(class1, class2));
        }

        public int GetHybridClassTitleID(CharacterClassGameData class1, CharacterClassGameData class2)
        {
            // Class1's title list is checked first, so if both classes name each other, class1's
            // entry wins; the result is a string ID, not text.
            foreach (var hct in class1.HybridClassTitles)
            {
                if (hct.OtherClass == class2)
                    return hct.Title;
            }

            foreach (var hct in class2.HybridClassTitles)
            {
                if (hct.OtherClass == class1)
                    return hct.Title;
            }

            // this data wasn't set up.  Listen for error about this.
            return -1;
        }
    }
}
