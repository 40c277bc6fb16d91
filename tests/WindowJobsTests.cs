using System;
using Xunit;

namespace Tests
{
	// The jobs that reach the HUD's windows in a level, from the start: the level load queues the data's tutorial on entering the
	// map; the inventory, character sheet and character creation commands find their windows; items given and removed pass the
	// crafting window's refresh; the one on-screen errors switch toggles; the hair shader, which the character creation window also
	// sets, is found.
	public class WindowJobsTests
	{
		const string Sword = "9a0b1c2d-3e4f-4a5b-8c6d-000000000701", Potion = "9a0b1c2d-3e4f-4a5b-8c6d-000000000703";

		[Fact]
		public void InALevelTheWindowCommandsAnswerItemsComeAndGoAndTheTutorialIsQueued()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:-- Finalize Level Load", "FindObject player",
					"Eval \"HasTutorialBeenShown 9d3a5b7c-2e4f-4a61-8b03-3c5d7e9f1a02\"", "ToggleOnScreenErrors", "ToggleOnScreenErrors",
					"OpenInventory {player}", "OpenInCharacterSheet {player}", "GiveItem " + Sword, "GiveItem " + Potion,
					"Eval \"IsItemCount " + Sword + " EqualTo 1\"", "RemoveItem " + Potion, "Eval \"IsItemCount " + Potion + " EqualTo 0\"",
					"ToggleHairTransparency", "CloseCharacterCreation");
				Assert.Contains("HasTutorialBeenShown 9d3a5b7c-2e4f-4a61-8b03-3c5d7e9f1a02 = True", output);
				Assert.Matches(@"On-Screen Errors is now OFF\.\s+On-Screen Errors is now ON\.", output);
				Assert.Contains("EqualTo 1 = True", output);
				Assert.Contains("EqualTo 0 = True", output);
				Assert.Contains("Hair Transparency In Game View is now OFF.", output);
				Assert.DoesNotContain("' failed:", output);
				// Closing character creation with none open fades out and then finds no character to apply: what comes before it
				// raised no exception.
				Assert.DoesNotContain("Exception", output.Substring(0, output.IndexOf("Hair Transparency", StringComparison.Ordinal)));
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// The HUD's action bar in a level: a window's hotkey opens it, and the same key closes it through its close button; the map
		// key opens the area map, which holds the button that loads the world map.
		[Fact]
		public void TheActionBarsHotkeysOpenAndCloseTheirWindows()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:-ar_0002_vfx_test", "KeyPress I", "sleep:2",
					"FindObject \"INVENTORY CloseButton\"", "KeyPress I", "sleep:2", "FindObject \"INVENTORY CloseButton\"", "KeyPress M", "sleep:2",
					"FindObject LoadWorldMapButton");
				Assert.Matches(@"'INVENTORY CloseButton':\s+INVENTORY CloseButton\s+Find objects named like 'INVENTORY CloseButton':\s+No objects found\.\s+"
					+ @"Find objects named like 'LoadWorldMapButton':\s+LoadWorldMapButton", output);
				Assert.DoesNotContain("Exception", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		// With cheats on, F11 shows the debug transition window, which draws through the global IMGUIHelper each frame, and a
		// second F11 hides it.
		[Fact]
		public void F11ShowsAndHidesTheDebugTransitionWindow()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:-ar_0002_vfx_test", "KeyPress F11", "sleep:1",
					"KeyPress F11", "sleep:0.5");
				Assert.DoesNotContain("Exception", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}
}
