/*
 * Drives character creation through the manager's own calls and simulated clicks, then checks the
 * result through Conditionals and the object's name. Each test builds the managers and a character
 * object, lets the player loop run so the closing window can finish, and destroys the object in a
 * finally block. Frames advances the engine, and Click stands in for a player's click on a step's
 * button.
 */
using System;
using System.Linq;
using Game;
using Game.GameData;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
	// Character creation in the window that the program builds: a new player made by its steps' clicks, next and done; a party
	// member's level-up opened from its HUD portrait once it has level 2's experience, and done.
	[Collection("Engine")]
	public class CreationTests
	{
		/// <summary>
		/// Data object GUIDs that the tests select or compare against. Culture is picked by its ID,
		/// but race, subrace, background and class are clicked without a filter, so the asserts
		/// expect these to be the first of their kind.
		/// </summary>
		const string Human = "2a4c6e80-1b3d-4f50-9a11-000000000101", Coastal = "c4a5e0d1-7b2f-4c3e-9d10-000000000003", Sailor = "c4a5e0d1-7b2f-4c3e-9d10-000000000004",
			Fighter = "2a4c6e80-1b3d-4f50-9a11-000000000401", SecondWind = "2a4c6e80-1b3d-4f50-9a11-000000001001";

		/// <summary>
		/// Passes 0.1 to each frame, so 20 frames step 2.0 in total.
		/// </summary>
		private static void Frames(int count)
		{
			for (int i = 0; i < count; i++) PlayerLoop.RunFrame(0.1f);
		}

		private static void Click<T>(Func<T, bool> which = null) where T : Component
		{
			// First throws if no component of type T under the window matches. RequireReceiver
			// makes Unity log an error when the chosen object has no OnClick handler.
			UICharacterCreationManager.Instance.GetComponentsInChildren<T>().First(x => which == null || which(x)).gameObject.SendMessage("OnClick", SendMessageOptions.RequireReceiver);
		}

		[Fact]
		public void ANewPlayerTakesTheChoicesOfEachStepAndTheName()
		{
			TestEnvironment.Managers();
			GameObject player = TestEnvironment.Character("player");
			// Cleared in finally so the player reference does not reach later tests in the shared
			// collection.
			GameState.PlayerCharacter = player.GetComponent<Player>();
			try
			{
				UICharacterCreationManager creation = UICharacterCreationManager.Instance;
				creation.OpenCharacterCreation(UICharacterCreationManager.CharacterCreationType.NewPlayer, player, 0, 1, 0, false);
				Click<UICharacterCreationRaceSetter>();
				Click<UICharacterCreationSubraceSetter>();
				creation.NextController();
				// The same setter type serves more than one enum, so the filter skips setters
				// whose Gender is null.
				Click<UICharacterCreationEnumSetter>(s => s.Gender != null && s.Gender.Type == Gender.Female);
				creation.NextController();
				Click<UICharacterCreationEnumSetter>(s => s.Culture != null && s.Culture.ID == new Guid(Coastal));
				creation.NextController();
				Click<UICharacterCreationBackgroundSetter>();
				creation.NextController();
				Click<UICharacterCreationClassSetter>();
				// This step and the next are passed without a click, leaving whatever the step
				// holds by default.
				creation.NextController();
				creation.NextController();
				// Single throws unless exactly one input field is present, so this also checks
				// that the naming step was reached.
				TMPro.TMP_InputField name = creation.GetComponentsInChildren<TMPro.TMP_InputField>().Single();
				name.text = "Edra";
				// Fires the field's submit event with the typed text, as confirming the field
				// would.
				name.onSubmit.Invoke(name.text);
				creation.HandleCharacterCreationComplete();
				Frames(20);

				Assert.False(creation.IsVisible);
				Guid id = player.GetComponent<InstanceID>().Guid;
				Assert.True(Conditionals.IsGender(id, Gender.Female));
				Assert.True(Conditionals.IsRace(id, new Guid(Human)) && Conditionals.IsSubrace(id, Subrace.Meadow_Human));
				Assert.True(Conditionals.IsCulture(id, new Guid(Coastal)) && Conditionals.IsBackground(id, new Guid(Sailor)) && Conditionals.HasClass(id, new Guid(Fighter)));
				// The object takes the entered name with a "Player_" prefix.
				Assert.Equal("Player_Edra", player.name);
			}
			finally
			{
				GameState.PlayerCharacter = null;
				UnityEngine.Object.DestroyImmediate(player);
			}
		}

		[Fact]
		public void AMemberWithLevelTwosExperienceLevelsUpFromItsPortrait()
		{
			TestEnvironment.Managers();
			GameObject member = TestEnvironment.Character("player");
			try
			{
				// Made outside a level, the member has no starting progression (the map's level scaling): it is a level 1 fighter here.
				CharacterStats stats = member.GetComponent<CharacterStats>();
				member.GetComponent<CharacterStatsMutable>().SetClassLevel(ResourceManager.GetGameDataObject<CharacterClassGameData>(new Guid(Fighter)), 1);
				// Exactly the total needed for level 2, so the member is at the threshold and not
				// above it.
				stats.AddExperience(CharacterStatsUtility.ExperienceNeededForLevel(2));
				// The portrait that the bar hands this member (the bar hands each active member its own).
				UIPartyPortrait portrait = UIPartyPortraitBar.Instance.Portraits[0];
				portrait.PartyMember = member.GetComponent<PartyMember>();
				// One frame runs after the member is assigned and before the button is pressed.
				Frames(1);
				portrait.LevelUpButton.NotifyClick(null);
				UICharacterCreationManager creation = UICharacterCreationManager.Instance;
				Assert.Equal(UICharacterCreationManager.CharacterCreationType.LevelUp, creation.CreationType);
				Assert.True(creation.IsVisible);
				// Completion below happens with Second Wind not selected.
				Assert.False(Conditionals.LevelUPIsAbilitySelected(new Guid(SecondWind)));
				creation.HandleCharacterCreationComplete();
				Frames(20);

				Assert.False(creation.IsVisible);
				Assert.Equal(2, stats.Level);
			}
			finally
			{
				UnityEngine.Object.DestroyImmediate(member);
			}
		}
	}
}
