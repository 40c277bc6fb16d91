/*
 * Provides boolean tests for scripts: character keywords, class resources, chanter state and
 * animal companions, then ship attributes, upgrades, supplies, crew, morale and ship duel state.
 * Each test is tagged with ConditionalScript, which gives it a display name and a category path,
 * and its parameters are described by the ScriptParam attributes. Scripts pass guids or enum
 * values, and each method resolves them to components, game data or singleton managers before
 * returning a bool. Numeric tests go through CompareInt or CompareFloat with an Operator chosen in
 * the script. Ship and crew tests read the active player ship from the ShipManager singleton, and
 * duel tests read the CurrentState of ShipDuelManager.
 */
using Onyx;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Game.UI;
using Game.GameData;
using MsgPack;

namespace Game
{
	/// <summary>
	/// Conditionals are functions that return a boolean once executed.  In other words, they
	/// are like boolean parameters.  They're used to test conditions and tell the scripting
	/// system whether or not to perform (or not perform) certain actions.
	/// </summary>
	public static partial class Conditionals
	{
		#region RPG

		/// <summary>
		/// The keyword data is resolved before the object is tested, so that lookup runs even when
		/// the guid has no CharacterStats. The &amp;&amp; relies on Unity's bool conversion, so a
		/// missing or destroyed component returns false and HasKeyword is never called on it.
		/// </summary>
		[ConditionalScript("Has Keyword", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Keyword", "Keyword to compare with", "", "09e6580a-15ce-451c-9abc-210d2dcfddb4", Scripts.BrowserType.GameData)]
		public static bool HasKeyword(Guid objectGuid, Guid keywordGuid)
		{
			CharacterStats obj = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			KeywordGameData keyword = ResourceManager.GetGameDataObject<KeywordGameData>(keywordGuid);
			return obj && obj.HasKeyword(keyword);
		}

		/// <summary>
		/// Same resolution as HasKeyword, but the question goes to the character's
		/// StatusEffectManager instead of the character's own keyword check. The two tests can
		/// disagree for the same keyword.
		/// </summary>
		[ConditionalScript("Has Status Effect With Keyword", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Keyword", "Keyword to compare with", "", "09e6580a-15ce-451c-9abc-210d2dcfddb4", Scripts.BrowserType.GameData)]
		public static bool HasStatusEffectWithKeyword(Guid objectGuid, Guid keywordGuid)
		{
			CharacterStats obj = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			KeywordGameData keyword = ResourceManager.GetGameDataObject<KeywordGameData>(keywordGuid);
			return obj && obj.StatusEffectManager.HasStatusEffectWithKeyword(keyword);
		}

		/// <summary>
		/// The comparison is strict, so 2 of a maximum of 3 is true and 3 of 3 is false. A missing
		/// CharacterStats gives false before either accrued value is read. ScriptDisplayString
		/// names the method below for the display text.
		/// </summary>
		[ConditionalScript("Is Accrued Resource Below Max", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Class", "Class resource to test.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		[ScriptDisplayString("IsAccruedResourceBelowMaxGetString")]
		public static bool IsAccruedResourceBelowMax(Guid objectGuid, Guid classGuid)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			CharacterClassGameData characterClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(classGuid);
			return stats && stats.GetAccruedResource(characterClass) < stats.GetAccruedResourceMax(characterClass);
		}

		/// <summary>
		/// Builds the display text by formatting GUI string table entry 1455 with the class's
		/// accrued resource name. It takes the same parameters as the conditional, but only the
		/// class guid is read.
		/// </summary>
		public static string IsAccruedResourceBelowMaxGetString(Guid objectGuid, Guid classGuid)
		{
			CharacterClassGameData characterClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(classGuid);
			return GuiStringTable.Format(1455, characterClass.GetAccruedResourceName());
		}

		/// <summary>
		/// Creature types are matched by ID rather than by reference, so two data objects with the
		/// same ID count as equal. Both the stats and the creature type data must resolve, or the
		/// result is false.
		/// </summary>
		[ConditionalScript("Is Creature Type", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Creature Type", "Compare this type with the target's type.", "", "23fc56cf-7e96-4d6d-b666-678ea154eb96", Scripts.BrowserType.GameData)]
		public static bool IsCreatureType(Guid objectGuid, Guid creatureTypeGuid)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			CreatureTypeGameData creatureType = Scripts.GetGameDataByGuid<CreatureTypeGameData>(creatureTypeGuid);
			return (stats != null && creatureType != null && (stats.CreatureType.ID == creatureType.ID));
		}

		/// <summary>
		/// Searches the ability list for a ChanterTrait. A character with stats but no such trait
		/// is treated as not chanting and returns false, the same as a missing character.
		/// </summary>
		[ConditionalScript("Is Chanting", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptDisplayString("IsChantingGetString")]
		public static bool IsChanting(Guid objectGuid)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			if (stats)
			{
				var chanter = stats.AbilityList.FindAbilityByType<ChanterTrait>();
				return chanter != null && chanter.IsChanting();
			}

			return false;
		}

		/// <summary>
		/// Returns fixed text from GUI string table entry 1362. The objectGuid parameter matches
		/// IsChanting's signature but is not read, so the text is the same for every object.
		/// </summary>
		public static string IsChantingGetString(Guid objectGuid)
		{
			return GuiStringTable.GetText(1362);
		}

		/// <summary>
		/// A missing character or a missing ChanterTrait returns false whatever the operator is.
		/// For example, "EqualTo 0" is false for a character that cannot chant, not true.
		/// </summary>
		[ConditionalScript("Is Chanter Phrase Count", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Operator", "Operator to use.", GameData.Operator.EqualTo)]
		[ScriptParam2("Count", "The number to compare against.", 1)]
		public static bool IsChanterPhraseCount(Guid objectGuid, Operator op, int value)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			if (stats)
			{
				var chanter = stats.AbilityList.FindAbilityByType<ChanterTrait>();
				if (chanter != null)
				{
					return CompareInt(chanter.PhraseCount, value, op);
				}
			}

			return false;
		}

		/// <summary>
		/// Distances are compared squared, so no square root is taken. For a range of 3,
		/// rangeSquared is 9, and a companion offset by 2 and 2 gives 8, so GreaterThanOrEqualTo
		/// fails and LessThan-style operators pass. When the target has no animal companion, the
		/// distance is measured to the summoner from SummonedCharacter.FindSummoner instead. If the
		/// target has neither, the result is false.
		/// </summary>
		[ConditionalScript("Is Animal Companion Within Range", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Operator", "Operator to use.", GameData.Operator.EqualTo)]
		[ScriptParam2("Range", "The distance to compare against.", 1.0f)]
		public static bool IsAnimalCompanionWithinRange(Guid objectGuid, Operator op, float value)
		{
			GameObject target = InstanceID.GetObjectByID(objectGuid);
			if (target != null)
			{
				// Squaring keeps both sides of the comparison in the same units as
				// Distance2DSquared. A negative range squares to the same value as its positive,
				// so -3 behaves like 3.
				float rangeSquared = (value * value);
				GameObject companion = GameUtilities.FindAnimalCompanion(target);
				if (companion != null)
				{
					float distance = Onyx.Math.Distance2DSquared(target.transform.position, companion.transform.position);
					return CompareFloat(distance, rangeSquared, op);
				}

				GameObject summoner = SummonedCharacter.FindSummoner(target);
				if (summoner != null)
				{
					float distance = Onyx.Math.Distance2DSquared(target.transform.position, summoner.transform.position);
					return CompareFloat(distance, rangeSquared, op);
				}
			}

			return false;
		}

		/// <summary>
		/// Returns false when the target, its companion or the companion's Health component is
		/// missing. Otherwise it returns the negation of IsDeadOrUnconscious, so an unconscious
		/// companion counts as not alive.
		/// </summary>
		[ConditionalScript("Is Animal Companion Alive", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsAnimalCompanionAlive(Guid objectGuid)
		{
			GameObject target = InstanceID.GetObjectByID(objectGuid);
			if (target != null)
			{
				GameObject animalCompanion = GameUtilities.FindAnimalCompanion(target);
				if (animalCompanion != null)
				{
					// is it alive?
					Health health = animalCompanion.GetComponent<Health>();
					if (health)
					{
						// return true if NOT dead or unconscious
						return !health.IsDeadOrUnconscious;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Tests only that FindAnimalCompanion returns something and ignores health. A dead
		/// companion still makes this true, which IsAnimalCompanionAlive would not.
		/// </summary>
		[ConditionalScript("Has Animal Companion", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool HasAnimalCompanion(Guid objectGuid)
		{
			GameObject target = InstanceID.GetObjectByID(objectGuid);
			if (target != null)
			{
				GameObject animalCompanion = GameUtilities.FindAnimalCompanion(target);
				return animalCompanion != null;
			}

			return false;
		}

		/// <summary>
		/// The class is resolved before the stats check, and the accrued resource for that class is
		/// compared with the script's value. Missing stats give false regardless of the operator,
		/// so "EqualTo 0" is false for an absent character.
		/// </summary>
		[ConditionalScript("Is Class Accrued Resource Count", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Class", "Class to check.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		[ScriptParam2("Operator", "Operator to use.", GameData.Operator.EqualTo)]
		[ScriptParam3("Count", "The number to compare against.", 1)]
		public static bool IsClassAccruedResourceCount(Guid objectGuid, Guid classId, Operator op, int value)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			CharacterClassGameData characterClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(classId);
			if (stats)
			{
				OnyxInt resources = stats.GetAccruedResource(characterClass);
				return CompareInt(resources, value, op);
			}

			return false;
		}

		/// <summary>
		/// Same shape as IsClassAccruedResourceCount, but it compares the available class power
		/// pool points instead of the accrued resource.
		/// </summary>
		[ConditionalScript("Is Class Power Pool Count", "Conditionals\\RPG")]
		[ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Class", "Class to check.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		[ScriptParam2("Operator", "Operator to use.", GameData.Operator.EqualTo)]
		[ScriptParam3("Count", "The number to compare against.", 1)]
		public static bool IsClassPowerPoolCount(Guid objectGuid, Guid classId, Operator op, int value)
		{
			CharacterStats stats = Scripts.TryGetComponentByGuid<CharacterStats>(objectGuid);
			CharacterClassGameData characterClass = Scripts.GetGameDataByGuid<CharacterClassGameData>(classId);
			if (stats)
			{
				OnyxInt resources = stats.GetClassPowerPoolPointsAvailable(characterClass);
				return CompareInt(resources, value, op);
			}

			return false;
		}

		#endregion

		#region Ships

		/// <summary>
		/// StatRequirement names the three parameters that form the requirement. A StatBreakdown is
		/// built from the attribute's game data and passed to the active ship's GetAttribute along
		/// with the attribute. The result of the comparison is fixed before any UI work, so the
		/// report never changes the returned value.
		/// </summary>
		[ConditionalScript("Is Player Ship Attribute", "Conditionals\\Ships")]
		[StatRequirement("attribute", "comparisonOperator", "attributeValue")]
		[ScriptParam0("Attribute", "Attribute to test.", GameData.ShipAttributeType.CombatSpeed)]
		[ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam2("Value", "Compare the object's attribute score against this value.", 0)]
		public static bool IsPlayerShipAttribute(GameData.ShipAttributeType attribute, GameData.Operator comparisonOperator, int attributeValue)
		{
			GameData.ShipAttributeGameData attributeData = CustomGameDataLookup.GetShipAttributeGameDataObject(attribute);
			StatBreakdown breakdown = new StatBreakdown(attributeData);

			int value = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetAttribute(attribute, breakdown);
			bool success = CompareInt(value, attributeValue, comparisonOperator);

			// Only reports while the scripted interaction window is active, and then passes the
			// breakdown, the required value and the operator. Outside that window the check runs
			// without any notification.
			if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance.WindowActive())
			{
				UIScriptedInteractionSuccessNotification.ReportShipAttributeCheck(
					SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip(),
					attribute, attributeValue, breakdown, comparisonOperator);
			}

			return success;
		}

		/// <summary>
		/// Reads the attribute from the ShipConfig of the ShipAppearance found on a scene object.
		/// It passes null instead of a breakdown and reports nothing to the UI, unlike
		/// IsPlayerShipAttribute.
		/// </summary>
		[ConditionalScript("Is Target Ship Attribute", "Conditionals\\Ships")]
		[StatRequirement("attribute", "comparisonOperator", "attributeValue")]
		[ScriptParam0("Object", "Ship object to test.", "", Scripts.BrowserType.ObjectGuid)]
		[ScriptParam1("Attribute", "Attribute to test.", GameData.ShipAttributeType.CombatSpeed)]
		[ScriptParam2("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam3("Value", "Compare the object's attribute score against this value.", 0)]
		public static bool IsTargetShipAttribute(Guid shipGuid, GameData.ShipAttributeType attribute, GameData.Operator comparisonOperator, int attributeValue)
		{
			var shipAppearance = Scripts.GetComponentByGuid<ShipAppearance>(shipGuid);
			int value = shipAppearance.ShipConfig.GetAttribute(attribute, null);
			return CompareInt(value, attributeValue, comparisonOperator);
		}

		/// <summary>
		/// Works on ship game data rather than a ship in the scene. CalculateAttribute takes its
		/// value from that data, not from any configured player or target ship.
		/// </summary>
		[ConditionalScript("Is Ship Attribute", "Conditionals\\Ships")]
		[StatRequirement("attribute", "comparisonOperator", "attributeValue")]
		[ScriptParam0("Ship Data", "Ship data to test.", "", "991b7dc9-d413-4618-8fce-93dc880e0ae0", Scripts.BrowserType.GameData)]
		[ScriptParam1("Attribute", "Attribute to test.", GameData.ShipAttributeType.CombatSpeed)]
		[ScriptParam2("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam3("Value", "Compare the object's attribute score against this value.", 0)]
		public static bool IsShipAttribute(Guid shipGuid, GameData.ShipAttributeType attribute, GameData.Operator comparisonOperator, int attributeValue)
		{
			var ship = ResourceManager.GetGameDataObject<GameData.ShipGameData>(shipGuid);
			int value = ship.CalculateAttribute(attribute);
			return CompareInt(value, attributeValue, comparisonOperator);
		}

		/// <summary>
		/// Resolves the upgrade data and asks the active player ship whether it has that upgrade
		/// active.
		/// </summary>
		[ConditionalScript("Player Ship Has Active Upgrade", "Conditionals\\Ships")]
		[ScriptParam0("Upgrade", "The upgrade to check for.", "", "0a63dcac-2062-4f67-b342-7bc3a4039bc0", Scripts.BrowserType.GameData)]
		public static bool PlayerShipHasActiveUpgrade(Guid upgradeGuid)
		{
			GameData.ShipUpgradeGameData shipUpgrade = Scripts.GetGameDataByGuid<GameData.ShipUpgradeGameData>(upgradeGuid);
			var upgrade = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().HasActiveUpgrade(shipUpgrade);
			return upgrade;
		}

		/// <summary>
		/// The slot type and index select one slot on the active player ship. Success requires the
		/// upgrade data installed there to be the very object resolved from the guid, since ==
		/// compares the references.
		/// </summary>
		[ConditionalScript("Player Ship Has Upgrade In Slot", "Conditionals\\Ships")]
		[ScriptParam0("Upgrade", "The upgrade to check for.", "", "0a63dcac-2062-4f67-b342-7bc3a4039bc0", Scripts.BrowserType.GameData)]
		[ScriptParam1("Slot Type", "The type of the slot to check.", GameData.ShipUpgradeSlotType.Hull)]
		[ScriptParam2("Slot Index", "The index of the slot to check.", 0)]
		public static bool PlayerShipHasUpgradeInSlot(Guid upgradeGuid, GameData.ShipUpgradeSlotType slotType, int slotIndex)
		{
			GameData.ShipUpgradeGameData shipUpgrade = Scripts.GetGameDataByGuid<GameData.ShipUpgradeGameData>(upgradeGuid);
			ShipUpgradeItem upgradeItem = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetUpgradeInSlot(slotType, slotIndex);
			// An empty slot gives a null item, and that is turned into null data here before the
			// comparison instead of reading ShipUpgradeData from it.
			var upgradeData = (upgradeItem == null) ? null : upgradeItem.ShipUpgradeData;
			return (upgradeData == shipUpgrade);
		}

		/// <summary>
		/// Reads the supply count from the ShipManager singleton itself rather than from the active
		/// ship.
		/// </summary>
		[ConditionalScript("Is Supply Count", "Conditionals\\Ships")]
		[ScriptParam0("Supply Type", "The type of supply to test.", GameData.ShipSupplyType.Ammunition)]
		[ScriptParam1("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam2("Supply Value", "Value to compare the supply against.", 0)]
		public static bool IsSupplyCount(GameData.ShipSupplyType supplyType, GameData.Operator comparisonOperator, int supplyValue)
		{
			int supplyCount = SingletonBehavior<ShipManager>.Instance.GetCurrentSupplyCount(supplyType);
			return CompareInt(supplyCount, supplyValue, comparisonOperator);
		}

		/// <summary>
		/// Counts the items in the player character's ship food inventory.
		/// </summary>
		[ConditionalScript("Is Ship Food Count", "Conditionals\\Ships")]
		[ScriptParam0("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam1("Value", "Value to compare the supply against.", 0)]
		public static bool IsShipFoodCount(GameData.Operator comparisonOperator, int value)
		{
			OnyxInt count = GameState.PlayerCharacter.Inventory.ShipFoodInventory.GetItemCount();
			return CompareInt(count, value, comparisonOperator);
		}

		/// <summary>
		/// Same as IsShipFoodCount, but reads the ship drink inventory.
		/// </summary>
		[ConditionalScript("Is Ship Drink Count", "Conditionals\\Ships")]
		[ScriptParam0("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
		[ScriptParam1("Value", "Value to compare the supply against.", 0)]
		public static bool IsShipDrinkCount(GameData.Operator comparisonOperator, int value)
		{
			OnyxInt count = GameState.PlayerCharacter.Inventory.ShipDrinkInventory.GetItemCount();
			return CompareInt(count, value, comparisonOperator);
		}
        #endregion

        #region Ship Crew

        /// <summary>
        /// Compares states by exact enum equality, so no ordering between morale states is implied.
        /// A script testing Lively fails for any other state.
        /// </summary>
        [ConditionalScript("Is Morale Status", "Conditionals\\Ship Crew")]
        [ScriptParam0("Morale State", "State to check the current morale against.", GameData.MoraleStateType.Lively)]
        public static bool IsMoraleStatus(GameData.MoraleStateType moraleState)
        {
            GameData.MoraleStateType currentState = SingletonBehavior<ShipCrewManager>.Instance.GetCurrentMoraleState();
            bool result = moraleState == currentState;
            return result;
        }

        /// <summary>
        /// Compares the ShipCrewManager's numeric morale value rather than the named state used by
        /// IsMoraleStatus.
        /// </summary>
        [ConditionalScript("Is Morale Number", "Conditionals\\Ship Crew")]
        [ScriptParam0("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam1("Value", "Compare the current morale with this value.", 0)]
        public static bool IsMoraleNumber(GameData.Operator comparisonOperator, int value)
        {
            OnyxInt morale = SingletonBehavior<ShipCrewManager>.Instance.Morale;
            bool result = CompareInt(morale, value, comparisonOperator);
            return result;
        }

        /// <summary>
        /// Shorthand for HasAnyCrewJobAmount with "GreaterThan 0", so one active crew member in the
        /// job is enough.
        /// </summary>
        [ConditionalScript("Has Any Crew in Job", "Conditionals\\Ship Crew")]
        [ScriptParam0("Job", "Job to check the crew for.", GameData.ShipCrewJobType.None)]
        public static bool HasAnyCrewJob(GameData.ShipCrewJobType jobType)
        {
            return HasAnyCrewJobAmount(jobType, GameData.Operator.GreaterThan, 0);
        }

        /// <summary>
        /// Shorthand for HasCrewJobAmount with "GreaterThan 0", so only crew members marked
        /// IsSpeaker in the job count.
        /// </summary>
        [ConditionalScript("Has Crew Speaker in Job", "Conditionals\\Ship Crew")]
        [ScriptParam0("Job", "Job to check the crew for.", GameData.ShipCrewJobType.None)]
        public static bool HasCrewJob(GameData.ShipCrewJobType jobType)
        {
            return HasCrewJobAmount(jobType, GameData.Operator.GreaterThan, 0);
        }

        /// <summary>
        /// Uses the active ship's GetActiveCrewCount for the job and does not look at IsSpeaker, so
        /// every counted crew member contributes.
        /// </summary>
        [ConditionalScript("Is Any Crew in Job Count", "Conditionals\\Ship Crew")]
        [ScriptParam0("Job", "Job to check the crew for.", GameData.ShipCrewJobType.None)]
        [ScriptParam1("Operator", "Comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Amount", "Number of crew members to check for.", 0)]
        public static bool HasAnyCrewJobAmount(GameData.ShipCrewJobType jobType, GameData.Operator comparison, int count)
        {
            int crewmembers = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetActiveCrewCount(jobType);
            bool result = CompareInt(crewmembers, count, comparison);
            return result;
        }

        /// <summary>
        /// Walks GetCrewMembers for the job and counts only members whose IsSpeaker is true. For
        /// example, 3 members with 1 speaker, tested "GreaterThan 0", gives 1 &gt; 0 and returns
        /// true. The members come from GetCrewMembers rather than GetActiveCrewCount, so the source
        /// differs from HasAnyCrewJobAmount's.
        /// </summary>
        [ConditionalScript("Is Crew Speaker in Job Count", "Conditionals\\Ship Crew")]
        [ScriptParam0("Job", "Job to check the crew for.", GameData.ShipCrewJobType.None)]
        [ScriptParam1("Operator", "Comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Amount", "Number of crew members to check for.", 0)]
        public static bool HasCrewJobAmount(GameData.ShipCrewJobType jobType, GameData.Operator comparison, int count)
        {
            int activeCount = 0;
            IEnumerable<ShipCrewMember> members = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetCrewMembers(jobType);
            foreach (ShipCrewMember member in members)
            {
                if (member.IsSpeaker)
                {
                    activeCount++;
                }
            }

            bool result = CompareInt(activeCount, count, comparison);
            return result;
        }

        /// <summary>
        /// Calls GetActiveCrewCount with no job, covering crew across all jobs.
        /// </summary>
        [ConditionalScript("Is Any Crew Count", "Conditionals\\Ship Crew")]
        [ScriptParam0("Operator", "Comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam1("Amount", "Number of crew members to check for.", 0)]
        public static bool IsAnyCrewCount(GameData.Operator comparison, int count)
        {
            int crewmembers = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetActiveCrewCount();
            bool result = CompareInt(crewmembers, count, comparison);
            return result;
        }

        /// <summary>
        /// Speaker count across all crew from the parameterless GetCrewMembers, counted the same
        /// way as HasCrewJobAmount.
        /// </summary>
        [ConditionalScript("Is Crew Speaker Count", "Conditionals\\Ship Crew")]
        [ScriptParam0("Operator", "Comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam1("Amount", "Number of speaker-qualified crew members to check for.", 0)]
        public static bool IsCrewCount(GameData.Operator comparison, int count)
        {
            int activeCount = 0;
            IEnumerable<ShipCrewMember> members = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetCrewMembers();
            foreach (ShipCrewMember member in members)
            {
                if (member.IsSpeaker)
                {
                    activeCount++;
                }
            }

            bool result = CompareInt(activeCount, count, comparison);
            return result;
        }

        /// <summary>
        /// Totals the crew ranks for a job on the active player ship and compares them with the
        /// script's amount. It builds a StatBreakdown for the scripted interaction report the same
        /// way IsPlayerShipAttribute does.
        /// </summary>
        [ConditionalScript("Is Crew Job Ranks", "Conditionals\\Ship Crew")]
        [StatRequirement("jobType", "comparisonOperator", "count")]
        [ScriptParam0("Crew Job", "The job to total up the current crew ranks for.", GameData.ShipCrewJobType.None)]
        [ScriptParam1("Operator", "Comparison operator to use.", GameData.Operator.GreaterThan)]
        [ScriptParam2("Amount", "Number of ranks to check against.", 0)]
        public static bool IsCrewJobRanks(GameData.ShipCrewJobType jobType, GameData.Operator comparisonOperator, int count)
        {
            GameData.ShipCrewJobGameData jobData = CustomGameDataLookup.GetShipCrewJobDataObject(jobType);
            StatBreakdown breakdown = new StatBreakdown(jobData);
            // The value returned by SetBaseValue is the one compared, and Total is set to that
            // same value. That way the breakdown shown by the report matches the number that
            // decided the result.
            int totalRanks = StatBreakdown.SetBaseValue(breakdown, SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip().GetTotalJobRanks(jobType));
			breakdown.Total = totalRanks;
            bool success = CompareInt(totalRanks, count, comparisonOperator);

            if (UISingletonHudWindow<UIScriptedInteractionManager>.Instance.WindowActive())
            {
				UIScriptedInteractionSuccessNotification.ReportShipCrewRanksCheck(
					SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip(),
					jobType, count, breakdown, comparisonOperator);
            }

            return success;
        }

        /// <summary>
        /// Unity's bool conversion guards against a missing or destroyed ShipCrewManager, which
        /// returns false. Otherwise the crew member's GameObject and the personality data are
        /// handed to the manager to decide.
        /// </summary>
        [ConditionalScript("Crew Member Has Personality", "Conditionals\\Ship Crew")]
        [ScriptParam0("Crew Member", "Crew member to check", "", Scripts.BrowserType.ObjectGuid)]
        [ScriptParam1("Personality", "Personality to test for", "", "4ae4504a-78c7-4fa0-b5b4-c2575cc7c58d", Scripts.BrowserType.GameData)]
        public static bool CrewMemberHasPersonality(Guid crewMemberID, Guid personalityID)
        {
            if ((bool)SingletonBehavior<ShipCrewManager>.Instance)
            {
                GameObject gameObject = InstanceID.GetObjectByID(crewMemberID);
                GameData.ShipCrewPersonalityGameData personalityData = ResourceManager.GetGameDataObject<GameData.ShipCrewPersonalityGameData>(personalityID);
                bool hasPersonality = SingletonBehavior<ShipCrewManager>.Instance.CrewMemberHasPersonality(gameObject, personalityData);
                return hasPersonality;
            }

            return false;
        }

        /// <summary>
        /// The crew member is identified by game data rather than by a scene object guid, and
        /// HasActiveCrewmember on the active player ship decides the result.
        /// </summary>
        [ConditionalScript("Is Crew Member Active (on player ship)", "Conditionals\\Ship Crew")]
        [ScriptParam0("Crew Member", "Crew member to check", "", "f79da832-1b78-4847-8fea-f83c43c2f206", Scripts.BrowserType.GameData)]
        public static bool IsPlayerCrewMemberActive(Guid crewMemberID)
        {
            var crewMemberData = Scripts.GetGameDataByGuid<GameData.ShipCrewMemberData>(crewMemberID);

            var playerShip = SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip();
            var isActive = playerShip.HasActiveCrewmember(crewMemberData);
            return isActive;
        }
        #endregion

        #region Ship Duel

        /// <summary>
        /// Calls a static method on ShipDuelManager, so unlike the other duel tests it does not go
        /// through the singleton instance.
        /// </summary>
        [ConditionalScript("Is In Combat Encounter", "Conditionals\\Ship Duel")]
        public static bool IsInCombatEncounter()
        {
            return ShipDuelManager.IsInCombatEncounter();
        }

        /// <summary>
        /// True only when WhoseTurn in the duel's current state equals the given participant.
        /// </summary>
        [ConditionalScript("Whose Turn", "Conditionals\\Ship Duel")]
        [ScriptParam0("Target", "The ship to test", ShipDuelParticipant.Player)]
        public static bool ShipDuelIsTurn(ShipDuelParticipant participant)
        {
            return SingletonBehavior<ShipDuelManager>.Instance.CurrentState.WhoseTurn == participant;
        }

        /// <summary>
        /// Reads IsFirstTurnOfRound from the duel's current state.
        /// </summary>
        [ConditionalScript("Is First Turn", "Conditionals\\Ship Duel")]
        public static bool ShipDuelIsFirstTurn()
        {
            return SingletonBehavior<ShipDuelManager>.Instance.CurrentState.IsFirstTurnOfRound;
        }

        /// <summary>
        /// The actor parameter is never read, so the result is false for both Player and Opponent.
        /// </summary>
        [ConditionalScript("Can Flee", "Conditionals\\Ship Duel")]
        [ScriptParam0("Actor", "The participant that flees.", ShipDuelParticipant.Player)]
        public static bool CanFlee(ShipDuelParticipant actor)
        {
            // The Opponent should not be allowed to flee, otherwise an always-win scenario
            // would allow the player to flee every round and avoid boarding completely.
            // Therefore we'll presume there is no escape.
            return false;
        }

        /// <summary>
        /// The bearing is taken from the chosen ship's own perspective, so a Fore bearing from the
        /// Player says nothing about the Opponent's bearing to the player. The match is exact enum
        /// equality.
        /// </summary>
        [ConditionalScript("Is Relative Bearing", "Conditionals\\Ship Duel")]
        [ScriptParam0("From", "The ship to look from.", ShipDuelParticipant.Player)]
        [ScriptParam1("Bearing", "The bearing to the opponent to check for.", GameData.ShipCombatRelativeBearing.Fore)]
        public static bool ShipDuelIsRelativeBearing(ShipDuelParticipant fromPerspective, GameData.ShipCombatRelativeBearing bearing)
        {
            var currentRelativeBearing = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(fromPerspective).BearingToOther;
            return currentRelativeBearing == bearing;
        }

        /// <summary>
        /// Always asks about the Opponent, because the script supplies only the personality.
        /// </summary>
        [ConditionalScript("Opponent Has Captain Personality", "Conditionals\\Ship Duel")]
        [ScriptParam0("Personality", "Personality to test for", "", "4ae4504a-78c7-4fa0-b5b4-c2575cc7c58d", Scripts.BrowserType.GameData)]
        public static bool HasCaptainPersonality(Guid personalityID)
        {
            GameData.ShipCrewPersonalityGameData personalityData = Scripts.GetGameDataByGuid<GameData.ShipCrewPersonalityGameData>(personalityID);
            return SingletonBehavior<ShipDuelManager>.Instance.HasPersonality(ShipDuelParticipant.Opponent, personalityData);
        }


        #endregion

        #region Ship Combat

        /// <summary>
        /// Compares the Distance in the duel's current state with the script's integer using
        /// CompareInt.
        /// </summary>
        [ConditionalScript("Is Ship Distance", "Conditionals\\Ship Duel")]
        [ScriptParam0("Operator", "Comparison operator.", GameData.Operator.GreaterThanOrEqualTo)]
        [ScriptParam1("Value", "Distance being tested between the ships involved in the duel.", 0)]
        public static bool IsShipDistance(GameData.Operator comparisonOperator, int distance)
        {
            var distanceInPixels = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Distance;
            return CompareInt(distanceInPixels, distance, comparisonOperator);
        }

        /// <summary>
        /// Ramming requires the actor to bear Fore on the other ship and the current distance to be
        /// no more than GetMovementDistance(1f). With a distance of 100 and a movement of 120 the
        /// result is true, and an equal distance also counts. With any bearing other than Fore the
        /// result is false whatever the distances are.
        /// </summary>
        [ConditionalScript("Full Sail Will Ram", "Conditionals\\Ship Duel")]
        [ScriptParam0("Actor", "The ship that will move.", ShipDuelParticipant.Player)]
        public static bool FullSailWillRam(ShipDuelParticipant actor)
        {
            var distance = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Distance;
            var distanceMoved = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(actor).GetMovementDistance(1f);
            return SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(actor).BearingToOther ==
				   GameData.ShipCombatRelativeBearing.Fore && distance <= distanceMoved;
		}

        /// <summary>
        /// Same test as FullSailWillRam but with factor 0.5. If GetMovementDistance(0.5f) returns
        /// 60, a distance of 100 gives false even when full sail would ram.
        /// </summary>
        [ConditionalScript("Half Sail Will Ram", "Conditionals\\Ship Duel")]
        [ScriptParam0("Actor", "The ship that will move.", ShipDuelParticipant.Player)]
        public static bool HalfSailWillRam(ShipDuelParticipant actor)
        {
            var distance = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Distance;
            var distanceMoved = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(actor).GetMovementDistance(0.5f);
            return SingletonBehavior<ShipDuelManager>.Instance.CurrentState.GetShip(actor).BearingToOther ==
                   GameData.ShipCombatRelativeBearing.Fore && distance <= distanceMoved;
		}

        #endregion
    }
}
