using System;
using System.Diagnostics;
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
			var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
			foreach (var pair in TestEnvironment.Folders(root))
				info.Environment[pair.Key] = pair.Value;
			try
			{
				using (Process player = Process.Start(info))
				{
					player.ErrorDataReceived += (s, e) => { };
					player.BeginErrorReadLine();
					player.StandardInput.WriteLine("PrintLoadedLevels");
					player.StandardInput.WriteLine("IRoll20s");
					player.StandardInput.WriteLine("PrintLoadedLevels");
					player.StandardInput.WriteLine("Eval \"HasPackage LAX1\"");
					player.StandardInput.WriteLine("NoSuchCommand");
					player.StandardInput.Close();
					var read = player.StandardOutput.ReadToEndAsync();
					Assert.True(read.Wait(TimeSpan.FromMinutes(5)) && player.WaitForExit(60000), "the start did not end at the end of its input");
					Assert.Equal(0, player.ExitCode);
					string output = read.Result;
					Assert.Contains("'PrintLoadedLevels' is a cheat", output);
					Assert.Contains("-MainMenu", output);
					Assert.Contains("HasPackage LAX1 = False", output);
					Assert.Contains("Unknown command 'NoSuchCommand'.", output);
				}
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}
}
