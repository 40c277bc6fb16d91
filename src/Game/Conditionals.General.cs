using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Xml.Linq;
using Game.GameData;
using Game.UI;
using OEIFormats.GlobalScripts;
using Onyx;
using UnityEngine;

namespace Game
{
	public static partial class Conditionals
	{
		#region Encounters

		/// <summary>
		/// Is the specified biome the spawner randomly chose to spawn.
		/// </summary>
		[ConditionalScript("Is Encounter Biome", scriptFolder: "Conditionals\\Encounter"),
		ScriptParam0("Biome", "The encounter biome to check", "", "3ed9cd92-50d1-4042-897a-712e8ebbbd75", Scripts.BrowserType.GameData)]
		public static bool IsEncounterBiome(Guid biomeGuid)
		{
			EncounterBiomeGameData biomeData = ResourceManager.GetGameDataObject<EncounterBiomeGameData>(biomeGuid);
			WorldMapEncounterGameData activeEncounter = RandomEncounterManager.Instance.ActiveEncounter;

			return !activeEncounter.IsNullOrEmpty() && activeEncounter.Biome == biomeData;
		}

		/// <summary>
		/// Is the specified encounter the currently active random encounter.
		/// </summary>
		[ConditionalScript("Is Encounter Active", scriptFolder: "Conditionals\\Encounter"),
		ScriptParam0("Encounter", "The world map random encounter to check", "", "23cef4f9-02d0-468c-ada2-89fbc9d87f2e", Scripts.BrowserType.GameData)]
		public static bool IsEncounterActive(Guid encounterGuid)
		{
			WorldMapEncounterGameData encounter = ResourceManager.GetGameDataObject<WorldMapEncounterGameData>(encounterGuid);
			return encounter == RandomEncounterManager.Instance.ActiveEncounter;
		}

		#endregion

		#region Factions and Reputation

		/// <summary>
		/// Are the two given factions related to each other the given way.
		/// </summary>
		/// <returns>True if the relationship is true.</returns>
		[ConditionalScript("Is Team Relationship", scriptFolder: "Conditionals\\Faction"),
		ScriptParam0("Team A", "The first team to check", "", "d485bf0e-34dc-47d7-8e9e-f5788c14ac1f", Scripts.BrowserType.GameData),
		ScriptParam1("Team B", "The second team to check", "", "d485bf0e-34dc-47d7-8e9e-f5788c14ac1f", Scripts.BrowserType.GameData),
		ScriptParam2("Relationship", "How team A and B will relate to each other", Relationship.Neutral)]
		public static bool IsTeamRelationship(Guid teamA, Guid teamB, Relationship testRelationship)
		{
			TeamGameData factionTeam = ResourceManager.GetGameDataObject<TeamGameData>(teamA);

			if (factionTeam.IsEmpty())
			{
				Debug.LogError("IsTeamRelationship has an error. " + teamA + " does not exist. Make sure you match up the reference");
				return (false);
			}

			TeamGameData otherFactionTeam = ResourceManager.GetGameDataObject<TeamGameData>(teamB);

			if (otherFactionTeam.IsEmpty())
			{
				Debug.LogError("IsTeamRelationship has an error. " + teamB + " does not exist. Make sure you match up the reference.");
				return (false);
			}

			Relationship testTeamRelationship = TeamManager.Instance.GetRelationship(factionTeam, otherFactionTeam);
			bool result = testTeamRelationship == testRelationship;
			return (result);
		}

		/// <summary>
		/// Is the given team related to the player the given way.
		/// </summary>
		/// <returns>True if the relationship is true.</returns>
		[ConditionalScript("Is Team Relationship To Player", scriptFolder: "Conditionals\\Faction"),
		ScriptParam0("Team", "The team to check", "", "d485bf0e-34dc-47d7-8e9e-f5788c14ac1f", Scripts.BrowserType.GameData),
		ScriptParam1("Relationship", "How team A and B will relate to each other", Relationship.Neutral)]
		public static bool IsTeamRelationshipToPlayer(Guid teamGuid, Relationship testRelationship)
		{
			TeamGameData team = ResourceManager.GetGameDataObject<TeamGameData>(teamGuid);

			if (team.IsEmpty())
			{
				Debug.LogError("IsTeamRelationshipToPlayer has an error. " + teamGuid + " does not exist. Make sure you match up the reference");
				return (false);
			}

			Relationship testTeamRelationship = TeamManager.Instance.GetRelationshipToPlayer(team);
			bool result = testTeamRelationship == testRelationship;
			return (result);
		}

		/// <summary>
		/// Does the player meet the given reputation faction requirement.
		/// </summary>
		/// <returns>True if meets requirement.</returns>
		[ConditionalScript("Is Reputation", scriptFolder: "Conditionals\\Faction"),
		FactionReputationRequirement("type", "comparisonOperator", "rankValue", "factionGuid"),
		ScriptParam0("Faction", "Faction to modify.", "", "e7b2bb2a-99a8-41cb-b0f2-6f1fb973d5ac", Scripts.BrowserType.GameData),
		ScriptParam1("Rank Type", "The reputation rank type to check", RankType.Good),
		ScriptParam2("Rank", "The rank to check against.", 0),
		ScriptParam3("Operator", "Comparison operator", Operator.EqualTo)]
		public static bool IsReputation(Guid factionGuid, RankType type, int rankValue, Operator comparisonOperator)
		{
			FactionGameData faction = ResourceManager.GetGameDataObject<FactionGameData>(factionGuid);
			Reputation rep = ReputationManager.Instance.GetReputation(faction);

			if (rep != null)
			{
				ReputationRankGameData rank = rep.GetRank();

				// Confirm that we're on the correct type of rank
				if (rank.RankType == type)
				{
					return CompareInt(rank.Rank, rankValue, comparisonOperator);
				}
			}
			else {
				Debug.LogError("Faction not found! (IsReputation failed)");
				return false;
			}
			return false;
		}

		/// <summary>
		/// Does the player meet the given disposition faction requirement.
		/// </summary>
		/// <param name="dispositionGuid">Disposition GUID</param>
		/// <param name="rank">Rank threshold to test against.</param>
		/// <param name="comparisonOperator">Comparison operator.</param>
		/// <returns>True if the disposition test passes.</returns>
		[ConditionalScript("Is Disposition", scriptFolder: "Conditionals\\Faction"),
		StatRequirement("dispositionGuid", "comparisonOperator", "rank"),
		ScriptParam0("Disposition", "The disposition type to check", "", "29083072-1d46-41ca-bff8-57857846fe81", Scripts.BrowserType.GameData),
		ScriptParam1("Rank", "The rank to check against.", Disposition.Rank.None),
		ScriptParam2("Operator", "Comparison operator", Operator.EqualTo)]
		public static bool IsDisposition(Guid dispositionGuid, Disposition.Rank rank, Operator comparisonOperator)
		{
			int dispositionRank = GetDispositionRank(dispositionGuid);
			return CompareInt(dispositionRank, (int) rank, comparisonOperator);
		}

		/// <summary>
		/// Does the specified game object have a specified team type.
		/// </summary>
		/// <returns>True if the specified game object is in the specified team Type</returns>
		[ConditionalScript("Is Team Type", scriptFolder: "Conditionals\\Faction"),
		ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Team Type", "Team type to check.", TeamType.None)]
		public static bool IsTeamRelationshipToPlayer(Guid objectGuid, TeamType teamType)
		{
			Faction fa = objectGuid.GetComponentByGuid<Faction>();
			return fa != null && fa.CurrentTeam.TeamType == teamType;
		}

		/// <summary>
		/// Is the specified game object hostile to the player.
		/// </summary>
		/// <returns>True if the specified game object is hostile to the player</returns>
		[ConditionalScript("Is Hostile to Player", scriptFolder: "Conditionals\\Faction"),
		ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsHostileToPlayer(Guid objectGuid)
		{
			Faction fa = objectGuid.GetComponentByGuid<Faction>();
			return fa != null && fa.GetRelationshipToPlayer() == Relationship.Hostile;
		}

		#endregion Factions

		private static QuestManager QuestManagerInstance
		{
			get { return (QuestManager.Instance); }
		}

		#region General

		/// <summary>
		/// Always returns false.
		/// </summary>
		[ConditionalScript("Always False", scriptFolder: "Conditionals\\General")]
		public static bool AlwaysFalse()
		{
			return false;
		}

		/// <summary>
		/// Always returns true.
		/// </summary>
		[ConditionalScript("Always True", scriptFolder: "Conditionals\\General")]
		public static bool AlwaysTrue()
		{
			return true;
		}

		/// <summary>
		/// Always returns specified value.
		/// </summary>
		[ConditionalScript("Always", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Value", "The value to return", false)]
		public static bool Always(bool value)
		{
			return value;
		}

		/// <summary>
		/// Checks if the detectable has been detected.
		/// </summary>
		/// <returns>True if the detectable has been detected. False otherwise.</returns>
		[ConditionalScript("Has Been Detected", scriptFolder: "Conditionals\\Detectable"),
		ScriptParam0("Object", "The detectable", "", Scripts.BrowserType.ObjectGuid)]
		public static bool HasBeenDetected(Guid objectGuid)
		{
			Detectable det = objectGuid.TryGetComponentByGuid<Detectable>();
			return det != null && det.IsDetected;
		}

		/// <summary>
		/// Evaluates party size against the given size.
		/// </summary>
		/// <returns>True if the party statisfies the comparison test.</returns>
		[ConditionalScript("Characters In Party Count", scriptFolder: "Conditionals\\Party"),
		ScriptParam0("Operator", "Comparison operator.", Operator.EqualTo),
		ScriptParam1("Size", "Party size we want to test against. True if they match.", 0)]
		public static bool CharactersInPartyCount(Operator comparisonOperator, int size)
		{
			int numPartyMembers = PartyManager.Instance.GetNumActivePartyMembers();
			bool retVal = CompareInt(numPartyMembers, size, comparisonOperator);
			return retVal;
		}

		/// <summary>
		/// Is the given character in stealth mode.
		/// </summary>
		/// <returns>True if the character is in stealth mode.</returns>
		[ConditionalScript("Is Character Stealthed", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Character", "The character to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsCharacterStealthed(Guid character)
		{
			GameObject charObj = InstanceID.GetObjectByID(character);
			return Stealth.IsInStealthMode(charObj);
		}

		/// <summary>
		/// Given two guids, do they refer to the same game object.
		/// </summary>
		/// <returns>True if the objects are indentical.</returns>
		[ConditionalScript("Are Guids Same Object", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Object 1", "Object to check.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Object 2", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool AreGuidsSameObject(Guid guid1, Guid guid2)
		{
			GameObject firstObject = InstanceID.GetObjectByID(guid1);
			GameObject secondObject = InstanceID.GetObjectByID(guid2);

			return firstObject == secondObject;
		}

		/// <summary>
		/// Given two guids, do they refer to the same game data object.
		/// </summary>
		/// <returns>True if the objects are indentical.</returns>
		[ConditionalScript("Are Guids Same Game Data", scriptFolder: "Conditionals\\General"),
		SameGameDataRequirement("guid1", "guid2"),
		ScriptParam0("Game Data 1", "Game Data to check.", "", Scripts.BrowserType.GameData),
		ScriptParam1("Game Data 2", "Game Data to check.", "", Scripts.BrowserType.GameData)]
		public static bool AreGuidsSameGameData(Guid guid1, Guid guid2)
		{
			GameDataObject firstData = guid1.GetGameDataObject();
			GameDataObject secondData = guid2.GetGameDataObject();

			return firstData == secondData;
		}

		/// <summary>
		/// Is the given object active in the hierarchy.
		/// </summary>
		/// <returns>True if the object is active in the hierarchy.</returns>
		[ConditionalScript("Is Active", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Object", "Object to check.", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsActive(Guid objectGuid)
		{
			GameObject targetObject = InstanceID.GetObjectByID(objectGuid);
			return targetObject && targetObject.activeInHierarchy;
		}

		/// <summary>
		/// Are any characters in combat.
		/// </summary>
		/// <returns>True if any player character is in combat.</returns>
		[ConditionalScript("Is In Combat", scriptFolder: "Conditionals\\General")]
		public static bool IsInCombat()
		{
			return GameState.InCombat;
		}

		[ConditionalScript("Are Cheats Enabled", scriptFolder: "Conditionals\\General")]
		public static bool AreCheatsEnabled()
		{
			return GameState.Instance.CheatsEnabled;
		}

		[ConditionalScript("Is God Challenge Enabled", scriptFolder: "Conditionals\\God Challenges"),
		ScriptParam0("Challenge", "The challenge to check for.", "", "6e349ad0-f955-4463-8310-fb0fd128d62c", Scripts.BrowserType.GameData)]
		public static bool IsGodChallengeEnabled(Guid godChallengeId)
		{
			GodChallengeGameData challenge = ResourceManager.GetGameDataObject<GodChallengeGameData>(godChallengeId);
			return GameState.Option.EnabledGodChallenges.Contains(challenge);
		}

		[ConditionalScript("Is Any God Challenge Enabled", scriptFolder: "Conditionals\\God Challenges")]
		public static bool IsAnyGodChallengeEnabled()
		{
			return GameState.Option.EnabledGodChallenges.Count > 0;
		}

		/// <summary>
		/// Is the specified game object away from the rest of the party.
		/// </summary>
		/// <returns>True if the away from the party.</returns>
		[ConditionalScript("Is Away From Party", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Character", "Character to check.", "7d150000-0000-0000-0000-000000000000", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Distance", "The distance away from each party member the character must be.", 14.0f)]
		public static bool IsAwayFromParty(Guid objectGuid, float distance)
		{
			GameObject characterObject = InstanceID.GetObjectByID(objectGuid);
			float distanceSquared = distance * distance;
			if (characterObject != null)
			{
				List<PartyMember> activeMembers = PartyManager.Instance.GetActivePartyMembers();
				for (int i = 0; i < activeMembers.Count; ++i)
				{
					if (activeMembers[i].gameObject != characterObject && Onyx.Math.Distance2DSquared(characterObject.transform.position, activeMembers[i].transform.position) < distanceSquared)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Whether the duration of combat has elapsed beyond seconds.
		/// </summary>
		/// <param name="seconds">The length of time in seconds to compare against combat duration.</param>
		[ConditionalScript("Has Combat Time Elapsed", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Seconds", "The length of time in seconds to compare against combat duration.", 1f)]
		public static bool HasCombatTimeElapsed(float seconds)
		{
			return GameState.InCombatDuration >= seconds;
		}

		/// <summary>
		///   Checks for whether the User (checkAnyPartyMember = false) or
		///   any party member (checkAnyPartyMember = true) is being perceived by a perceiver.
		/// </summary>
		///
		/// <param name="peceiverGuid"> Guid of actor that might perceive the use or a party member</param>
		/// <param name="checkAnyPartyMember">
		///   Whether the User or any party member is required to be perceived. Checks
		///   the User alone if this parameter is false, and any party member being 
		///   perceived if true.
		/// </param>
		/// <returns>
		///   True if the User or any party member is being perceived by an actor
		///   as determined by the checkAnyPartyMember parameter.
		/// </returns>
		[ConditionalScript("Is User Being Perceived By", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Perceiver Object", "The object that needs to perceive the user", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Check For Any Party Member", "If false, only checks the \"User\" object. If true, any party member being perceived will return true.", false)]
		public static bool IsUserBeingPerceivedBy(Guid peceiverGuid, bool checkAnyPartyMember)
		{
			GameObject percever = InstanceID.GetObjectByID(peceiverGuid);
			GameObject user = InstanceID.GetObjectByID(SpecialCharacterInstanceID.GetSpecialGUID(SpecialCharacterInstanceID.SpecialCharacterInstance.User));

			if (checkAnyPartyMember)
			{
				// check all party members in the active party and see if they qualify
				List<PartyMember> members = PartyManager.Instance.GetActivePrimaryPartyMembers();
				for (int i = 0; i < members.Count; i++)
				{
					PartyMember curMember = members[i];
					if (curMember == null)
					{
						continue;
					}

					if (GameUtilities.IsPartyMemberBeingPerceivedBy(percever, curMember.gameObject))
					{
						return true;
					}
				}

				return false;
			}
			else
			{
				// check just the "user" object
				return GameUtilities.IsPartyMemberBeingPerceivedBy(percever, user);
			}
		}

		[ConditionalScript("Is In Volume", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Object", "The object to check", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Collider", "The object with a collider to check against", "", Scripts.BrowserType.ObjectGuid)]
		public static bool IsInVolume(Guid objectGuid, Guid colliderGuid)
		{
			GameObject targetObject = InstanceID.GetObjectByID(objectGuid);
			Collider collider = colliderGuid.GetComponentByGuid<Collider>();
			if (targetObject == null)
			{
				return false;
			}

			Collider objectCollider = targetObject.GetComponent<Collider>();
			if (objectCollider == null)
			{
				Vector3 objectPosition = targetObject.transform.position;
				return collider.ClosestPoint(objectPosition) == objectPosition;
			}

			Vector3 direction;
			float distance;
			return Physics.ComputePenetration(
											collider,
											collider.transform.position,
											collider.transform.rotation,
											objectCollider,
											objectCollider.transform.position,
											objectCollider.transform.rotation,
											out direction,
											out distance);
		}
		#region Command Line Args

		public static bool TestCommandLineArgExists(string arg)
		{
			return s_TestCommandLineArgs.Contains(arg);
		}

		public static void AddTestCommandLineArg(string arg)
		{
			if (!s_TestCommandLineArgs.Contains(arg))
			{
				s_TestCommandLineArgs.Add(arg);
				UI.UIVersionNumber.UpdateAll();
			}
		}

		public static void RemoveTestCommandLineArg(string arg)
		{
			s_TestCommandLineArgs.Remove(arg);
			UI.UIVersionNumber.UpdateAll();
		}

		/// <summary>
		/// Tests whether the application was launched with the specified command-line option.
		/// </summary>
		/// <param name="argName">The option name without any '-', case-insensitive.</param>
		/// <returns>True if arg was present.</returns>
		[ConditionalScript("Is Command Line Arg Set", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Arg", "The arg to check to see if it was set.", "")]
		public static bool CommandLineArg(string argName)
		{
			if (s_CommandLineArgs == null)
			{
				s_CommandLineArgs = Environment.GetCommandLineArgs();
				for (int i = 0; i < s_CommandLineArgs.Length; ++i)
				{
					s_CommandLineArgs[i] = s_CommandLineArgs[i].Replace("-", string.Empty);
				}
			}
			for (int i = 0; i < s_CommandLineArgs.Length; ++i)
			{
				if (s_CommandLineArgs[i].EqualOrdinal(argName, true))
				{
					return (true);
				}
			}

			for (int i = 0; i < s_TestCommandLineArgs.Count; i++)
			{
				if (s_TestCommandLineArgs[i].EqualOrdinal(argName, true))
				{
					return true;
				}
			}

			return (false);
		}

		#endregion Command Line Args

		#region Backer Beta Handling

		[ConditionalScript("Is Backer Beta", scriptFolder: "Conditionals\\General")]
		public static bool IsBackerBeta()
		{
			return GameState.BackerBetaMode;
		}

		#endregion Backer Beta Handling
	
		#region LAX Handling

		[ConditionalScript("Has Any LAX", scriptFolder: "Conditionals\\General")]
		public static bool HasAnyLAX()
		{
			return GameUtilities.HasAnyLAX();
		}

		[ConditionalScript("Has LAX1", scriptFolder: "Conditionals\\General")]
		public static bool HasLAX1()
		{
			return HasPackage(ProductPackage.LAX1);
		}

		[ConditionalScript("Has LAX2", scriptFolder: "Conditionals\\General")]
		public static bool HasLAX2()
		{
			return HasPackage(ProductPackage.LAX2);
		}

		[ConditionalScript("Has LAX3", scriptFolder: "Conditionals\\General")]
		public static bool HasLAX3()
		{
			return HasPackage(ProductPackage.LAX3);
		}
		
		[ConditionalScript("Has LAX4", scriptFolder: "Conditionals\\General")]
		public static bool HasLAX4()
		{
			return HasPackage(ProductPackage.LAX4);
		}

		[ConditionalScript("Has Package", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Package", "The package to check for.", ProductPackage.LAX1)]
		public static bool HasPackage(ProductPackage package)
		{
			return GameUtilities.HasPackage(package);
		}

		#endregion LAX Handling

		/// <summary>
		/// Randomizes an outcome given a certain probability.
		/// </summary>
		/// <param name="probability">Probability the roll is a success.</param>
		/// <returns>True on a successful roll.</returns>
		[ConditionalScript("Roll", scriptFolder: "Conditionals\\General"),
		ScriptParam0("Probability", "Probability the roll is a success.", 0.5)]
		public static bool Roll(float probability)
		{
			return OEIRandom.Chance(probability);
		}

		/// <summary>
		/// Is the distance between two game objects meet the specified comparison.
		/// </summary>
		/// <returns>True if the specified raltion exist.</returns>
		[ConditionalScript("Is Distance", scriptFolder: "Conditionals\\Misc"),
		ScriptParam0("Object A", "Object A to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Object B", "Object B to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam2("Operator", "Comparison operator.", Operator.EqualTo),
		ScriptParam3("Value", "Compare the distance between A and B against this value.", 0)]
		public static bool IsDistance(Guid objectGuidA, Guid objectGuidB, Operator comparisonOperator, float distValue)
		{
			GameObject objA = InstanceID.GetObjectByID(objectGuidA);
			GameObject objB = InstanceID.GetObjectByID(objectGuidB);
			if (objA && objB)
			{
				float dist = Vector3.Distance(objA.transform.position, objB.transform.position);
				return CompareFloat(dist, distValue, comparisonOperator);
			}

			return false;
		}

		/// <summary>
		/// Is the distance between the closest waypoint (flee type) and game object meet the specified comparison.
		/// </summary>
		/// <returns>True if the specified raltion exist.</returns>
		[ConditionalScript("Is Distance To Nearest Flee Waypoint", scriptFolder: "Conditionals\\Misc"),
		ScriptParam0("Object", "Object to test.", "", Scripts.BrowserType.ObjectGuid),
		ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo),
		ScriptParam2("Value", "Compare the distance between A and the nearest waypoint against this value.", 0)]
		public static bool IsDistanceToNearestFleeWaypoint(Guid objectGuid, Operator comparisonOperator, float distValue)
		{
			GameObject targetObject = InstanceID.GetObjectByID(objectGuid);
			if (targetObject != null)
			{
				Waypoint nearestWaypoint = null;
				float nearestWaypointDistSq = float.MaxValue;

				foreach (Waypoint waypoint in Waypoint.ActiveWaypoints)
				{
					if (waypoint.InteractionType == Waypoint.WaypointInteractionType.Flee)
					{
						float distSq = Onyx.Math.Distance2DSquared(targetObject.transform.position, waypoint.transform.position);

						if (distSq < nearestWaypointDistSq)
						{
							nearestWaypoint = waypoint;
							nearestWaypointDistSq = distSq;
						}
					}
				}

				if (nearestWaypoint != null)
				{
					float distance = Vector3.Distance(targetObject.transform.position, nearestWaypoint.transform.position);
					return CompareFloat(distance, distValue, comparisonOperator);
				}
			}

			return false;
		}

		/// <summary>
		/// Counts the number boss NPCs in combat.
		/// </summary>
		/// <returns>True if at least 1 boss enemy is in combat.</returns>
		[ConditionalScript("Is Boss In Combat", scriptFolder: "Conditionals\\General")]
		public static bool IsBossInCombat()
		{
			List<Faction> factions = Faction.ActiveFactionComponents;

			for (int i = 0; i < factions.Count; i++)
			{
				Faction faction = factions[i];

				if (faction == null || faction.gameObject.activeInHierarchy == false || faction.AIController == null)
				{
					continue;
				}

				CharacterStats characterStats = faction.CharacterStats;
				if (characterStats == null || characterStats.CharacterStatsData.Keywords.Contains(GlobalReferencesGameData.Instance.BossKeyword) == false)
				{
					continue;
				}

				if (faction.AIController.IsInCombat)
				{
					return true;
				}
			}

			return false;
		}
		#endregion General (Conditionals)
		#region Global Conditionals
		/// <summary>
		/// Calls a global conditional script.
		/// </summary>
		/// <param name="id">ID of global conditional to call.</param>
		/// <returns>Result of calling the expression. False if expression is emtpy.</returns>
		[ConditionalScript("Call Global Conditional",
						   scriptFolder: "Conditionals\\Global"),
		ScriptParam0("Global Conditional", "Name of the global conditional.", "", Scripts.BrowserType.GlobalConditional)]
		public static bool CallGlobalConditional(Guid id)
		{
			GlobalExpressionData expr = ResourceManager.GlobalScriptDataManager.GetGlobalExpressionData(id);
			return (expr != null) && ScriptManager.EvaluateExpression(expr.Expression);
		}
		#endregion Global Conditionals
		#region Global Variables

		[ConditionalScript("Is Global Value",
						   scriptFolder: "Conditionals\\Global Vars"),
		Description("Returns whether a global variable meets a given condition."),
		ScriptParam0("Tag", "Tag of the global variable to query.", "GlobalTag", Scripts.BrowserType.GlobalVariable),
		ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo),
		ScriptParam2("Value", "Compare the global variable against this value.", 0),
		GlobalVariableRequirement("name"), ScriptSyncInfo(Scripts.ScriptSyncType.GlobalVariables, 0, 2)]
		public static bool IsGlobalValue(String name, Operator comparisonOperator, int globalValue)
		{
			if (GlobalVariables.Instance == null)
			{
				return false;
			}
			bool retVal = CompareInt(GlobalVariables.Instance.GetVariable(name, ExceptionMode.Rethrow),
									 globalValue,
									 comparisonOperator);
			return retVal;
		}

		[ConditionalScript("Compare Globals",
						   scriptFolder: "Conditionals\\Global Vars"),
		Description("Returns the result of comparing the values of two global variables."),
		ScriptParam0("Global 1", "Tag of the first global variable to query.", "GlobalTag1", Scripts.BrowserType.GlobalVariable),
		ScriptParam1("Operator", "Comparison operator.", Operator.EqualTo),
		ScriptParam2("Global 2", "Tag of the second global variable to query.", "GlobalTag2", Scripts.BrowserType.GlobalVariable),
		GlobalVariableRequirement("globalTag1"),
		GlobalVariableRequirement("globalTag2")]
		public static bool CompareGlobals(String globalTag1, Operator comparisonOperator, String globalTag2)
		{
			if (GlobalVariables.Instance == null)
			{
				return false;
			}
			return CompareInt(GlobalVariables.Instance.GetVariable(globalTag1, ExceptionMode.Rethrow),
							  GlobalVariables.Instance.GetVariable(globalTag2, ExceptionMode.Rethrow),
							  comparisonOperator);
		}
		#endregion Global Variables
		#region Conversation Conditionals (Scripts)

		[ConditionalScript("Has Conversation Node Been Played",
						   scriptFolder: "Conditionals\\Conversation"),
		ScriptParam0("Conversation", "Name of the conversation.", "", Scripts.BrowserType.Conversation),
		ScriptParam1("Conversation Node ID", "Conversation node ID.", 0)]
		public static bool HasConversationNodeBeenPlayed(Guid conversationID, int nodeID)
		{
			return ConversationManager.Instance.HasConversationNodeBeenPlayed(conversationID, nodeID);
		}

		#endregion Conversation Conditionals (Scripts)

		#region Interaction Conditional

		[ConditionalScript("Character Is Busy (in Scripted Interaction)",
						   scriptFolder: "Conditionals\\Interaction"),
		ScriptParam0("Character", "The character to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool CharacterIsBusyInInteration(Guid characterId)
		{
			PartyMember partyMember = characterId.TryGetComponentByGuid<PartyMember>();
			return partyMember && partyMember.IsBusyInScriptedInteraction;
		}

		[ConditionalScript("Character Is In Range for Scripted Interaction",
						   scriptFolder: "Conditionals\\Interaction"),
		ScriptParam0("Character", "The character to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool CharacterIsInRangeForInteraction(Guid characterId)
		{
			PartyMember partyMember = characterId.TryGetComponentByGuid<PartyMember>();
			return partyMember && ScriptedInteraction.ActiveInteraction && ScriptedInteraction.ActiveInteraction.IsPartyMemberInRange(partyMember);
		}

		[ConditionalScript("Character Is Free for Scripted Interaction",
						   scriptFolder: "Conditionals\\Interaction"),
		ScriptParam0("Character", "The character to check", "", Scripts.BrowserType.ObjectGuid)]
		public static bool CharacterIsFreeForInteraction(Guid characterId)
		{
			PartyMember partyMember = characterId.TryGetComponentByGuid<PartyMember>();
			return partyMember && ScriptedInteraction.IsPartyMemberAvailable(ScriptedInteraction.ActiveInteraction, partyMember);
		}

		/// <summary>
		/// A conditional that can be used to determine which party members in an interaction can use what abilities.
		/// </summary>
		/// <param name="specifyIndex">Index of OEISpecified list to provide to the global expression.</param>
		/// <returns>true if anyone has the ability</returns>
		[ConditionalScript("Interaction Select Party Member and Ability",
						   scriptFolder: "Conditionals\\Interaction"),
		GlobalExpression("globalExpressionId"),
		ScriptParam0("Specify Index", "The index of the oei_specified GUID to store the selected character in.", 0),
		ScriptParam1("Ability Conditional", "A filter on the abilities to display.", "", Scripts.BrowserType.GlobalConditional)]
		public static bool InteractionSelectPartyMemberAbility(int specifyIndex, Guid globalExpressionId)
		{
			List<PartyMember> activeMembers = PartyManager.Instance.GetActivePartyMembers();
			foreach (PartyMember member in activeMembers)
			{
				if (ScriptedInteraction.IsPartyMemberAvailable(ScriptedInteraction.ActiveInteraction, member))
				{
					foreach (GenericAbility ability in member.GetComponent<AbilityList>())
					{
						SpecialGameDataID.Add(ability.GenericAbilityData, SpecialGameDataID.SpecialGameDataType.InteractionSelected);
						if (CallGlobalConditional(globalExpressionId))
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// A conditional that can be used to determine which party members in an interaction can use what abilities.
		/// </summary>
		/// <param name="specifyIndex">Index of OEISpecified list to provide to the global expression.</param>
		/// <returns>true if anyone has the class</returns>
		[ConditionalScript("Interaction Select Party Member Class",
						   scriptFolder: "Conditionals\\Interaction"),
		StatRequirement("characterClass", ""),
		ScriptParam0("Specify Index", "The index of the oei_specified GUID to store the selected character in.", 0),
		ScriptParam1("Class", "Class to select.", "", "dd0f0db4-e0a9-4767-b8da-9a1a9cfe6cdc", Scripts.BrowserType.GameData)]
		public static bool InteractionSelectPartyMemberClass(int specifyIndex, Guid classGuid)
		{
			CharacterClassGameData characterClass = classGuid.GetGameDataByGuid<CharacterClassGameData>();
			List<PartyMember> activeMembers = PartyManager.Instance.GetActivePartyMembers();
			foreach (PartyMember member in activeMembers)
			{
				if (ScriptedInteraction.IsPartyMemberAvailable(ScriptedInteraction.ActiveInteraction, member))
				{
					CharacterStats characterStats = member.GetComponent<CharacterStats>();
					if (characterStats != null && characterStats.HasClass(characterClass))
					{
						return true;
					}
				}
			}

			return false;
		}

		#endregion Interaction Conditionals

		#region Conversation

		/// <summary>
		/// Is there currently a conversation playing, or about to play? This is a coarse check for whether
		/// a conversation is coming up imminently (which leads to some of its internal details not being set
		/// yet; naively calling ConversationManager's members could result in race conditions, so tread
		/// carefully).
		/// </summary>
		[ConditionalScript("Is Conversation Playing", scriptFolder: "Conditionals\\Conversation")]
		public static bool IsConversationPlaying()
		{
			return ConversationManager.Instance != null && ConversationManager.Instance.IsConversationOrSIRunning();
		}
		#endregion Conversation
	}
}
