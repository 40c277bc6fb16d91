using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.CompilerServices;

namespace Tests
{
	// Folders of the tests' own, set before the game reads them: saves (XDG_DATA_HOME), the engine's persistent and temporary
	// paths, and the home and config folders that the game reads the user's documents from; and the news address, which the
	// game reads once per process, pointed at a port of this run's own.
	internal static class TestEnvironment
	{
		public static readonly int NewsPort = FreePort();

		[ModuleInitializer]
		internal static void Init()
		{
			string root = NewRoot();
			foreach (KeyValuePair<string, string> pair in Folders(root))
				Environment.SetEnvironmentVariable(pair.Key, pair.Value);
			Environment.SetEnvironmentVariable("NEWS_BASE_URL", "http://127.0.0.1:" + NewsPort + "/news/");
			AppDomain.CurrentDomain.ProcessExit += (s, e) => Delete(root);
		}

		public static string NewRoot()
		{
			return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		}

		/// <summary>Makes the folders of a run under this root and answers the environment variables that point at them (the
		/// documents folder is the home's, and only one that exists is used).</summary>
		public static Dictionary<string, string> Folders(string root)
		{
			Directory.CreateDirectory(Path.Combine(root, "home", "Documents"));
			return new Dictionary<string, string>
			{
				["XDG_DATA_HOME"] = Path.Combine(root, "data-home"),
				["UNITY_PERSISTENT_PATH"] = Path.Combine(root, "persistent"),
				["UNITY_TEMP_PATH"] = Path.Combine(root, "temp"),
				["HOME"] = Path.Combine(root, "home"),
				["XDG_CONFIG_HOME"] = Path.Combine(root, "config"),
			};
		}

		/// <summary>Runs the start (the Player.dll beside the tests) as the README runs it, with the folders under this root and
		/// the extra settings given, types the lines in, and answers what it printed once it ended at the end of its input. A line
		/// may name an object's ID as {name}: it is typed once the game has printed that object with its ID (FindObject). A line
		/// "wait:text" is not typed: the next lines wait until the game has printed that text since the last such wait; nor is
		/// "sleep:seconds", after which the next lines are typed that many seconds later. What the game writes to standard error (the
		/// exceptions it logs) is in the output too.</summary>
		public static string RunStart(string root, IDictionary<string, string> settings, params string[] lines)
		{
			var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
			foreach (var pair in Folders(root))
				info.Environment[pair.Key] = pair.Value;
			if (settings != null)
				foreach (var pair in settings)
					info.Environment[pair.Key] = pair.Value;
			var output = new StringBuilder();
			Func<string> printed = () => { lock (output) return output.ToString(); };
			using (Process player = Process.Start(info))
			{
				var ended = new System.Threading.ManualResetEventSlim();
				player.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
				player.OutputDataReceived += (s, e) => { if (e.Data == null) ended.Set(); else lock (output) output.AppendLine(e.Data); };
				player.BeginErrorReadLine();
				player.BeginOutputReadLine();
				var clock = Stopwatch.StartNew();
				int mark = 0;
				foreach (string line in lines)
				{
					if (line.StartsWith("wait:"))
					{
						while (printed().IndexOf(line.Substring(5), mark, StringComparison.Ordinal) < 0 && clock.Elapsed < TimeSpan.FromMinutes(5) && !player.HasExited)
							System.Threading.Thread.Sleep(50);
						int at = printed().IndexOf(line.Substring(5), mark, StringComparison.Ordinal);
						Xunit.Assert.True(at >= 0, "the game did not print '" + line.Substring(5) + "': " + printed());
						mark = at + line.Length - 5;
						continue;
					}
					if (line.StartsWith("sleep:"))
					{
						System.Threading.Thread.Sleep(TimeSpan.FromSeconds(double.Parse(line.Substring(6), System.Globalization.CultureInfo.InvariantCulture)));
						continue;
					}
					string typed = line;
					Match name = Regex.Match(line, @"\{(\w+)\}");
					if (name.Success)
					{
						Regex printedID = new Regex(Regex.Escape(name.Groups[1].Value) + @"\S* \(([0-9a-f-]{36})\)");
						while (!printedID.IsMatch(printed()) && clock.Elapsed < TimeSpan.FromMinutes(5) && !player.HasExited)
							System.Threading.Thread.Sleep(50);
						Xunit.Assert.Matches(printedID, printed());
						typed = line.Replace(name.Value, printedID.Match(printed()).Groups[1].Value);
					}
					player.StandardInput.WriteLine(typed);
				}
				player.StandardInput.Close();
				Xunit.Assert.True(ended.Wait(TimeSpan.FromMinutes(5)) && player.WaitForExit(60000), "the start did not end at the end of its input");
				Xunit.Assert.Equal(0, player.ExitCode);
				return printed();
			}
		}

		private static bool s_managersMade;

		/// <summary>The game's managers as the program makes them, once in this process: the global ones that the start puts on
		/// GameState's object (player/Scenes.cs) with the world clock beside them, the HUD's that the start builds when the game loads
		/// its scene, and the in-game ones of the in-game global prefab, as a level load makes it.</summary>
		public static void Managers()
		{
			if (!s_managersMade)
			{
				var global = new UnityEngine.GameObject("GameState globals");
				global.SetActive(false);
				Type.GetType("Scenes, Player", true).GetMethod("AddGlobal").Invoke(null, new object[] { global });
				global.AddComponent<Game.WorldTime>();
				global.SetActive(true);
				var hud = (UnityEngine.GameObject)Type.GetType("Scenes, Player", true).GetMethod("MasterUI", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
				UnityEngine.PlayerLoop.ActivateAsScene(hud);
				s_managersMade = true;
			}
			Game.GameUtilities.CreateInGameGlobalPrefabObject();
		}

		/// <summary>A character made from its placeholder prefab as the game loads one, then instantiated (ResourceManager.InstantiateObject
		/// would leave it in the inactive temporary container, as no level's root is loaded here to take it).</summary>
		public static UnityEngine.GameObject Character(string prefabName)
		{
			var prefab = (UnityEngine.GameObject)Game.ResourceManager.LoadAsset(prefabName, Game.AssetBundleHint.Characters);
			return UnityEngine.Object.Instantiate(prefab);
		}

		public static void Delete(string root)
		{
			try { if (Directory.Exists(root)) Directory.Delete(root, true); }
			catch (IOException) { }
		}

		public static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}
	}

	// The tests that run the game's code in this process run one at a time: the engine's and the game's state is static.
	[Xunit.CollectionDefinition("Engine")]
	public class EngineCollection
	{
	}
}
