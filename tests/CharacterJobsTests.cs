using System;
using System.IO;
using System.Reflection;
using Game;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	// The character jobs: the player's choices of gender, subrace, culture and background; a trap disarmed and a lock picked with
	// Mechanics; the first-kill achievement that a party member's kill unlocks.
	[Collection("Engine")]
	public class CharacterJobsTests
	{
		private static readonly Guid MechanicsID = new Guid("c4a5e0d1-7b2f-4c3e-9d10-000000000021");

		[Fact]
		public void ThePlayersGenderSubraceCultureAndBackgroundChangeToTheShippedOnes()
		{
			string root = TestEnvironment.NewRoot();
			try
			{
				string output = TestEnvironment.RunStart(root, null, "IRoll20s", "Exec level", "wait:Loaded Scenes:", "FindObject player",
					"SetPlayerGender c4a5e0d1-7b2f-4c3e-9d10-000000000001",
					"SetPlayerRace 2a4c6e80-1b3d-4f50-9a11-000000000101 c4a5e0d1-7b2f-4c3e-9d10-000000000002",
					"SetPlayerCulture c4a5e0d1-7b2f-4c3e-9d10-000000000003",
					"SetPlayerBackground c4a5e0d1-7b2f-4c3e-9d10-000000000004",
					"Eval \"IsGender {player} Female\"", "Eval \"IsSubrace {player} Meadow_Human\"",
					"Eval \"IsCulture {player} c4a5e0d1-7b2f-4c3e-9d10-000000000003\"", "Eval \"IsBackground {player} c4a5e0d1-7b2f-4c3e-9d10-000000000004\"");
				Assert.Matches(@"IsGender \S+ Female = True", output);
				Assert.Matches(@"IsSubrace \S+ Meadow_Human = True", output);
				Assert.Matches(@"IsCulture \S+ c4a5e0d1-7b2f-4c3e-9d10-000000000003 = True", output);
				Assert.Matches(@"IsBackground \S+ c4a5e0d1-7b2f-4c3e-9d10-000000000004 = True", output);
			}
			finally
			{
				TestEnvironment.Delete(root);
			}
		}

		[Fact]
		public void AFoundTrapIsDisarmedOnlyByAUserWithMechanicsAtItsLevel()
		{
			TestEnvironment.Managers();
			GameObject hero = TestEnvironment.Character("player"), trap = TestEnvironment.Character("trap");
			try
			{
				// The party's sight has revealed the spot, as the party's fog revealer does around it in a level.
				FogOfWar.Instance.AddRevealer(true, 5f, trap.transform.position, null, false, true);
				SkillGameData mechanics = ResourceManager.GetGameDataObject<SkillGameData>(MechanicsID);
				Assert.Equal(mechanics, SkillManager.MechanicsSkill);
				trap.GetComponent<Detectable>().Detect(hero);
				Assert.False(trap.GetComponent<Trap>().Use(hero));
				hero.GetComponent<CharacterStatsMutable>().SetSkill(mechanics, 1);
				Assert.True(trap.GetComponent<Trap>().Use(hero));
				Assert.True(trap.GetComponent<Trap>().Disarmed);
			}
			finally
			{
				Object.DestroyImmediate(hero);
				Object.DestroyImmediate(trap);
			}
		}

		[Fact]
		public void UsingALockedChestOpensTheLockpickingWindowWhoseConfirmPicksItOnlyWithEnoughMechanics()
		{
			TestEnvironment.Managers();
			// The picker is a character made from its prefab outside a party (no level places the party here).
			GameObject hero = TestEnvironment.Character("creature_hostile"), chest = TestEnvironment.Character("chest_locked");
			try
			{
				FogOfWar.Instance.AddRevealer(true, 5f, chest.transform.position, null, false, true);
				Container container = chest.GetComponent<Container>();
				MethodInfo confirm = typeof(UILockpickingManager).GetMethod("HandleYesButtonClicked", BindingFlags.NonPublic | BindingFlags.Instance);
				// Mechanics 1 against the difficulty of 3, with no lockpicks: the confirm leaves it locked.
				hero.GetComponent<CharacterStatsMutable>().SetSkill(SkillManager.MechanicsSkill, 1);
				Assert.False(container.Use(hero));
				Assert.True(UILockpickingManager.Instance.WindowActive());
				confirm.Invoke(UILockpickingManager.Instance, new object[] { null });
				Assert.Equal(OCLState.Locked, container.CurrentState);
				// Mechanics 3: the confirm picks the lock and opens the chest.
				hero.GetComponent<CharacterStatsMutable>().SetSkill(SkillManager.MechanicsSkill, 3);
				container.Use(hero);
				confirm.Invoke(UILockpickingManager.Instance, new object[] { null });
				Assert.Equal(OCLState.Open, container.CurrentState);
			}
			finally
			{
				Object.DestroyImmediate(hero);
				Object.DestroyImmediate(chest);
			}
		}

		[Fact]
		public void APartyMembersKillUnlocksTheFirstKillAchievementAndWritesTheGlobalAchievementsFile()
		{
			TestEnvironment.Managers();
			// A new game with achievements on (another test may have typed the cheat in this process), the global record loaded as the start loads it.
			AchievementTracker.Instance.ResetGameState();
			GlobalAchievementTracker.LoadAllGlobalAchievementData();
			GameObject hero = TestEnvironment.Character("player"), beast = TestEnvironment.Character("creature_hostile");
			try
			{
				PlayerLoop.RunFrame(0.1f);
				beast.GetComponent<Health>().DoDamage(10000f, DamageType.Raw, hero);
				AchievementGameData achievement = ResourceManager.GetGameDataObject<AchievementGameData>(new Guid("c4a5e0d1-7b2f-4c3e-9d10-000000000010"));
				Assert.True(GlobalAchievementTracker.IsChallengeUnlocked(achievement));
				Assert.True(File.Exists(Path.Combine(GlobalAchievementTracker.GlobalAchievementsSaveFolder, GlobalAchievementTracker.GlobalAchievementsFileName)));
			}
			finally
			{
				Object.DestroyImmediate(hero);
				Object.DestroyImmediate(beast);
			}
		}
	}
}
