using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Game;
using Game.AI;
using Game.GameData;
using Game.Minigames;
using UnityEngine;
using Onyx;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// Characters and the world: a Faction's relationships (teams, domination), a Mover walking a path over frames, Equipment swapping items, the game's time (GameDateTime and GameTimeInterval under WorldTime) and the Dozens minigame as the Conditionals read it.
	[Collection("Engine")]
	public class WorldTests
	{
		[Fact]
		public void ADateBuiltFromSecondsGivesThoseSecondsBackOverAWholeYear()
		{
			// Every day of a year, transition days included, at a time that is not midnight.
			int start = 3 * WorldTimeSettings.SecondsPerYear + 5 * WorldTimeSettings.SecondsPerHour + 7 * 60 + 9;
			for (int day = 0; day <= WorldTimeSettings.DaysPerYear; day++)
			{
				int seconds = start + day * WorldTimeSettings.SecondsPerDay;
				GameDateTime date = new GameDateTime(seconds);
				Assert.Equal(seconds, date.TotalSeconds);
				Assert.Equal(new GameDateTime(date), date);
			}
			GameDateTime first = new GameDateTime(start);
			Assert.Equal(2803, first.Year);
			Assert.Equal(1, first.Month);
			Assert.Equal(1, first.Day);
		}

		[Fact]
		public void APathingControllerMovesItsMoverTowardsTheDestinationEachFrameAndStopsOnArrival()
		{
			GameObject go = new GameObject("MoverTest");
			try
			{
				Mover mover = go.AddComponent<Mover>();
				PathingParams walk = new PathingParams { Destination = new Vector3(4f, 0f, 3f), ArrivalDistance = 0.1f, MovementType = MovementType.Walk, OverrideSpeed = true, OverrideSpeedValue = 2f };
				PathingController pathing = new PathingController();
				pathing.Init(go, walk);
				Assert.True(mover.HasGoal);
				PlayerLoop.RunFrame(0.5f);
				pathing.Update();
				Assert.True(mover.IsMoving);
				Assert.True(Vector3.Distance(new Vector3(0.8f, 0f, 0.6f), go.transform.position) < 0.001f);
				for (int frame = 0; frame < 10 && !pathing.ReachedDestination(); frame++)
				{
					PlayerLoop.RunFrame(0.5f);
					pathing.Update();
				}
				Assert.True(Vector3.Distance(walk.Destination, go.transform.position) < 0.001f);
				Assert.False(mover.IsMoving);
				Assert.False(mover.HasGoal);
				PlayerLoop.RunFrame(0.5f);
				Assert.True(Vector3.Distance(walk.Destination, go.transform.position) < 0.001f);
			}
			finally
			{
				Object.DestroyImmediate(go);
			}
		}

		private static readonly Guid PlayerTeamID = new Guid("7e570001-0000-4000-8000-000000000001");
		private static readonly Guid BanditTeamID = new Guid("7e570001-0000-4000-8000-000000000002");
		private static readonly Guid GuardTeamID = new Guid("7e570001-0000-4000-8000-000000000003");
		private static readonly Guid IronHelmID = new Guid("7e570001-0000-4000-8000-000000000004");
		private static readonly Guid SteelHelmID = new Guid("7e570001-0000-4000-8000-000000000005");

		// The data the repo doesn't ship, as a bundle would give it: the player's team, bandits hostile to it,
		// neutral guards, and two helms.
		private static void LoadData()
		{
			if (ResourceManager.GetGameDataObject(SteelHelmID) != null) return;
			string team = "{{\"$type\":\"Game.GameData.TeamGameData, Assembly-CSharp\",\"DebugName\":\"{0}\",\"ID\":\"{1}\",\"Components\":[{{\"$type\":\"Game.GameData.TeamComponent, Assembly-CSharp\",\"DefaultRelationship\":\"Neutral\",\"TeamType\":\"{2}\",\"HostileTeamsIDs\":[{3}]}}]}}";
			string helm = "{{\"$type\":\"Game.GameData.EquippableGameData, Assembly-CSharp\",\"DebugName\":\"{0}\",\"ID\":\"{1}\",\"Components\":[{{\"$type\":\"Game.GameData.EquippableComponent, Assembly-CSharp\",\"EquipmentSlot\":\"Head\",\"OnEquipVisualEffects\":[],\"PropVisualEffects\":[]}}]}}";
			string json = "{\"GameDataObjects\":[" + string.Format(team, "TestPlayer", PlayerTeamID, "None", "") + ","
				+ string.Format(team, "TestBandits", BanditTeamID, "None", "\"" + PlayerTeamID + "\"") + ","
				+ string.Format(team, "TestGuards", GuardTeamID, "Guard", "") + ","
				+ string.Format(helm, "TestIronHelm", IronHelmID) + "," + string.Format(helm, "TestSteelHelm", SteelHelmID) + "]}";
			string path = Path.Combine(Path.GetTempPath(), "t-world-" + Guid.NewGuid() + ".gamedatabundle");
			File.WriteAllText(path, json);
			try
			{
				ResourceManager.GetGameDataObject(Guid.Empty);
				GameDataManager manager = (GameDataManager)typeof(ResourceManager).GetField("s_gameDataManager", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				manager.OverrideGameDataObjects(GameDataBundle.LoadJson(path).DataObjects);
			}
			finally
			{
				File.Delete(path);
			}
		}

		private static Faction Character(string name, Guid team, List<GameObject> made)
		{
			GameObject go = new GameObject(name);
			made.Add(go);
			go.AddComponent<InstanceID>();
			Faction faction = go.AddComponent<Faction>();
			faction.CurrentTeam = ResourceManager.GetGameDataObject<TeamGameData>(team);
			return faction;
		}

		[Fact]
		public void AFactionAnswersTheRelationshipBetweenCharactersAsTheTeamDataSaysAndDominationTurnsItRound()
		{
			LoadData();
			List<GameObject> made = new List<GameObject>();
			try
			{
				GameObject managerObject = new GameObject("Teams");
				made.Add(managerObject);
				managerObject.SetActive(false);
				TeamManager teams = managerObject.AddComponent<TeamManager>();
				teams.PlayerTeam = new TeamGameDataReference();
				teams.PlayerTeam.Assign(PlayerTeamID);
				managerObject.SetActive(true);

				Faction hero = Character("Hero", PlayerTeamID, made);
				Faction bandit = Character("Bandit", BanditTeamID, made);
				Faction guard = Character("Guard", GuardTeamID, made);
				Guid banditGuid = bandit.GetComponent<InstanceID>().Guid, guardGuid = guard.GetComponent<InstanceID>().Guid;

				Assert.True(Conditionals.IsHostileToPlayer(banditGuid));
				Assert.True(bandit.IsHostile(hero.gameObject));
				Assert.True(Conditionals.IsTeamRelationship(BanditTeamID, PlayerTeamID, Relationship.Hostile));
				Assert.False(Conditionals.IsHostileToPlayer(guardGuid));
				Assert.Equal(Relationship.Neutral, guard.GetRelationship(bandit));

				// A neutral guard that sees the player attack turns its whole team hostile, both ways.
				guard.NotifyAttackWitnessed();
				Assert.True(Conditionals.IsHostileToPlayer(guardGuid));
				Assert.True(Conditionals.IsTeamRelationshipToPlayer(GuardTeamID, Relationship.Hostile));
				Assert.True(Conditionals.IsTeamRelationship(PlayerTeamID, GuardTeamID, Relationship.Hostile));

				// A dominated bandit fights for the other side until the domination ends.
				bandit.IsDominated = true;
				Assert.True(bandit.IsFriendly(hero));
				Assert.False(Conditionals.IsHostileToPlayer(banditGuid));
				bandit.IsDominated = false;
				Assert.True(bandit.IsHostile(hero));
			}
			finally
			{
				foreach (GameObject go in made) Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void EquipHandsBackTheReplacedItemAndAMirrorFollowsItsSourceIncludingTakingOff()
		{
			LoadData();
			List<GameObject> made = new List<GameObject>();
			try
			{
				GameObject knight = new GameObject("Knight"), reflection = new GameObject("Reflection");
				made.Add(knight);
				made.Add(reflection);
				Equipment source = knight.AddComponent<Equipment>(), copy = reflection.AddComponent<Equipment>();
				reflection.AddComponent<MirrorEquipment>().Init(source);
				List<EquipmentSlot> changed = new List<EquipmentSlot>();
				source.OnEquipmentChanged += (sender, e) => changed.Add(e.Slot);
				Equippable iron = ItemManager.AllocateEquippable(ResourceManager.GetGameDataObject<EquippableGameData>(IronHelmID), false, null);
				Equippable steel = ItemManager.AllocateEquippable(ResourceManager.GetGameDataObject<EquippableGameData>(SteelHelmID), false, null);

				Assert.Null(source.Equip(iron, EquipmentSlot.Head, 0, EquipFlags.None));
				Assert.Equal(IronHelmID, copy.CurrentItems.Head.ItemData.ID);
				Assert.Same(iron, source.Equip(steel, EquipmentSlot.Head, 0, EquipFlags.None));
				Assert.Same(steel, source.CurrentItems.Head);
				Assert.Equal(SteelHelmID, copy.CurrentItems.Head.ItemData.ID);
				Assert.NotSame(steel, copy.CurrentItems.Head);

				Assert.Same(steel, source.UnEquip(steel));
				Assert.Null(source.CurrentItems.Head);
				Assert.Equal(new[] { EquipmentSlot.Head, EquipmentSlot.Head, EquipmentSlot.Head }, changed);
				// The mirror takes its own helm off too.
				Assert.Null(copy.CurrentItems.Head);
			}
			finally
			{
				foreach (GameObject go in made) Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void SetTimeMovesTheWorldClockForwardToTheHourAndTheTimeConditionalsReadIt()
		{
			GameObject go = new GameObject("WorldTimeTest");
			try
			{
				WorldTime time = go.AddComponent<WorldTime>();
				Assert.Same(time, WorldTime.Instance);
				GameDateTime before = new GameDateTime(time.CurrentTime);
				CommandLine.SetTime(13500);
				Assert.Equal("12:30:00", time.GetTimeDisplayString());
				Assert.True(Conditionals.IsCurrentTime(Operator.EqualTo, 13f));
				Assert.True(time.CurrentTime > before);
				Assert.True((time.CurrentTime - before).TotalSeconds < WorldTimeSettings.SecondsPerDay);
			}
			finally
			{
				Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void DozensRanksEachRollByItsCombinationThenItsTotalAsTheConditionalsRead()
		{
			// Seed 1, player | opponent: 2,1,3 | 5,4,3 (a run; a run of twelve is a dozen); 3,6,1 | 4,1,2 (nothing; 10 beats 7);
			// 2,6,5 | 4,2,4 (nothing; a pair); 5,5,6 | 1,1,3 (pairs; 16 beats 5); 5,2,5 | 2,5,6 (a pair of twelve is a dozen; nothing).
			Play(1, (Dozens.Result.RUN, Dozens.Result.DOZEN, -1), (Dozens.Result.TALKERS, Dozens.Result.TALKERS, 1),
				(Dozens.Result.TALKERS, Dozens.Result.PAIR, -1), (Dozens.Result.PAIR, Dozens.Result.PAIR, 1), (Dozens.Result.DOZEN, Dozens.Result.TALKERS, 1));
			// Seed 2: 5,3,1 | 6,1,2, nothing each at 9: a tie.
			Play(2, (Dozens.Result.TALKERS, Dozens.Result.TALKERS, 0));
		}

		private static void Play(int seed, params (Dozens.Result player, Dozens.Result opponent, int winner)[] rounds)
		{
			OEIRandom.Seed(seed);
			try
			{
				foreach (var round in rounds)
				{
					Dozens.RollDice(Contestant.PLAYER);
					Dozens.RollDice(Contestant.OPPONENT);
					Assert.True(Conditionals.DozensGamePlayerResultIs(round.player));
					Assert.True(Conditionals.DozensGameOpponentResultIs(round.opponent));
					Assert.Equal(round.winner > 0, Conditionals.DozensGamePlayerWinning());
					Assert.Equal(round.winner < 0, Conditionals.DozensGameOpponentWinning());
					Assert.Equal(round.winner == 0, Conditionals.DozensGameIsTied());
				}
			}
			finally
			{
				OEIRandom.PopSeed();
			}
		}
	}
}
