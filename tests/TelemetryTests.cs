using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Game;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The game talking to its servers, pointed at the local replacement (stubs/servers/LocalServices) on 127.0.0.1:
	// telemetry sent by the game's own client from the start (session, cheat switch, end) after its external-address lookup,
	// and the main menu's news feed.
	[Collection("Engine")]
	public class TelemetryTests
	{
		// Starts the built LocalServices on free ports; what it prints is collected for the test to read.
		private sealed class LocalServer : IDisposable
		{
			public readonly int HttpPort, TelemetryPort = TestEnvironment.FreePort();
			public readonly string CertFile = Path.Combine(Path.GetTempPath(), "t-net-" + Guid.NewGuid().ToString("N"), "root.pem");
			private readonly Process m_process;
			private readonly StringBuilder m_output = new StringBuilder();

			public LocalServer(int httpPort)
			{
				HttpPort = httpPort;
				var info = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
				{
					RedirectStandardOutput = true,
					UseShellExecute = false,
				};
				foreach (string arg in new[] { Path.Combine(AppContext.BaseDirectory, "LocalServices.dll"), HttpPort.ToString(), TelemetryPort.ToString(), CertFile })
					info.ArgumentList.Add(arg);
				m_process = Process.Start(info);
				m_process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (m_output) m_output.AppendLine(e.Data); };
				m_process.BeginOutputReadLine();
				Assert.True(WaitFor(() => Output.Contains("LocalServices:"), null), "the local server did not start: " + Output);
			}

			public string Output { get { lock (m_output) return m_output.ToString(); } }

			public void Dispose()
			{
				try { m_process.Kill(true); m_process.WaitForExit(5000); } catch (InvalidOperationException) { }
				m_process.Dispose();
				Directory.Delete(Path.GetDirectoryName(CertFile), true);
			}
		}

		// Runs frames (when asked) until the condition holds, for at most two minutes.
		private static bool WaitFor(Func<bool> condition, Action frame)
		{
			var clock = Stopwatch.StartNew();
			while (!condition())
			{
				if (clock.Elapsed > TimeSpan.FromMinutes(2))
					return false;
				if (frame != null)
					frame();
				Thread.Sleep(10);
			}
			return true;
		}

		// The lines the server printed for the telemetry messages of this type.
		private static string Received(LocalServer server, AnalyticsManager.ETelemetry type)
		{
			string id = "\"ID\" : " + (int)type + ",";
			return string.Join("\n", server.Output.Split('\n').Where(line => line.StartsWith("telemetry #") && line.Contains(id)));
		}

		// Runs the start with analytics turned on in the engine's preferences (and these other options), sending to the server.
		private static void RunOptedIn(string root, LocalServer server, string otherOptions, params string[] lines)
		{
			string prefs = TestEnvironment.Folders(root)["UNITY_PERSISTENT_PATH"];
			Directory.CreateDirectory(prefs);
			File.WriteAllText(Path.Combine(prefs, "PlayerPrefs.json"), "{ \"AskedToEnableAnalytics\": 1, \"Options.ANALYTICS_ENABLED\": 1" + otherOptions + " }");
			var settings = new Dictionary<string, string>
			{
				["TELEMETRY_HOST"] = "127.0.0.1",
				["TELEMETRY_PORT"] = server.TelemetryPort.ToString(),
				["TELEMETRY_CERT"] = server.CertFile,
				["EXTERNAL_IP_LOOKUP_URL"] = "http://127.0.0.1:" + server.HttpPort + "/ip",
			};
			TestEnvironment.RunStart(root, settings, lines);
		}

		[Fact]
		public void AnOptedInPlayersStartSendsTheSessionStartTheCheatSwitchAndTheEndWithTheAddressItLookedUp()
		{
			string root = TestEnvironment.NewRoot();
			using (var server = new LocalServer(TestEnvironment.FreePort()))
			{
				try
				{
					// The player answered the question and turned analytics on, in the preferences the engine keeps.
					RunOptedIn(root, server, "", "IRoll20s");

					Assert.True(WaitFor(() => Received(server, AnalyticsManager.ETelemetry.ApplicationSessionEnd) != "", null), server.Output);
					Assert.Contains("GET /ip", server.Output);
					Assert.Contains("\"127.0.0.1\"", Received(server, AnalyticsManager.ETelemetry.ApplicationSessionBegin));
					Assert.Contains("\"I1\" : 1", Received(server, AnalyticsManager.ETelemetry.CheatsEnabled));
					Assert.Contains("frontend exit", Received(server, AnalyticsManager.ETelemetry.ApplicationSessionEnd));
				}
				finally
				{
					TestEnvironment.Delete(root);
				}
			}
		}

		// The options state sent when a game session begins reports the level-scale-up-only setting itself.
		[Fact]
		public void TheOptionsStateReportsTheLevelScaleUpOnlySetting()
		{
			string root = TestEnvironment.NewRoot();
			using (var server = new LocalServer(TestEnvironment.FreePort()))
			{
				try
				{
					RunOptedIn(root, server, ", \"Options.LEVEL_SCALE_UP_ONLY\": 0, \"Options.DISPLAY_COMPANION_RELATIONSHIP_INFO\": 1", "IRoll20s", "Exec level");

					Assert.True(WaitFor(() => Received(server, AnalyticsManager.ETelemetry.StateEvent_Options) != "", null), server.Output);
					Assert.Contains("\\\"LevelScalingUpwards\\\":\\\"0\\\"", Received(server, AnalyticsManager.ETelemetry.StateEvent_Options));
				}
				finally
				{
					TestEnvironment.Delete(root);
				}
			}
		}

		[Fact]
		public void TheMainMenuNewsShowsTheArticleTheNewsServerServes()
		{
			GameObject go = null;
			// The game reads NEWS_BASE_URL once per process: the tests point it at this port before anything runs.
			using (var server = new LocalServer(TestEnvironment.NewsPort))
			{
				try
				{
					// No cached copy, so the manager asks the server as on a first start.
					File.Delete(Path.Combine(Application.persistentDataPath, "NewsArchive.xml"));

					// The main menu's managers as the start builds them when the first scene loads, woken as a loaded scene.
					go = (GameObject)Type.GetType("Scenes, Player", true).GetMethod("MainMenu").Invoke(null, null);
					PlayerLoop.ActivateAsScene(go);
					UINewsManager news = go.GetComponent<UINewsManager>();

					Assert.True(WaitFor(() => news.MainNewsTitle.text == "Local news feed", () => PlayerLoop.RunFrame(0.02f)),
						"news title '" + news.MainNewsTitle.text + "'; server: " + server.Output);
					Assert.Equal("Served by LocalServices on this machine.", news.MainNewsDescription.text);
					Assert.Contains("GET /news/", server.Output);
				}
				finally
				{
					if (go != null)
						UnityEngine.Object.DestroyImmediate(go);
				}
			}
		}
	}
}
