/*
 * The journal window: quests, bestiary, notes, tutorials and biography, each shown as a tree list
 * with the chosen entry's text beside it. RefreshItems rebuilds the list of the current screen.
 * The bestiary remembers the entry it shows (a kill that reveals an entry can open it here);
 * creating a note from its list adds one and shows the notes again.
 */
using System;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UIJournalManager : UISingletonHudWindow<UIJournalManager>
	{
		public UIJournalManager()
		{
			WindowType = Game.GameData.WindowType.Journal;
		}

		public enum JournalScreen
		{
			Quests,
			Bestiary,
			Notes,
			Tutorials,
			Biography
		}

		public UITreeList TreeList;
		public TMP_Text TitleLabel;
		public UIJournalFilterManager FilterManager;

		public event Action<BestiaryEntryGameData> OnBestiarySelectionChanged;
		public readonly OnyxEvent<Quest> OnQuestContentChanged = new OnyxEvent<Quest>();

		public JournalScreen Screen { get; private set; }
		public BestiaryEntryGameData CyclopediaCurrentBestiary { get; private set; }

		public void ChangeScreen(JournalScreen screen)
		{
			Screen = screen;
			if (FilterManager)
				FilterManager.ChangeScreen(screen);
			RefreshItems();
		}

		public void RefreshItems()
		{
			if (TreeList == null)
				return;
			switch (Screen)
			{
				case JournalScreen.Bestiary: TreeList.Load(new JournalTreeListBestiary()); break;
				case JournalScreen.Notes: TreeList.Load(new JournalTreeListNotesPage()); break;
				case JournalScreen.Tutorials: TreeList.Load(new JournalTreeListTutorialsPage()); break;
				case JournalScreen.Biography: TreeList.Load(new JournalTreeListBiographyPage()); break;
				default: TreeList.Load(new JournalTreeListQuestsPage()); break;
			}
		}

		public void SetTitle(string title)
		{
			if (TitleLabel)
				TitleLabel.text = title;
		}

		public void SelectBestiary(BestiaryEntryGameData entry)
		{
			CyclopediaCurrentBestiary = entry;
			if (OnBestiarySelectionChanged != null)
				OnBestiarySelectionChanged(entry);
		}

		/// Opens the journal at the bestiary entry.
		public void ShowBestiaryReference(BestiaryEntryGameData entry)
		{
			SelectBestiary(entry);
			ShowWindow();
			ChangeScreen(JournalScreen.Bestiary);
		}

		/// The notes list's "new note" button.
		public void OnCreateNewNote(UITreeListItem item)
		{
			NotesManager.Instance.CreateNewNote();
			ChangeScreen(JournalScreen.Notes);
		}

		protected override void Show()
		{
			base.Show();
			RefreshItems();
		}
	}
}
