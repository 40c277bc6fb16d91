/*
 * Each test gets a fresh instance of the class, so the constructor and Dispose bracket every test:
 * the constructor makes sure the HUD and in-game managers exist and hangs a new holder object
 * under the window manager, and Dispose closes every window and destroys that holder. The tests
 * then drive windows the way the player would, through button clicks; private click handlers and
 * fields are reached by reflection. Tests that touch shared singletons such as the formation index
 * or the journal screen put them back before ending, since the "Engine" collection runs them one
 * after another against the same static state.
 */
using System;
using System.Linq;
using System.Reflection;
using Game;
using Game.GameData;
using Game.UI;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The HUD's window system, as the start builds the HUD: windows open, close and suspend through its UIWindowManager; message
	// boxes made from its message-box prefab answer their opener; its ability bar and the action bar's formation row answer their clicks.
	[Collection("Engine")]
	public class UIWindowTests : IDisposable
	{
		/// <summary>
		/// Holder for the objects a test makes; it sits under the window manager's transform, so
		/// those objects are in the HUD's hierarchy, and destroying it in Dispose removes them all.
		/// </summary>
		private readonly GameObject m_root;
		private readonly UIWindowManager m_manager;

		public UIWindowTests()
		{
			// The global and HUD managers are built only on the first call in the process; the
			// in-game global prefab object is made on every call.
			TestEnvironment.Managers();
			m_manager = UIWindowManager.Instance;
			m_root = new GameObject("t-flow windows");
			m_root.transform.SetParent(m_manager.transform, false);
		}

		public void Dispose()
		{
			// Windows are closed before the holder is destroyed, so any window made under it is
			// closed through the manager while its object still exists.
			m_manager.CloseAllWindows();
			UnityEngine.Object.DestroyImmediate(m_root);
		}

		[Fact]
		public void AWindowOpensAndClosesThroughTheManagerAndOneThePlayerCantCloseClosesOnlyByTheGamesOwnHide()
		{
			UIProgressBarManager bar = UIWindowManager.ShowProgressBar(null);
			Assert.True(bar.WindowActive());
			Assert.True(m_manager.IsWindowActive(typeof(UIProgressBarManager)));
			// With this off, the player's Toggle returns false and leaves the bar open, but the
			// game's own HideWindow call below still closes it and returns true.
			bar.CanDeactivate = false;
			Assert.False(bar.Toggle());
			Assert.True(bar.WindowActive());
			Assert.True(bar.HideWindow());
			// The progress bar was the only window open, so after it hides none is showing.
			Assert.False(m_manager.AnyWindowShowing());
		}

		[Fact]
		public void AWindowShownWithSuspendOthersSuspendsTheOpenOneUntilItCloses()
		{
			m_root.AddComponent<UIGlobalInventory>();
			UIProgressBarManager first = UIWindowManager.ShowProgressBar(null);
			var second = new GameObject("second").AddComponent<UIProgressBarManager>();
			second.transform.SetParent(m_root.transform, false);
			// The show button below is given this same window type; that is how its click finds
			// this window and not the first one.
			second.WindowType = WindowType.MemorialManager;
			var button = new GameObject("show second");
			button.transform.SetParent(m_root.transform, false);
			button.AddComponent<UIMultiSpriteImageButton>();
			UIShowWindowButton show = button.AddComponent<UIShowWindowButton>();
			show.WindowType = WindowType.MemorialManager;
			// With SuspendOthers, the first window is suspended rather than closed, and it becomes
			// active again once the second one hides.
			show.SuspendOthers = true;

			// A null sender stands in for the player's click.
			button.GetComponent<UIMultiSpriteImageButton>().NotifyClick(null);
			Assert.True(second.WindowActive());
			Assert.True(first.IsSuspended);
			Assert.Equal(WindowType.MemorialManager, m_manager.GetActiveWindowType());

			Assert.True(second.HideWindow());
			Assert.True(first.WindowActive());
		}

		[Fact]
		public void AMessageBoxHandsThePlayersAnswerToItsOpener()
		{
			UIMessageBox.Result? answer = null;
			UIMessageBox box = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.YesNo, "Title", "Text");
			box.OnDialogEnd = (result, sender) => answer = result;
			Assert.True(box.WindowActive());

			box.NegativeButton.NotifyClick(null);
			// The negative click has already ended the box, so this later End leaves the answer at
			// Negative, as the assertion shows.
			box.End(UIMessageBox.Result.Affirmative);
			Assert.Equal(UIMessageBox.Result.Negative, answer);
			Assert.False(box.IsVisible);
		}

		[Fact]
		public void AnOpenDialogBlocksOtherWindowsAndClosingItOtherwiseAnswersByItsStyle()
		{
			UIMessageBox.Result? yesNo = null, ok = null;
			UIMessageBox box = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.YesNo, "Title", "Text");
			box.OnDialogEnd = (result, sender) => yesNo = result;
			var window = new GameObject("blocked").AddComponent<UIProgressBarManager>();
			window.transform.SetParent(m_root.transform, false);
			// While the YesNo box is open, another window's ShowWindow returns false.
			Assert.False(window.ShowWindow());

			UIMessageBox second = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, "Title", "Text");
			second.OnDialogEnd = (result, sender) => ok = result;
			Assert.True(second.WindowActive());

			// Closing everything ends both boxes, each by its style: the YesNo box answers Cancel
			// and the Ok box answers Affirmative. The blocked window can then show.
			m_manager.CloseAllWindows();
			Assert.Equal(UIMessageBox.Result.Cancel, yesNo);
			Assert.Equal(UIMessageBox.Result.Affirmative, ok);
			Assert.True(window.ShowWindow());
		}

		// A zero-length independent colour tween puts the target colour in its own color at once.
		[Fact]
		public void AnIndependentColourTweenTakesItsTargetColour()
		{
			var go = new GameObject("t-tween");
			go.transform.SetParent(m_root.transform, false);
			// With a duration of 0, the colour is set at once and needs no frames.
			TweenColorIndependent.Begin(go, 0f, Color.red);
			Assert.Equal(Color.red, go.GetComponent<TweenColorIndependent>().color);
		}

		// A portrait getter under a party-member selector shows its widget again when re-enabled with a member selected.
		[Fact]
		public void APortraitUnderAPartyMemberSelectorShowsWhenEnabled()
		{
			var member = new GameObject("t-member");
			member.transform.SetParent(m_root.transform, false);
			UIPartyMemberDataSelector selector = member.AddComponent<UIPartyMemberDataSelector>();
			var portrait = new GameObject("t-portrait");
			portrait.transform.SetParent(member.transform, false);
			portrait.AddComponent<UITexture>();
			UICharacterPortraitGetter getter = portrait.AddComponent<UICharacterPortraitGetter>();
			// A member is selected before the getter is disabled and enabled again, so its
			// OnEnable finds one.
			selector.SelectedObject = new PartyMemberData();
			getter.enabled = false;
			getter.enabled = true;
			Assert.True(portrait.GetComponent<UITexture>().enabled);
		}

		// The HUD's ability bar shows the one selected member's abilities; a click on one casts it for that member (a use of it spent).
		[Fact]
		public void TheAbilityBarShowsTheSelectedMembersAbilitiesAndAClickCastsOne()
		{
			GameObject game = new GameObject("t-bar game"), hero = TestEnvironment.Character("player");
			game.AddComponent<GameState>();
			try
			{
				PartyManager.Instance.AddToParty(hero, PartyMemberType.Primary, PartyMemberStatus.Active, PartyManager.AddToPartyFlags.None);
				// A frame runs between adding the hero and selecting it; after the exclusive
				// select, the bar's selection is the hero's CharacterStats.
				PlayerLoop.RunFrame(0.1f);
				PartyManager.Instance.ExclusiveSelectPartyMember(hero.GetComponent<PartyMember>());
				Assert.Equal(hero.GetComponent<CharacterStats>(), UIAbilityBar.Instance.SelectedObject);
				// The button's ability sits in the private m_target field; this picks the button
				// whose ability is an instance of the global Second Wind ability.
				UIAbilityBarButton secondWind = UIAbilityBar.Instance.Rows[0].GetComponentsInChildren<UIAbilityBarButton>()
					.First(b => typeof(UIAbilityBarButton).GetField("m_target", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(b) is GenericAbility a && a.IsInstanceOf(GlobalReferencesGameData.Instance.SecondWindAbility));
				GenericAbility ability = (GenericAbility)typeof(UIAbilityBarButton).GetField("m_target", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(secondWind);
				Assert.Equal(hero, ability.Owner);
				int uses = ability.UsesLeft();
				// The cast spends its use over frames, so up to 40 frames of 0.1 s are run until
				// the use count drops.
				typeof(UIAbilityBarButton).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(secondWind, null);
				for (int i = 0; i < 40 && ability.UsesLeft() == uses; ++i)
					PlayerLoop.RunFrame(0.1f);
				Assert.Equal(uses - 1, (int)ability.UsesLeft());
			}
			finally
			{
				PartyManager.Instance.RemoveFromParty(hero);
				UnityEngine.Object.DestroyImmediate(hero);
				// Destroy is deferred until the end of the frame, so one more frame is run to
				// remove the game state before the next test.
				UnityEngine.Object.Destroy(game);
				PlayerLoop.RunFrame(0.1f);
			}
		}

		// The action bar's formation button opens the formation row, a button for each of the party's formations; a click on one
		// sets the party's formation and closes the row.
		[Fact]
		public void TheFormationRowHoldsEachFormationAndAClickSetsItAndClosesTheRow()
		{
			UIActionBarOnClick formation = UIWindowManager.Instance.GetComponentsInChildren<UIActionBarOnClick>().First(b => b.name == "Formation");
			typeof(UIActionBarOnClick).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(formation, null);
			Assert.True(UIFormationSet.Instance.IsOpen);
			UIFormationButton[] buttons = UIFormationSet.Instance.Content.GetComponentsInChildren<UIFormationButton>();
			Assert.Equal(FormationManager.Instance.GetFormationCount(), buttons.Length);
			// Index 2 needs at least three formations; the count assertion above ties the buttons
			// to the manager's formations.
			typeof(UIFormationButton).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(buttons[2], null);
			Assert.Equal(2, FormationManager.Instance.CurrentFormationIndex);
			Assert.False(UIFormationSet.Instance.IsOpen);
			// The formation is set back to 0 because the manager is shared with later tests.
			FormationManager.Instance.CurrentFormationIndex = 0;
		}

		// The journal's Notes screen lists the notes of the in-game prefab's NotesManager under its new-note button, whose click
		// adds one.
		[Fact]
		public void TheJournalsNewNoteButtonAddsANoteToItsNotesScreen()
		{
			UIJournalManager journal = UISingletonHudWindow<UIJournalManager>.Instance;
			// The note count before the click; the new note is expected at this index, at the end
			// of the list.
			int notes = NotesManager.Instance.Notes.Count;
			Assert.True(journal.ShowWindow());
			try
			{
				journal.ChangeScreen(UIJournalManager.JournalScreen.Notes);
				UITreeListItem notesRow = journal.TreeList.RootItem.Children[0];
				// The clicks go to the Notes row, then to its first child, then to the root's
				// first row as the list now stands; after them, one more note exists and it is
				// listed under that row.
				notesRow.Click();
				notesRow.Children[0].Click();
				journal.TreeList.RootItem.Children[0].Click();
				Assert.Equal(notes + 1, NotesManager.Instance.Notes.Count);
				Assert.Contains(journal.TreeList.RootItem.Children[0].Children, row => row.Data == NotesManager.Instance.Notes[notes]);
			}
			finally
			{
				// The journal opens on its Quests screen again.
				journal.ChangeScreen(UIJournalManager.JournalScreen.Quests);
				journal.HideWindow(true);
			}
		}
	}
}
