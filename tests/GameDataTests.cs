/*
 * Checks game-data loading and the Onyx helpers. Shipped bundles are read through
 * ResourceManager's shared manager. The reload and error cases write temporary bundle files and
 * delete them afterwards, and the reload case parses into a manager of its own. The event,
 * behaviour-start and NoteEntry save cases each build their objects inline and compare results.
 */
using System;
using System.IO;
using Game;
using Game.GameData;
using Onyx;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The game-data system (bundles read by ResourceManager into GameDataManager) and the Onyx framework:
	// events, a component's start-up under the player loop, and a save round trip through PersistentUtils.
	[Collection("Engine")]
	public class GameDataTests
	{
		[Fact]
		public void ResourceManagerLoadsTheBundlesAndFindsAnObjectByIdWithItsComponentsParsedAndLinked()
		{
			ExperienceTableGameData table = ResourceManager.GetGameDataObject<ExperienceTableGameData>(new Guid("a8b50ea7-bfa5-456e-8b86-e4a816f9f053"));
			ExperienceTableComponent component = table.GetComponent<ExperienceTableComponent>();
			// Index 2 is the third entry of the table.
			Assert.Equal(3000, component.ExperienceReference[2].TotalExperience);
			Assert.Equal(3u, component.MajorQuestWeight);

			// A reference to an object of another bundle is resolved once all bundles are read.
			NewGameSettingsComponent settings = ResourceManager.GetFirstGameDataObject<GlobalGameSettingsGameData>().GetComponent<NewGameSettingsComponent>();
			Assert.Equal("ar_0002_vfx_test", settings.NewGameStartMap.DebugName);
			Assert.Equal("StartParty", settings.NewGameParty.DebugName);
		}

		/// <summary>
		/// A fresh GUID in the name keeps files from colliding; the caller must delete the file.
		/// </summary>
		private static string WriteBundle(string objects)
		{
			string path = Path.Combine(Path.GetTempPath(), "t-data-" + Guid.NewGuid() + ".gamedatabundle");
			File.WriteAllText(path, "{ \"GameDataObjects\": [ " + objects + " ] }");
			return path;
		}

		/// <summary>
		/// Builds one progression object's JSON by concatenation, with DebugName "P" plus the stat,
		/// e.g. "P10". Nothing is escaped, so id must be plain GUID text.
		/// </summary>
		private static string Progression(string id, int baseStat)
		{
			return "{ \"$type\": \"Game.GameData.ProgressionTableManagerGameData, Assembly-CSharp\", \"DebugName\": \"P" + baseStat + "\", \"ID\": \"" + id + "\", "
				+ "\"Components\": [ { \"$type\": \"Game.GameData.ProgressionTableManagerComponent, Assembly-CSharp\", \"CharacterCreationBaseStat\": " + baseStat + " } ] }";
		}

		/// <summary>
		/// The file is deleted in finally, even when parsing throws; the returned bundle lives only
		/// in memory.
		/// </summary>
		private static GameDataBundle Load(string objects)
		{
			string path = WriteBundle(objects);
			try
			{
				return GameDataBundle.LoadJson(path);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void AReloadOverridesAnObjectInPlaceAndDropsObjectsNoLongerInTheData()
		{
			const string kept = "0d6b0c2e-0000-4000-8000-00000000000a", dropped = "0d6b0c2e-0000-4000-8000-00000000000b";
			// A separate manager, so the shared data that ResourceManager serves is untouched.
			GameDataManager manager = new GameDataManager();
			manager.OverrideGameDataObjects(Load(Progression(kept, 10) + ", " + Progression(dropped, 11)).DataObjects);
			GameDataObject before = manager.GetGameDataObject(new Guid(kept));

			// Order matters: flags are cleared, then the new data is read, then the dead objects
			// are removed. Only "dropped", absent from the second load, is gone afterwards.
			manager.ClearAliveFlags();
			manager.OverrideGameDataObjects(Load(Progression(kept, 12)).DataObjects);
			manager.ClearDeadGameDataObjects();

			// The same instance as before the reload, so earlier holders of it see the new stat of
			// 12.
			Assert.Same(before, manager.GetGameDataObject(new Guid(kept)));
			Assert.Equal(12, before.GetComponent<ProgressionTableManagerComponent>().CharacterCreationBaseStat);
			Assert.Null(manager.GetGameDataObject(new Guid(dropped)));
		}

		[Fact]
		public void AComponentOfUnknownTypeFailsItsObjectWithTheObjectsName()
		{
			string path = WriteBundle("{ \"$type\": \"Game.GameData.ExperienceTableGameData, Assembly-CSharp\", \"DebugName\": \"Odd\", "
				+ "\"ID\": \"0d6b0c2e-0000-4000-8000-000000000001\", \"Components\": [ { \"$type\": \"Game.GameData.NoSuchComponent, Assembly-CSharp\", \"X\": 1 } ] }");
			string error = null;
			// The loader reports a bad component through Unity's log, not by throwing, so the
			// message is captured here. The handler is removed in finally.
			Application.LogCallback onLog = (message, trace, type) => { if (type == LogType.Exception) error = message; };
			Application.logMessageReceivedThreaded += onLog;
			try
			{
				Assert.Empty(GameDataBundle.LoadJson(path).DataObjects);
				Assert.Equal("GameDataBundleLoadException: Component of unknown type 'Game.GameData.NoSuchComponent, Assembly-CSharp', on object 'Odd'.", error);
			}
			finally
			{
				Application.logMessageReceivedThreaded -= onLog;
				File.Delete(path);
			}
		}

		[Fact]
		public void AnOnyxEventCallsItsListenersPastAFailingOneButNotOnesRemovedBeforeOrDuringTheTrigger()
		{
			OnyxEvent<int> evt = new OnyxEvent<int>();
			int sum = 0;
			Action<int> removed = value => sum += 100;
			Action<int> removedByFirst = value => sum += 1000;
			evt += value => throw new InvalidOperationException("listener failed");
			evt += value => { sum += value; evt -= removedByFirst; };
			evt += removed;
			evt += removedByFirst;
			evt -= removed;
			// Trace: the first listener throws and the next still runs, adding 5 and removing the
			// last one. The one removed before the trigger never runs. A stopped call would leave
			// 0, a late removal 1005, and a missed removal 105.
			evt.Trigger(5);
			Assert.Equal(5, sum);
		}

		[Fact]
		public void AnOnyxBehaviourStartsUpUnderThePlayerLoopAndRunsItsEnableStep()
		{
			GameObject kept = new GameObject("t-data-kept");
			GameObject dropped = new GameObject("t-data-dropped");
			try
			{
				PackageConditionalToggle keptToggle = AddInactive(kept, ProductPackage.BaseGame);
				PackageConditionalToggle droppedToggle = AddInactive(dropped, ProductPackage.LAX1);
				// The toggles were added while inactive, so their start-up only begins under
				// RunFrame.
				kept.SetActive(true);
				dropped.SetActive(true);
				PlayerLoop.RunFrame(0.1f);
				Assert.True(kept.activeSelf);
				Assert.True(keptToggle.IsStarted);
				// A pack that is not owned: OnyxEnable turns the object off before it ever starts.
				Assert.False(dropped.activeSelf);
				Assert.False(droppedToggle.IsStarted);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(kept);
				UnityEngine.Object.DestroyImmediate(dropped);
			}
		}

		private static PackageConditionalToggle AddInactive(GameObject gameObject, ProductPackage required)
		{
			// Deactivated before AddComponent, so the toggle's enable step waits until the lists
			// below are set.
			gameObject.SetActive(false);
			PackageConditionalToggle toggle = gameObject.AddComponent<PackageConditionalToggle>();
			toggle.RequiredPackages = new System.Collections.Generic.List<ProductPackage> { required };
			toggle.AutoDisablePackages = new System.Collections.Generic.List<ProductPackage>();
			return toggle;
		}

		[Fact]
		public void ANoteEntrySavesAndLoadsItsTitleTextAndTimestamp()
		{
			NoteEntry note = new NoteEntry { Title = "Harbour", Text = "The ship sails at dawn.", Timestamp = new GameDateTime(123456) };
			MemoryStream stream = new MemoryStream();
			note.Save(new BinaryWriter(stream));
			// Rewound so the load reads from the first byte saved.
			stream.Position = 0;
			NoteEntry loaded = new NoteEntry();
			// Loaded with the version the note reports, as a save would record it.
			loaded.Load(new BinaryReader(stream), note.GetSaveVersion());
			Assert.Equal("Harbour", loaded.Title);
			Assert.Equal("The ship sails at dawn.", loaded.Text);
			Assert.Equal(note.Timestamp.TotalSeconds, loaded.Timestamp.TotalSeconds);
			// The load consumed exactly the bytes the save wrote.
			Assert.Equal(stream.Length, stream.Position);
		}
	}
}
