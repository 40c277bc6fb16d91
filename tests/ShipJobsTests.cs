using System;
using System.Linq;
using System.Text;
using Game;
using Game.GameData;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Ships: the active ship's crew and upgrades from the ship data (as the cheats reach them), the forecast ClearSkies names,
	// and a ship duel begun as its scripted interaction begins one, through the player's volley and the opponent's turn.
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

		[Fact]
		public void ADuelResolvesThePlayersVolleyAndTheOpponentsTurn()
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
				duel.BeginShipDuel((ShipCaptainGameData)ResourceManager.GetGameDataObject(PirateCaptain));
				Assert.True(ShipDuelManager.IsInCombatEncounter());
				ShipState opponent = duel.CurrentState.Opponent;
				bool volleyFired = false, opponentActed = false;
				for (int turn = 0; turn < 8 && !(volleyFired && opponentActed); turn++)
				{
					duel.AdvanceTurn();
					if (duel.CurrentState.WhoseTurn == ShipDuelParticipant.Opponent)
					{
						// The AI picks its move on its own thread.
						ShipDuelManager.BlockForAIThread();
						Assert.False(ShipDuelManager.AIActionIs(ShipDuelActionType.None));
						duel.DoAction(ShipDuelParticipant.Opponent, ShipDuelManager.AIAction);
						opponentActed = true;
					}
					else if (duel.CurrentState.Player.BearingToOther == ShipCombatRelativeBearing.Fore || duel.CurrentState.Player.BearingToOther == ShipCombatRelativeBearing.Aft)
					{
						// The duel starts bow on: a turn brings the port or starboard cannons to bear.
						duel.DoAction(ShipDuelParticipant.Player, new ShipDuelActionKey(ShipDuelActionType.TurnPort));
					}
					else
					{
						int ammunition = ShipManager.Instance.GetCurrentSupplyCount(ShipSupplyType.Ammunition);
						ShipDuelActionKey volley = new ShipDuelActionKey(ShipDuelActionType.FireCannons);
						volley.SetFireCannon(0, true);
						volley.AmmoType = ShipDuelManager.StandardAmmoTypes[0];
						duel.DoAction(ShipDuelParticipant.Player, volley);
						Assert.Equal(1, duel.LastResult[(int)ShipDuelParticipant.Player].GetDamageInfoCount());
						Assert.Equal(ammunition - 1, ShipManager.Instance.GetCurrentSupplyCount(ShipSupplyType.Ammunition));
						volleyFired = true;
					}
				}
				Assert.True(volleyFired && opponentActed);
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
