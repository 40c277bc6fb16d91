using System;
using System.Linq;
using System.Text;
using Game;
using Game.GameData;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Ships: the active ship's crew and upgrades from the ship data (as the cheats reach them), the captain's and crew's ranks,
	// the forecast ClearSkies names, and a ship duel played through its scripts to its end.
	[Collection("Engine")]
	public class ShipJobsTests
	{
		private static readonly Guid PirateCaptain = new Guid("e5a1c0de-5a17-4c0e-8a1f-000000000030");
		private static readonly Guid SunnyForecast = new Guid("5b0e2d61-7a3c-4f19-9c2e-1d4a6b8c0e01");

		public ShipJobsTests()
		{
			// The in-game managers, whose ShipManager takes the starting ship with its default crew and upgrades.
			TestEnvironment.Managers();
		}

		// In a level of the start, the ship's default crew is aboard (its managers woke in turn) and the ship cheats run.
		[Fact]
		public void TheShipCheatsRunInALevelWithTheStartingCrewAboard()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:-ar_0002_vfx_test", "Eval \"IsAnyCrewCount GreaterThan 1\"",
					"AddExperienceToActiveCrew 100", "RemovePlayerShipUpgrade Misc 0", "ClearSkies", "Eval \"IsAnyCrewCount GreaterThan 1\"");
				Assert.Contains("IsAnyCrewCount GreaterThan 1 = True", output);
				Assert.DoesNotContain("Exception", output);
				Assert.DoesNotContain("' failed:", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		[Fact]
		public void AddExperienceToActiveCrewRaisesEachCrewMembersExperience()
		{
			ShipCrewMember[] crew = ShipManager.Instance.GetActivePlayerShip().GetCrewMembers().ToArray();
			Assert.NotEmpty(crew);
			int[] before = crew.Select(member => member.Experience).ToArray();
			CommandLine.AddExperienceToActiveCrew(100);
			Assert.Equal(before.Select(xp => xp + 100), crew.Select(member => member.Experience));
		}

		// The duel's results window gives the sea encounter's experience (by its type and level in the experience table) to the crew.
		[Fact]
		public void TheSeaEncountersExperienceReachesTheCrew()
		{
			ShipCrewMember[] crew = ShipManager.Instance.GetActivePlayerShip().GetCrewMembers().ToArray();
			int[] before = crew.Select(member => member.Experience).ToArray();
			ShipCrewManager.Instance.GiveEncounterExperience(new Guid("4c2a7e10-5b3d-4f6e-9a81-2d3c4b5a6e04").GetGameDataByGuid<WorldMapEncounterGameData>());
			Assert.All(crew.Zip(before), pair => Assert.True(pair.First.Experience > pair.Second));
		}

		// The captain's rank follows the player's sailor tales through the settings' trait unlock rows.
		[Fact]
		public void SetPlayerCaptainLevelGivesLevelTwosTalesAndTheCaptainTraitsRank()
		{
			Player previous = GameState.PlayerCharacter;
			GameObject player = TestEnvironment.Character("player");
			GameState.PlayerCharacter = player.GetComponent<Player>();
			try
			{
				CommandLine.SetPlayerCaptainLevel(2);
				Assert.Equal(GlobalShipSettingsGameData.Instance.CrewTraitUnlockRequirements[2].SailorTales, GameState.PlayerCharacter.SailorTales);
				Assert.True(GameState.PlayerCharacter.SailorTales > 0);
				Assert.Equal(2, ShipManager.Instance.GetActivePlayerShip().GetCaptainTrait().Rank);
			}
			finally
			{
				GameState.PlayerCharacter = previous;
				UnityEngine.Object.DestroyImmediate(player);
			}
		}

		// Sailor tales, the crew's reward of an encounter, raise a crew member's trait in its job.
		[Fact]
		public void SailorTalesRaiseACrewMembersTraitInItsJob()
		{
			Player previous = GameState.PlayerCharacter;
			GameObject player = TestEnvironment.Character("player");
			GameState.PlayerCharacter = player.GetComponent<Player>();
			try
			{
				ShipCrewMember member = ShipManager.Instance.GetActivePlayerShip().GetCrewMembers().First(crew => crew.AssignedJob == ShipCrewJobType.Deckhand);
				int rank = member.GetJobLevel(ShipCrewJobType.Deckhand).Rank;
				Assert.True(rank < GlobalShipSettingsGameData.Instance.GetMaxTraitLevel(ShipCrewJobType.Deckhand));
				ShipCrewManager.Instance.AddSailorTalesToActiveCrew(GlobalShipSettingsGameData.Instance.GetSailorTalesForTraitLevel(rank + 1) - member.SailorTales);
				Assert.Equal(rank + 1, member.GetJobLevel(ShipCrewJobType.Deckhand).Rank);
			}
			finally
			{
				GameState.PlayerCharacter = previous;
				UnityEngine.Object.DestroyImmediate(player);
			}
		}

		[Fact]
		public void RemovePlayerShipUpgradeEmptiesTheSlotWhereNoPlaceholderStands()
		{
			ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
			ShipUpgradeSlotKey misc = new ShipUpgradeSlotKey(ShipUpgradeSlotType.Misc, 0);
			Assert.NotNull(ship.GetUpgradeInSlot(misc));
			CommandLine.RemovePlayerShipUpgrade(ShipUpgradeSlotType.Misc, 0);
			Assert.Null(ship.GetUpgradeInSlot(misc));
		}

		[Fact]
		public void ClearSkiesSetsTheSunnyForecast()
		{
			CommandLine.ClearSkies();
			StringBuilder saved = new StringBuilder();
			WeatherManager.Instance.SaveJson(saved);
			Assert.Contains(SunnyForecast.ToString(), saved.ToString());
		}

		// A duel played as its scripted interaction plays it, through the duel's scripts: the player turns to bring a broadside to
		// bear and fires it, the opponent takes its turns, until a ship is sunk, boarded or flees.
		[Fact]
		public void ADuelPlayedThroughItsScriptsEndsWithAShipSunkOrFled()
		{
			Player previous = GameState.PlayerCharacter;
			System.Threading.Thread previousMain = GameState.MainThread;
			// The party's player, as the level's party spawner places it: the player's ship's captain. The duel rolls on the
			// thread that runs the frames, which GameState's start names: here, this one.
			GameObject player = TestEnvironment.Character("player");
			GameState.PlayerCharacter = player.GetComponent<Player>();
			GameState.MainThread = System.Threading.Thread.CurrentThread;
			try
			{
				CommandLine.RefillShipSupplies();
				ShipDuelManager duel = ShipDuelManager.Instance;
				Scripts.BeginShipDuel(PirateCaptain);
				Assert.True(ShipDuelManager.IsInCombatEncounter());
				bool volleyFired = false, opponentActed = false;
				Scripts.ShipDuelAdvanceTurn();
				bool fled = false;
				for (int turn = 0; turn < 200 && !duel.CurrentState.IsTerminalState() && !fled; turn++)
				{
					// An action that goes on (a turn, a boarding) is continued, as the interaction does, before a new one is chosen.
					if (Conditionals.HasOngoingAction(duel.CurrentState.WhoseTurn))
						Scripts.ShipDuelContinueOngoingAction(duel.CurrentState.WhoseTurn);
					else if (duel.CurrentState.WhoseTurn == ShipDuelParticipant.Opponent)
					{
						Scripts.ShipDuelAIAction();
						opponentActed = true;
						fled = Conditionals.ShipDuelAIActionIs(ShipDuelActionType.Flee) && Conditionals.IsAtShipRetreatDistance();
					}
					else if (Conditionals.IsActionValid(ShipDuelParticipant.Player, ShipDuelActionType.FireCannons))
					{
						Scripts.PlayerShipActionFireCannons();
						volleyFired = true;
					}
					else
					{
						// The duel starts bow on: a turn brings the port or starboard cannons to bear.
						Scripts.PlayerShipAction(duel.CurrentState.Player.BearingToOther == ShipCombatRelativeBearing.Fore || duel.CurrentState.Player.BearingToOther == ShipCombatRelativeBearing.Aft ? ShipDuelActionType.TurnPort : ShipDuelActionType.Hold);
					}
					Scripts.ShipDuelAdvanceTurn();
				}
				Assert.True(volleyFired && opponentActed);
				// A ship sunk, the ships met (boarding) or out of reach: the duel's end.
				Assert.True(duel.CurrentState.IsTerminalState() || fled, "the duel did not end");
			}
			finally
			{
				// The duel's log lines wait for its scripted interaction window, which here never opens; closing, it clears them.
				Game.Console.Instance.ClearDialogueMessages();
				GameState.PlayerCharacter = previous;
				GameState.MainThread = previousMain;
				UnityEngine.Object.DestroyImmediate(player);
			}
		}
	}
}
