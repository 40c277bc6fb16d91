using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using Game.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// The world jobs: the tactical-mode package gate against the preferences, the world clock in a level, and the world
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

		// The world map as its scene holds it (player/Scenes.cs): a travel click on the second map's icon sails there, and
		// arrival changes the level to that map.
		[Fact]
		public void ATravelClickOnTheSecondMapsIconChangesTheLevelToItOnArrival()
		{
			OnTheWorldMap(player =>
			{
				// No encounter on the way (the marker may start where an earlier voyage left it, in the trigger).
				MapEncounterData.DebugRandomEncountersDisabled = true;
				WorldMapSceneIcon village = WorldMapSceneIcon.Instances.Single(icon => icon.name == "AR_0101_Village_Huana_Ext");
				Assert.True(player.NavigateTo(village));
				for (int i = 0; i < 150 && PendingMap() == null; i++) PlayerLoop.RunFrame(0.1f);
				Assert.Equal("AR_0101_Village_Huana_Ext", PendingMap().SceneName);
			});
		}

		// The area transition's black (the map button's and a travel's, full when the load begins) fades back once the level it
		// leads to has loaded, and the ship then reads as sailing while it sails.
		[Fact]
		public void TheAreaTransitionsFadeEndsOnceTheMapHasLoadedAndTheShipSails()
		{
			OnTheWorldMap(player =>
			{
				MapEncounterData.DebugRandomEncountersDisabled = true;
				FadeManager.Instance.FadeToBlack(FadeManager.FadeType.AreaTransition, 0f, AudioFadeMode.MusicAndFx);
				Assert.Equal(FadeManager.FadeState.Full, FadeManager.Instance.GetCurrentFadeState());
				// What the scene loader's end of a level load raises (GameState.FinalizeLevelLoad).
				GameState.OnLevelLoaded.Trigger("FreeWorldMap");
				for (int i = 0; i < 20 && FadeManager.Instance.IsFadeActive(); i++) PlayerLoop.RunFrame(0.1f);
				Assert.Equal(FadeManager.FadeState.None, FadeManager.Instance.GetCurrentFadeState());
				// Off the icons and the encounter trigger, where no other voyage leaves the marker.
				Assert.True(player.NavigateTo(new Vector3(-6f, 0f, -6f)));
				for (int i = 0; i < 5; i++) PlayerLoop.RunFrame(0.1f);
				Assert.Equal(Game.GameData.ShipDockedState.Sailing, ShipCrewManager.Instance.DockedState);
			});
		}

		// Sailing through the encounter trigger rolls its encounter only while random encounters are on: the sea encounter begins
		// its ship duel in the scripted interaction window, which the duel's end closes.
		[Fact]
		public void SailingThroughTheEncounterTriggerRollsItsEncounterOnlyWhenEnabled()
		{
			OnTheWorldMap(player =>
			{
				RandomEncounterManager encounters = Onyx.SingletonBehavior<RandomEncounterManager>.Instance;
				MapEncounterData.DebugRandomEncountersDisabled = true;
				Assert.True(player.NavigateTo(new Vector3(0f, 0f, 14f)));
				for (int i = 0; i < 150 && player.HasDestination; i++) PlayerLoop.RunFrame(0.1f);
				Assert.False(player.HasDestination);
				Assert.True(Onyx.DataObject.IsNullOrEmpty(encounters.ActiveEncounter));

				// Sailing on within it with encounters on, the player in the party that the window's portraits show: the window opens and
				// closes with no exception logged by its contents (the audio manager's, missing the scene loader here, aside).
				PartyManager.Instance.AddToParty(GameState.PlayerCharacter.gameObject, Game.GameData.PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				var exceptions = new List<string>();
				Application.LogCallback hear = (text, trace, type) => { if (type == LogType.Exception && trace.Contains("Game.UI.")) exceptions.Add(text + trace); };
				Application.logMessageReceivedThreaded += hear;
				MapEncounterData.DebugRandomEncountersDisabled = false;
				Assert.True(player.NavigateTo(new Vector3(0f, 0f, 6f)));
				for (int i = 0; i < 150 && Onyx.DataObject.IsNullOrEmpty(encounters.ActiveEncounter); i++) PlayerLoop.RunFrame(0.1f);
				Assert.Equal("Encounter_Sea_Raiders", encounters.ActiveEncounter.DebugName);
				for (int i = 0; i < 100 && !UIScriptedInteractionManager.Instance.IsVisible; i++) PlayerLoop.RunFrame(0.1f);
				Assert.True(ShipDuelManager.IsInCombatEncounter());
				Assert.Equal(FlowChartPlayer.DisplayMode.ShipDuel, UIScriptedInteractionManager.Instance.GetFlowChartPlayer().FlowChartDisplayMode);
				// Put aside (the window's closing fade would wait for real time), once the opponent's move in thought is chosen (its
				// thread reads the duel that the end resets).
				ConversationManager.Instance.KillAll();
				ShipDuelManager.BlockForAIThread();
				ShipDuelManager.Instance.EndCombatEncounter();
				UIScriptedInteractionManager.Instance.HideWindow(true);
				Game.UI.FadeManager.Instance.FadeFromBlack(Game.UI.FadeManager.FadeType.Script, 0f, AudioFadeMode.None);
				Application.logMessageReceivedThreaded -= hear;
				PartyManager.Instance.RemoveFromParty(GameState.PlayerCharacter.gameObject);
				Assert.Empty(exceptions);
			});
		}

		// A trigger set to no particular transit mode (None) rolls its encounter in any mode, sailing too.
		[Fact]
		public void ATriggerForAnyTransitModeRollsItsEncounterWhileSailing()
		{
			OnTheWorldMap(player =>
			{
				RandomEncounterManager encounters = Onyx.SingletonBehavior<RandomEncounterManager>.Instance;
				Object.FindObjectOfType<WorldMapEncounterTrigger>().TransitMode = Game.GameData.WorldMapTransitMode.None;
				PartyManager.Instance.AddToParty(GameState.PlayerCharacter.gameObject, Game.GameData.PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				Assert.True(player.NavigateTo(new Vector3(0f, 0f, 14f)));
				for (int i = 0; i < 150 && !UIScriptedInteractionManager.Instance.IsVisible; i++) PlayerLoop.RunFrame(0.1f);
				Assert.Equal("Encounter_Sea_Raiders", encounters.ActiveEncounter.DebugName);
				ConversationManager.Instance.KillAll();
				ShipDuelManager.BlockForAIThread();
				ShipDuelManager.Instance.EndCombatEncounter();
				UIScriptedInteractionManager.Instance.HideWindow(true);
				Game.UI.FadeManager.Instance.FadeFromBlack(Game.UI.FadeManager.FadeType.Script, 0f, AudioFadeMode.None);
				PartyManager.Instance.RemoveFromParty(GameState.PlayerCharacter.gameObject);
			});
		}

		// The sea encounter's duel played through its window's answers. The player comes about until the stern faces the
		// sloop and sails away, past the retreat distance: the chart ends the duel there (the sloop out of range), no exception logged.
		[Fact]
		public void ADuelSailedOutOfReachEndsThroughItsChart()
		{
			List<string> exceptions = PlayTheSeaDuel(duel => duel.CurrentState.Player.BearingToOther == Game.GameData.ShipCombatRelativeBearing.Aft ? 6 : 7, () => !ShipDuelManager.IsInCombatEncounter() && !UIScriptedInteractionManager.Instance.IsVisible);
			Assert.Empty(exceptions);
			Assert.True(Conditionals.HasConversationNodeBeenPlayed(SeaDuel, 22));
		}

		// The player's ship, down to its last hull point, holds its course under the sloop's guns until it sinks: the window closes
		// and the game ends with the death window, no exception logged.
		[Fact]
		public void ADuelLostEndsTheGameWithTheDeathWindow()
		{
			try
			{
				List<string> exceptions = PlayTheSeaDuel(duel =>
				{
					duel.CurrentState.Player.CurrentHullHealth = Mathf.Min(duel.CurrentState.Player.CurrentHullHealth, 1f);
					return 9;
				}, () => UIDeathManager.Instance.IsVisible);
				Assert.Empty(exceptions);
				Assert.True(Conditionals.HasConversationNodeBeenPlayed(SeaDuel, 21));
				Assert.True(GameState.GameOver);
				Assert.True(UIDeathManager.Instance.IsVisible);
			}
			finally
			{
				GameState.GameOver = false;
				UIDeathManager.Instance.HideWindow(true);
				ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
				ship.CurrentHullHealth = ship.GetMaxHullHealth();
			}
		}

		// The player's volleys (the fire answer, accepted in the ship status window), brought to bear by turning, until a ship sinks:
		// each hit is dealt once, as its line shows after the answer, before the turn advances (no "not queued" error logged).
		[Fact]
		public void EachVolleyOfADuelPlayedInItsWindowIsDealtOnce()
		{
			TestEnvironment.Managers();
			CommandLine.RefillShipSupplies();
			var errors = new List<string>();
			Application.LogCallback hear = (text, trace, type) => { if (type == LogType.Error) errors.Add(text); };
			Application.logMessageReceivedThreaded += hear;
			try
			{
				List<string> exceptions = PlayTheSeaDuel(duel => Conditionals.IsActionValid(ShipDuelParticipant.Player, Game.GameData.ShipDuelActionType.FireCannons) ? 4
					: duel.CurrentState.Player.BearingToOther == Game.GameData.ShipCombatRelativeBearing.Fore || duel.CurrentState.Player.BearingToOther == Game.GameData.ShipCombatRelativeBearing.Aft ? 7 : 9, () =>
				{
					if (UIShipStatusManager.Instance.IsVisible)
						typeof(UIShipStatusManager).GetMethod("OnAcceptClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(UIShipStatusManager.Instance, new object[] { null });
					return ShipDuelManager.Instance.CurrentState.IsTerminalState() || !ShipDuelManager.IsInCombatEncounter();
				});
				Assert.True(Conditionals.HasConversationNodeBeenPlayed(SeaDuel, 4));
				Assert.Empty(exceptions);
				Assert.DoesNotContain(errors, e => e.Contains("not queued"));
			}
			finally
			{
				Application.logMessageReceivedThreaded -= hear;
				GameState.GameOver = false;
				UIDeathManager.Instance.HideWindow(true);
				UISingletonHudWindow<UIShipDuelResultsManager>.Instance.HideWindow(true);
				ShipConfiguration ship = ShipManager.Instance.GetActivePlayerShip();
				ship.CurrentHullHealth = ship.GetMaxHullHealth();
			}
		}

		static readonly System.Guid SeaDuel = new System.Guid("e5a1c0de-5a17-4c0e-8a1f-000000000050");

		// On the world map, sails into the encounter trigger and answers the duel's window with the answer node that pick names
		// (the continue button where there are none) until done; returns the exceptions logged on the way.
		static List<string> PlayTheSeaDuel(System.Func<ShipDuelManager, int> pick, System.Func<bool> done)
		{
			var exceptions = new List<string>();
			OnTheWorldMap(player =>
			{
				MapEncounterData.DebugRandomEncountersDisabled = true;
				Assert.True(player.NavigateTo(new Vector3(0f, 0f, 14f)));
				for (int i = 0; i < 150 && player.HasDestination; i++) PlayerLoop.RunFrame(0.1f);
				PartyManager.Instance.AddToParty(GameState.PlayerCharacter.gameObject, Game.GameData.PartyMemberType.Primary, Game.GameData.PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				// The exceptions logged (the audio manager's, missing the scene loader here, and the world clock's call, as the duel passes
				// time, to the party members of earlier tests that were destroyed beside it, aside).
				Application.LogCallback hear = (text, trace, type) => { if (type == LogType.Exception && !trace.Contains("GameStateAudioManager") && !trace.Contains("PartyMember.StatsOnTimePass")) exceptions.Add(text + trace); };
				Application.logMessageReceivedThreaded += hear;
				try
				{
					MapEncounterData.DebugRandomEncountersDisabled = false;
					Assert.True(player.NavigateTo(new Vector3(0f, 0f, 6f)));
					for (int i = 0; i < 150 && !UIScriptedInteractionManager.Instance.IsVisible; i++) PlayerLoop.RunFrame(0.1f);
					Assert.True(ShipDuelManager.IsInCombatEncounter());
					// The window's fades run on real time: the frames are spaced out.
					for (int i = 0; i < 4000 && !done(); i++)
					{
						PlayerLoop.RunFrame(0.1f);
						System.Threading.Thread.Sleep(5);
						if (i % 3 != 0 || UIScriptedInteractionManager.Instance.GetFlowChartPlayer() == null) continue;
						UIConversationResponse[] answers = UIScriptedInteractionManager.Instance.Responses.GetComponentsInChildren<UIConversationResponse>(false).Where(r => r.Node != null).ToArray();
						GameObject button = answers.Length == 0 ? UIScriptedInteractionManager.Instance.Responses.ContinueButton.gameObject : answers.First(a => a.Node.NodeID == pick(ShipDuelManager.Instance)).gameObject;
						if (button.activeInHierarchy) button.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
					}
					Assert.True(done(), "the duel did not reach its end");
				}
				finally
				{
					Application.logMessageReceivedThreaded -= hear;
					// A duel left open (a lost one, which the game over leaves) and its window put aside.
					ShipDuelManager.BlockForAIThread();
					if (ShipDuelManager.IsInCombatEncounter()) ShipDuelManager.Instance.EndCombatEncounter();
					ConversationManager.Instance.KillAll();
					UIScriptedInteractionManager.Instance.HideWindow(true);
					Game.UI.FadeManager.Instance.FadeFromBlack(Game.UI.FadeManager.FadeType.Script, 0f, AudioFadeMode.None);
					PartyManager.Instance.RemoveFromParty(GameState.PlayerCharacter.gameObject);
				}
			});
			return exceptions;
		}

		static readonly FieldInfo s_pendingMap = typeof(GameState).GetField("m_pendingMap", BindingFlags.NonPublic | BindingFlags.Static);

		// The level that a change started in the game is fading out to.
		static Game.GameData.MapGameData PendingMap()
		{
			return (Game.GameData.MapGameData)s_pendingMap.GetValue(null);
		}

		// The world map's scene as the start builds it when the game loads it, with the in-game managers, the game's state and
		// world map manager that the start builds, at the world map, the player's character that the party spawner gives a
		// game, and travel allowed (the map button's); afterwards the level change it started is dropped before its fade ends.
		static void OnTheWorldMap(System.Action<WorldMapPlayer> travel)
		{
			TestEnvironment.Managers();
			GameObject game = new GameObject("GameStateTest");
			game.AddComponent<GameState>();
			if (!WorldMap.Instance) game.AddComponent<WorldMap>();
			GameState.Instance.SetActiveScene("FreeWorldMap");
			GameState.PlayerCharacter = TestEnvironment.Character("player").GetComponent<Player>();
			WorldMapGlobal.Instance.AllowTravel = true;
			var root = (GameObject)System.Type.GetType("Scenes, Player", true).GetMethod("WorldMapScene", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { "FreeWorldMap" });
			try
			{
				// The scene wakes with its root put aside, which the scene loader then activates.
				PlayerLoop.ActivateAsScene(root);
				root.GetComponent<RootObjectContainer>().ActivateRootObject();
				PlayerLoop.RunFrame(0.1f);
				travel(WorldMapController.Instance.Player);
			}
			finally
			{
				var changeLevel = (Game.UI.FadeManager.OnFadeEnd)typeof(GameState).GetField("s_changeLevelFadeEndAdded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
				if (changeLevel != null) Game.UI.FadeManager.Instance.OnFadeEnded -= changeLevel;
				s_pendingMap.SetValue(null, null);
				MapEncounterData.DebugRandomEncountersDisabled = false;
				Object.Destroy(root);
				Object.Destroy(game);
				PlayerLoop.RunFrame(0.1f);
			}
		}
	}
}
