using System;
using Xunit;

namespace Tests
{
	// The jobs that reach the HUD's windows in a level, from the start: the level load queues the data's tutorial on entering the
	// map; the inventory, character sheet and character creation commands find their windows; items given and removed pass the
	// crafting window's refresh; the one on-screen errors switch toggles.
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
					"CloseCharacterCreation");
				Assert.Contains("HasTutorialBeenShown 9d3a5b7c-2e4f-4a61-8b03-3c5d7e9f1a02 = True", output);
				Assert.Matches(@"On-Screen Errors is now OFF\.\s+On-Screen Errors is now ON\.", output);
				Assert.Contains("EqualTo 1 = True", output);
				Assert.Contains("EqualTo 0 = True", output);
				Assert.DoesNotContain("' failed:", output);
				// Closing character creation with none open fades out and then finds no character to apply: what comes before it
				// raised no exception.
				Assert.DoesNotContain("Exception", output.Substring(0, output.IndexOf("EqualTo 0 = True", StringComparison.Ordinal)));
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}
	}
}
