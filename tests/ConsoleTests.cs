using System;
using System.Collections.Generic;
using System.IO;
using Game;
using Game.UI;
using UnityEngine;
using Xunit;
using Console = Game.Console;
using Object = UnityEngine.Object;

namespace Tests
{
	// The typed-command layer: CommandLineRun.RunCommand dispatching to CommandLine, the Console it reports to,
	// cheats, conditionals (EvaluateConditional) and the package checks.
	[Collection("Engine")]
	public class ConsoleTests
	{
		/// <summary>Runs a typed line and answers the messages the console got from it.</summary>
		private static List<ConsoleMessage> Run(string line)
		{
			var added = new List<ConsoleMessage>();
			Action<ConsoleMessage> listener = added.Add;
			Console.OnMessageAdded += listener;
			try { CommandLineRun.RunCommand(line); }
			finally { Console.OnMessageAdded -= listener; }
			return added;
		}

		/// <summary>Adds the game's state, whose Awake starts the game's systems (string tables, saves, resources), and checks that nothing failed.</summary>
		private static GameState AddGameState(GameObject go)
		{
			var failures = new List<string>();
			Application.LogCallback listener = (condition, trace, type) => { if (type == LogType.Exception) failures.Add(condition); };
			Application.logMessageReceivedThreaded += listener;
			try { return go.AddComponent<GameState>(); }
			finally
			{
				Application.logMessageReceivedThreaded -= listener;
				Assert.Empty(failures);
			}
		}

		[Fact]
		public void ATypedLineReachesTheNamedCommandWithItsQuotedArgumentAndTheConsoleShowsItsOutput()
		{
			// The split drops a leading '@' and keeps what quotes hold, spaces or nothing.
			ConsoleMessage message = Assert.Single(Run("@test  \"two  words\""));
			Assert.Equal("Test message was 'two  words'.", message.Message);
			Assert.Same(message, Console.Instance.Messages[Console.Instance.Messages.Count - 1]);
			Assert.Equal("Test message was ''.", Assert.Single(Run("Test \"\"")).Message);
		}

		[Fact]
		public void AnUnknownCommandOrAWrongArgumentCountGetsAnErrorMessage()
		{
			ConsoleMessage unknown = Assert.Single(Run("NoSuchCommand 1"));
			Assert.Equal("Unknown command 'NoSuchCommand'.", unknown.Message);
			Assert.StartsWith("Usage: Test (String)message", Assert.Single(Run("Test")).Message);
		}

		[Fact]
		public void ACheatIsRefusedWhileCheatsAreOffAndRunsWithItsArgumentConvertedWhenOn()
		{
			GameObject go = new GameObject("GameStateTest");
			bool noDamage = Health.NoDamage;
			try
			{
				GameState state = AddGameState(go);
				Assert.False(state.CheatsEnabled);
				Health.NoDamage = false;
				Assert.StartsWith("'NoDamage' is a cheat", Assert.Single(Run("NoDamage true")).Message);
				Assert.False(Health.NoDamage);
				Run("IRoll20s");
				Assert.True(state.CheatsEnabled);
				Assert.Equal("nodamage is now ON.", Assert.Single(Run("nodamage true")).Message);
				Assert.True(Health.NoDamage);
				Assert.StartsWith("'NoDamage': ", Assert.Single(Run("NoDamage maybe")).Message);
			}
			finally
			{
				Health.NoDamage = noDamage;
				Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void RepeatLastCommandRunsThePreviousLineAgainAndIsNotItselfRepeated()
		{
			Run("Test first");
			Run("Test again");
			Assert.Equal("Test message was 'again'.", Assert.Single(Run("RepeatLastCommand")).Message);
			List<ConsoleMessage> repeated = Run("RepeatCommands 2");
			Assert.Equal(new[] { "Test message was 'first'.", "Test message was 'again'." }, repeated.ConvertAll(m => m.Message));
		}

		[Fact]
		public void ExecRunsABatchFileALineAFrameAndARefusedLineStopsIt()
		{
			GameObject go = new GameObject("GameStateTest");
			try
			{
				GameState state = AddGameState(go);
				List<ConsoleMessage> refused = RunFrames("Exec hello");
				Assert.Equal("Batch program 'hello.txt' stopped at line 2.", refused[refused.Count - 1].Message);
				state.CheatsEnabled = true;
				List<ConsoleMessage> run = RunFrames("Exec hello");
				Assert.Equal("AreCheatsEnabled = True", run[run.Count - 1].Message);
				Assert.Empty(CommandLineRun.RunningBatchPrograms);
			}
			finally
			{
				CommandLineRun.StopAllBatchPrograms();
				Object.DestroyImmediate(go);
			}
		}

		/// <summary>Runs a typed line and then frames until no batch program runs; answers the console's messages.</summary>
		private static List<ConsoleMessage> RunFrames(string line)
		{
			var added = new List<ConsoleMessage>();
			Action<ConsoleMessage> listener = added.Add;
			Console.OnMessageAdded += listener;
			try
			{
				CommandLineRun.RunCommand(line);
				Assert.Single(CommandLineRun.RunningBatchPrograms);
				for (int frame = 0; frame < 20 && CommandLineRun.RunningBatchPrograms.Count > 0; frame++) PlayerLoop.RunFrame(0.1f);
			}
			finally { Console.OnMessageAdded -= listener; }
			return added;
		}

		// Unbinding the last binding rewrites the preference, so the binding does not come back at the next start.
		[Fact]
		public void UnbindingTheLastBindingRewritesThePreference()
		{
			Run("BindCommand F11 \"Test\"");
			Assert.Equal("'F11' is now unbound.", Assert.Single(Run("UnbindCommand F11")).Message);
			Assert.Equal(string.Empty, PlayerPrefs.GetString("DebugHotkeyBinds"));
			// The first read of no bindings started the default bindings' batch, which no frame of this test runs.
			CommandLineRun.StopAllBatchPrograms();
		}

		// A bound command may hold the separator '|': the next start reads the binding back without failing.
		[Fact]
		public void ABindingWhoseCommandHoldsTheSeparatorIsReadBackAtTheNextStart()
		{
			Run("BindCommand F11 \"Test|x\"");
			// As at the next start, the bindings are read from the preference again.
			typeof(Onyx.DebugHotkeyBindings).GetField("s_bindings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Assert.True(Onyx.DebugHotkeyBindings.IsBound(KeyControl.ParseNatural("F11")));
			Run("UnbindCommand F11");
		}

		// In the start: the typed ID picks TransferControl's Guid overload, and the conditionals that fill the class's lists answer.
		[Fact]
		public void TransferControlTakesATypedIDAndTheListFillingConditionalsAnswer()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "FindObject player",
					"Eval \"HasActiveAbility {player} 2a4c6e80-1b3d-4f50-9a11-000000001001\"", "Eval \"HasBeneficialEffectWithDuration {player} GreaterThan 0\"",
					"Eval \"HasHostileEffectWithDuration {player} GreaterThan 0\"", "Eval \"CommandLineArg foo\"", "TransferControl 6f0e6c1a-3b52-4c1e-9a77-0c0e5e7a5004");
				Assert.Equal(4, System.Text.RegularExpressions.Regex.Matches(output, @"^(HasActiveAbility|Has\w+WithDuration|CommandLineArg) .* = False\r?$", System.Text.RegularExpressions.RegexOptions.Multiline).Count);
				Assert.Matches("Sample Companion.* has joined the party", output.Substring(output.IndexOf("CommandLineArg foo = False")));
				Assert.DoesNotContain("Exception", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		[Fact]
		public void AConditionalComparesAGlobalVariableAndANegationOrAnUnknownNameAnswers()
		{
			GameObject go = new GameObject("GlobalVariablesTest");
			try
			{
				go.AddComponent<GlobalVariables>().SetVariable("t_console_value", 5);
				Assert.True(CommandLineRun.EvaluateConditional("IsGlobalValue t_console_value EqualTo 5"));
				Assert.False(CommandLineRun.EvaluateConditional("IsGlobalValue t_console_value GreaterThan 5"));
				Assert.True(CommandLineRun.EvaluateConditional("!IsGlobalValue t_console_value LessThan 5"));
				Assert.Equal("IsGlobalValue t_console_value EqualTo 5 = True", Assert.Single(Run("Eval IsGlobalValue t_console_value EqualTo 5")).Message);
				Assert.False(CommandLineRun.EvaluateConditional("NoSuchConditional"));
			}
			finally
			{
				Object.DestroyImmediate(go);
			}
		}

		[Fact]
		public void TheBaseGameIsActiveAndABoughtPackIsNotWhileAFreePackIsOnceInstalled()
		{
			// Both packs' data is installed: the bought one (LAX1) stays inactive as no store owns it, the free one (LAXA) is active.
			var installed = new List<string>();
			try
			{
				foreach (ProductConfiguration.PackageIndex pack in new[] { ProductConfiguration.PackageIndex.LAX1, ProductConfiguration.PackageIndex.LAXA })
				{
					string folder = ProductConfiguration.GetAbsolutePackageDataFolder((int)pack);
					if (!Directory.Exists(folder)) { Directory.CreateDirectory(folder); installed.Add(folder); }
				}
				GameUtilities.RefreshActivePackges();
				Assert.True(CommandLineRun.EvaluateConditional("HasPackage BaseGame"));
				Assert.False(CommandLineRun.EvaluateConditional("HasPackage LAX1"));
				Assert.True(CommandLineRun.EvaluateConditional("HasPackage LAXA"));
			}
			finally
			{
				foreach (string folder in installed) Directory.Delete(folder);
				GameUtilities.RefreshActivePackges();
			}
		}

		// GetTransform prints a root object's transform, which has no parent.
		[Fact]
		public void GetTransformPrintsAnObjectWithoutAParent()
		{
			GameObject go = new GameObject("GetTransformRootTest");
			var logs = new List<string>();
			Application.LogCallback listener = (condition, trace, type) => logs.Add(condition);
			Application.logMessageReceivedThreaded += listener;
			try { Run("GetTransform GetTransformRootTest"); }
			finally
			{
				Application.logMessageReceivedThreaded -= listener;
				Object.DestroyImmediate(go);
			}
			Assert.Contains(logs, l => l.StartsWith("GetTransformRootTest Transform (Parent: none):"));
		}

		// In the start: LoadPartyMemberInSlot fills a slot that holds no party member yet.
		[Fact]
		public void LoadPartyMemberInSlotFillsAnEmptySlot()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:Loaded Scenes:", "LoadPartyMemberInSlot creature_hostile 2");
				Assert.Matches("Wild Boar.* has joined the party", output.Substring(output.IndexOf("Loaded Scenes:")));
				Assert.DoesNotContain("'LoadPartyMemberInSlot' failed", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}
}
