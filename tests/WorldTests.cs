using System;
using System.Collections.Generic;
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
	// Characters and the world: a Faction's relationships (the teams in data/, domination), a Mover walking a path over frames, Equipment swapping items, the game's time (GameDateTime and GameTimeInterval under WorldTime) and the Dozens minigame as the Conditionals read it.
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

		// The teams and the leather armour in data/.
		private static readonly Guid PlayerTeamID = new Guid("7d1e4a20-3b5c-4d6e-8f70-1a2b3c4d5e01");
		private static readonly Guid HostileTeamID = new Guid("7d1e4a20-3b5c-4d6e-8f70-1a2b3c4d5e02");
		private static readonly Guid LeatherArmorID = new Guid("9a0b1c2d-3e4f-4a5b-8c6d-000000000702");

		[Fact]
		public void AFactionAnswersTheRelationshipBetweenCharactersAsTheTeamDataSaysAndDominationTurnsItRound()
		{
			// The TeamManager of the in-game prefab, and the player and a hostile beast made from their placeholder prefabs.
			TestEnvironment.Managers();
			GameObject hero = TestEnvironment.Character("player"), beast = TestEnvironment.Character("creature_hostile");
			try
			{
				Faction heroFaction = hero.GetComponent<Faction>(), beastFaction = beast.GetComponent<Faction>();
				Guid beastGuid = beast.GetComponent<InstanceID>().Guid;

				Assert.True(Conditionals.IsHostileToPlayer(beastGuid));
				Assert.True(beastFaction.IsHostile(hero));
				Assert.True(Conditionals.IsTeamRelationship(HostileTeamID, PlayerTeamID, Relationship.Hostile));
				Assert.False(Conditionals.IsHostileToPlayer(hero.GetComponent<InstanceID>().Guid));

				// A dominated beast fights for the other side until the domination ends.
				beastFaction.IsDominated = true;
				Assert.True(beastFaction.IsFriendly(heroFaction));
				Assert.False(Conditionals.IsHostileToPlayer(beastGuid));
				beastFaction.IsDominated = false;
				Assert.True(beastFaction.IsHostile(heroFaction));
			}
			finally
			{
				Object.DestroyImmediate(hero);
				Object.DestroyImmediate(beast);
			}
		}

		[Fact]
		public void EquipHandsBackTheReplacedItemAndAMirrorFollowsItsSourceIncludingTakingOff()
		{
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
				Equippable iron = ItemManager.AllocateEquippable(ResourceManager.GetGameDataObject<EquippableGameData>(LeatherArmorID), false, null);
				Equippable steel = ItemManager.AllocateEquippable(ResourceManager.GetGameDataObject<EquippableGameData>(LeatherArmorID), false, null);

				Assert.Null(source.Equip(iron, EquipmentSlot.Armor, 0, EquipFlags.None));
				Assert.Equal(LeatherArmorID, copy.CurrentItems.Chest.ItemData.ID);
				Assert.Same(iron, source.Equip(steel, EquipmentSlot.Armor, 0, EquipFlags.None));
				Assert.Same(steel, source.CurrentItems.Chest);
				Assert.Equal(LeatherArmorID, copy.CurrentItems.Chest.ItemData.ID);
				Assert.NotSame(steel, copy.CurrentItems.Chest);

				Assert.Same(steel, source.UnEquip(steel));
				Assert.Null(source.CurrentItems.Chest);
				Assert.Equal(new[] { EquipmentSlot.Armor, EquipmentSlot.Armor, EquipmentSlot.Armor }, changed);
				// The mirror takes its own armour off too.
				Assert.Null(copy.CurrentItems.Chest);
			}
			finally
			{
				foreach (GameObject go in made) Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void SetTimeMovesTheWorldClockForwardToTheHourAndTheTimeConditionalsReadIt()
		{
			// The world clock the start puts beside the global managers.
			TestEnvironment.Managers();
			WorldTime time = WorldTime.Instance;
			GameDateTime before = new GameDateTime(time.CurrentTime);
			CommandLine.SetTime(13500);
			Assert.Equal("12:30:00", time.GetTimeDisplayString());
			Assert.True(Conditionals.IsCurrentTime(Operator.EqualTo, 13f));
			Assert.True(time.CurrentTime > before);
			Assert.True((time.CurrentTime - before).TotalSeconds < WorldTimeSettings.SecondsPerDay);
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
