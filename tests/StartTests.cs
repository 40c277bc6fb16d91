using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
	// The start: boots the game to the main menu, answers typed lines through the game's console, ends at end of input.
	public class StartTests
	{
		[Fact]
		public void BootsToTheMainMenuAnswersTypedCommandsAndEndsAtEndOfInput()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "PrintLoadedLevels", "IRoll20s", "PrintLoadedLevels", "Eval \"HasPackage LAX1\"", "NoSuchCommand");
				Assert.Contains("'PrintLoadedLevels' is a cheat", output);
				Assert.Contains("-MainMenu", output);
				Assert.Contains("HasPackage LAX1 = False", output);
				Assert.Contains("Unknown command 'NoSuchCommand'.", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// Options the player sets are saved to the preferences and in force at the next start with the same folders.
		[Fact]
		public void AnOptionSetInOneStartIsInForceInTheNext()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				Assert.Contains("MultiSamples: 1", TestEnvironment.RunStart(root, null, "IRoll20s", "PrintMultiSamples", "MultiSamples 4"));
				Assert.Contains("MultiSamples: 4", TestEnvironment.RunStart(root, null, "IRoll20s", "PrintMultiSamples"));
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// A level load places the DebugPartySetup's party; a creature spawned from its placeholder prefab is found and answers the
		// character commands by its ID.
		[Fact]
		public void ALevelLoadPlacesThePartyAndASpawnedCreatureAnswersTheCharacterCommands()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "Eval \"CharactersInPartyCount GreaterThan 0\"",
					"SpawnPrefabAtPoint creature_hostile 1 0 1", "FindCharacter creature", "FindObject creature",
					"AttributeScore {creature_hostile} Might 14", "Eval \"IsDead {creature_hostile}\"", "Damage {creature_hostile} 10",
					"Eval \"IsHealthPercentage {creature_hostile} LessThan 100\"", "KillAllEnemies", "Eval \"IsDead {creature_hostile}\"", "SetForceCombat true", "Eval IsInCombat", "SetForceCombat false");
				Assert.Contains("-ar_0002_vfx_test", output);
				Assert.Contains("CharactersInPartyCount GreaterThan 0 = True", output);
				Assert.Matches(@"Find characters named like 'creature':\s+creature_hostile\(Clone\)", output);
				Assert.Contains("creature_hostile(Clone)' total Might score set to 14.", output);
				Assert.Matches(@"IsDead \S+ = False[\s\S]*IsHealthPercentage \S+ LessThan 100 = True[\s\S]*IsDead \S+ = True", output);
				// The new game's start-party batch runs to its end; forced combat, which auto-pauses on the main camera, throws nothing.
				Assert.DoesNotContain("is a cheat", output);
				Assert.Contains("forced_combat_mode is now OFF", output);
				Assert.DoesNotContain("Exception", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// The quick-save and quick-load keys (F5 and F9 by default; the save, written on its own thread, and the load's fading screen are given their seconds) save the game in its level and bring back the money and the
		// party that it held; loaded twice, the members keep their party data (which a member read
		// when it goes at the second load) and DesignGlobal is loaded once.
		[Fact]
		public void TheQuickLoadKeyBringsBackTheGameTheQuickSaveKeySaved()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "GiveMoney 50", "KeyPress F5", "sleep:3", "GiveMoney 25",
					"Eval \"HasMoneyPlayer EqualTo 75\"", "wait:HasMoneyPlayer EqualTo 75 = True", "KeyPress F9", "wait:-- Finalize Level Load",
					"sleep:2", "KeyPress F9", "wait:-- Finalize Level Load", "Eval \"HasMoneyPlayer EqualTo 50\"", "Eval \"CharactersInPartyCount GreaterThan 0\"",
					"PrintLoadedLevels", "FindObject player");
				Assert.Contains("HasMoneyPlayer EqualTo 50 = True", output);
				Assert.Contains("CharactersInPartyCount GreaterThan 0 = True", output);
				Assert.DoesNotContain("Exception", output);
				Assert.Single(Regex.Matches(output.Substring(output.LastIndexOf("Loaded Scenes:")), "-DesignGlobal"));
				// The loaded game's player replaces the one in play: one player, not two.
				Assert.Single(Regex.Matches(output.Substring(output.LastIndexOf("named like 'player'")), @"player\(Clone\) \("));
				Assert.Single(Directory.GetFiles(TestEnvironment.Folders(root)["XDG_DATA_HOME"], "*quicksave.savegame", SearchOption.AllDirectories));
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}
}
