using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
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
