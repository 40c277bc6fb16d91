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
			string persistent = Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
			var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
			info.Environment["UNITY_PERSISTENT_PATH"] = persistent;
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
					Assert.True(read.Wait(TimeSpan.FromSeconds(90)) && player.WaitForExit(30000), "the start did not end at the end of its input");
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
				if (Directory.Exists(persistent)) Directory.Delete(persistent, true);
			}
		}
	}
}
