// The start: does the engine player's part and no more. It builds the first scene's objects (GameState, whose Awake does
// the real start-up, and the objects beside it), wakes them as the engine wakes a loaded scene, runs frames, hands each
// line read from standard input to the game's own console runner, prints what the game's Console says, and quits at the
// end of input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Game;
using Game.UI;
using UnityEngine.SceneManagement;
using UnityEngine;

static class Program
{
	static int Main()
	{
		PlayerLoop.executionOrder = Onyx.ScriptExecutionOrder.Instance.GetScriptExecutionOrder;
		var game = typeof(GameState).Assembly;
		Game.Console.OnMessageAdded += m => System.Console.WriteLine(m.Message);
		PlayerLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.BeforeSceneLoad, game);

		// The first scene is the main menu's (scenes have no files here, so the start names it and builds what it holds), built
		// inactive and woken together. GameState's object carries the managers that outlive a scene change, which GameState.Awake
		// moves under the game's global container: the scene loader, telemetry, the store client, the console, and the global
		// managers that the game uses without looking for them (loot and world map at the first level load, world time and
		// global variables in its commands) or finds by Instance (see Scenes.cs). The scene's root container, the resolution
		// bootstrap and the main menu's managers stand beside it.
		Scene first = SceneManager.GetActiveScene();
		first.name = "MainMenu";
		var gameState = Make<GameState>("GameState");
		gameState.AddComponent<SceneLoadManager>();
		PointTelemetry(gameState.AddComponent<AnalyticsManager>());
		gameState.AddComponent<GOGManager>();
		gameState.AddComponent<Game.Console>();
		gameState.AddComponent<LootManager>();
		// The world map manager's serialized reference to the world map's own map (FreeWorldMap in data/), which the scene file holds.
		((Onyx.DataReference)typeof(WorldMap).GetField("WorldMapGameData", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(gameState.AddComponent<WorldMap>())).Assign(new Guid("4c2a7e10-5b3d-4f6e-9a81-2d3c4b5a6e01"));
		gameState.AddComponent<WorldTime>();
		gameState.AddComponent<GlobalVariables>();
		Scenes.AddGlobal(gameState);
		// The main menu's root container: a UI scene's, named after the scene (not a level's, which the scene loader would take it for).
		GameObject menuRoot = Make<RootObjectContainer>("RootObjectContainer");
		menuRoot.GetComponent<RootObjectContainer>().Type = RootObjectContainer.ContainerType.UI;
		menuRoot.GetComponent<RootObjectContainer>().SceneName = first.name;
		PlayerLoop.ActivateAsScene(gameState, menuRoot, Make<ResolutionControllerBootstrap>("ResolutionControllerBootstrap"), Scenes.MainMenu());
		PlayerLoop.RunInitializeOnLoadMethods(RuntimeInitializeLoadType.AfterSceneLoad, game);
		// The scenes that the game loads by name from here on get their objects when they load; the HUD comes up with the game.
		Scenes.Hook();
		InGameUIManager.EnsureHUDIsLoaded();

		// Typed lines are read on their own thread; the frames run here, one line at most per frame.
		var lines = new BlockingCollection<string>();
		new Thread(() => { string l; while ((l = System.Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		while (!PlayerLoop.quitRequested)
		{
			PlayerLoop.RunFrame();
			// A typed line waits while a batch program runs, as the next line of that batch would.
			if (CommandLineRun.RunningBatchPrograms.Count > 0) Thread.Sleep(1);
			else if (lines.TryTake(out string line, 10)) Run(line);
			else if (lines.IsCompleted) Application.Quit();
		}
		return PlayerLoop.exitCode;
	}

	// A typed line, handed to the game's console runner; what it throws is logged as the engine logs an exception in a frame.
	static void Run(string line)
	{
		try { CommandLineRun.RunCommand(line); }
		catch (Exception e) { Debug.LogException(e); }
	}

	static GameObject Make<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		go.AddComponent<T>();
		return go;
	}

	// The telemetry endpoint stays unset unless the environment names one (see stubs/servers/LocalServices).
	static void PointTelemetry(AnalyticsManager am)
	{
		string host = Environment.GetEnvironmentVariable("TELEMETRY_HOST");
		if (string.IsNullOrEmpty(host)) return;
		am.IpAddress = host;
		am.HostName = host;
		int.TryParse(Environment.GetEnvironmentVariable("TELEMETRY_PORT"), out am.port);
		// The game names the certificate relative to StreamingAssets.
		string cert = Environment.GetEnvironmentVariable("TELEMETRY_CERT");
		if (!string.IsNullOrEmpty(cert)) am.certificatePath = System.IO.Path.GetRelativePath(Application.streamingAssetsPath, System.IO.Path.GetFullPath(cert));
	}
}
