using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Issue 27's world jobs: the tactical-mode package gate against the preferences, the world clock in a level, and the world
	// map's travel and encounters as its scene (player/Scenes.cs) holds them.
	[Collection("Engine")]
	public class WorldMapJobsTests
	{
		// Tactical mode is kept in the save behind its package check, not in the preferences: a preferences file that turns it
		// on leaves it off in a level.
		[Fact]
		public void PreferencesWithTacticalModeOnLeaveItOffInALevel()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string persistent = TestEnvironment.Folders(root)["UNITY_PERSISTENT_PATH"];
				Directory.CreateDirectory(persistent);
				File.WriteAllText(Path.Combine(persistent, "PlayerPrefs.json"), "{ \"Options.TacticalMode\": 1 }");
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:-ar_0002_vfx_test", "Eval IsTacticalModeEnabled");
				Assert.Contains("IsTacticalModeEnabled = False", output);
				Assert.DoesNotContain("IsTacticalModeEnabled = True", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// With the in-game managers (WorldMapGlobal among them) the world clock moves by itself as frames pass.
		[Fact]
		public void TheWorldClockMovesByItselfWithTheInGameManagers()
		{
			TestEnvironment.Managers();
			int before = WorldTime.Instance.CurrentTime.TotalSeconds;
			for (int i = 0; i < 5; i++) PlayerLoop.RunFrame(1f);
			Assert.True(WorldTime.Instance.CurrentTime.TotalSeconds > before, "the clock stood still");
		}
	}
}
