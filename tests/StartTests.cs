using System.Collections.Generic;
using System.IO;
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
	}
}
