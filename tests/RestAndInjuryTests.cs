using System;
using System.Collections.Generic;
using Game;
using Game.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// Abilities, knock-out and injuries, resting and the death window: Second Wind cast on the hurt player in the start, the player
	// brought to 0 health in the start, and the rest and death windows that the program builds, reached as their clicks and the
	// party's wipe reach them.
	[Collection("Engine")]
	public class RestAndInjuryTests
	{
		private const string SecondWind = "2a4c6e80-1b3d-4f50-9a11-000000001001";
		private const string InjuryKeyword = "4e1b7a52-6c3d-4f80-9b21-000000002001";

		// The player (40 health) hurt by 20 casts Second Wind: its self-target attack's hit frame applies the heal of 15.
		[Fact]
		public void SecondWindCastOnTheHurtPlayerHealsIt()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "FindObject player", "Damage {player} 20",
					"Eval \"IsHealthValue {player} EqualTo 20\"", "CastAbility {player} " + SecondWind + " false", "wait:uses Second Wind.",
					"Eval \"IsHealthValue {player} GreaterThan 34\"");
				Assert.Matches(@"IsHealthValue \S+ EqualTo 20 = True[\s\S]*uses Second Wind\.[\s\S]*IsHealthValue \S+ GreaterThan 34 = True", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// A party member brought to 0 health is knocked out, not killed, and carries an injury.
		[Fact]
		public void APartyMemberBroughtToZeroHealthIsKnockedOutAndInjured()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "FindObject player", "Damage {player} 1000",
					"Eval \"IsUnconscious {player}\"", "Eval \"IsDead {player}\"", "Eval \"HasStatusEffectWithKeyword {player} " + InjuryKeyword + "\"");
				Assert.Matches(@"IsUnconscious \S+ = True", output);
				Assert.Matches(@"IsDead \S+ = False", output);
				Assert.Matches(@"HasStatusEffectWithKeyword \S+ \S+ = True", output);
				Assert.DoesNotContain("Exception", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// The party's wipe ends the game with the death window.
		[Fact]
		public void APartyWipeShowsTheDeathWindow()
		{
			TestEnvironment.Managers();
			try
			{
				GameState.DoGameOver();
				Assert.True(UIDeathManager.Instance.IsVisible);
			}
			finally
			{
				GameState.GameOver = false;
				UIDeathManager.Instance.HideWindow(true);
			}
		}

		// The HUD's rest button opens the rest window; its rest click camps, which passes the rest's hours.
		[Fact]
		public void TheRestWindowsRestClickPassesTheRestsHours()
		{
			TestEnvironment.Managers();
			var go = new GameObject("t-rest game state");
			GameObject player = TestEnvironment.Character("player");
			Player previous = GameState.PlayerCharacter;
			try
			{
				go.AddComponent<GameState>();
				GameState.PlayerCharacter = player.GetComponent<Player>();
				int before = WorldTime.Instance.CurrentTime.TotalSeconds;
				Resting.ShowRestWindow();
				UIRestManager rest = UIRestManager.Instance;
				Assert.True(rest.IsVisible);
				rest.RestButton.onClick(rest.RestButton.gameObject);
				Assert.Equal(Resting.RestDuration.TotalSeconds, WorldTime.Instance.CurrentTime.TotalSeconds - before);
			}
			finally
			{
				UIWindowManager.Instance.CloseAllWindows();
				GameState.PlayerCharacter = previous;
				Object.DestroyImmediate(player);
				Object.DestroyImmediate(go);
			}
		}
	}
}
