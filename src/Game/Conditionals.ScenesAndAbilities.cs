/*
 * Exposes game-state tests to the scripting system as static boolean predicates. Each is tagged
 * with ConditionalScriptAttribute for its display name and category path, and with ScriptParam
 * attributes describing the arguments an editor supplies. The predicates are independent and keep
 * no state of their own. Each resolves its Guid arguments through InstanceID, Scripts or
 * ResourceManager, then reads a singleton or data object such as GameState, SceneLoadManager,
 * TacticalModeManager or an ability's attack data, and returns one answer. Numeric checks go
 * through CompareInt and CompareFloat, with the value being tested first, the comparison value
 * second and the operator last. When a lookup fails, most guarded checks return false, but
 * IsInActiveZone throws instead.
 */
using UnityEngine;
using System;
using System.Linq;
using Onyx;
using Game.UI;
using Game.GameData;

namespace Game
{
	public static partial class Conditionals
	{
		/// <summary>
		/// Returns a constant false and reads no state, so every script that tests it gets the same
		/// answer.
		/// </summary>
		[ConditionalScriptAttribute("Should Not Play", "Conditionals\\Conversation")]
		public static bool ShouldNotPlay()
		{
			return false;
		}

		/// <summary>
		/// The single-difficulty checks below share one shape: a null GameState.Instance
		/// short-circuits to false before GetDifficulty is called, and otherwise the current
		/// difficulty is matched against one enum value.
		/// </summary>
		[ConditionalScriptAttribute("Is Easy", "Conditionals\\Difficulty")]
		public static bool IsEasy()
		{
			// With no game state, every difficulty predicate in this group reports false,
			// including the two combined checks further down.
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.Easy;
		}

		[ConditionalScriptAttribute("Is Normal", "Conditionals\\Difficulty")]
		public static bool IsNormal()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.Normal;
		}

		[ConditionalScriptAttribute("Is Hard", "Conditionals\\Difficulty")]
		public static bool IsHard()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.Hard;
		}

		[ConditionalScriptAttribute("Is Story Time", "Conditionals\\Difficulty")]
		public static bool IsStoryTime()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.StoryTime;
		}

		[ConditionalScriptAttribute("Is Path of the Damned", "Conditionals\\Difficulty")]
		public static bool IsPathOfTheDamned()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.PathOfTheDamned;
		}

		/// <summary>
		/// True for either of two difficulties; when the first comparison succeeds, || skips the
		/// second GetDifficulty call.
		/// </summary>
		[ConditionalScriptAttribute("Is Hard or Path", "Conditionals\\Difficulty")]
		public static bool IsHardOrPath()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.Hard ||
					GetDifficulty() == GameData.GameDifficulty.PathOfTheDamned;
		}

		/// <summary>
		/// Follows the same pattern as IsHardOrPath, pairing Easy with StoryTime, and is false when
		/// GameState.Instance is null.
		/// </summary>
		[ConditionalScriptAttribute("Is Easy or Story", "Conditionals\\Difficulty")]
		public static bool IsEasyOrStory()
		{
			if (GameState.Instance == null)
			{
				return false;
			}

			return GetDifficulty() == GameData.GameDifficulty.Easy ||
					GetDifficulty() == GameData.GameDifficulty.StoryTime;
		}

		/// <summary>
		/// Looks up a scene object by Guid and asks its Cutscene component which shot is currently
		/// active.
		/// </summary>
		[ConditionalScriptAttribute("Is Shot Number", "Conditionals\\Cutscenes"),
		ScriptParam0Attribute("Object", "The object to check", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Index", "The shot index to check", 0)]
		public static bool IsShotNumber(Guid objectGuid, int index)
		{
			GameObject obj = InstanceID.GetObjectByID(objectGuid);
			// A missing object and an object without a Cutscene component both fall through to
			// false, so no index matches an absent cutscene.
			if (obj != null)
			{
				Cutscene cutscene = obj.GetComponent<Cutscene>();
				if (cutscene != null)
				{
					// Exact equality: with ActiveShotIndex 2, index 2 gives true and index 3 gives
					// false.
					return cutscene.ActiveShotIndex == index;
				}
			}

			return false;
		}

		/// <summary>
		/// Reads the static Cutscene.CutsceneActive flag, so the answer is not tied to any
		/// particular cutscene object.
		/// </summary>
		[ConditionalScriptAttribute("Is Cutscene Active", "Conditionals\\Cutscenes")]
		public static bool IsCutsceneActive()
		{
			return Cutscene.CutsceneActive;
		}

		/// <summary>
		/// Per the parameter text, the current map's ExpectedPlayerLevel is the left-hand side and
		/// the scripted level the right-hand side.
		/// </summary>
		[ConditionalScriptAttribute("Is Scene Level", "Conditionals\\General"),
		ScriptParam0Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam1Attribute("Level", "The value to compare against. Will be compared as 'Expected Player Level' from Map compared to 'Level'", 0)]
		public static bool IsSceneLevel(GameData.Operator comparisonOperator, int value)
		{
			int expectedPlayerLevel = GameState.Instance.CurrentMap.ExpectedPlayerLevel;
			// A value of -1 is treated as no expected level, and the method returns false for
			// every operator. For example, a map level of 8 with GreaterThanOrEqualTo and 6
			// reaches CompareInt, while a map level of -1 with the same arguments returns false
			// before any comparison.
			if (expectedPlayerLevel == -1)
			{
				return false;
			}

			return CompareInt(expectedPlayerLevel, value, comparisonOperator);
		}

		[ConditionalScriptAttribute("Is In Scene", "Conditionals\\General"),
		ScriptParam0Attribute("Object", "The object to check", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Scene", "The scene to check", "", "c9be807c-96ed-40f6-bb0d-30ede3b0d75c", Scripts.BrowserType.GameData)]
		public static bool IsInScene(Guid objectGuid, Guid mapGuid)
		{
			// A Guid that does not resolve to usable map data gives false here rather than an
			// exception, unlike IsInActiveZone.
			GameData.MapGameData mapData = ResourceManager.GetGameDataObject<GameData.MapGameData>(mapGuid);
			if (DataObject.IsNullOrEmpty(mapData))
			{
				return false;
			}

			GameObject obj = InstanceID.GetObjectByID(objectGuid);
			// The object's scene is read from RootObjectContainer, using whatever the Guid lookup
			// returned.
			GameData.MapType currentScene = RootObjectContainer.GetCurrentScene(obj);
			// A zero MapType counts as no scene, so the test fails even when mapData.MapType is
			// also zero; only a matching nonzero scene type gives true.
			return currentScene != 0 && currentScene == mapData.MapType;
		}

		[ConditionalScriptAttribute("Is In Active Scene", "Conditionals\\General"),
		ScriptParam0Attribute("Object", "The object to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsInActiveScene(Guid objectGuid)
		{
			// Uses the same zero rule as IsInScene, but the scene to match is the one
			// SceneLoadManager reports as active.
			GameData.MapType activeScene = SceneLoadManager.Instance.GetActiveSceneType();
			GameObject obj = InstanceID.GetObjectByID(objectGuid);
			GameData.MapType currentScene = RootObjectContainer.GetCurrentScene(obj);
			// The zero check is on the object's scene, so an object with no scene never matches,
			// whatever the active scene type is.
			return currentScene != 0 && activeScene == currentScene;
		}

		[ConditionalScriptAttribute("Is In Same Scene", "Conditionals\\General"),
		ScriptParam0Attribute("Object A", "The first object to check", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Object B", "The second object to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsInSameScene(Guid objectGuidA, Guid objectGuidB)
		{
			// Each object's scene is resolved independently before the two are compared.
			GameObject objA = InstanceID.GetObjectByID(objectGuidA);
			GameObject objB = InstanceID.GetObjectByID(objectGuidB);
			GameData.MapType mapTypeA = RootObjectContainer.GetCurrentScene(objA);
			GameData.MapType mapTypeB = RootObjectContainer.GetCurrentScene(objB);
			// Checking only mapTypeA for zero is enough: if A is zero the result is false, and if
			// A is nonzero, equality forces B to be that same nonzero value. Both zero gives
			// false; both in the same scene gives true.
			return mapTypeA != 0 && mapTypeA == mapTypeB;
		}

		[ConditionalScriptAttribute("Main Menu Scene New Game Started", "Conditionals\\General")]
		public static bool MainMenuSceneNewGameStarted()
		{
			// Delegates entirely to FrontEndTitleIntroductionManager.HasStarted.
			return FrontEndTitleIntroductionManager.HasStarted();
		}

		[ConditionalScriptAttribute("Is In Active Zone", "Conditionals\\General"),
		ScriptParam0Attribute("Zone", "The zone to check", "", "c9be807c-96ed-40f6-bb0d-30ede3b0d75c", Scripts.BrowserType.GameData)]
		public static bool IsInActiveZone(Guid mapGuid)
		{
			// Without a SceneLoadManager, the predicate answers false before the map Guid is
			// resolved.
			if (SceneLoadManager.Instance != null)
			{
				GameData.MapGameData mapData = ResourceManager.GetGameDataObject<GameData.MapGameData>(mapGuid);
				if (DataObject.IsNullOrEmpty(mapData))
				{
					// Unlike IsInScene, a map Guid that resolves to nothing raises
					// GameDataNotFoundException here instead of returning false, so the caller
					// sees an error.
					throw new GameDataNotFoundException(mapGuid, typeof(GameData.MapGameData));
				}
				// Compares against the active zone type, not the active scene type used by
				// IsInActiveScene; a map whose MapType is zero never matches.
				return mapData.MapType != 0 && mapData.MapType == SceneLoadManager.Instance.GetActiveZoneType();
			}
			return false;
		}

		[ConditionalScriptAttribute("Was Previous Scene", "Conditionals\\General"),
		ScriptParam0Attribute("Scene", "The scene to check for.", "", "c9be807c-96ed-40f6-bb0d-30ede3b0d75c", Scripts.BrowserType.GameData)]
		public static bool IsPreviousScene(Guid mapGuid)
		{
			// The looked-up map data is compared with GameState.Instance.PreviousScene using ==,
			// with no emptiness check on the lookup result before the comparison.
			GameData.MapGameData map = ResourceManager.GetGameDataObject<GameData.MapGameData>(mapGuid);
			return GameState.Instance.PreviousScene == map;
		}

		[ConditionalScriptAttribute("Is OnUsed Count", "Conditionals\\Misc"),
		ScriptParam0Attribute("Usable", "Usable to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Count", "Count to check against.", 0),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
		public static bool IsOnUsedCount(Guid gameObject, int count, GameData.Operator comparisonOperator)
		{
			// A Guid with no Usable component returns false for every operator.
			Usable usable = Scripts.GetComponentByGuid<Usable>(gameObject);
			if (usable != null)
			{
				// The method takes count before the operator, but CompareInt receives the live
				// OnUsedCount first, the count second and the operator last.
				return CompareInt(usable.OnUsedCount, count, comparisonOperator);
			}

			return false;
		}

		/// <summary>
		/// The four NPC counter checks here (pickpocketing, stealing, perceived total, perceived
		/// from stealth) share one pattern. Each resolves the NPCInteraction on the Guid and
		/// returns false when it is absent; otherwise it compares the named counter, passed first,
		/// against the scripted count.
		/// </summary>
		[ConditionalScriptAttribute("Is Caught Party Pickpocketing Count", "Conditionals\\Misc"),
		ScriptParam0Attribute("NPC", "NPC to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Count", "Count to check against.", 0),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
		public static bool IsCaughtPartyPickpocketingCount(Guid gameObject, int count, GameData.Operator comparisonOperator)
		{
			NPCInteraction npcComp = Scripts.GetComponentByGuid<NPCInteraction>(gameObject);
			if (npcComp != null)
			{
				return CompareInt(npcComp.CaughtPartyPickpocketingCount, count, comparisonOperator);
			}

			return false;
		}

		[ConditionalScriptAttribute("Is Caught Party Stealing Count", "Conditionals\\Misc"),
		ScriptParam0Attribute("NPC", "NPC to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Count", "Count to check against.", 0),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
		public static bool IsCaughtPartyStealingCount(Guid gameObject, int count, GameData.Operator comparisonOperator)
		{
			NPCInteraction npcComp = Scripts.GetComponentByGuid<NPCInteraction>(gameObject);
			if (npcComp != null)
			{
				return CompareInt(npcComp.CaughtPartyStealingCount, count, comparisonOperator);
			}

			return false;
		}

		[ConditionalScriptAttribute("Is Perceived Party Count", "Conditionals\\Misc"),
		ScriptParam0Attribute("NPC", "NPC to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Count", "Count to check against.", 0),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
		public static bool IsPerceivedPartyCount(Guid gameObject, int count, GameData.Operator comparisonOperator)
		{
			NPCInteraction npcComp = Scripts.GetComponentByGuid<NPCInteraction>(gameObject);
			if (npcComp != null)
			{
				// Reads the total perception counter, a separate property from the
				// PerceivedPartyFromStealthCount read by the next predicate.
				return CompareInt(npcComp.PerceivedPartyTotalCount, count, comparisonOperator);
			}

			return false;
		}

		[ConditionalScriptAttribute("Is Perceived Party From Stealth Count", "Conditionals\\Misc"),
		ScriptParam0Attribute("NPC", "NPC to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Count", "Count to check against.", 0),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo)]
		public static bool IsPerceivedPartyFromStealthCount(Guid gameObject, int count, GameData.Operator comparisonOperator)
		{
			NPCInteraction npcComp = Scripts.GetComponentByGuid<NPCInteraction>(gameObject);
			if (npcComp != null)
			{
				return CompareInt(npcComp.PerceivedPartyFromStealthCount, count, comparisonOperator);
			}

			return false;
		}

		/// <summary>
		/// Reads the stat from GlobalAchievementTracker rather than from GameState. With the
		/// default GreaterThanOrEqualTo and 1, a stat of 0 fails and a stat of 2 passes.
		/// </summary>
		[ConditionalScriptAttribute("Compare Global Achievement Stat", "Conditionals\\NewGameBonus"),
		ScriptParam0Attribute("Achievement Stat", "Achievement Stat.", GameData.TrackedAchievementStat.BerkanasFollyComplete),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo),
		ScriptParam2Attribute("Value", "Compare the global tracked achievement stat value.", 1)]
		public static bool CompareGlobalAchievementStat(GameData.TrackedAchievementStat achievementStat, GameData.Operator comparisonOperator, int compareValue)
		{
			int globalAchievementStat = GlobalAchievementTracker.GetTrackedAchievementStat(achievementStat);
			return CompareInt(globalAchievementStat, compareValue, comparisonOperator);
		}

		[ConditionalScriptAttribute("Is Legacy History Value", "Conditionals\\LegacyHistory"),
		ScriptParam0Attribute("History Global", "Tag of the legacy history variable to query.", "", Scripts.BrowserType.GlobalVariable),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("Value", "Compare the history variable against this value.", 0),
		ScriptSyncInfoAttribute(Scripts.ScriptSyncType.GlobalVariables, 0, 2)]
		public static bool IsLegacyHistoryValue(string name, GameData.Operator comparisonOperator, int value)
		{
			bool result = CompareInt(LegacyGameHistoryManager.GetVariable(name), value, comparisonOperator);
			return result;
		}

		/// <summary>
		/// Both operands are legacy history variables read by name, and the first is the left-hand
		/// side. With variable one at 3, GreaterThan, and variable two at 2, the comparison holds.
		/// </summary>
		[ConditionalScriptAttribute("Compare Legacy History Values", "Conditionals\\LegacyHistory"),
		ScriptParam0Attribute("Histoty Global 1", "Tag of the first history global variable to query.", "", Scripts.BrowserType.GlobalVariable),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("History Global 2", "Tag of the second history global variable to query.", "", Scripts.BrowserType.GlobalVariable)]
		public static bool CompareLegacyHistoryValues(string historyGlobal1, GameData.Operator comparisonOperator, string historyGlobal2)
		{
			// Compare
			return CompareInt(LegacyGameHistoryManager.GetVariable(historyGlobal1), LegacyGameHistoryManager.GetVariable(historyGlobal2), comparisonOperator);
		}

		[ConditionalScriptAttribute("Did Import Legacy Save", "Conditionals\\LegacyHistory")]
		public static bool DidImportLegacySave()
		{
			// The Instance is tested first in a boolean context, so ImportedLegacyHistory is
			// called only when that test passes; otherwise the answer is false.
			return UISingletonHudWindow<UILegacyHistoryManager>.Instance && UISingletonHudWindow<UILegacyHistoryManager>.Instance.ImportedLegacyHistory();
		}

		[ConditionalScriptAttribute("Has Tutorial Been Shown", "Conditionals\\UI"),
		ScriptParam0Attribute("Tutorial", "The tutorial to check.", "", "74c21e35-cb1c-47da-8f3f-4baf0062d745", Scripts.BrowserType.GameData)]
		public static bool HasTutorialBeenShown(Guid tutorialGuid)
		{
			// The tutorial data is resolved before the manager is checked; when
			// TutorialManager.Instance is null, && returns false without calling
			// HasTutorialBeenSeen.
			TutorialGameData tutorial = Scripts.GetGameDataByGuid<TutorialGameData>(tutorialGuid);
			return TutorialManager.Instance != null && TutorialManager.Instance.HasTutorialBeenSeen(tutorial);
		}

		[ConditionalScriptAttribute("(Level Up) Is Ability Selected", "Conditionals\\Level Up"),
		ScriptParam0Attribute("Ability", "The ability to check for.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
		public static bool LevelUPIsAbilitySelected(Guid abilityGuid)
		{
			var abilityGameData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// An unresolved or empty ability returns false before the ability selection window is
			// consulted, so only real ability data reaches IsAbilitySelected.
			return !DataObject.IsNullOrEmpty(abilityGameData) && UISingletonHudWindow<UIAbilitySelectionManager>.Instance.IsAbilitySelected(abilityGameData);
		}

		[ConditionalScriptAttribute("Is Equipment Wear Enabled", "Conditionals\\General")]
		public static bool IsEquipmentWearEnabled()
		{
			// Passes the equipment-wear predicate to GodChallengeGameData.AnyEnabledChallenge, so
			// the answer comes from the enabled challenges as filtered by that predicate.
			return GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.EnableEquipmentWearPredicate);
		}

		[ConditionalScriptAttribute("Is Tactical Mode Enabled", "Conditionals\\Tactical")]
		public static bool IsTacticalModeEnabled()
		{
			// Reads a static flag on TacticalModeManager; no object or Guid is involved.
			return TacticalModeManager.IsTacticalModeEnabled;
		}

		[ConditionalScriptAttribute("Is In Tactical Combat", "Conditionals\\Tactical"),
		ScriptParam0Attribute("Character", "The character to check for.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsInTacticalCombat(Guid guid)
		{
			// TacticalModeManager judges the character's AIController, looked up by Guid; the Guid
			// itself is not passed on.
			return TacticalModeManager.IsInTacticalCombat(Scripts.GetComponentByGuid<AIController>(guid));
		}

		[ConditionalScriptAttribute("Is Tactical Mode Current Turn", "Conditionals\\Tactical"),
		ScriptParam0Attribute("Character", "The character to check for.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsTacticalModeCurrenTurn(Guid guid)
		{
			// Both sides are reduced to GameObjects before comparing: the controller whose turn it
			// is goes through ComponentUtils.GetGameObject, and the Guid through
			// Scripts.GetObjectByGuid.
			AIController whoseTurn = TacticalModeManager.Instance.WhoseTurn;
			GameObject gameObject = Scripts.GetObjectByGuid(guid);
			return ComponentUtils.GetGameObject(whoseTurn) == gameObject;
		}

		/// <summary>
		/// Returns the ability data registered under the InteractionSelected special game data ID.
		/// </summary>
		private static GenericAbilityGameData GetSelectedAbility()
		{
			return SpecialGameDataID.GetGameDataObject<GenericAbilityGameData>(SpecialGameDataID.SpecialGameDataType.InteractionSelected);
		}

		/// <summary>
		/// Each ability predicate resolves a GenericAbilityGameData from its Guid and reads one
		/// property of it or of its Attack data. AbilityConditionAttribute here carries the name of
		/// this method's second parameter.
		/// </summary>
		[ConditionalScriptAttribute("Ability Has Damage Type", "Conditionals\\Abilities"),
		AbilityConditionAttribute("damageType"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Damage Type", "The damage type to check for.", GameData.DamageType.None)]
		public static bool AbilityHasDamageType(Guid abilityGuid, GameData.DamageType damageType)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// The damage type test is delegated to the attack's HasDamageType.
			return abilityData.Attack.HasDamageType(damageType);
		}

		[ConditionalScriptAttribute("Ability Has Keyword", "Conditionals\\Abilities"),
		AbilityConditionAttribute("keywordGuid"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Keyword", "The keyword to check for.", "", "09e6580a-15ce-451c-9abc-210d2dcfddb4", Scripts.BrowserType.GameData)]
		public static bool AbilityHasKeyword(Guid abilityGuid, Guid keywordGuid)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			GameData.KeywordGameData keywordData = Scripts.GetGameDataByGuid<GameData.KeywordGameData>(keywordGuid);
			// Both the ability and the keyword are resolved by Guid, and the keyword data object
			// itself is passed to HasKeyword.
			return abilityData.HasKeyword(keywordData);
		}

		[ConditionalScriptAttribute("Ability Has Status Effect", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Status Effect", "The effect type to check for.", GameData.StatusEffectType.None)]
		public static bool AbilityHasStatusEffect(Guid abilityGuid, GameData.StatusEffectType effectType)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// Delegates to HasStatusEffectOfType on the ability data.
			return abilityData.HasStatusEffectOfType(effectType);
		}

		[ConditionalScriptAttribute("Ability Is Spell", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
		public static bool AbilityIsSpell(Guid abilityGuid)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// Returns the ability's IsSpell flag with no further test.
			return abilityData.IsSpell;
		}

		[ConditionalScriptAttribute("Ability Is Passive", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
		public static bool AbilityIsPassive(Guid abilityGuid)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			return abilityData.IsPassive;
		}

		[ConditionalScriptAttribute("Ability Spell Level Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("Count", "Level to compare against.", 0)]
		public static bool AbilitySpellLevelIs(Guid abilityGuid, GameData.Operator op, int target)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// Compares AbilityLevel, which this method's display text calls the spell level,
			// against the target.
			return CompareInt(abilityData.AbilityLevel, target, op);
		}

		[ConditionalScriptAttribute("Ability Class Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Class", "The class to check for.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		public static bool AbilityClassIs(Guid abilityGuid, Guid classGuid)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			GameData.CharacterClassGameData characterClass = Scripts.GetGameDataByGuid<GameData.CharacterClassGameData>(classGuid);
			// True when the ability's class is the class data the Guid resolves to, compared with
			// ==.
			return abilityData.AbilityClass == characterClass;
		}

		[ConditionalScriptAttribute("Ability Noise Level Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("Level", "Level to compare against.", "", "951f27c2-5d04-4b7e-bcd3-df61fcd8adb3", Scripts.BrowserType.GameData)]
		public static bool AbilityNoiseLevelIs(Guid abilityGuid, GameData.Operator op, Guid levelGuid)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			GameData.NoiseLevelGameData noiseLevelData = Scripts.GetGameDataByGuid<GameData.NoiseLevelGameData>(levelGuid);
			// Noise levels are compared by radius, not by identity, so two distinct noise level
			// entries with equal radii satisfy EqualTo. For example, an ability radius of 4
			// against a level radius of 8 with LessThan holds.
			return CompareFloat(abilityData.NoiseLevel.Radius, noiseLevelData.Radius, op);
		}

		[ConditionalScriptAttribute("Ability Attack Distance Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("Range", "Distance to compare against.", 10.0f)]
		public static bool AbilityAttackDistanceIs(Guid abilityGuid, GameData.Operator op, float target)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// GetTotalAttackDistance gets null for each of its three context arguments, so no
			// caster, target or other context is supplied to the calculation.
			return CompareFloat(abilityData.Attack.GetTotalAttackDistance(null, null, null), target, op);
		}

		[ConditionalScriptAttribute("Ability Attack Speed Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.LessThan),
		ScriptParam2Attribute("Duration", "Duration to compare against.", 1.0f)]
		public static bool AbilityAttackSpeedIs(Guid abilityGuid, GameData.Operator op, float target)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);

			// Starts at 0 so that a missing ability or attack still gives a comparable value; with
			// the default LessThan and 1.0, a missing attack compares 0 against 1 and passes.
			float abilityAttackDruation = 0.0f;
			if (!DataObject.IsNullOrEmpty(abilityData) && !DataObject.IsNullOrEmpty(abilityData.Attack))
			{
				// The base animation hit duration, taken with null context arguments, is the value
				// compared as the attack speed.
				abilityAttackDruation = abilityData.Attack.GetBaseAnimationHitDuration(null, null, null);
			}

			return CompareFloat(abilityAttackDruation, target, op);
		}

		[ConditionalScriptAttribute("Ability Push Distance Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam2Attribute("Distance", "Distance to compare against.", 0.0f)]
		public static bool AbilityPushDistanceIs(Guid abilityGuid, GameData.Operator op, float target)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// Compares the attack's PushDistance as a float against the target distance.
			return CompareFloat(abilityData.Attack.PushDistance, target, op);
		}

		[ConditionalScriptAttribute("Ability Primary Defense Type Is", "Conditionals\\Abilities"),
		AbilityConditionAttribute("defenseType"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Defense Type", "The type to check for.", DefenseType.Deflect)]
		public static bool AbilityPrimaryDefenseTypeIs(Guid abilityGuid, DefenseType defenseType)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// The primary defense is the attack's DefendedBy value, tested for equality only.
			return defenseType == abilityData.Attack.DefendedBy;
		}

		[ConditionalScriptAttribute("Ability Secondary Defense Type Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Defense Type", "The type to check for.", DefenseType.Deflect)]
		public static bool AbilityAfflictionDefenseTypeIs(Guid abilityGuid, DefenseType defenseType)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// The display name says Secondary; the value actually read is the attack's
			// AfflictionsDefendedBy.
			return defenseType == abilityData.Attack.AfflictionsDefendedBy;
		}

		[ConditionalScriptAttribute("Ability Interrupts On", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam1Attribute("Rating", "Interrupt rating to compare against.", GameData.HitType.None)]
		public static bool AbilityInterruptsOn(Guid abilityGuid, HitType target)
		{
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// HitType values compare by their underlying enum order, so this is true when the
			// attack's InterruptsOn equals the target rating or comes after it in that order.
			return target <= abilityData.Attack.InterruptsOn;
		}

		[ConditionalScriptAttribute("Ability Accuracy Is", "Conditionals\\Abilities"),
		ScriptParam0Attribute("Caster", "The object casting the ability.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1Attribute("Ability", "The ability to check.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData),
		ScriptParam2Attribute("Operator", "Comparison operator.", GameData.Operator.EqualTo),
		ScriptParam3Attribute("Accuracy", "Value to compare against.", 50)]
		public static bool AbilityAccuracyIs(Guid casterGuid, Guid abilityGuid, GameData.Operator op, int target)
		{
			// Accuracy depends on the caster, so this check resolves the caster's CharacterStats
			// as well as the ability.
			CharacterStats caster = Scripts.GetComponentByGuid<CharacterStats>(casterGuid);
			GameData.GenericAbilityGameData abilityData = Scripts.GetGameDataByGuid<GameData.GenericAbilityGameData>(abilityGuid);
			// CalculateAccuracyForUi receives the ability's Attack plus null for its remaining
			// three arguments, and the resulting integer is compared with the target, which
			// defaults to 50.
			int accuracy = caster.CalculateAccuracyForUi(abilityData.Attack, null, null, null);
			return CompareInt(accuracy, target, op);
		}
	}
}
