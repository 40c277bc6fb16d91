/*
 * Exposes debugging, cheat and batch-scripting operations as static methods that the in-game
 * console invokes by name. Find lists them through CommandLineRun's split into cheat and non-cheat
 * methods. Many commands flip a static flag or a singleton property and report the state through
 * PostToggleMessage. Commands that act on a character, item or game data first resolve a Guid
 * through Scripts, InstanceID or ResourceManager. The Batch*, key and mouse commands work on
 * CommandLineRun.CurrentProgramState, setting a pending yield instruction, a jump, a termination
 * flag or a local variable for the batch program that is running.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Onyx;
using System.IO;
using Game.AI;
using Game.GameData;
using Game.UI;

using Random = UnityEngine.Random;
using Math = System.Math;
using Convert = System.Convert;
using System.Reflection;
using System;
using Color = UnityEngine.Color;
using Debug = UnityEngine.Debug;

namespace Game
{
	/// <summary>
	/// All global static methods intended to be accessible via the in-game console.
	/// </summary>
	public static class CommandLine
	{
		/// <summary>
		/// Flipping the static flag is the whole command; unlike the PostToggleMessage-based
		/// toggles further down, it posts no console message.
		/// </summary>
		public static void ToggleCursorDebug()
        {
            GameCursor.ShowDebug = !GameCursor.ShowDebug;
        }

		public static void ToggleGameStateDebug()
        {
            // When the debug display turns off, its named overlay line is removed as well; the
            // UIDebug instance check skips the removal when no debug overlay exists.
            GameState.ShowDebug = !GameState.ShowDebug;

            if(!GameState.ShowDebug && UIDebug.Instance)
                UIDebug.Instance.RemoveText("GameState Debug");
        }

		public static void ToggleObjectCountDebug()
		{
			GameState.ShowObjectCountDebug = !GameState.ShowObjectCountDebug;

			// Switching off removes all three count lines by the exact keys under which they are
			// shown; these strings must match the keys used when the counts are written, or the
			// old text stays on screen.
			if(!GameState.ShowObjectCountDebug && UIDebug.Instance)
			{
                UIDebug.Instance.RemoveText("OnyxBehavior Count Debug");
                UIDebug.Instance.RemoveText("Unity Object Count Debug");
                UIDebug.Instance.RemoveText("OnyxObject Count Debug");
			}
		}

		/// <summary>
		/// Flips the flag without any console feedback.
		/// </summary>
		public static void ToggleScriptHistory()
		{
			ScriptManager.DisplayRecentScripts = !ScriptManager.DisplayRecentScripts;
		}

		/// <summary>
		/// The message reads the flag back after the flip, so it reports the value now in effect.
		/// </summary>
		public static void TogglePrecompiledScripts()
		{
			ScriptManager.UsePrecompiledScripts = !ScriptManager.UsePrecompiledScripts;
			PostToggleMessage("Precompiled Scripts", ScriptManager.UsePrecompiledScripts);
		}

		/// <summary>
		/// Same pattern as the precompiled-scripts toggle: flip the static ScriptManager flag, then
		/// report the value it now holds.
		/// </summary>
		public static void ToggleCompileLowFrequencyScriptsOnDemand()
		{
			ScriptManager.CompileLowFrequencyScriptsOnDemand = !ScriptManager.CompileLowFrequencyScriptsOnDemand;
			PostToggleMessage("Compile Low Frequency Scripts On Demand", ScriptManager.CompileLowFrequencyScriptsOnDemand);
		}

		/// <summary>
		/// This toggles the enabled state of the DebugAttacks component instance rather than a
		/// static flag, so that singleton must already exist when the command runs.
		/// </summary>
		public static void ToggleAttackDebug()
		{
			DebugAttacks.Instance.enabled = !DebugAttacks.Instance.enabled;
			PostToggleMessage("Attack Debug", DebugAttacks.Instance.enabled);
		}

		/// <summary>
		/// Flips the static debug flag on TimeBasedScriptingManager and reports it.
		/// </summary>
		public static void ToggleTimedScriptsDebug()
		{
			TimeBasedScriptingManager.ShowDebug = !TimeBasedScriptingManager.ShowDebug;
			PostToggleMessage("Timed Script Events Debug", TimeBasedScriptingManager.ShowDebug);
		}

		public static void ReloadMasterUI()
		{
			InGameUIManager.ReloadMasterUI();
		}

		public static void FlickerHud()
		{
			foreach(var element in UnityEngine.Object.FindObjectsOfType<UIRoot>())
			{
				if(element)
				{
					// Deactivating and then reactivating each UIRoot in the same call runs Unity's
					// disable and enable handlers on it and its children; the truth test skips
					// roots that Unity has already destroyed.
					element.gameObject.SetActive(false);
					element.gameObject.SetActive(true);
				}
			}
		}

		public static void SetHudObjectEnabled(string name, bool state)
        {
            UIRoot root = InGameUIManager.Root;
            // The search is by child name under the HUD root only; on success the message uses the
            // full transform path, which tells apart objects that share a name.
            var obj = GameUtilities.FindChild(root.transform, name);

            if(obj != null)
            {
                obj.gameObject.SetActive(state);
                PostToggleMessage(GameUtilities.GetTransformPath(obj), state);
            }
            else
                Console.AddMessage("Couldn't find HUD object '" + name + "'.");
        }

		public static void RefreshAllPanels()
		{
			// FindObjectsOfType returns only active objects, so panels on inactive GameObjects are
			// not refreshed; panels outside the HUD root are included.
			UIPanel[] hudWindows = UnityEngine.Object.FindObjectsOfType<UIPanel>();
			foreach(var w in hudWindows)
			{
				w.Refresh();
			}
		}

		/// <summary>
		/// Flips the resolution debug display flag without posting a message.
		/// </summary>
		public static void ToggleResolutionDebug()
		{
			GameUtilities.ShowResolutionDebug = !GameUtilities.ShowResolutionDebug;
		}

		public static void ToggleAIScheduleDebug()
		{
			AIScheduleManager.ToggleAIScheduleDebug();
		}

		public static void ToggleZoneDebug()
		{
			ZoneManager.ToggleZoneDebug();
		}

		/// <summary>
		/// The layout value is stored only when options exist; with no GameState.Option the call
		/// does nothing and prints nothing.
		/// </summary>
		public static void SetUILayout(int layoutMode)
		{
			if(GameState.Option != null)
			{
				GameState.Option.UILayout = layoutMode;
			}
		}

		/// <summary>
		/// Collects every tutorial game data object and shows the first whose ID equals the Guid;
		/// an unknown Guid leaves the UI unchanged and reports nothing.
		/// </summary>
		[Cheat]
		[ScriptParam0("Tutorial", "The tutorial to test.", "", "74c21e35-cb1c-47da-8f3f-4baf0062d745", Scripts.BrowserType.GameData)]
		public static void TestTutorial(Guid tutorialGuid)
		{
			List<TutorialGameData> gameDatas = new List<TutorialGameData>();
            ResourceManager.GetGameDataObjects(gameDatas);

			for(int i = 0; i < gameDatas.Count; i++)
			{
				if(tutorialGuid.Equals(gameDatas[i].ID))
				{
					UISingletonHudWindow<UITutorialBox>.Instance.ShowTutorial(gameDatas[i]);
					return;
				}
			}
		}

		/// <summary>
		/// Each call flips the UnlockPets flag on the GameState instance, so a second call locks
		/// pets again.
		/// </summary>
		[Cheat]
		public static void UnlockPets()
		{
			GameState.Instance.UnlockPets = !GameState.Instance.UnlockPets;
			PostToggleMessage("Unlocked Pets", GameState.Instance.UnlockPets);
		}

		[Cheat]
		public static void CraftingDebug()
		{
			var recipes = new List<RecipeData>();
			ResourceManager.GetGameDataObjects(recipes);

			// Collecting into a HashSet means an ingredient used by several recipes is added once;
			// with two recipes both needing the same item, that item still gets a single
			// PartyAddItemsAndDiscard call.
			HashSet<ItemGameData> ingredients = new HashSet<ItemGameData>();
			for(int i = 0; i < recipes.Count; i++)
			{
				foreach(var ing in recipes[i].Ingredients)
					ingredients.Add(ing.Item);
			}

			// Each distinct ingredient is added with OnyxInt.PositiveInfinity as the quantity.
			foreach(var ing in ingredients)
				PartyManager.Instance.PartyAddItemsAndDiscard(ing, OnyxInt.PositiveInfinity);

			Console.AddMessage("You magically conjure a limitless supply of crafting ingredients.");
		}

		[Cheat]
		public static void EnchantingDebug()
		{
			UIEnchantingManager.ToggleEnchantingDebug();
		}

		/// <summary>
		/// Adds one of every item game data object to the party in a single pass.
		/// </summary>
		[Cheat]
		public static void ItemDebug()
		{
			var items = new List<ItemGameData>();
			ResourceManager.GetGameDataObjects(items);

			foreach(var item in items)
				PartyManager.Instance.PartyAddItemsAndDiscard(item, 1);
		}

		[Cheat]
		public static void ClearStash()
        {
            // Looks up the StashInventory on the player character and clears it.
            var stashInventory = GameState.PlayerCharacter.GetComponent<StashInventory>();
            stashInventory.ClearInventory(true);
		}

		/// <summary>
		/// Removes exactly one of the item; the Guid names the item's game data, not a specific
		/// instance.
		/// </summary>
		[Cheat]
		[ScriptParam0("Item", "The item to remove.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
		public static void RemoveItem(Guid itemGuid)
		{
			Scripts.RemoveItems(itemGuid, 1);
		}

		/// <summary>
		/// Like RemoveItem, but takes one of the item from the inventory of the object named by its
		/// instance Guid.
		/// </summary>
		[Cheat]
		[ScriptParam0("Object", "The object to take the item from.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Item", "The item to remove.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
		public static void RemoveItemFromObject(Guid objectGuid, Guid itemGuid)
		{
			Scripts.RemoveItemsFromObject(objectGuid, itemGuid, 1);
		}

		/// <summary>
		/// Gives one of the item named by its game data Guid.
		/// </summary>
		[Cheat]
		[ScriptParam0("Item", "The item to give.", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
        public static void GiveItem(Guid itemGuid)
		{
			Scripts.GiveItems(itemGuid, 1);
		}

		/// <summary>
		/// Gives one of the item to the object named by its instance Guid.
		/// </summary>
		[Cheat]
		[ScriptParam0("Object", "Object to give the item to.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Item", "The item to give", "", "b051b1a5-b45c-45ef-8db3-1eb49e8361d0", Scripts.BrowserType.GameData)]
		public static void GiveItemToObject(Guid objectGuid, Guid itemGuid)
		{
			Scripts.GiveItemsToObject(objectGuid, itemGuid, 1);
		}

		/// <summary>
		/// Issues one GiveItems call per consumable game data object, each with qty; with 40
		/// consumables and qty 5, that is 40 calls of 5 items each.
		/// </summary>
		[Cheat]
		public static void GiveAllConsumableItems(int qty)			
		{
			List<ConsumableGameData> items = new List<ConsumableGameData>();
			ResourceManager.GetGameDataObjects(items);

			for(int i=0; i<items.Count; i++)
			{
				Scripts.GiveItems(items[i].ID, qty);
			}
		}

		/// <summary>
		/// Sets, rather than flips, whether ability tooltips appear in the combat tooltip manager.
		/// </summary>
		public static void TooltipCombatAbilities(bool state)
		{
			UICombatTooltipManager.Instance.ShowAbilityTooltips = state;
		}

		/// <summary>
		/// Advancing by HoursPerDay rather than a fixed 24 follows whatever day length WorldTime
		/// defines.
		/// </summary>
		[Cheat]
		public static void AdvanceDay()
		{
			Scripts.AdvanceTimeByHours(WorldTime.Instance.HoursPerDay);
		}

		/// <summary>
		/// Flips the static Health.BloodyMess flag and reports the new value.
		/// </summary>
		public static void BloodyMess()
		{
			Health.BloodyMess = !Health.BloodyMess;
			PostToggleMessage("Bloody Mess", Health.BloodyMess);
		}

		public static void ToggleIntroDebug()
		{
			FrontEndTitleIntroductionManager.ShowDebug = !FrontEndTitleIntroductionManager.ShowDebug;
		}

		/// <summary>
		/// The flag lives on the tracker instance, so the command does nothing when no
		/// AchievementTracker exists.
		/// </summary>
		public static void ToggleAchievementDebug()
		{
			if (AchievementTracker.Instance)
				AchievementTracker.Instance.ShowDebugInfo = !AchievementTracker.Instance.ShowDebugInfo;
		}

		public static void ToggleLegacyHistoryDebug()
		{
			UILegacyHistoryManager.ToggleDisplayDebug();
		}

		public static void SetDefaultLegacyHistory(string historyFileName)
		{
			// The override name is set before DefaultHistory is read, so the history handed to
			// ApplyLegacyHistoryToGame is looked up after the override is in place.
			LegacyGameHistoryManager.OverrideDefaultHistoryFileName = historyFileName;
			LegacyGameHistoryManager.ApplyLegacyHistoryToGame(LegacyGameHistoryManager.DefaultHistory);
		}

		public static void ToggleSceneLoadDebug()
		{
			SceneLoadManager.Instance.ToggleDebugInfo();
		}

		/// <summary>
		/// The priority is only stored on SceneLoadManager for its background loading.
		/// </summary>
		public static void SetSceneLoadBackgroundThreadPriority(ThreadPriority priority)
		{
			SceneLoadManager.BackgroundLoadingPriority = priority;
		}

		/// <summary>
		/// Runs the character creation completion handler directly, closing the screen the same way
		/// finishing creation would.
		/// </summary>
		[Cheat]
		public static void CloseCharacterCreation()
		{
			UICharacterCreationManager.Instance.HandleCharacterCreationComplete();
		}

		public static void ToggleResourceDebug()
		{
            ResourceManager.ToggleDisplayDebug();
		}

		public static void EnableSceneStreaming(bool value)
		{
			SceneLoadManager.EnableSceneStreaming = SceneLoadManager.SceneStreamingMode.StreamInAdjacentScenes;
            Console.AddMessage("EnableSceneStreaming set to: " + value.ToString());
		}

		/// <summary>
		/// Flips the static Ghost.Debug flag and reports it.
		/// </summary>
		public static void ToggleGhostDebug()
		{
			Ghost.Debug = !Ghost.Debug;
			PostToggleMessage("Ghost debugging", Ghost.Debug);
		}

        /// <summary>
        /// Sets the flag to the argument rather than flipping it, then reports the stored value.
        /// </summary>
        [Cheat]
        public static void SkillCheckDebug(bool value)
        {
            SpecialCharacterInstanceID.SkillCheckDebugEnabled = value;
            PostToggleMessage("Skill check debugging", SpecialCharacterInstanceID.SkillCheckDebugEnabled);
        }

		/// <summary>
		/// Unlike the PostToggleMessage toggles, this prints whether grazes are hidden or visible.
		/// </summary>
		public static void HideGraze()
		{
            Health.HideGrazes = !Health.HideGrazes;

            if(Health.HideGrazes)
                Console.AddMessage("Grazes hidden.");
            else
                Console.AddMessage("Grazes visible.");
		}

        /// <summary>
        /// After toggling one scaler, the full set of active scalers is printed, so the console
        /// shows the combined result rather than only the one changed.
        /// </summary>
        public static void ToggleScaler(DifficultyScaler scaler)
        {
            DifficultyScaling.Instance.ToggleScaler(scaler);
            ShowScalers();
        }

        public static void ShowScalers()
        {
            var types = Enum.GetValues(typeof(DifficultyScaler));

            var builder = string.Empty;
            for(int i=0; i<types.Length; i++)
            {
                if(DifficultyScaling.Instance.IsAnyScalerActive((DifficultyScaler)types.GetValue(i)))
                    builder += (DifficultyScaler)types.GetValue(i) + " ";
            }

            Console.AddMessage("Active Scalers: " + (string.IsNullOrEmpty(builder) ? "<none>" : builder));
        }

		public static void StartStopwatch()
		{
			// An existing on-screen stopwatch is reset instead of duplicated; only when none is
			// found is a new GameObject with the component created, so repeated calls don't stack
			// stopwatches.
			var existing = UnityEngine.Object.FindObjectOfType<OnScreenStopwatch>();
			if(existing)
			{
				existing.ResetTimer();
			}
			else
			{
                var obj = new GameObject("DEBUG_Stopwatch");
                obj.AddComponent<OnScreenStopwatch>();
			}
		}

		/// <summary>
		/// With resetOtherClassValues true, all class level data is cleared before the level is
		/// set, so the character ends up with only this class; with false, only the given class's
		/// level is set and other classes are left in place.
		/// </summary>
		[Cheat]
		[ScriptParam0("Character", "The character to alter.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Character Class", "The class to alter.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		public static void SetClassLevel(Guid characterId, Guid characterClassId, int level, bool resetOtherClassValues)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStatsMutable>(characterId);
            var charClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(characterClassId);

            if(resetOtherClassValues)
            {
                stats.ClearClassLevelData();
                Console.AddMessage("Changing '" + stats.name + "' class from '" + stats.CharacterClassTitle + "' to '" + charClass.DebugName + "' level " + level.ToString() + ".");
            }
            else
                Console.AddMessage("Setting '" + stats.name + "' class level '" + charClass.DebugName + "' to " + level.ToString() + ".");

			// The level is applied after the console message is posted, so the message describes
			// the requested change rather than a confirmed result.
			stats.SetClassLevel(charClass, level);
		}

		/// <summary>
		/// Resolves character, class and subclass from their Guids, reports the subclass currently
		/// held for that class, then assigns the new one to that class.
		/// </summary>
		[Cheat]
		[ScriptParam0("Character", "The character to alter.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Character Class", "The class to alter.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		[ScriptParam2("Character Subclass", "The subclass to alter.", "", "d69bc336-5696-4b7d-8f09-02df82cf9164", Scripts.BrowserType.GameData)]
		public static void SetSubclass(Guid characterId, Guid characterClassId, Guid subclassId)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStatsMutable>(characterId);
			var charClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(characterClassId);
			var subclass = Scripts.GetGameDataByGuid<CharacterSubClassGameData>(subclassId);

			Console.AddMessage("Changing '" + stats.name + "' subclass from '" + stats.GetSubClass(charClass) + "' to '" + subclass.DebugName + "'.");
			stats.SetSubclass(charClass, subclass);
		}

		/// <summary>
		/// Unlocks every biography entry through the journal manager.
		/// </summary>
		[Cheat]
		public static void UnlockBiography()
		{
			JournalBiographyManager.Instance.UnlockAll();
		}

		/// <summary>
		/// Opens the loot window on any object's BaseInventory; pickpocketing is cleared first so
		/// the window opens in plain looting mode, and the other two SetData slots are passed null.
		/// </summary>
		[Cheat]
		[ScriptParam0("Object", "The object whose inventory to open.", "", Scripts.BrowserType.ObjectGuid)]
		public static void OpenInventory(Guid target)
		{
			var inv = Scripts.GetComponentByGuid<BaseInventory>(target);
			UISingletonHudWindow<UILootManager>.Instance.IsPickpocketing = false;
			UISingletonHudWindow<UILootManager>.Instance.SetData(null, inv, null);
			UISingletonHudWindow<UILootManager>.Instance.ShowWindow();
		}

		/// <summary>
		/// Goes through SetUnrestrictedInventory so the flag and its console message are handled in
		/// one place.
		/// </summary>
		[Cheat]
		public static void ToggleUnrestrictedInventory()
		{
			SetUnrestrictedInventory(!UIInventoryItemZone.DebugDisableRestrictions);
		}

        [Cheat]
        public static void SetUnrestrictedInventory(bool state)
        {
            UIInventoryItemZone.DebugDisableRestrictions = state;
            PostToggleMessage("Unrestricted Inventory", UIInventoryItemZone.DebugDisableRestrictions);
        }

		/// <summary>
		/// Registers the ability as the InteractionSelected special game data, the same slot
		/// SelectAbilityByIndex fills.
		/// </summary>
		[Cheat]
		[ScriptParam0("Ability", "The gamedata ability.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
		public static void SelectAbility(Guid ability)
		{
			var data = Scripts.GetGameDataByGuid<GenericAbilityGameData>(ability);
            SpecialGameDataID.Add(data, SpecialGameDataID.SpecialGameDataType.InteractionSelected);
		}

		/// <summary>
		/// abilityIndex indexes the character's AbilityList directly, so it must be within the
		/// list's range.
		/// </summary>
		[Cheat]
		[ScriptParam0("Target Character", "The character to select the ability from.", "", Scripts.BrowserType.ObjectGuid)]
		public static void SelectAbilityByIndex(Guid objectGuid, int abilityIndex)
		{
			var character = Scripts.GetComponentByGuid<AbilityList>(objectGuid);
            SpecialGameDataID.Add(character.Abilities[abilityIndex].GenericAbilityData, SpecialGameDataID.SpecialGameDataType.InteractionSelected);
		}

		/// <summary>
		/// Scans the owner's equipment for the first equipped instance of the item; it levels that
		/// instance's soulbind or reports in red that the item has none, and stops in either case.
		/// Only when no equipped item matches is the red not-found message posted.
		/// </summary>
		[Cheat]
		[ScriptParam0("Owner", "The character equipping the item.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Item", "The item to level.", "", "36a7ac2e-c34e-4944-af25-3dd0b6947365", Scripts.BrowserType.GameData)]
		public static void LevelUpSoulbind(Guid owner, Guid item)
		{
			var equipment = Scripts.GetComponentByGuid<Equipment>(owner);
			var itemData = ResourceManager.GetGameDataObject<EquippableGameData>(item);

			// Empty equipment slots come through as null and are skipped.
			foreach(Equippable equipped in equipment)
			{
				if(equipped != null && equipped.IsInstanceOf(itemData))
				{
					if(equipped.Soulbind != null)
						equipped.Soulbind.DebugLevelUp();
					else
						Console.AddMessage("Found item '" + equipped.GetDebugName() + "' but it isn't a soulbind.", UnityEngine.Color.red);

					return;
				}
			}

			Console.AddMessage("Didn't find item '" + itemData.DebugName + "' equipped to '" + equipment.name + "'.", UnityEngine.Color.red);
		}

		/// <summary>
		/// Works on a world object carrying a TalkingItem; a missing object, a missing component or
		/// a component with no item ends silently with no message.
		/// </summary>
		[Cheat]
		[ScriptParam0("Item", "The item to level.", "", Scripts.BrowserType.ObjectGuid)]
		public static void LevelUpSoulbindObject(Guid item)
		{
			var itemInstance = InstanceID.GetObjectByID(item);
            if(itemInstance)
            {
                var talkingItem = itemInstance.GetComponent<TalkingItem>();
                if(talkingItem != null && talkingItem.Item != null)
                {
                    if(talkingItem.Item.Soulbind != null)
                        talkingItem.Item.Soulbind.DebugLevelUp();
                    else
                        Console.AddMessage("Found item '" + talkingItem.Item.GetDebugName() + "' but it isn't a soulbind.", UnityEngine.Color.red);

                    return;
                }
            }
		}

		/// <summary>
		/// Pushes a pushed-back behaviour onto the character's AI behaviour stack along world -X
		/// for left and +X otherwise; the final argument to the allocator follows the left flag.
		/// </summary>
		[Cheat]
		[ScriptParam0("Character", "The character to push.", "", Scripts.BrowserType.ObjectGuid)]
		public static void Push(Guid character, bool left)
		{
			var controller = Scripts.GetComponentByGuid<AIController>(character);

			if(left)
				controller.BehaviorStack.PushBehavior(AIBehaviorManager.AllocatePushedBackBehavior(controller.transform.position, Vector3.left, 30.0f, 15.0f, true, true));
			else
				controller.BehaviorStack.PushBehavior(AIBehaviorManager.AllocatePushedBackBehavior(controller.transform.position, Vector3.right, 30.0f, 15.0f, true, false));
		}

		/// <summary>
		/// Spawns at the cursor's world pick position with no offset.
		/// </summary>
		[Cheat]
		[ScriptParam0("Prefab Name", "The name of the character prefab to spawn.", "", Scripts.BrowserType.None)]
		public static void SpawnPrefabAtMouse(string prefabName)
		{
            SpawnPrefabAtMouse(prefabName, 0, 0);
		}

		/// <summary>
		/// The offsets move the spawn only on the ground plane; y comes from the pick position
		/// unchanged.
		/// </summary>
		[Cheat]
		[ScriptParam0("Prefab Name", "The name of the prefab to spawn.", "", Scripts.BrowserType.None)]
		[ScriptParam1("X Offset", "How much to offset the prefab in the x direction.", "0", Scripts.BrowserType.None)]
		[ScriptParam2("Z Offset", "How much to offset the prefab in the z direction.", "0", Scripts.BrowserType.None)]
		public static void SpawnPrefabAtMouse(string prefabName, float xOffset, float zOffset)
		{
			var point = GameCursor.WorldPickPosition;
            SpawnPrefabAtPoint(prefabName, point.x + xOffset, point.y, point.z + zOffset);
		}

		[Cheat]
		[ScriptParam0("Prefab Name", "The name of the prefab to spawn.", "", Scripts.BrowserType.None)]
		[ScriptParam1("X Position", "X location to place the prefab.", "0", Scripts.BrowserType.None)]
		[ScriptParam2("Y Position", "Y location to place the prefab.", "0", Scripts.BrowserType.None)]
		[ScriptParam3("Z Position", "Z location to place the prefab.", "0", Scripts.BrowserType.None)]
		public static void SpawnPrefabAtPoint(string prefabName, float x, float y, float z)
		{
			// The prefab is loaded with the Characters bundle hint; a name that does not load as a
			// GameObject spawns nothing and posts no message.
			var prefab = ResourceManager.LoadAsset(prefabName, AssetBundleHint.Characters) as GameObject;
			if(prefab)
			{
                Vector3 pos = new Vector3(x, y, z);
                NavMeshHit navHit;
                // The point is snapped to the nearest walkable nav mesh position within 100 units;
                // if none is found the raw coordinates are used.
                if(NavMeshUtility.SamplePosition(pos, out navHit, 100.0f, NavMeshUtility.WalkableAreasMask))
                    pos = navHit.position;
                pos = new Vector3(pos.x, pos.y, pos.z);

                // Spawns through ResourceManager with identity rotation.
                ResourceManager.InstantiateObject<GameObject>(prefab, pos, Quaternion.identity);
            }
		}

		/// <summary>
		/// Appends a point and its zoom to the shared debug spline that ActivateCameraSplineFollow
		/// later plays back.
		/// </summary>
		public static void AddCameraSplinePoint(float x, float y, float z, float zoom)
		{
			CameraControl.DebugSplineToFollow.AddPoint(new Vector3(x, y, z), zoom);
		}

		public static void AddCameraSplinePointAtMouse()
		{
			var point = GameCursor.WorldPickPosition;
			// Records the camera's current zoom along with the cursor position, so playback
			// restores both where the camera was and how far it was zoomed.
			AddCameraSplinePoint(point.x, GameCursor.WorldPickPosition.y, GameCursor.WorldPickPosition.z,
				CameraControl.Instance.SyncSettings.GetZoomLevel());
		}

		/// <summary>
		/// Removes only the most recently added point, so points can be undone one at a time.
		/// </summary>
		public static void RemoveCameraSplinePoint()
		{
			CameraControl.DebugSplineToFollow.RemoveLastPoint();
		}

		/// <summary>
		/// Plays the debug spline over followTime, starting at the zoom evaluated at the spline's
		/// start (parameter 0); nothing happens without a CameraControl instance.
		/// </summary>
		[ScriptParam0("Activate Camera Spline Follow", "The length of time to complete the spline path.", 10.0f)]
		public static void ActivateCameraSplineFollow(float followTime)
		{
			if (CameraControl.Instance)
			{
				CameraControl.Instance.FollowSpline(CameraControl.DebugSplineToFollow, followTime, CameraControl.DebugSplineToFollow.EvaluateZoom(0.0f));
			}
		}

		/// <summary>
		/// Sets the smart camera's mouse hedge percentage when the camera exists.
		/// </summary>
		public static void SetMouseFollowStrength(float strength)
		{
			if (SmartCamera.Instance)
			{
				SmartCamera.Instance.MouseHedgePercentage = strength;
			}
		}

		/// <summary>
		/// true starts the smart camera following and false cancels it; without an instance nothing
		/// happens.
		/// </summary>
		public static void SetFollowCameraEnabled(bool enabled)
		{
			if (SmartCamera.Instance)
			{
				if (enabled)
					SmartCamera.Instance.StartFollow();
				else
					SmartCamera.Instance.CancelFollow();
			}
		}

		public static void ToggleCameraDebug()
		{
			if (SmartCamera.Instance)
			{
				// The flag is static, yet it only changes when a SmartCamera instance exists;
				// switching it off also removes the camera's overlay text.
				SmartCamera.DrawDebug = !SmartCamera.DrawDebug;

				if (!SmartCamera.DrawDebug)
				{
					UIDebug.Instance.RemoveText("SmartCameraDebug");
				}
			}
		}

		/// <summary>
		/// Requires SmartCamera.Instance; the three values together become the spring tuning
		/// vector.
		/// </summary>
		public static void SetFollowCameraSpringTuneValues(float x, float y, float z)
		{
			SmartCamera.Instance.MovementSpringTune = new Vector3(x, y, z);
		}

		/// <summary>
		/// Flips whether the debug spline is drawn and reports it.
		/// </summary>
		public static void ToggleDrawCameraSplineDebug()
		{
			CameraControl.DrawDebugSplineToFollow = !CameraControl.DrawDebugSplineToFollow;
			PostToggleMessage("DrawCameraSplineDebug", CameraControl.DrawDebugSplineToFollow);
		}

		/// <summary>
		/// The flag is on the SmartCamera instance, so that camera must exist.
		/// </summary>
		public static void ToggleProjectileCameraTracking()
		{
			SmartCamera.Instance.AutoTrackProjectiles = !SmartCamera.Instance.AutoTrackProjectiles;
			PostToggleMessage("ProjectileCameraTracking", SmartCamera.Instance.AutoTrackProjectiles);
		}

		/// <summary>
		/// Controls whether spline playback uses each point's stored zoom; reports the new value.
		/// </summary>
		public static void ToggleCameraSplineZoom()
		{
			CameraControl.UseZoomForDebugSplineToFollow = !CameraControl.UseZoomForDebugSplineToFollow;
			PostToggleMessage("CameraSplineZoom", CameraControl.UseZoomForDebugSplineToFollow);
		}

		public static void SetCameraTransparencyMode(TransparencySortMode sortMode)
		{
			// Applies the sort mode to every camera under the local-scene root container, inactive
			// ones included, because GetComponentsInChildren is passed true.
			var cameras = RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.LocalScene).GetComponentsInChildren<Camera>(true);
			foreach (var cam in cameras)
			{
				cam.transparencySortMode = sortMode;
			}
		}

		[Cheat]
		public static void PushParty()
		{
			// PushParty and PopParty call the PartyManager methods of the same names; pairing
			// pushes with pops is left to the caller.
			PartyManager.Instance.PushCurrentParty();
		}

		[Cheat]
		public static void PopParty()
		{
			PartyManager.Instance.PopCurrentParty();
		}

		public static void SetCachingEnabled(bool enabled)
		{
			// These Caching settings are Unity's global asset bundle cache flags, shared by every
			// load in the process.
			Caching.enabled = enabled;
		}

		public static void SetCompressionEnabled(bool enabled)
		{
			Caching.compressionEnabled = enabled;
		}

		/// <summary>
		/// Flips the static flag that makes status effects skip their stat modifications, and
		/// reports it.
		/// </summary>
		public static void ToggleStatusEffectStatModification()
		{
			StatusEffectContext.IgnoreStatusEffectStatModification = !StatusEffectContext.IgnoreStatusEffectStatModification;
			PostToggleMessage("IgnoreStatusEffectStatModification", StatusEffectContext.IgnoreStatusEffectStatModification);
		}

		[Cheat]
		[ScriptParam0("Prefab Name", "The name of the prefab to spawn.", "", Scripts.BrowserType.None)]
		[ScriptParam1("Slot Index", "The party slot index to put the character in.", "0", Scripts.BrowserType.None)]
		public static void LoadPartyMemberInSlot(string prefabName, int slotIndex)
		{
			// Reads the current occupant of the primary slot before anything changes; the result
			// is empty when the slot has no member.
			var previousMember = PartyManager.Instance.GetPartyMemberByToken(new PartyMemberToken(PartyMemberType.Primary, slotIndex));
			var prefab = ResourceManager.LoadAsset(prefabName, AssetBundleHint.Characters) as GameObject;
			// A prefab that fails to load throws before any party state is touched.
			if (!prefab)
				throw new ArgumentException("Prefab '" + prefabName + "' couldn't be loaded.", "prefabName");

			// A slot held by the player's own character may only be replaced by a prefab that also
			// carries a Player component.
			if (previousMember && (bool)previousMember.GetComponent<Player>() && !prefab.GetComponent<Player>())
				throw new NotSupportedException("Cannot replace player character with non-player party member.");

			// Remove the old one
			Vector3 position;
			// The new character spawns where the replaced member stood, or at the player character
			// when the slot was empty; the old member is set to InactiveAvailable, not destroyed.
			if ((bool)previousMember)
			{
				position = previousMember.transform.position;
				PartyManager.Instance.SetPartyMemberStatus(previousMember.gameObject, PartyMemberStatus.InactiveAvailable);
			}
			else
			{
				position = GameState.PlayerCharacter.transform.position;
			}

			var newChar = ResourceManager.InstantiateObject<GameObject>(prefab, position, Quaternion.identity);
			PartyManager.Instance.AddToParty(newChar, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
			// The loop starts just below the index the new member received and swaps it down one
			// slot per step. Example: landing at index 4 with slotIndex 1 runs idx 3, 2, 1,
			// swapping (4,3), (3,2), (2,1), which leaves it at 1 and moves the others up one.
			for (int idx = PartyManager.Instance.GetTokenMatchingPartyMember(newChar).PrimaryIndex - 1; idx >= slotIndex; --idx)
				PartyManager.Instance.SwapPartyMembersAtTokens(new PartyMemberToken(PartyMemberType.Primary, idx + 1),
					new PartyMemberToken(PartyMemberType.Primary, idx));
		}

		[Cheat]
		public static void RefillShipSupplies()
		{
			// Walks every supply type from Ammunition up to but not including the Count value,
			// adjusting each by the active ship type's maximum for that type.
			for(var i = GameData.ShipSupplyType.Ammunition; i < GameData.ShipSupplyType.Count; i++)
				ShipManager.Instance.AdjustSupplyCount(i, ShipManager.Instance.ActiveShipType.GetMaxSupply(i));
		}

		[Cheat]
		public static void SetShipRepairPriority(ShipRepairPriorityType repairPriority)
		{
            // Forwards the chosen repair priority to the ship manager for the player's ship.
            ShipManager.Instance.SetPlayerShipRepairPriority(repairPriority);
		}

		[Cheat]
		public static void ToggleShipCrewDebug()
		{
			// Flips the crew debug display on the ShipCrewManager instance.
			ShipCrewManager.Instance.ShowDebugInfo = !ShipCrewManager.Instance.ShowDebugInfo;
		}

		[Cheat]
		public static void SetShipWageSupplyRate(ShipSupplyRate rate)
		{
			// The wage, food and drink commands each forward one ShipSupplyRate to the matching
			// ShipCrewManager setter.
			ShipCrewManager.Instance.SetWageRate(rate);
		}

		[Cheat]
		public static void SetShipFoodSupplyRate(ShipSupplyRate rate)
		{
			ShipCrewManager.Instance.SetFoodRate(rate);
		}

		[Cheat]
		public static void SetShipDrinkSupplyRate(ShipSupplyRate rate)
		{
			ShipCrewManager.Instance.SetDrinkRate(rate);
		}

		[Cheat]
		public static void AddExperienceToActiveCrew(int xp)
		{
			// Assumes an active player ship exists; the experience is added to its crew.
			ShipManager.Instance.GetActivePlayerShip().AddExperienceToCrew(xp);
		}

		[Cheat]
		public static void SetPlayerCaptainLevel(int level)
		{
			// The level is not stored as given; it is converted to a SailorTales amount through
			// the global ship settings, and that amount is assigned to the player.
			GameState.PlayerCharacter.SailorTales = GlobalShipSettingsGameData.Instance.GetSailorTalesForTraitLevel(level);
		}

		[Cheat]
		public static void EnableDeepWaterTravel()
		{
			// Adds the deep-water upgrade named in the global references to whichever ship the
			// ActivePlayerShip special ID refers to.
			Scripts.AddPlayerShipUpgrade(SpecialGameDataID.GetSpecialGuid(SpecialGameDataID.SpecialGameDataType.ActivePlayerShip),
				GlobalReferencesGameData.Instance.PlayShipDeepWaterUpgradeID);
		}

		[Cheat]
		public static void RemovePlayerShipUpgrade(ShipUpgradeSlotType type, int index)
		{
			// The slot is identified by type plus index; nothing happens when there is no active
			// player ship.
			var playerShip = ShipManager.Instance.GetActivePlayerShip();
			if(playerShip != null)
				playerShip.DestroyUpgrade(new ShipUpgradeSlotKey(type, index));
		}

		public static void EnableShipDuelLogging(bool enable)
		{
			// Sets roll logging directly; ToggleShipDuelLogging below flips the same flag.
			ShipDuelManager.LogRolls = enable;
		}

		public static void ToggleShipDuelLogging()
		{
			ShipDuelManager.LogRolls = !ShipDuelManager.LogRolls;
		}

		[Cheat]
		public static void ForceShipAiAction(ShipDuelActionType action)
		{
			// Forces the ship duel AI's next action through ShipDuelManager.
			ShipDuelManager.AIForceAction(action);
		}

		[Cheat]
		public static void SetPlayerName(string name)
		{
			// Renames the player through the mutable stats component.
			GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>().SetName(name);
		}
		
		[Cheat]
		[ScriptParam0("Gender", "The gender to switch to.", "", "ef18ec77-f639-473c-a652-df7321369bd3", Scripts.BrowserType.GameData)]
		public static void SetPlayerGender(Guid gender)
		{
			var stats = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
			// Returns early when the player has no mutable stats; after the gender changes, the
			// appearance is regenerated so the model matches.
			if(!stats)
				return;

			stats.SetGender(Scripts.GetGameDataByGuid<GenderGameData>(gender));

			var npcApp = GameState.PlayerCharacter.GetComponent<NPCAppearance>();
			if(npcApp)
				npcApp.Regenerate();
		}
		
		[Cheat]
		[ScriptParam0("Race", "The race to switch to.", "", "00fef633-262a-46a3-91bd-b4a0d0b84bc3", Scripts.BrowserType.GameData)]
		[ScriptParam1("Subrace", "The subrace to switch to.", "", "37daa9aa-6037-4bb6-8c3f-806810037d95", Scripts.BrowserType.GameData)]
		public static void SetPlayerRace(Guid race, Guid subrace)
		{
			var stats = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
			if(!stats)
				return;

			var raceData = Scripts.GetGameDataByGuid<RaceGameData>(race);
			stats.SetCharacterRace(raceData);
			stats.SetCharacterSubrace(Scripts.GetGameDataByGuid<SubraceGameData>(subrace));

			var npcApp = GameState.PlayerCharacter.GetComponent<NPCAppearance>();
			if(npcApp)
			{
				// A Godlike race keeps the existing body type because RacialBodyType is only
				// replaced for other races; the appearance is regenerated in both cases.
				if(raceData != Race.Godlike)
					npcApp.RacialBodyType = raceData;

				npcApp.Regenerate();
			}
		}

		[Cheat]
		[ScriptParam0("Culture", "The culture to switch to.", "", "f825c334-8f97-44a2-bb5e-da1178af67c1", Scripts.BrowserType.GameData)]
		public static void SetPlayerCulture(Guid newCulture)
		{
			// Unlike the gender and race commands, the culture and background changes do not
			// regenerate appearance.
			var stats = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
			if(!stats)
				return;

			stats.SetCulture(Scripts.GetGameDataByGuid<CultureGameData>(newCulture));
		}

		[Cheat]
		[ScriptParam0("Background", "The background to switch to.", "", "ee60e785-dd39-48ee-a8b1-a63c6a6be146", Scripts.BrowserType.GameData)]
		public static void SetPlayerBackground(Guid newBackground)
		{
			var stats = GameState.PlayerCharacter.GetComponent<CharacterStatsMutable>();
			if(!stats)
				return;

			stats.SetBackground(Scripts.GetGameDataByGuid<BackgroundGameData>(newBackground));
		}

		public static void ToggleShipAIDebug()
		{
			// Flips the ship AI game tree drawing on the ShipManager instance and reports it.
			ShipManager.Instance.DrawGameTreeDebug = !ShipManager.Instance.DrawGameTreeDebug;
			PostToggleMessage("Ship GameTree Debug", ShipManager.Instance.DrawGameTreeDebug);
		}

		public static void SetModLoadIndex(string mod, int order)
		{
			// Load index, enabled state and reload all go straight to ModManager.
			ModManager.SetLoadIndex(mod, order);
		}

		public static void SetModEnabled(string mod, bool state)
		{
			ModManager.SetEnabled(mod, state);
		}

		public static void ReloadMods()
		{
			ModManager.ReloadMods();
		}

		public static void ShowMods()
		{
            Console.AddMessage(string.Empty);
            Console.AddMessage("==== Installed Mods ====", new Color(0.0f, 1.0f, 1.0f));

            // The index counts only mods whose folder exists and is formatted '#00', so the list
            // reads 00, 01 and so on, and the twelfth existing mod shows 11; enabled mods print
            // bright cyan and disabled ones a dimmer cyan.
            int index = 0;
            foreach(var mod in ModManager.GetAllModData())
            {
                if(mod.Exists)
                {
                    Console.AddMessage(index.ToString("#00") + ". " + mod.FolderName + " (" + mod.Title + ")",
                        mod.Enabled ? new Color(0.0f, 1.0f, 1.0f) : new Color(0.0f, 0.7f, 0.7f));
                    ++index;
                }
            }
		}

        public static void ShowGodChallenges()
        {
            Console.AddMessage(string.Empty);
            Console.AddMessage("==== Enabled God Challenges ====", new Color(0.0f, 1.0f, 1.0f));

            // Lists each enabled challenge with its display name followed by its debug name in
            // brackets.
            foreach(var challenge in GameState.Option.EnabledGodChallenges)
                Console.AddMessage(challenge.GetDisplayName() +" (" + challenge.DebugName + ")", new Color(0.0f, 1.0f, 1.0f));
        }

        [Cheat]
        [ScriptParam0("Challenge", "The challenge to set.", "", "6e349ad0-f955-4463-8310-fb0fd128d62c", Scripts.BrowserType.GameData)]
        public static void SetGodChallengeEnabled(Guid challengeId, bool state)
        {
            var challengeData = Scripts.GetGameDataByGuid<GodChallengeGameData>(challengeId);
            if(state)
            {
                // Enabling checks Contains first so a challenge is not added twice.
                if(GameState.Option.EnabledGodChallenges.Contains(challengeData) == false)
                    GameState.Option.EnabledGodChallenges.Add(challengeData);
            }
            else
                GameState.Option.EnabledGodChallenges.Remove(challengeData);
        }

		[ScriptParam0("Character", "The character to export.", Scripts.BrowserType.ObjectGuid)]
		public static void ExportCharacter(Guid character)
		{
			// Resolves the object from its Guid and hands it to the character exporter.
			CharacterExporter.ExportCharacter(Scripts.GetObjectByGuid(character));
		}

		public static void UploadCharacterFileToSteamWorkshop(string characterFile)
		{
			// Find the CharacterExportMetadata with that character file path.
			var item = CharacterExporter.AvailableCharacters.
				FirstOrDefault(d => PathComparer.Instance.Equals(characterFile, Path.GetFileNameWithoutExtension(d.AbsolutePath)));
			if (item == null)
				throw new ArgumentException("'" + characterFile + "' is not an exported character file.");
			item.UploadToSteam();
		}

		[Cheat]
		public static void ImportCharacter(string filename)
		{
			string fullPath = FileUtility.CombinePath(CharacterExporter.ExportedCharactersFolder, filename);
			// ChangeExtension replaces or adds the extension, so 'Hero' and 'Hero.txt' both load
			// 'Hero.character' from the export folder.
			fullPath = Path.ChangeExtension(fullPath, "character");
			GameObject characterObj = CharacterExporter.LoadCharacter(fullPath);
			// If the party does not accept the imported character, the loaded object is destroyed
			// so it does not remain in the scene.
			if (!PartyManager.Instance.AddToParty(characterObj.GetObjectID(), PartyManager.AddToPartyFlags.ShowManager |
				PartyManager.AddToPartyFlags.AllowRedirectToBench | PartyManager.AddToPartyFlags.IsImportingCharacter))
				ResourceManager.DestroyGameObject(characterObj);
		}

		public static void SetTacticalMode(Game.GameData.TacticalMode mode)
		{
            // The package check runs first, then the combat check; the mode only changes when the
            // package is present and the party is out of combat.
            if(!GameUtilities.HasPackage(ProductPackage.LAXH))
            {
                Console.AddMessage("Tactical Mode requires the appropriate DLC.");
                return;
            }

            if(!GameState.InCombat)
            {
                GameState.Option.TacticalMode = mode;
                Console.AddMessage("Tactical Mode is now '" + mode + "'.");
            }
            else
                Console.AddMessage("Cannot change tactical mode in combat.", UnityEngine.Color.red);
		}

        public static void ToggleTacticalEventDebug()
        {
            // The event debug flag is static; the three toggles below change properties on the
            // TacticalModeManager instance, which must exist.
            TacticalModeManager.EventDebug = !TacticalModeManager.EventDebug;
            PostToggleMessage("TacticalEventDebug", TacticalModeManager.EventDebug);
        }

        [Cheat]
		public static void ToggleAutoPassTurns()
		{
            TacticalModeManager.Instance.AutoPassTurns = !TacticalModeManager.Instance.AutoPassTurns;
            PostToggleMessage("AutoPassTurns", TacticalModeManager.Instance.AutoPassTurns);
		}

        [Cheat]
		public static void ToggleUnlimitedMovement()
		{
            TacticalModeManager.Instance.UnlimitedMovement = !TacticalModeManager.Instance.UnlimitedMovement;
            PostToggleMessage("UnlimitedMovement", TacticalModeManager.Instance.UnlimitedMovement);
		}

        [Cheat]
		public static void ToggleUnlimitedActions()
		{
            TacticalModeManager.Instance.UnlimitedActions = !TacticalModeManager.Instance.UnlimitedActions;
            PostToggleMessage("UnlimitedActions", TacticalModeManager.Instance.UnlimitedActions);
		}

        /// <summary>
        /// Repeats only the single most recent command.
        /// </summary>
        public static void RepeatLastCommand()
        {
            RepeatCommands(1);
        }

        public static void RepeatCommands(int quantity)
        {
            CommandLineRun.RepeatLast(quantity);
        }

		private static void PostToggleMessage(string name, bool state, string append = "")
		{
			// Builds 'name is now ON.' or 'name is now OFF.' and adds append after a space when it
			// is non-empty; for example ('Weather', false) gives 'Weather is now OFF.'.
			var result = name;
			if (state)
				result += " is now ON.";
			else
				result += " is now OFF.";

			if (!string.IsNullOrEmpty(append))
				result += " " + append;

			Console.AddMessage(result);
		}

		/// <summary>
		/// Echoes the argument, which shows how the console parsed a string parameter.
		/// </summary>
		public static void Test(string message)
		{
			Console.AddMessage("Test message was '" + message + "'.");
		}

		public static void SetExternalCrashDir(string crashDir)
		{
			// PlayerPrefs.Save writes to disk at once instead of waiting for the application to
			// quit; DeletePrefs clears this key along with every other.
			UnityEngine.PlayerPrefs.SetString("ExternalCrashDir", crashDir);
			UnityEngine.PlayerPrefs.Save();
		}

		public static void IRoll20s()
		{
			// Enabling is refused while any god challenge that disables cheats is active; the
			// check only applies while cheats are off, so turning them off is always allowed.
			if (!GameState.Instance.CheatsEnabled && GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.DisablesCheatsPredicate))
			{
				Console.AddMessage("Cannot enable cheats with God Challenges enabled.");
				return;
			}

            GameState.Instance.CheatsEnabled = !GameState.Instance.CheatsEnabled;

            // Enabling cheats also sets DisableAchievements; this command never clears it when
            // cheats are turned off again.
            if(GameState.Instance.CheatsEnabled && AchievementTracker.Instance != null)
            	AchievementTracker.Instance.DisableAchievements = true;

            if(GameState.Instance.CheatsEnabled)
                Console.AddMessage("Cheats Enabled - Warning - Achievements and Challenge Completion disabled for this game.");
            else
                Console.AddMessage("Cheats Disabled");

            // Analytics receives the new state in both directions when a manager exists.
            if(AnalyticsManager.Instance != null)
            	AnalyticsManager.Instance.CheatsEnabled(GameState.Instance.CheatsEnabled);
		}

		[Cheat]
		public static void LoadLevel(string name)
		{
			// The name is resolved through WorldMap.GetMapData and loaded asynchronously; the
			// blank line and banner mark where the load starts in the Unity log.
			Console.AddMessage("Attemping to load " + name);
			Debug.Log("\n");
			Debug.Log("------- BEGIN LEVEL LOAD INITIATED --------        Pending level = " + name + ".");
			SceneLoadManager.Instance.AsyncLoadAndSwitchToScene(WorldMap.GetMapData(name));
		}

		[Cheat]
		public static void PrintLoadedLevels()
		{
            Console.AddMessage(string.Empty);
            Console.AddMessage("Loaded Scenes:");

            // Lists every scene the SceneManager tracks, and marks those whose isLoaded is false
            // with '[Unloaded]'.
            for(int i=0, iEnd=UnityEngine.SceneManagement.SceneManager.sceneCount; i<iEnd; ++i)
            {
                var info = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);

                string log = "-" + info.name;
                if(!info.isLoaded)
                    log += " [Unloaded]";

                Console.AddMessage(log);
            }
		}

		[Cheat]
		public static void God()
		{
			// Flips invulnerability per active member, so members that start in different states
			// stay opposite after the call; each member gets its own message.
			foreach(PartyMember member in PartyManager.Instance.GetActivePartyMembers())
			{
				var health = member.GetComponent<Health>();
				if (health)
				{
					health.Invulnerable = !health.Invulnerable;
					PostToggleMessage(health.name + " invulnerability", health.Invulnerable);
				}
			}
		}

		public static void AIAll()
		{
			// Picking the mode that is already active returns to None; picking it from any other
			// mode, such as MouseOver or Shout, switches straight to All.
			if (AIController.DebuggingMode == AIController.DebugMode.All)
				AIController.DebuggingMode = AIController.DebugMode.None;
			else
				AIController.DebuggingMode = AIController.DebugMode.All;
			PostToggleMessage("AI Behavior Debug All", AIController.DebuggingMode == AIController.DebugMode.All);
		}

		public static void AI()
		{
			// Same rule as AIAll but for MouseOver: a second call returns to None.
			if (AIController.DebuggingMode == AIController.DebugMode.MouseOver)
				AIController.DebuggingMode = AIController.DebugMode.None;
			else
				AIController.DebuggingMode = AIController.DebugMode.MouseOver;
			PostToggleMessage("AI Behavior Debug Mouse Over", AIController.DebuggingMode == AIController.DebugMode.MouseOver);
		}

		public static void AIShout()
		{
			// Same rule for Shout mode.
			if (AIController.DebuggingMode == AIController.DebugMode.Shout)
				AIController.DebuggingMode = AIController.DebugMode.None;
			else
				AIController.DebuggingMode = AIController.DebugMode.Shout;
			PostToggleMessage("AI Behavior Debug Shouts", AIController.DebuggingMode == AIController.DebugMode.Shout);
		}

		[Cheat]
		public static void DisableWeather()
		{
			// Enabling and disabling weather both require a WeatherManager; without one the
			// command is silent.
			if(WeatherManager.Instance != null)
			{
				WeatherManager.Instance.SetEnabled(false);
				PostToggleMessage("Weather", false);
			}
		}
		
		[Cheat]
		public static void EnableWeather()
		{
			if(WeatherManager.Instance != null)
			{
				WeatherManager.Instance.SetEnabled(true);
				PostToggleMessage("Weather", true);
			}
		}
		
        [Cheat]
		public static void CycleWeather()
        {
            // Asks the weather manager to pick a random pattern, passing false.
            if(WeatherManager.Instance != null)
                WeatherManager.Instance.PickRandomWeatherPattern(false);
        }

        [Cheat]
        public static void SetCurrentWeatherForecast(string weatherForecastName)
        {
            if(WeatherManager.Instance != null)
            {
                var gameDatas = new List<WeatherForecastGameData>();
                ResourceManager.GetGameDataObjects(gameDatas);
                foreach(var forecast in gameDatas)
                {
                    // Applies the first forecast whose DebugName matches under EqualOrdinal; an
                    // unknown name changes nothing and posts no message.
                    if(forecast.DebugName.EqualOrdinal(weatherForecastName, true))
                    {
                        WeatherManager.Instance.SetWeatherForecast(forecast);
                        return;
                    }
                }
            }
        }

        [Cheat]
        public static void SetCurrentWeatherCondition(string weatherConditionName, float duration)
        {
            if(WeatherManager.Instance != null)
            {
                var gameDatas = new List<WeatherForecastGameData>();
                ResourceManager.GetGameDataObjects(gameDatas);
                // Searches forecasts, then their patterns, then each pattern's conditions, and
                // stops at the first matching condition; its owning forecast and pattern are
                // passed with it, so a condition shared by several patterns is applied under the
                // first one found.
                foreach(var forecast in gameDatas)
                {
                    for(int i=0; i<forecast.WeatherPatterns.Length; ++i)
                    {
                        var pattern = forecast.WeatherPatterns[i].WeatherPattern;
                        // Pattern entries that hold no pattern are skipped, as are null conditions
                        // below.
                        if(pattern != null)
                        {
                            for(int j=0; j<pattern.WeatherConditions.Length; ++j)
                            {
                                var condition = pattern.WeatherConditions[j].WeatherCondition;
                                if(condition != null && condition.DebugName.EqualOrdinal(weatherConditionName, true))
                                {
                                    WeatherManager.Instance.SetWeatherCondition(forecast, pattern, condition, duration);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        [Cheat]
        public static void ClearSkies()
        {
            // Relies on a forecast whose DebugName matches 'Sunny'; if none does, nothing changes.
            SetCurrentWeatherForecast("Sunny");
        }

		public static void FastTime(float fastTime)
		{
			// Clamped to 0.01–200, so 500 becomes 200 and 0 becomes 0.01; the clamped value is the
			// one stored and printed.
			fastTime = Mathf.Clamp(fastTime, 0.01f, 200.0f);
			TimeController.Instance.FastTime = fastTime;
			Console.AddMessage("Fast time is now set to " + fastTime + ".");
		}

		public static void SlowTime(float slowTime)
		{
			// Same 0.01–200 clamp as FastTime, applied to the slow time scale.
			slowTime = Mathf.Clamp(slowTime, 0.01f, 200.0f);
			TimeController.Instance.SlowTime = slowTime;
			Console.AddMessage("Slow time is now set to " + slowTime + ".");
		}

		public static void TogglePause()
		{
			// Goes through Pause so toggling and explicit setting both write IsSafePaused.
			Pause(!TimeController.Instance.IsSafePaused);
		}

		public static void Pause(bool state)
		{
			TimeController.Instance.IsSafePaused = state;
		}

		[Cheat]
		public static void NoDam()
		{
			// Toggles through NoDamage, which also posts the message.
			NoDamage(!Health.NoDamage);
		}

		[Cheat]
		public static void NoDamage(bool invulnerable)
		{
			// Sets the static flag from the argument and reports that same argument.
			Health.NoDamage = invulnerable;
			PostToggleMessage("nodamage", invulnerable);
		}

		[Cheat]
		public static void NoShipDamage(bool state)
		{
			// Ship damage is controlled separately from character damage, on ShipDuelManager.
			ShipDuelManager.NoShipDamage = state;
			PostToggleMessage("noshipdamage", ShipDuelManager.NoShipDamage);
		}

		[Cheat]
		public static void NoMiss()
		{
			// Flips the global no-miss flag on GameState and reports it.
			GameState.DebugNoMiss = !GameState.DebugNoMiss;
			PostToggleMessage("nomiss", GameState.DebugNoMiss);
		}

		[Cheat]
		[ScriptParam0("Target", "The character to damage.", "", Scripts.BrowserType.ObjectGuid)]
		public static void Damage(Guid targetObject, float amount)
		{
			var targetHealth = Scripts.GetComponentByGuid<Health>(targetObject);
			// Damage is applied as a negated AddHealth amount with null as the second argument, so
			// a negative amount raises health instead.
			targetHealth.AddHealth(-amount, null);
		}

		[Cheat]
		[ScriptParam0("Target", "The character to damage.", "", Scripts.BrowserType.ObjectGuid)]
		public static void DamageQuarterHealth(Guid targetObject)
		{
			var targetHealth = Scripts.GetComponentByGuid<Health>(targetObject);
			// Uses a quarter of maximum health, not of current health: with MaxHealth 80 each call
			// removes 20 however much remains.
			targetHealth.AddHealth(-targetHealth.MaxHealth * 0.25f, null);
		}

		public static void ToggleDurabilityDebug()
		{
			// Toggling goes through SetDurabilityDebug so the message is posted in one place.
			SetDurabilityDebug(!Equipment.DurabilityDebug);
		}

		public static void SetDurabilityDebug(bool state)
		{
			Equipment.DurabilityDebug = state;
			PostToggleMessage("Equipment Durability Debug", Equipment.DurabilityDebug);
		}

		[ScriptParam0("Character", "The character to change", "", Scripts.BrowserType.ObjectGuid)]
		public static void Aggression(Guid character, AutoAttackType aggression)
		{
			var guy = Scripts.GetComponentByGuid<PartyMember>(character);
			// Besides the member's own auto-attack type, the auto-attack of creatures the member
			// has summoned is updated.
			guy.AutoAttackSettings.AutoAttackType = aggression;
			guy.AIController.UpdateAutoAttackOfSummonedCreatures(true);
			Console.AddMessage("Aggression for '" + guy.name + "' is now '" + aggression + "'.");
		}

		[ScriptParam0("Character", "The character to change", "", Scripts.BrowserType.ObjectGuid)]
		public static void UseInstructionSet(Guid character, bool enable)
		{
			var guy = Scripts.GetComponentByGuid<PartyMember>(character);
			Console.AddMessage("UseInstructionSet for '" + guy.name + "' is now '" + enable + "'.");
		}

		[ScriptParam0("Character", "The character to change", "", Scripts.BrowserType.ObjectGuid)]
		public static void SetInstructionSet(Guid character, int value)
		{
			var guy = Scripts.GetComponentByGuid<PartyMember>(character);
			Console.AddMessage("Instruction set index for '" + guy.name + "' is now '" + value + "'.");
		}

		[Cheat]
		public static void Invisible()
		{
			// Flips the static party invisibility flag on Health and reports it.
			Health.PartyInvisible = !Health.PartyInvisible;
			PostToggleMessage("Party invisibility", Health.PartyInvisible);
		}

        [Cheat]
        public static void UnlockAll()
        {
            var locks = ResourceManager.FindObjectsOfType<OCL>();
            foreach(var l in locks)
            {
                // Only locks in the Locked state are unlocked and reported; others are skipped
                // without a message.
                if(l.CurrentState == OCLState.Locked)
                {
                    l.Unlock();
                    Console.AddMessage(l.name + " has been unlocked!");
                }
            }
        }

        [Cheat]
        public static void RevealAll()
        {
			var detectables = ResourceManager.FindObjectsOfType<Detectable>();
			foreach(var d in detectables)
			{
				// Every Detectable found is detected on behalf of the player character's
				// GameObject.
				d.Detect(GameState.PlayerCharacter.gameObject);
			}
        }

		[Cheat]
		public static void GiveMoney(int amount)
		{
			// Adds to the player's money; a negative amount subtracts.
			GameState.PlayerCharacter.Inventory.Money += amount;
		}

		[Cheat]
		public static void UnlimitedMoney()
		{
			// Replaces the player's money with OnyxInt.PositiveInfinity.
			GameState.PlayerCharacter.Inventory.Money = OnyxInt.PositiveInfinity;
		}

		public static void ClearAchievements()
		{
			// Without Steam the command reports and returns; otherwise every achievement game data
			// has its API name cleared through the tracker.
			if(!SteamManager.AppUsesSteam)
			{
				Console.AddMessage("The app is not using Steam.");
				return;
			}

			var gameDatas = new List<AchievementGameData>();
			ResourceManager.GetGameDataObjects(gameDatas);

			foreach(var gameData in gameDatas)
			{
                AchievementTracker.Instance.ClearAchievement(gameData.AchievementAPIName);
			}
		}

		[ScriptParam0("Id", "The Id of the object to output.", "", Scripts.BrowserType.ObjectGuid)]
		public static void PrintInstance(Guid id)
		{
			// A found object's ID is copied to the system clipboard and printed with its name; a
			// missing object empties the clipboard so an older ID is not left to paste.
			var obj = InstanceID.GetObjectByID(id);
            if(obj != null)
            {
                var instanceId = obj.GetObjectID().ToString();
                GUIUtility.systemCopyBuffer = instanceId;
                Console.AddMessage(id + " => " + obj.name + " (" + instanceId + ")");
            }
            else
            {
                GUIUtility.systemCopyBuffer = string.Empty;
                Console.AddMessage(id + " => null");
            }
		}

		[ScriptParam0("Id", "The Id of the gamedata object to output.", "", "00000000-0000-0000-0000-000000000000", Scripts.BrowserType.GameData)]
		public static void LogDebugName(Guid dataId)
		{
			// The debug name goes to both the Unity log and the console, the latter in cyan.
			var data = Scripts.GetGameDataByGuid<GameDataObject>(dataId);
			Debug.Log(data.DebugName);
			Console.AddMessage(data.DebugName, Color.cyan);
		}

		public static void Find(string name)
		{
            bool found = false;
            Console.AddMessage(string.Empty);
            Console.AddMessage("Find commands named like '" + name + "':", Color.green);

			// Searches command names as case-insensitive substrings in two passes, non-cheat
			// commands first and then cheats, which are prefixed '[cheat]' and printed pale
			// yellow; each hit shows its parameters as '(Type)name'.
			IEnumerable<MethodInfo> methods = CommandLineRun.GetNonCheatMethods();
			foreach(var method in methods)
			{
				if(method.Name.Contains(name, StringComparison.OrdinalIgnoreCase))
				{
                    Console.AddMessage(method.Name + " " + TextUtils.FuncJoin(pi => "(" + pi.ParameterType.Name + ")" + pi.Name, method.GetParameters(), " "));
                    found = true;
				}
			}

            IEnumerable<MethodInfo> cheats = CommandLineRun.GetCheatMethods();
            foreach(var method in cheats)
			{
				if(method.Name.Contains(name, StringComparison.OrdinalIgnoreCase))
				{
                    Console.AddMessage("[cheat] " + method.Name + " " + TextUtils.FuncJoin(pi => "(" + pi.ParameterType.Name + ")" + pi.Name, method.GetParameters(), " "), new Color(1.0f, 1.0f, 0.5f));
                    found = true;
				}
			}

            // found covers both passes, so the fallback message appears only when neither list had
            // a match.
            if(!found)
                Console.AddMessage("No commands found.");

            Console.AddMessage(string.Empty);
		}

		public static void FindObject(string name)
		{
            bool found = false;
            Console.AddMessage(string.Empty);
            Console.AddMessage("Find objects named like '" + name + "':", Color.green);
         
			// Scans every Transform by case-insensitive name; objects with a registered instance
			// ID also show it, which is the Guid the Guid-taking commands expect.
			Transform[] allObjects = ResourceManager.FindObjectsOfType<Transform>();
			foreach(var obj in allObjects)
			{
				if(obj.name.Contains(name, StringComparison.OrdinalIgnoreCase))
                {
                    var str = obj.name;
                    var id = InstanceID.GetObjectID(obj.gameObject);
                    if(id != Guid.Empty)
                        str += " (" + id + ")";

					Console.AddMessage(str);
                    found = true;
                }
			}

			if(!found)
                Console.AddMessage("No objects found.");
            
            Console.AddMessage(string.Empty);
		}

		public static void FindCharacter(string name)
		{
            bool found = false;
            Console.AddMessage(string.Empty);
            Console.AddMessage("Find characters named like '" + name + "':", Color.green);
         
			CharacterStats[] characters = ResourceManager.FindObjectsOfType<CharacterStats>();
			foreach(var c in characters)
			{
				// A character matches on its Unity object name or its Name() value, but only the
				// object name is printed.
				if(c.name.Contains(name, StringComparison.OrdinalIgnoreCase) || c.Name().Contains(name, StringComparison.OrdinalIgnoreCase))
                {
					Console.AddMessage(c.name);
                    found = true;
                }
			}

			if(!found)
                Console.AddMessage("No characters found.");
            
            Console.AddMessage(string.Empty);
		}

		public static void FindGameData(string name)
		{
            bool found = false;
            Console.AddMessage(string.Empty);
            Console.AddMessage("Find GameData named like '" + name + "':", Color.green);
         	var colorTag = TextTagging.CreateColorTag(Color.grey);

			var allObjects = ResourceManager.GetGameDataObjects();
			foreach(var obj in allObjects)
			{
				if(obj.DebugName.Contains(name, StringComparison.OrdinalIgnoreCase))
                {
					// The data's C# type name is appended in grey, wrapped in the colour tag and
					// closed with '</color>'.
					Console.AddMessage(obj.DebugName + " " + colorTag + "(" + obj.GetType().Name + ")" + "</color>");
                    found = true;
                }
			}

			if(!found)
                Console.AddMessage("No GameData objects found.");
            
            Console.AddMessage(string.Empty);
		}

		[ScriptParam0("Asset Bundle", "The bundle to search in.", "", Scripts.BrowserType.None)]
		[ScriptParam1("String", "The substring to check for in the asset names.", "", Scripts.BrowserType.None)]
		public static void FindPrefab(AssetBundleHint bundle, string name)
		{
            // The command refuses to run when LOAD_ASSETS_DIRECTLY is set, printing the reason in
            // red.
            if(DEBUG_CONSTANTS.LOAD_ASSETS_DIRECTLY)
            {
                Console.AddMessage("FindPrefab cannot be used with Load Assets Directly. Check the setting in Vantor->Preferences.", Color.red);
                return;
            }

            bool found = false;
            Console.AddMessage(string.Empty);
            Console.AddMessage("Find prefabs named like '" + name + "' from '" + bundle + "':", Color.green);
         	
			var allAssetNames = ResourceManager.GetAllAssetNames(bundle);
			foreach(var assetName in allAssetNames)
			{
				// Only names that contain the search text and end in '.prefab', compared ignoring
				// case, are listed, shown without folder or extension.
				if(assetName.Contains(name, StringComparison.OrdinalIgnoreCase) && Path.GetExtension(assetName).Equals(".prefab", StringComparison.OrdinalIgnoreCase))
                {
					Console.AddMessage(Path.GetFileNameWithoutExtension(assetName));
                    found = true;
                }
			}

			if(!found)
                Console.AddMessage("No prefabs objects found.");
            
            Console.AddMessage(string.Empty);
		}
		
		[Cheat]
		public static void Difficulty(GameDifficulty setting)
		{
			// Sets the GameState difficulty directly and echoes the value.
			GameState.Instance.Difficulty = setting;
			Console.AddMessage("Game difficulty set to '" + setting + "'.");
		}
		
		[Cheat]
		public static void ChallengeMode(ChallengeMode setting)
		{
			// Expert and TrialOfIron each flip their own option; any other value only reports that
			// no such mode exists.
			switch(setting)
			{
				case Game.ChallengeMode.Expert:
					GameState.Option.Expert = !GameState.Option.Expert;
					PostToggleMessage("Expert Mode", GameState.Option.Expert);
					break;
				case Game.ChallengeMode.TrialOfIron:
					GameState.Option.TrialOfIron = !GameState.Option.TrialOfIron;
					PostToggleMessage("Trial of Iron", GameState.Option.TrialOfIron);
					break;
				default:
					Console.AddMessage("No such game mode: " + setting);
					break;
			}
		}
		
		[Cheat]
		public static void UnlockBestiary()
		{
            // Maxes every bestiary entry through the manager.
            BestiaryManager.Instance.CheatMaxAll();
            Console.AddMessage("All bestiary entries maxed.");
        }

		[Cheat]
		[ScriptParam0("Bestiary Entry", "", "", "fc1cbcae-4d42-44bd-a8a0-cae9fb2cc9ce", Scripts.BrowserType.GameData)]
		public static void UnlockBestiaryEntry(Guid bestiaryId)
		{
			BestiaryEntryGameData bestiary = Scripts.GetGameDataByGuid<BestiaryEntryGameData>(bestiaryId);
            // Maxes a single entry and prints its debug name.
            BestiaryManager.Instance.CheatMaxEntry(bestiary);
            Console.AddMessage("'" + bestiary.DebugName + "' bestiary entry unlocked.");
        }

		[Cheat]
		public static void Fog()
		{
			// Passes the current Disabled flag as the new enabled value, so disabled fog is turned
			// on and enabled fog is turned off.
			SetFog(FogOfWar.Disabled);
		}

		[Cheat]
		public static void SetFog(bool enabled)
		{
			if(FogOfWar.Instance != null)
			{
				// Both changes are queued on the fog instance rather than applied here; without an
				// instance nothing happens.
				if(!enabled)
				{
					FogOfWar.Instance.QueueDisable();
					Console.AddMessage("Your spell has mysteriously cleared the fog.");
				}
				else
				{
					FogOfWar.Instance.QueueEnable();
					Console.AddMessage("Your fog clearing spell has expired.");
				}
			}
		}

		[Cheat]
		public static void NoFogWorldMap()
		{
			if(WorldMapFogOfWar.Instance)
			{
				// Reveals all world map fog and, when a map controller exists, identifies every
				// icon as well.
				WorldMapFogOfWar.Instance.RevealAllFog();
				if(WorldMapController.Instance)
				{
					WorldMapController.Instance.IdentifyAllIcons();
				}

				Console.AddMessage("Your spell has mysteriously cleared the world map fog.");
			}
		}

        public static void AntiStagingWorldMap()
        {
            // Runs the world map player's anti-staging debug routine when the player exists.
            if(WorldMapPlayer.Instance)
                WorldMapPlayer.Instance.DebugAntiStaging();
        }

		public static void ToggleDebugEngagement()
		{
			// Flips the static engagement debug flag on AIController and reports it.
			AIController.DebugEngagement = !AIController.DebugEngagement;
			PostToggleMessage("Engagement Debug", AIController.DebugEngagement);
		}

		[ScriptParam0("Name", "The global variable to print.", "", Scripts.BrowserType.GlobalVariable)]
		public static void PrintGlobal(string name)
		{
			// The variable is read with ExceptionMode.Rethrow.
			Console.AddMessage("'" + name + "': " + GlobalVariables.Instance.GetVariable(name, ExceptionMode.Rethrow));
		}

		[ScriptParam0("Name", "The quest name of the trigered events you want to print.", "", Scripts.BrowserType.Quest)]
		public static void PrintQuestEvents(Guid questName)
		{
			string message = "'" + questName + "' has triggered state ids: ";
			bool anyTriggers = false;

			// Checks quest event ids 0 through 29 only; higher ids are never reported.
			for(int i = 0; i < 30; i++)
			{
				if(Conditionals.IsQuestEventTriggered(questName, i))
				{
					anyTriggers = true;
					message += i + ", ";
				}
			}
			// The Substring drops the trailing ', ': ids 2 and 5 build '... 2, 5, ' and print '...
			// 2, 5'.
			if(anyTriggers)
				Console.AddMessage(message.Substring(0, message.Length - 2));
			else
				Console.AddMessage("'" + questName + "' has no triggered state ids.");
		}

		public static void Bug()
		{
			// Queues the bug command with region and area arguments taken from GameResources.
			CrashLogging.QueueBugCommand(GameResources.GetCrashBuddyRegionAreaArguments());
		}

		public static void ExportGlobals()
		{
			// Queues the globals export through CrashLogging.
			CrashLogging.QueueExportGlobalsCommand();
		}

		[Cheat]
		[ScriptParam0("Character", "The character to put the abilities on.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Progression Table", "The progression table to use.", "", "fe3a5b96-e1d1-42e4-ab7b-4e0c739f1fa4", Scripts.BrowserType.GameData)]
		public static void LearnAllAbilities(Guid character, Guid tableId)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStats>(character);
			var table = Scripts.GetGameDataByGuid<BaseProgressionTableGameData>(tableId);

			// Every ability the table lists is added with AbilitySource.Progression; this command
			// makes no level check of its own.
			foreach(var ability in table.GetAbilities())
			{
				BaseProgressionTableGameData.AddAbilityToCharacter(ability, stats, AbilitySource.Progression);
			}
		}

		[Cheat]
		[ScriptParam0("Character", "The character to put the abilities on.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Progression Table", "The progression table to use.", "", "fe3a5b96-e1d1-42e4-ab7b-4e0c739f1fa4", Scripts.BrowserType.GameData)]
		public static void ApplyProgressionTable(Guid character, Guid tableId)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStats>(character);
			var table = Scripts.GetGameDataByGuid<BaseProgressionTableGameData>(tableId);
			
			// Unlike LearnAllAbilities, the whole table goes to AddNewUnlockables.
			stats.AddNewUnlockables(table);
		}
		
		[Cheat]
		[ScriptParam0("Character", "The character to modify.", "", Scripts.BrowserType.ObjectGuid)]
		public static void RemoveAllAbilities(Guid character)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStats>(character);
			// Clears the character's ability list outright.
			stats.AbilityList.Clear();
		}

		public static void StringDebug(bool setting)
		{
			// Sets, rather than flips, the string debug flag and reports it.
			StringTableManager.StringDebug = setting;
			PostToggleMessage("String debugging", StringTableManager.StringDebug);
		}

		public static void ShowVOIcons(bool setting)
		{
			// Sets whether voice-over icons appear in conversations and reports it.
			Conversation.ShowVOIcons = setting;
			PostToggleMessage("Show VO Icons", Conversation.ShowVOIcons);
		}

		[Cheat]
		public static void AttributeScore(Guid character, AttributeType attribute, int score)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStatsMutable>(character);
			// The given score is the desired total: the race and culture bonus is subtracted
			// before storing, so score 15 with a bonus of 2 stores 13 and the total reads 15.
			stats.SetAttributeValue(attribute, score - stats.GetAttributeRaceCultureBonus(attribute));
			Console.AddMessage("'" + stats.name + "' total " + attribute + " score set to " + score + ".");
		}

		[Cheat]
		[ScriptParam0("Target", "The character to affect.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Skill", "The skill to change.", "", "90b913bb-960f-4f6c-8394-d01796148367", Scripts.BrowserType.GameData)]
		public static void Skill(Guid character, Guid skillGuid, int score)
		{
			var stats = Scripts.GetComponentByGuid<CharacterStatsMutable>(character);
			var skill = Scripts.GetGameDataByGuid<SkillGameData>(skillGuid);

			// Same approach for skills: score 6 with a class and background bonus of 1 stores 5,
			// so the total reads 6.
			stats.SetSkill(skill, score - stats.GetClassBackgroundSkillBonus(skill));
			Console.AddMessage("'" + stats.name + "' total " + skill + " level set to " + score + ".");
		}

		/// <summary>
		/// Moves the clock forward to a time of day given in thousandths of an hour, so 13500 means
		/// 13.5 hours; the result is always an advance, never a rewind.
		/// </summary>
		[Cheat]
		public static void SetTime(int milliHours)
		{
			// The product of seconds per minute and minutes per hour, i.e. the number of seconds
			// in one hour; every position below is in seconds from the start of the day.
			var millisecondsPerHour = WorldTime.Instance.SecondsPerMinute * WorldTime.Instance.MinutesPerHour;

			var previousMillisecond = WorldTime.Instance.CurrentTime.Second +
				(WorldTime.Instance.CurrentTime.Minute * WorldTime.Instance.SecondsPerMinute) +
				(WorldTime.Instance.CurrentTime.HourOneIndexed * millisecondsPerHour);

			// Round to floor so we don't accidentally move the time foward an hour when we're at H:59:YYYY
			var missingMilliSeconds = (int)Mathf.Floor(millisecondsPerHour * (milliHours / 1000.0f)) - previousMillisecond;

			// A target before the current time wraps to the next day. With 3600 per hour and 24
			// hours, target 13500 gives floor(3600 × 13.5) = 48600; a current position of 50400
			// gives -1800, which becomes -1800 + 86400 = 84600 seconds to add.
			if (missingMilliSeconds < 0)
				missingMilliSeconds += (millisecondsPerHour * WorldTime.Instance.HoursPerDay);

			WorldTime.Instance.CurrentTime += GameTimeInterval.FromSeconds(missingMilliSeconds);
		}

		public static void SetCameraMoveDelta(float value) 
		{
			// The scroll speed is saved to prefs, so it persists across sessions.
			GameState.Option.ScrollSpeed = value;
			GameState.Option.SaveToPrefs();
		}
	
		public static void TogglePartyDebug()
		{
			// The party, relationship and disposition debug flags are on the PartyManager
			// instance; level scaling debug is static.
			PartyManager.Instance.PartyDebugEnabled = !PartyManager.Instance.PartyDebugEnabled;
			PostToggleMessage("Party debugging", PartyManager.Instance.PartyDebugEnabled);
		}

		public static void ToggleRelationshipDebug()
		{
			PartyManager.Instance.RelationshipDebugEnabled = !PartyManager.Instance.RelationshipDebugEnabled;
			PostToggleMessage("Relationship debugging", PartyManager.Instance.RelationshipDebugEnabled);
		}

		public static void ToggleDispositionDebug()
		{
			PartyManager.Instance.DispositionDebugEnabled = !PartyManager.Instance.DispositionDebugEnabled;
			PostToggleMessage("Disposition debugging", PartyManager.Instance.DispositionDebugEnabled);
		}

		public static void ToggleLevelScalingDebug()
		{
			PartyManager.LevelScalingDebugEnabled = !PartyManager.LevelScalingDebugEnabled;
			PostToggleMessage("Level Scaling debugging", PartyManager.LevelScalingDebugEnabled);
		}

		[Cheat]
		[ScriptParam0("Character", "The character to load.", "", Scripts.BrowserType.ObjectGuid)]
		public static void OpenInCharacterSheet(Guid character)
		{
			// Selects the character in the character sheet before showing it, so the window opens
			// on that character.
			var stats = Scripts.GetComponentByGuid<CharacterStats>(character);
			UISingletonHudWindow<UICharacterSheetManager>.Instance.SelectedObject = stats;
			UISingletonHudWindow<UICharacterSheetManager>.Instance.ShowWindow();
		}

		[Cheat]
		[ScriptParam0("Character", "The character to load.", "", Scripts.BrowserType.ObjectGuid)]
		public static void OpenInInventory(Guid character)
		{
			// Same pattern for the inventory window.
			var stats = Scripts.GetComponentByGuid<CharacterStats>(character);
			UISingletonHudWindow<UIInventoryManager>.Instance.SelectedObject = stats;
			UISingletonHudWindow<UIInventoryManager>.Instance.ShowWindow();
		}

		public static void SetRelationshipHistoryLimit(int limit)
		{
			// Sets the relationship history cap only when a PartyManager exists.
			if(PartyManager.Instance != null)
			{
				PartyManager.Instance.MaxRelationshipHistoryNodes = limit;
			}
		}

		public static void ToggleCharacterStatsDebug()
		{
			// Toggling goes through the setter so the message and its hint are posted in one
			// place.
			SetCharacterStatsDebug(!CharacterStats.DebugStats);
		}

		public static void SetCharacterStatsDebug(bool state)
		{
			CharacterStats.DebugStats = state;
			PostToggleMessage("CharacterStats debugging", CharacterStats.DebugStats, "See ToggleStatsDebugFeature to configure the output.");
		}

		public static void ToggleCharacterStatsDebugFeature(CharacterStats.DebugFlags flags)
		{
			// The feature counts as enabled if any bit in flags is set, so passing two flags with
			// only one on turns both off rather than swapping them.
			var enabled = (CharacterStats.ActiveDebugFlags & flags) != 0;
			SetCharacterStatsDebugFeature(flags, !enabled);
		}

		public static void SetCharacterStatsDebugFeature(CharacterStats.DebugFlags flags, bool state)
		{
			// OR sets the given bits and AND with the complement clears them, leaving the other
			// flags unchanged.
			if(state)
				CharacterStats.ActiveDebugFlags |= flags;
			else
				CharacterStats.ActiveDebugFlags &= ~flags;

			PostToggleMessage("CharacterStats " + flags + " flag", state);
		}

		public static void ToggleCharacterStatsDebugSticky()
		{
			// Stickiness is toggled through its setter, which reports the new value.
			SetCharacterStatsDebugSticky(!CharacterStats.DebugSticky);
		}

		public static void SetCharacterStatsDebugSticky(bool state)
		{
			CharacterStats.DebugSticky = state;
			PostToggleMessage("CharacterStats debugging stickiness", CharacterStats.DebugSticky);
		}

		[Cheat]
		public static void ToggleResourceLimit()
		{
			// Passes the current ignore flag as the new enabled value: when limits are ignored
			// (true), SetResourceLimit(true) stops ignoring them, and the reverse, so each call
			// flips the state.
			SetResourceLimit(GameState.Instance.IgnoreResourceLimits);
		}

		[Cheat]
		public static void SetResourceLimit(bool enabled)
		{
			// enabled describes whether limits apply, so it is stored inverted; the message is
			// labelled with the ignore flag and reads ON when limits are off.
			GameState.Instance.IgnoreResourceLimits = !enabled;
			PostToggleMessage("no_spell_limits", GameState.Instance.IgnoreResourceLimits);
		}
		/// <summary>
		/// Kept as an alias that runs ToggleResourceLimit.
		/// </summary>
		[Cheat, Obsolete("Old name, only to preserve workflows.")]
		public static void ToggleSpellLimit()
		{
			ToggleResourceLimit();
		}

		[Cheat]
		[ScriptParam0("Character", "The character to affect.", "", Scripts.BrowserType.ObjectGuid)]
		public static void ResetAICooldowns(Guid character)
		{
			// Clears all cooldowns on the character's AI controller.
			var controller = Scripts.GetComponentByGuid<AIController>(character);
			controller.ClearCooldowns();
		}

		[Cheat]
		[ScriptParam0("Character", "The character to affect.", "", Scripts.BrowserType.ObjectGuid)]
		public static void SetAutoAttackState(Guid character, AutoAttackState autoType)
		{
			var guy = Scripts.GetComponentByGuid<PartyMember>(character);
			// Sets the member's auto-attack enabled state directly.
			guy.AutoAttackSettings.EnabledState = autoType;
		}

		[Cheat]
		public static void UnlockAllMaps()
		{
			// Iterates every MapType value and skips None and maps marked DeveloperOnly.
			var levels = Enum.GetValues(typeof(MapType));
			foreach(MapType level in levels)
			{
				// We are doing a manual check for this so we don't unlock developer-notes maps.
				if(level != MapType.None && WorldMap.Instance.GetVisibility(level) != MapVisibilityType.DeveloperOnly)
					WorldMap.Instance.SetVisibility(level, MapVisibilityType.Unlocked);
			}
		}

		/// <summary>
        /// This function turns on the fog of war and tries to get all of the UI showing so you can
        /// move the camera around. Works when in or out of cutscenes!
        /// </summary>
		[Cheat]
        public static void FreeCamera()
        {
			// Two passes are made; anything still running after the first pass of cutscene,
			// conversation and window shutdown gets a second attempt.
			for(int i = 0; i < 2; ++i)
			{
				Cutscene.ForceEndAllCutscenes(true);
				ConversationManager.Instance.KillAll();
				UIWindowManager.Instance.CloseAllWindows();
			}

			// prevent cutscene shot from forcing disallow cursor input
			CutsceneShotScript.KillCoroutine = true;

			// make sure fog is on
			if(FogOfWarRender.Instance)
				FogOfWarRender.Instance.gameObject.SetActive(true);

			// Window visibility handling and player camera control are forced back on, then the
			// HUD is shown and the cursor reset, each only when its singleton exists.
			UIWindowManager.ForceFullEnableWindowVisibilityHandling();
			if(CameraControl.Instance)
				CameraControl.Instance.ForceFullEnablePlayerControl();

			if(InGameHUD.Instance)
				InGameHUD.Instance.ForceShowUI();

			if(GameCursor.Instance)
				GameCursor.Instance.ResetShowCursor();
        }

		public static void DeletePrefs()
		{
			// Removes every PlayerPrefs key, including options saved to prefs and the external
			// crash directory.
			PlayerPrefs.DeleteAll();
		}

		[Cheat]
		public static void SetLocalizationDebug(bool val)
		{
			Conversation.LocalizationDebuggingEnabled = val;
			PostToggleMessage("Localization debugging", Conversation.LocalizationDebuggingEnabled);
		}

		public static void E3()
		{
			// Adds or removes the 'e3' entry in the test argument set Conditionals reads, and
			// reports the new state.
			if(Conditionals.s_TestCommandLineArgs.Contains("e3")) // E3 replayability
			{
				Console.AddMessage("E3 Mode Inactive");
				Conditionals.s_TestCommandLineArgs.Remove("e3");
			}
			else
			{
				Console.AddMessage("E3 Mode Active");
				Conditionals.s_TestCommandLineArgs.Add("e3");
			}
		}

		public static void BB()
		{
			// Flips BackerBetaMode on GameState, printing the resulting state.
			if(GameState.BackerBetaMode)
			{
				Console.AddMessage("Backer Beta Mode Inactive");
				GameState.BackerBetaMode = false;
			}
			else
			{
				Console.AddMessage("Backer Beta Mode Active");
				GameState.BackerBetaMode = true;
			}
		}
		
		[Cheat]
		public static void FreeRecipesToggle()
		{
			// Flips the static free-recipes flag on RecipeData and reports it.
			RecipeData.FreeRecipes = !RecipeData.FreeRecipes;
			PostToggleMessage("free_recipes", RecipeData.FreeRecipes);
		}
		
		[Cheat]
		public static void ManageParty()
		{
			// Toggles the party manager window in its scripted mode.
			UISingletonHudWindow<UIPartyManager>.Instance.ToggleScripted();
		}

		public static void LockMapTooltips(bool state)
		{
			// Sets whether map tooltips are locked and reports it.
			UIMapTooltipManager.Locked = state;
			PostToggleMessage("Map tooltips locked", UIMapTooltipManager.Locked);
		}

		public static void SetZoomRange(float min, float max)
		{
			// Each bound is clamped to 0.1–3.0 on its own before both are saved to prefs.
			GameState.Option.MinZoom = Mathf.Clamp(min, 0.1f, 3.0f);
			GameState.Option.MaxZoom = Mathf.Clamp(max, 0.1f, 3.0f);
			GameState.Option.SaveToPrefs();
		}

		public static void ToggleIgnoreZoomRange()
		{
			// Both ignore flags take the same value, so ignoring the maximum zoom-out follows the
			// zoom-range setting after each call.
			SyncCameraOrthoSettings.s_IgnoreCameraZoomRange = !SyncCameraOrthoSettings.s_IgnoreCameraZoomRange;
			SyncCameraOrthoSettings.s_IgnoreMaxZoomOut = SyncCameraOrthoSettings.s_IgnoreCameraZoomRange;
		}

		public static void UseStaticWindowSize(bool isStatic)
		{
			// Writes the static window-size flag on SyncCameraOrthoSettings.
			SyncCameraOrthoSettings.m_staticWindowSize = isStatic;
		}

		public static void Occlusion()
		{
			AlphaControl.OcclusionEnabled = !AlphaControl.OcclusionEnabled;
			Console.AddMessage("Occlusion: " + AlphaControl.OcclusionEnabled);

			var alphaControls = ResourceManager.FindObjectsOfType<AlphaControl>();

			// After the global flag flips, each AlphaControl reapplies its own DrawOcclusion
			// setting so existing objects pick up the change right away.
			for(int i = 0; i < alphaControls.Length; i++)
				alphaControls[i].EnableOcclusion(alphaControls[i].DrawOcclusion);
		}

		public static void SetMaxQueuedFrames(int frames)
		{
			// Writes Unity's QualitySettings.maxQueuedFrames directly.
			QualitySettings.maxQueuedFrames = frames;
		}

		public static void MultiSamples(int multiSamples)
		{
			// Stores the sample count and saves prefs; PrintMultiSamples reads it back.
			GameState.Option.MultiSamples = multiSamples;
			GameState.Option.SaveToPrefs();
		}

		public static void PrintMultiSamples()
		{
			Console.AddMessage("MultiSamples: " + GameState.Option.MultiSamples);
		}

		public static void AO()
		{
			// Flips ambient occlusion and prints it; unlike MultiSamples, prefs are not saved
			// here.
			GameState.Option.AO = !GameState.Option.AO;
			Console.AddMessage("AO: " + GameState.Option.AO);
		}

		public static void AuditSaveGame()
		{
			var builder = string.Empty;

			try
			{
				var absoluteFileName = SaveLoadUtils.SaveGamePath;
				absoluteFileName = FileUtility.CombinePath(absoluteFileName, "SaveGameAudit");

				// Find the next free name.
				var uniqueName = absoluteFileName;
				var i = 1;
				// Picks the first free name: SaveGameAudit.csv, then SaveGameAudit01.csv,
				// SaveGameAudit02.csv and so on, formatted with the invariant culture.
				while(File.Exists(uniqueName + ".csv"))
				{
					uniqueName = absoluteFileName + i.ToStringInvariant("#00");
					++i;
				}
				absoluteFileName = uniqueName + ".csv";

				File.WriteAllText(absoluteFileName, builder);
				// Process.Start on the file opens it in the system's associated application; any
				// IO or launch exception is logged instead of reaching the console.
				System.Diagnostics.Process.Start(absoluteFileName);
			}
			catch(Exception e)
			{
				Debug.LogException(e);
			}
		}

		public static void ClipCursor(bool active)
		{
			// The option is stored and saved to prefs before the cursor clip is applied, and the
			// message reports the stored option.
			GameState.Option.SetOption(GameOption.BoolOption.CLIP_CURSOR, active);

			GameState.Option.SaveToPrefs();

			WinCursor.Clip(true);
			PostToggleMessage("Clip cursor", GameState.Option.GetOption(GameOption.BoolOption.CLIP_CURSOR));
		}

		public static void GetTransform(string objectName)
		{
			// Names are compared exactly and case-sensitively, and one block is appended per
			// match, so every duplicate appears; the text goes to the Unity log and to an
			// on-screen label anchored top-left at (0.05, 0.95).
			var obj = ResourceManager.FindObjectsOfType<GameObject>();

			string transform = string.Empty;

			foreach(var o in obj)
			{
				if(o.name != objectName)
					continue;

				if(o != null)
				{
					transform += objectName + " Transform (Parent: " + (o.transform.parent ? o.transform.parent.name : "none") + "):\n" +
						"Local Position: " + o.transform.localPosition.x + ", " + o.transform.localPosition.y + ", " + o.transform.localPosition.z +
						"\nLocal Rotation: " + o.transform.localRotation.eulerAngles.x + ", " + o.transform.localRotation.eulerAngles.y + ", " + o.transform.localRotation.eulerAngles.z +
						"\nLocal Scale: " + o.transform.localScale.x + ", " + o.transform.localScale.y + ", " + o.transform.localScale.z +
						"\nWorld Position: " + o.transform.position.x + ", " + o.transform.position.y + ", " + o.transform.position.z +
						"\nWorld Rotation: " + o.transform.rotation.eulerAngles.x + ", " + o.transform.rotation.eulerAngles.y + ", " + o.transform.rotation.eulerAngles.z +
						"\nWorld Scale: " + o.transform.lossyScale.x + ", " + o.transform.lossyScale.y + ", " + o.transform.lossyScale.z + "\n\n";
				}
			}

			Debug.Log(transform);

			UIDebug.Instance.SetText("TransformDebug", transform, Color.white, 0.05f, 0.95f);
			UIDebug.Instance.SetTextPosition("TransformDebug", 0.05f, 0.95f, IUIWidgetPivot.TopLeft);
		}

		[Cheat]
		public static void FowDebug(bool value)
		{
			// The debug flag lives on the FogOfWar instance, so without one nothing changes.
			if(FogOfWar.Instance)
            {
				FogOfWar.Instance.DebugActive = value;
				PostToggleMessage("FOW debugging", FogOfWar.Instance.DebugActive);
			}
		}

		public static void SetMaxFPS(int value)
		{
			// Application.targetFrameRate applies as given; -1 restores the platform default.
			Application.targetFrameRate = value;
		}
		public static void PrintMaxFPS()
		{
			Console.AddMessage("FPS Cap: " + Application.targetFrameRate);
		}
		
		// Builds a listing of all UnityEngine.Object's for debugging purposes.
		private static string GetAllObjectDebugString()
		{
			// GameObjects and Components are counted by type test; everything else, such as
			// materials or textures, falls into Other.
			UnityEngine.Object[] all = ResourceManager.FindObjectsOfType<UnityEngine.Object>();
			List<UnityEngine.Object> list = new List<UnityEngine.Object>(all);

			int gameObjectCount = list.FindAll(obj => obj as GameObject != null).Count;
			int componentCount = list.FindAll(obj => obj as UnityEngine.Component != null).Count;
			int otherCount = all.Length - gameObjectCount - componentCount;

			string result = "-----------------------------------------------------------------------------------------------------------\n";
			result += " BEGIN OBJECT DEBUG: Count = " + all.Length + ", GameObject = " + gameObjectCount + ", Component = " + componentCount + ", Other = " + otherCount + "\n";
			result += "-----------------------------------------------------------------------------------------------------------------\n\n";

			// Sorting by the type's hash code groups objects of the same type together, but the
			// order between types is arbitrary; null entries sort with hash 0.
			list.Sort((a, b) => ((a != null) ? a.GetType().GetHashCode() : 0).CompareTo((b != null) ? b.GetType().GetHashCode() : 0));

			foreach(UnityEngine.Object o in list)
			{
				if(o == null)
				{
					result += "\t- NULL OBJECT\n";
				}
				else
				{
					result += "  - Type: " + o.GetType() + ",   Name: " + o.name;

					Transform t = null;
					if(o as GameObject != null)
						t = (o as GameObject).transform;
					else if(o as UnityEngine.Component != null)
						t = (o as UnityEngine.Component).transform;

					// Climbs to the hierarchy root, so 'Parent' shows the top-level object rather
					// than the direct parent; objects with no transform print no parent.
					while(t != null && t.parent != null)
					{
						t = t.parent;
					}

					if(t)
						result += ",   Parent: " + t.name;

					result += "\n";
				}
			}
			
			result += "------------------------------------\n";
			result += "         END OBJECT DEBUG \n";
			result += "------------------------------------\n";

			return result;
		}

		public static void LogAllObjectDebug()
		{
			// The full listing goes only to the Unity log, not to the console.
			Debug.Log(GetAllObjectDebugString());
		}
		
		public static void ToggleObjectHierarchy()
		{
			// Flips the static switch on ObjectHierarchyDebugger.
			ObjectHierarchyDebugger.Enabled = !ObjectHierarchyDebugger.Enabled;
		}
		
		public static void Eval(string conditional)
		{
			// Prints the conditional text with its evaluated result.
			Console.AddMessage(conditional + " = " + CommandLineRun.EvaluateConditional(conditional));
		}

		public static void FindConditional(string name)
		{
			bool found = false;
			Console.AddMessage(string.Empty);
			Console.AddMessage("Find conditionals named like '" + name + "':", Color.green);

			// Lists methods returned by reflection on Conditionals whose names contain the text,
			// showing parameter names without their types.
			IEnumerable<MethodInfo> methods = typeof(Conditionals).GetMethods();
			foreach(var method in methods)
			{
				if(method.Name.Contains(name, StringComparison.OrdinalIgnoreCase))
				{
					Console.AddMessage(method.Name + " " + TextUtils.FuncJoin(pi => pi.Name, method.GetParameters(), " "));
					found = true;
				}
			}

			if(!found)
				Console.AddMessage("No conditionals found.");

			Console.AddMessage(string.Empty);
		}

		[Cheat]
		public static void KillAllEnemies()
		{
			// Walks from the end so that, if a kill removes its entry from
			// ActiveFactionComponents, earlier entries are still visited; only components hostile
			// to the player are killed.
			for(int i = Faction.ActiveFactionComponents.Count - 1; i >= 0; --i)
			{
				if(Faction.ActiveFactionComponents[i].GetRelationshipToPlayer() == Relationship.Hostile)
				{
					var health = Faction.ActiveFactionComponents[i].GetComponent<Health>();
					if(health != null)
					{
						health.Kill();
					}
				}
			}
		}

		public static void SetMaxAutosaves(int quantity)
		{
			// Stores the autosave limit and reports it per character.
			GameState.Option.MaxAutosaves = quantity;
			Console.AddMessage(quantity.ToString() + " autosaves will be kept per character.");		
		}

		public static void RecacheSavegames()
		{
			SaveLoadManager.RecacheSaveGames();
		}

		public static void RecacheExportedCharacters()
		{
			CharacterExporter.RecacheCharacters();
		}

		[Cheat]
		public static void TransferControl(GameObject target)
		{
			// Nothing happens when the target is already the player character.
			if(GameState.PlayerCharacter != target)
			{
				var player = GameState.PlayerCharacter.GetComponent<Player>();
				var partyMember = GameState.PlayerCharacter.GetComponent<PartyMember>();
				var inventory = GameState.PlayerCharacter.GetComponent<PlayerInventory>();
				var poi = GameState.PlayerCharacter.GetComponent<PointOfInterest>();
				var port = GameState.PlayerCharacter.GetComponent<Portrait>();

				// The five player-specific components are disabled before being destroyed so they
				// stop running in the meantime.
				player.enabled = false;
				partyMember.enabled = false;
				inventory.enabled = false;
				poi.enabled = false;
				port.enabled = false;

				//Copy Portrait
				ComponentUtils.CopyComponent<Portrait>(port, target);

				ResourceManager.DestroyComponent(player);
				ResourceManager.DestroyComponent(partyMember);
				ResourceManager.DestroyComponent(inventory);
				ResourceManager.DestroyComponent(poi);
				ResourceManager.DestroyComponent(port);

				// The old character leaves the party before the target joins, so the two are not
				// party members at once.
				PartyManager.Instance.RemoveFromParty(partyMember.gameObject);


				ResourceManager.AddComponent<Player>(target);
				ResourceManager.AddComponent<PartyMember>(target);
				ResourceManager.AddComponent<PointOfInterest>(target);
				ResourceManager.AddComponent<PlayerInventory>(target);

				// GetComponentsInChildren with true includes inactive children, and [0] takes the
				// first one found, which the AddComponent calls above provide.
				target.GetComponentsInChildren<Portrait>(true)[0].enabled = true;
				target.GetComponentsInChildren<Player>(true)[0].enabled = true;
				target.GetComponentsInChildren<PartyMember>(true)[0].enabled = true;
				target.GetComponentsInChildren<PlayerInventory>(true)[0].enabled = true;
				target.GetComponentsInChildren<PointOfInterest>(true)[0].enabled = true;

				PartyManager.Instance.AddToParty(target, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
			}
		}

		[Cheat]
		public static void TransferControl(Guid targetGuid)
		{
			// Resolves the Guid to an object and hands it to the GameObject overload.
			var obj = InstanceID.GetObjectByID(targetGuid);
			TransferControl(obj);
		}

		[Cheat]
		public static void TransferControlToHoveredCharacter()
		{
			// Uses whatever character is under the cursor as the target.
			var targetGo = GameCursor.CharacterUnderCursor;
			TransferControl(targetGo);
		}

		public static void Exec(string filename)
		{
			string[] lines = null;
			// The extension is always forced to .txt, so 'warmup' and 'warmup.bat' both look for
			// 'warmup.txt'.
			filename = Path.ChangeExtension(filename, ".txt");

			var absolutePath = FileUtility.CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
				FileUtility.CombinePath("Pillars of Eternity II", "Batch Files"));
			var cachedAbsolutePath = FileUtility.CombinePath(Application.dataPath, FileUtility.CombinePath("data", "batchfiles"));

			string uncachedPath = FileUtility.CombinePath(absolutePath, filename);
			// The folder under the user's Documents is checked before the one under
			// Application.dataPath, so a user file overrides a shipped file of the same name.
			if(File.Exists(uncachedPath))
			{
				lines = File.ReadAllLines(uncachedPath);
			}
			else
			{
				string cachedPath = FileUtility.CombinePath(cachedAbsolutePath, filename);
				if(File.Exists(cachedPath))
				{
					lines = File.ReadAllLines(cachedPath);
				}
			}
			
			if(lines == null)
			{
                Console.AddMessage("Couldn't find batch file '" + filename + "' in '" + absolutePath + "' or '" + cachedAbsolutePath + "'.", Color.red);
				return;
			}

			// The program is registered under the .txt file name, which StopExec matches against.
			CommandLineRun.RunCommands(filename, lines);
		}

		public static void PrintExecs()
		{
			Console.AddMessage("Running Batch Programs:");
			var programs = CommandLineRun.RunningBatchPrograms;

			// Prints each running batch program's debug string, or '[none]' when no program is
			// running.
			if(programs.Count > 0)
			{
				foreach(var program in programs)
				{
					Console.AddMessage(" • " + program.GetDebugString());
				}
			}
			else
				Console.AddMessage("[none]");
		}

		public static void ToggleExecDebug()
		{
			// Flips the batch program debug display and reports it.
			GameState.ShowBatchProgramDebug = !GameState.ShowBatchProgramDebug;
			PostToggleMessage("Exec Debug", GameState.ShowBatchProgramDebug);
		}

		public static void StopExec(string filename)
		{
			var programs = CommandLineRun.RunningBatchPrograms;
			filename = Path.ChangeExtension(filename, ".txt");

			// Names are compared ignoring case after the same .txt normalisation as Exec; every
			// running program with that name is stopped, walking backwards so indices stay valid
			// if stopping removes entries.
			for(int i = programs.Count - 1; i >= 0; --i)
			{
				if(programs[i].Filename.Equals(filename, StringComparison.OrdinalIgnoreCase))
				{
					CommandLineRun.StopBatchProgram(programs[i]);
				}
			}
		}

		public static void StopAllExecs()
		{
			CommandLineRun.StopAllBatchPrograms();
		}

		public static void Cls()
		{
			// Clears all text from the console window.
			UIConsole.Instance.ClearAll();
		}

		[Cheat]
		public static void SetForceCombat(bool state)
		{
			// Sets, rather than flips, forced combat mode and reports it.
			GameState.ForceCombatMode = state;
			PostToggleMessage("forced_combat_mode", GameState.ForceCombatMode);
		}

		public static void Cosmic(string code)
		{
			PromotionalUnlockTracker.Instance.ActivateCosmicCode(code);
		}

		public static void BindCommand(string key, string command)
		{
			// The key text is parsed with KeyControl.ParseNatural, and the command string is
			// stored for that key.
			DebugHotkeyBindings.Bind(KeyControl.ParseNatural(key), command);
		}

		public static void UnbindCommand(string key)
		{
			var keyControl = KeyControl.ParseNatural(key);
			// Only a key that is currently bound is unbound; otherwise the red message reports
			// that nothing was bound.
			if(DebugHotkeyBindings.IsBound(keyControl))
				DebugHotkeyBindings.Unbind(keyControl);
			else
				Console.AddMessage("No hotkey is currently bound to '" + key + "'.", Color.red);
		}

		public static void ClearBoundCommands()
		{
			DebugHotkeyBindings.ClearBindings();
		}

		public static void ShowCommandBindings()
		{
			DebugHotkeyBindings.OutputToConsole();
		}

		public static void ToggleOnScreenErrors()
		{
			// Toggles the UIDebug component itself, which hides or shows its on-screen text.
			UIDebug.Instance.enabled = !UIDebug.Instance.enabled;
			PostToggleMessage("On-Screen Errors", UIDebug.Instance.enabled);
		}

		public static void SetThreadCulture(string culture)
		{
			// The CultureInfo constructor throws CultureNotFoundException for an unknown name; the
			// culture affects number and date formatting on the current thread.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(culture);
		}

		public static void ToggleNavMeshVisible()
		{
			// ToggleVisibleCameraLayer returns the new visibility, which is what the message
			// reports.
			PostToggleMessage("Walk Mesh Visible", DynamicsCamera.ToggleVisibleCameraLayer(LayerUtility.FindLayerValue("Walkable")));
		}

		public static void ToggleWallMeshVisible()
		{
			// Same as the walk mesh toggle, for the 'Wall' layer.
			PostToggleMessage("Wall Mesh Visible", DynamicsCamera.ToggleVisibleCameraLayer(LayerUtility.FindLayerValue("Wall")));
		}

		[Cheat]
		public static void SetRandomEncountersEnabled(bool state)
		{
			MapEncounterData.DebugRandomEncountersDisabled = !state;
			// enabled is stored inverted in the disabled flag, while the message reports enabled
			// itself.
			PostToggleMessage("Random Encounters", state);
		}

		public static void ToggleShowFrameTime()
		{
			// The frame time display is on the OnyxBehaviorManager instance; the two profiling
			// flags below are static.
			OnyxBehaviorManager.Instance.ShowFrameTime = !OnyxBehaviorManager.Instance.ShowFrameTime;
			PostToggleMessage("Show Frame Time", OnyxBehaviorManager.Instance.ShowFrameTime);
		}

		public static void TogglePseudoDeepProfile()
		{
			OnyxBehaviorManagerBase.PseudoDeepProfile = !OnyxBehaviorManagerBase.PseudoDeepProfile;
			PostToggleMessage("Pseudo Deep Profile", OnyxBehaviorManagerBase.PseudoDeepProfile);
		}

		public static void ToggleOnyxGUIDebug()
		{
			OnyxBehaviorManagerBase.DebugOnyxGUI = !OnyxBehaviorManagerBase.DebugOnyxGUI;
			PostToggleMessage("Onyx GUI Debug", OnyxBehaviorManagerBase.DebugOnyxGUI);
		}

		public static void ToggleAnimationOptimization()
		{
			// Flips the static culling flag on AnimationPlayer and reports it.
			AnimationPlayer.s_cullUpdateTransforms = !AnimationPlayer.s_cullUpdateTransforms;
			PostToggleMessage("Animation Optimization", AnimationPlayer.s_cullUpdateTransforms);
		}

		public static void FXFade(float f)
		{
			// Clamp01 keeps the opacity within 0–1, so 1.5 stores 1 and -0.2 stores 0.
			f = Mathf.Clamp01(f);
			GameState.Option.FXPauseOpacity = f;
			Console.AddMessage("FX Pause Opacity Set to: " + f + " default(.2)");
		}

		public static void TogglePanelClippingDebug()
		{
			UIPanel.ClippingDebug = !UIPanel.ClippingDebug;
			// Flips the static panel clipping debug flag and reports it.
			PostToggleMessage("PanelClip Debug", UIPanel.ClippingDebug);
		}

		public static void DumpPanelsWidgets()
		{
			using(var writer = new StreamWriter(new FileStream("D:/paneldump.txt", FileMode.Create, FileAccess.Write)))
			{
				// Writes each panel's name after '-', then each of its widgets on a tab-indented
				// line, printing '*null*' for missing widgets.
				foreach(UIPanel panel in UnityEngine.Object.FindObjectsOfType<UIPanel>())
				{
					writer.Write('-');
					writer.WriteLine(panel.name);
					foreach(UIWidget widget in panel)
					{
						writer.Write('\t');
						writer.WriteLine(widget == null ? "*null*" : widget.name);
					}
				}
			}
		}

		public static void DumpUiFromHovered()
		{
			// Starts at the nearest UIPanel above the hovered UI object and writes its whole
			// subtree; nothing is written when no UI object is hovered.
			if(GameCursor.UiObjectUnderCursor)
			{
				using(var writer = new StreamWriter(new FileStream("D:/uidump.txt", FileMode.Create, FileAccess.Write)))
				{
					var panel = GameCursor.UiObjectUnderCursor.GetComponentInParent<UIPanel>();
					DumpUiHelper(panel.gameObject, writer, string.Empty);
				}
			}
		}

		/// <summary>
		/// Writes one object's name and local transform, then mesh, panel and widget details when
		/// those components exist, and recurses depth-first into the children with one more tab of
		/// indent per level.
		/// </summary>
		private static void DumpUiHelper(GameObject obj, StreamWriter writer, string indent)
		{
			Transform trans = obj.transform;

			string innerIndent = indent + '\t';

			writer.Write(indent);
			writer.Write('-');
			writer.WriteLine(obj.name);
			writer.Write(innerIndent);
			writer.Write("T: ");
			writer.WriteLine(trans.localPosition);
			writer.Write(innerIndent);
			writer.Write("R: ");
			writer.WriteLine(trans.localRotation.eulerAngles);
			writer.Write(innerIndent);
			writer.Write("S: ");
			writer.WriteLine(trans.localScale);

			MeshFilter meshFilter = obj.GetComponent<MeshFilter>();
			if(meshFilter != null)
			{
				// The z range and average cover all vertices; alpha statistics start at min 1 and
				// max 0 so the first colour sets both, and are gathered only when the mesh has
				// vertex colours.
				Vector3[] vertices = meshFilter.mesh.vertices;
				Color[] colors = meshFilter.mesh.colors;
				float minZ = float.MaxValue;
				float maxZ = float.MinValue;
				float totZ = 0;
				float minA = 1;
				float maxA = 0;
				float avgA = 0;

				for(int i = 0; i < meshFilter.mesh.vertexCount; ++i)
				{
					totZ += vertices[i].z;
					minZ = Mathf.Min(minZ, vertices[i].z);
					maxZ = Mathf.Max(maxZ, vertices[i].z);

					if(colors.Length > 0)
					{
						avgA += colors[i].a;
						minA = Mathf.Min(minA, colors[i].a);
						maxA = Mathf.Max(maxA, colors[i].a);
					}
				}

				writer.Write(innerIndent);
				writer.Write("MeshFilter.mesh.vertexCount: ");
				writer.WriteLine(meshFilter.mesh.vertexCount);
				writer.Write(innerIndent);
				writer.Write("MeshFilter.mesh.z: { min: ");
				writer.Write(minZ);
				writer.Write(", max: ");
				writer.Write(maxZ);
				writer.Write(", avg: ");
				// The average is the total over the vertex count; for a mesh with no vertices the
				// float division yields NaN.
				writer.Write(totZ / meshFilter.mesh.vertexCount);
				writer.WriteLine(" }");

				if(colors.Length > 0)
				{
					writer.Write(innerIndent);
					writer.Write("MeshFilter.mesh.a: { min: ");
					writer.Write(minA);
					writer.Write(", max: ");
					writer.Write(maxA);
					writer.Write(", avg: ");
					writer.Write(avgA / meshFilter.mesh.vertexCount);
					writer.WriteLine(" }");
				}
			}

			var panel = obj.GetComponent<UIPanel>();
			if(panel != null)
			{
				writer.Write(innerIndent);
				writer.Write("UIPanel.alpha: ");
				writer.WriteLine(panel.alpha);

				// The clip range is written only for panels that clip.
				if(panel.clipping != UIPanel.ClippingMethod.None)
				{
					writer.Write(innerIndent);
					writer.Write("UIPanel.clipRange: ");
					writer.WriteLine(panel.clipRange);
				}
			}

			var widget = obj.GetComponent<IUIWidget>();
			if(widget != null)
			{
				writer.Write(innerIndent);
				writer.Write("IUIWidget.color: ");
				writer.WriteLine(widget.color);
			}

			// Recursion passes the deeper indent, so each nesting level adds one tab.
			foreach(Transform t in obj.transform)
			{
				DumpUiHelper(t.gameObject, writer, innerIndent);
			}
		}

		public static void LogConversationsTo(string filename)
		{
			// Stores the log file name on the GameState instance.
			GameState.Instance.LogConversationsToFile = filename;
		}

		public static void PrintConversationWordCount()
		{
			// Prints the word count the GameState instance has accumulated.
			Console.AddMessage("Approximate Playthrough Conversation Word Count: " + GameState.Instance.WordCountSeen);
		}

		public static void ToggleLights()
		{
			// The render flag holds the disabled state, so the message reports its negation, i.e.
			// whether lights are shown.
			GameRender.DisableLights = !GameRender.DisableLights;
			PostToggleMessage("Scene Lights", !GameRender.DisableLights);
		}

		public static void ToggleParticles()
		{
			GameRender.DisableParticles = !GameRender.DisableParticles;
			PostToggleMessage("Scene Particles", !GameRender.DisableParticles);
		}

		public static void ToggleWeatherEffects()
		{
			if(WeatherManager.Instance != null)
			{
				var weatherEffects = WeatherManager.Instance.WeatherEffects;
				if(weatherEffects != null)
				{
					// EffectsDisabled is read before the change and passed as the new enabled
					// value, so the effects flip; the message reports that same value.
					var enabled = weatherEffects.EffectsDisabled;
					weatherEffects.SetEffectsEnabled(enabled);
					PostToggleMessage("Weather Effects", enabled);
				}
			}
		}

		public static void ToggleShadows()
		{
			GameRender.DisableShadows = !GameRender.DisableShadows;
			// Besides the render flag, Unity's global shadow quality is set to Disable or All to
			// match.
			QualitySettings.shadows = GameRender.DisableShadows ? ShadowQuality.Disable : ShadowQuality.All;
			PostToggleMessage("Shadows", !GameRender.DisableShadows);
		}

		public static void ToggleVegetation()
		{
			// Vegetation and hair transparency follow the same disabled-flag pattern as lights.
			GameRender.DisableVegetation = !GameRender.DisableVegetation;
			PostToggleMessage("Scene Vegetation", !GameRender.DisableVegetation);
		}

		public static void ToggleHairTransparency()
		{
			GameRender.DisableHairTransparencyInGameView = !GameRender.DisableHairTransparencyInGameView;
			PostToggleMessage("Hair Transparency In Game View", !GameRender.DisableHairTransparencyInGameView);
		}

		public static void ToggleOceanMaskQuality()
		{
			GameRender.OceanMaskQualityHigh = !GameRender.OceanMaskQualityHigh;
			PostToggleMessage("Ocean Mask Quality High", !GameRender.OceanMaskQualityHigh);
		}

		public static void ToggleOcclusionQuality()
		{
			GameRender.OcclusionQualityHigh = !GameRender.OcclusionQualityHigh;
			PostToggleMessage("Occlusion Quality High", !GameRender.OcclusionQualityHigh);
		}

		public static void KeyDown(KeyCode keyCode)
		{
			// Forces the key down in GameInput; inside a batch program a default WaitForFrames
			// becomes the program's pending yield.
			GameInput.ForceKeyDown(keyCode);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}

		public static void KeyUp(KeyCode keyCode)
		{
			// Releases a key that KeyDown forced, with the same wait inside batch programs.
			GameInput.ReleaseForcedKey(keyCode);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}

		public static void KeyPress(KeyCode keyCode)
		{
			// Press and release happen in one call, and inside a batch program the pending yield
			// is WaitForFrames(2) rather than the default.
			GameInput.ForceKeyDown(keyCode);
			GameInput.ReleaseForcedKey(keyCode);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames(2);
		}

		public static void MouseToScreen(float x, float y)
		{
			// The given screen coordinates are converted to window coordinates and rounded to
			// whole pixels before the cursor moves.
			var screenXy = WindowsUtilities.ScreenToWindow(new Vector2(x, y));
			WindowsUtilities.SetRelativeCursorPos(Mathf.RoundToInt(screenXy.x), Mathf.RoundToInt(screenXy.y));
		}

		public static void MouseToWorld(float x, float y, float z)
		{
			// The world point is projected through the main camera to screen space, then converted
			// to window coordinates.
			var screenXy = OnyxMainCamera.MainCamera.WorldToScreenPoint(new Vector3(x, y, z));
			screenXy = WindowsUtilities.ScreenToWindow(screenXy);
			WindowsUtilities.SetRelativeCursorPos(Mathf.RoundToInt(screenXy.x), Mathf.RoundToInt(screenXy.y));
		}

		[ScriptParam0("Object", "The object to snap to.", "", Scripts.BrowserType.ObjectGuid)]
		public static void MouseToObject(Guid instanceId)
		{
			// Same projection as MouseToWorld, using the object's current position.
			var obj = Scripts.GetObjectByGuid(instanceId);
			var worldPos = obj.transform.position;

			var screenXy = OnyxMainCamera.MainCamera.WorldToScreenPoint(worldPos);
			screenXy = WindowsUtilities.ScreenToWindow(screenXy);
			WindowsUtilities.SetRelativeCursorPos(Mathf.RoundToInt(screenXy.x), Mathf.RoundToInt(screenXy.y));
		}

		public static void MouseToUiElement(string path)
		{
			Transform element = null;
			// Each UIRoot is tried in turn and the first one containing the path is used; if none
			// does, NullReferenceException is thrown naming the path.
			foreach(var uiRoot in UIRoot.list)
			{
				element = HierarchyUtility.FindChild(uiRoot.transform, path);
				if(element != null)
					break;
			}
			if(element == null)
				throw new NullReferenceException("Failed to find the UI element '" + path + "'.");

			// The cursor goes to the centre of the element's widget bounds, converted from local
			// to world space and projected through the UI camera.
			var bounds = NGUIMath.CalculateRelativeWidgetBounds(element);
			var localPos = element.TransformPoint(bounds.center);
			var screenPos = InGameUIManager.NGUICamera.WorldToScreenPoint(localPos);
			screenPos = WindowsUtilities.ScreenToWindow(screenPos);
			WindowsUtilities.SetRelativeCursorPos(Mathf.RoundToInt(screenPos.x), Mathf.RoundToInt(screenPos.y));
		}

		public static void MouseUp(int buttonIndex)
		{
			// Sends a mouse-up for the button; inside a batch program a default WaitForFrames is
			// queued, as for MouseDown and MouseClick.
			WindowsUtilities.SendMouseUp(buttonIndex);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}

		public static void MouseDown(int buttonIndex)
		{
			WindowsUtilities.SendMouseDown(buttonIndex);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}

		public static void MouseClick(int buttonIndex)
		{
			// Down and up are sent back to back, and inside a batch program only the default wait
			// follows.
			WindowsUtilities.SendMouseDown(buttonIndex);
			WindowsUtilities.SendMouseUp(buttonIndex);
			if(CommandLineRun.IsRunningFromBatchProgram)
				CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}

		[ScriptParam0("Point", "An object representing the point to path to.", "", Scripts.BrowserType.ObjectGuid)]
		public static void PartyPathToObject(Guid objectId)
		{
			// Moves the party to the object's current position.
			GameState.PlayerCharacter.PartyMoveToPoint(Scripts.GetObjectByGuid(objectId).transform.position);
		}

		public static void PartyPathToPoint(float x, float y, float z)
		{
			// Moves the party to the given world point.
			GameState.PlayerCharacter.PartyMoveToPoint(new Vector3(x, y, z));
		}

        [Cheat]
        [ScriptParam0("Caster", "The character to act.", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Ability", "The ability to cast.", "", "07e64617-1712-4cc0-b72a-d513a5dbcfae", Scripts.BrowserType.GameData)]
        public static void CastAbility(Guid casterId, Guid ability, bool empower)
        {
            var caster = Scripts.GetComponentByGuid<AIController>(casterId);

            var list = caster.GetComponent<AbilityList>();
            var castableAbility = list.FindAbilityInstance(Scripts.GetGameDataByGuid<GenericAbilityGameData>(ability));
            CastAction castAction;
            // How the ability is cast depends on its attack: with no attack it targets the caster
            // itself; an attack that needs a hit object or forced target gets a character target;
            // anything else is cast at the caster's position.
            if(castableAbility.Attack == null)
            {
                castAction = AIBehaviorManager.AllocateCastAction(caster.gameObject, caster.gameObject, castableAbility, empower, 1.0f);
            }
            else if(castableAbility.Attack.AttackData.RequiresHitObject || castableAbility.Attack.AttackData.HasForcedTarget)
            {
                GameObject target = null;
                // Target order is the forced target, else the first other active AI controller the
                // attack accepts, else the caster if valid; if all fail an error is logged and
                // nothing is cast.
                if(castableAbility.Attack.HasForcedTarget)
                {
                    target = castableAbility.Attack.ForcedTarget;
                }
                else
                {
                    foreach(var hostile in AIController.ActiveControllers)
                    {
                        if(hostile != caster && castableAbility.Attack.IsValidTarget(hostile.gameObject))
                        {
                            target = hostile.gameObject;
                            break;
                        }
                    }
                }

                if(target == null && castableAbility.Attack.IsValidTarget(caster.gameObject))
                    target = caster.gameObject;

                if(target == null)
                {
                    Debug.LogError("No valid targets found for ability '" + castableAbility.GenericAbilityData.DebugName + "'.");
                    return;
                }

                castAction = AIBehaviorManager.AllocateCastAction(caster.gameObject, target, castableAbility, empower, 1.0f);
            }
            else
            {
                castAction = AIBehaviorManager.AllocateCastAction(caster.gameObject, caster.transform.position, castableAbility, empower, 1.0f);
            }

            // The cast is wrapped in a preparing-to-act behaviour pushed as forced onto the
            // caster's stack, and the hold timer is reset.
            var behavior = AIBehaviorManager.AllocatePreparingToActBehaviorWithForcedAction(caster, castAction, castAction.ShouldForceTarget);
            caster.BehaviorStack.PushForcedBehavior(behavior);
            caster.ResetHoldTimer();
        }

		public static void BatchDelay(float seconds)
		{
			// WaitForSeconds runs on Unity's scaled time, so a time scale change stretches or
			// shortens the wait; the Real variant below uses unscaled time.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForSeconds(seconds);
		}
		
		public static void BatchRealDelay(float seconds)
		{
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForSecondsRealtime(seconds);
		}

		public static void BatchDelayRandom(float minSeconds, float maxSeconds)
		{
			// The wait is drawn from an inclusive range; 2 and 5 give a value from 2 to 5.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForSeconds(OEIRandom.RangeInclusive(minSeconds, maxSeconds));
		}
		
		public static void BatchRealDelayRandom(float minSeconds, float maxSeconds)
		{
			// Same as BatchDelayRandom, but waiting in unscaled real time.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForSecondsRealtime(OEIRandom.RangeInclusive(minSeconds, maxSeconds));
		}

		public static void BatchDelayFrame()
		{
			// A default WaitForFrames becomes the program's pending yield.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForFrames();
		}
		
		public static void BatchWaitForLoad()
		{
			// The load, cutscene and combat waits each store their own yield instruction as the
			// program's pending yield.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForSceneLoad();
		}

		public static void BatchWaitForCutscene()
		{
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForCutscene();
		}

		public static void BatchWaitForCombatStart()
		{
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForCombatStart();
		}

		public static void BatchWaitForCombatEnd()
		{
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForCombatEnd();
		}

		[ScriptParam0("Character", "The character to wait for.", "", Scripts.BrowserType.ObjectGuid)]
		public static void BatchWaitForIdle(Guid characterId)
		{
			// Waits on the object named by the Guid through WaitForCharacterIdle.
			CommandLineRun.CurrentProgramState.PendingYieldInstruction = new WaitForCharacterIdle(Scripts.GetObjectByGuid(characterId));
		}

		public static void BatchEnd()
		{
			// Marks the current batch program as terminated.
			CommandLineRun.CurrentProgramState.IsTerminated = true;
		}

		public static void BatchGoto(string label)
		{
			// The jump target is a label that the program state resolves.
			CommandLineRun.CurrentProgramState.Goto(label);
		}

		public static void BatchGotoIf(string label, string conditional)
		{
			// Jumps only when the conditional is true; otherwise the program continues with the
			// next line.
			if(CommandLineRun.EvaluateConditional(conditional))
				BatchGoto(label);
		}

		public static void PauseEditor()
		{
			throw new NotSupportedException("Not running in the editor.");
		}

		public static void Breakpoint()
		{
			// Debugger.Break signals an attached debugger to stop here.
			Debugger.Break();
		}

		public static void ConditionalBreakpoint(string conditional)
		{
			// Breaks only when the conditional evaluates true.
			if(CommandLineRun.EvaluateConditional(conditional))
				Breakpoint();
		}

		public static void BatchLetVar(string variable, string expression)
		{
			// The expression is evaluated once at assignment and stored, replacing any earlier
			// value of the variable.
			CommandLineRun.CurrentProgramState.LocalVariables[variable] = CommandLineRun.CurrentProgramState.EvaluateExpression(expression);
		}

		public static void BatchDeleteVar(string variable)
		{
			// Removes the variable from the program's local variables.
			CommandLineRun.CurrentProgramState.LocalVariables.Remove(variable);
		}

		public static void BatchPrint(string expression)
		{
			// Prints the expression text with its value in the current program state.
			Console.AddMessage("'" + expression + "' = " + CommandLineRun.CurrentProgramState.EvaluateExpression(expression));
		}

		/// <summary>
		/// A label line is a target for BatchGoto; running it has no effect.
		/// </summary>
		public static void BatchLabel(string label)
		{
			// do nothing, just a placeholder for Goto
		}

		// NOTE!!
		// Any function you put here will be accessible from the console command line
	}
}
