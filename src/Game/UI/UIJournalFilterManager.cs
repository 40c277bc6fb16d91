/*
 * Drives the quest journal's filter bar: a search field, a clear button, grouping and sorting
 * dropdowns and a show-completed checkbox. Start wires each control and seeds it from
 * GameState.Option. Each handler writes the choice into GameState.Option or the search fields and
 * then calls RefreshItems on the UIJournalManager singleton. CurrentSort, CurrentGroup, UseFilter
 * and FilterText expose those settings. RefreshScreen shows the whole bar only on the Quests
 * screen.
 */
namespace Game.UI
{
    using System;
    using TMPro;
    using UnityEngine;

    public class UIJournalFilterManager : MonoBehaviour
    {
        /// <summary>
        /// CurrentSort only ever returns Difficulty or Chronological; None and Count are not
        /// produced here.
        /// </summary>
        public enum SortType
        {
            None,
            Difficulty,
            Chronological,
            Count
        }

        public enum GroupType
        {
            None,
            Classic,
            Location,
            Count
        }

        /// <summary>
        /// A dropdown option naming a name string and a description string by table and ID.
        /// string.Format calls ToString when filling the selected-text template, so the option
        /// appears under its localized name.
        /// </summary>
        public struct UIJournalQuestFilterDropdownData
        {
            public int NameStringID;
            public StringTableType NameStringTable;

            public int DescStringID;
            public StringTableType DescStringTable;

            public UIJournalQuestFilterDropdownData(StringTableType nameTableType, int nameStringID, StringTableType descTableType, int descStringID)
            {
                NameStringID = nameStringID;
                NameStringTable = nameTableType;

                DescStringID = descStringID;
                DescStringTable = descTableType;
            }

            override public string ToString()
            {
                return StringTableManager.GetText(NameStringTable, NameStringID);
            }
        }

        /// <summary>
        /// Index 0 must be the difficulty entry with name ID 166 and index 1 the chronological one,
        /// because Start picks by index and OnSortingDropdownChanged tests ID 166.
        /// </summary>
        private static object[] s_SortingsList = new object[]
        {
            new UIJournalQuestFilterDropdownData(StringTableType.Gui, 166, StringTableType.Gui, 4605),
            new UIJournalQuestFilterDropdownData(StringTableType.Gui, 4551, StringTableType.Gui, 4606),
        };

        /// <summary>
        /// Index 0, with name ID 155, is classic grouping and index 1 is location grouping;
        /// OnGroupingDropdownChanged tests ID 155, so a new ID needs a matching test.
        /// </summary>
        private static object[] s_GroupingsList = new object[]
        {
            new UIJournalQuestFilterDropdownData(StringTableType.Gui, 155, StringTableType.Gui, 4607),
            new UIJournalQuestFilterDropdownData(StringTableType.Gui, 4604, StringTableType.Gui, 4608),
        };

        public TMP_InputField          InputField;
        public UIMultiSpriteImageButton ClearButton;
        public UIMultiSpriteImageButton ShowCompletedCheckbox;
        public TextMeshPro              ShowCompletedLabel;

        public UIDropdownMenu          GroupingDropdown;
        public UIDropdownMenu          SortingDropdown;
        public UIPanel                  FlapPanel;
        /// <summary>
        /// Holds the last submitted search text; m_useTextFilter is set only by submitting
        /// non-empty text.
        /// </summary>
        private string                  m_searchText = string.Empty;
        private bool                    m_useTextFilter = false;

        private object m_sortingSelection;
        private object m_groupingSelection;

        /// <summary>
        /// Read from GameState.Option on every access, so it reflects the dropdown handlers' writes
        /// without a cached copy.
        /// </summary>
        public SortType CurrentSort
        {
            get
            {
                return (GameState.Option.UseDifficultyQuestSorting) ? SortType.Difficulty : SortType.Chronological;
            }
        }

        public GroupType CurrentGroup
        {
            get
            {
                return (GameState.Option.UseClassicQuestGrouping) ? GroupType.Classic : GroupType.Location;
            }
        }

        public bool UseFilter
        {
            get { return m_useTextFilter; }
        }

        public string FilterText
        {
            get { return m_searchText; }
        }

        private void Start()
        {
            ClearButton.onClick += OnClearSearchButtonClicked;
            InputField.onSubmit.AddListener(OnSearchTextAccepted);

            GroupingDropdown.OnDropdownOptionChanged += OnGroupingDropdownChanged;
            GroupingDropdown.Options = s_GroupingsList;

            // Set to default grouping setting
            if (GameState.Option.UseClassicQuestGrouping)
            {
                GroupingDropdown.SelectedItem = s_GroupingsList[0];
            }
            else
            {
                GroupingDropdown.SelectedItem = s_GroupingsList[1];
            }

            // The selected option is formatted into a GUI template string, and its ToString
            // supplies the localized name.
            GroupingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4550), GroupingDropdown.SelectedItem);

            SortingDropdown.OnDropdownOptionChanged += OnSortingDropdownChanged;
            SortingDropdown.Options = s_SortingsList;

            // Set to default sorting setting
            if (GameState.Option.UseDifficultyQuestSorting)
            {
                SortingDropdown.SelectedItem = s_SortingsList[0];
            }
            else
            {
                SortingDropdown.SelectedItem = s_SortingsList[1];
            }

            SortingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4553), SortingDropdown.SelectedItem);

            ShowCompletedCheckbox.OnToggleStateChanged.Subscribe(OnShowCompletedCheckBoxToggleStateChanged);
            ShowCompletedCheckbox.SetToggleState(GameState.Option.ShowCompletedQuests);
        }

        private void OnDestroy()
        {
            ClearButton.onClick -= OnClearSearchButtonClicked;
            InputField.onSubmit.RemoveListener(OnSearchTextAccepted);

            GroupingDropdown.OnDropdownOptionChanged -= OnGroupingDropdownChanged;

            SortingDropdown.OnDropdownOptionChanged -= OnSortingDropdownChanged;

            ShowCompletedCheckbox.OnToggleStateChanged.Unsubscribe(OnShowCompletedCheckBoxToggleStateChanged);
            
            // Runs after every unsubscribe, since those still need the control references.
            ComponentUtils.NullOutObjectReferences(this);
        }

        void Update()
        {
            if(m_sortingSelection != null)
            {
                SortingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4553), m_sortingSelection);
                m_sortingSelection = null;
            }

            if(m_groupingSelection != null)
            {
                GroupingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4550), m_groupingSelection);
                m_groupingSelection = null;
            }
        }

        void OnGroupingDropdownChanged(object selection)
        {
            GroupingDropdown.SelectedItem = selection;

            // Any option other than name ID 155 counts as Location. For example, choosing ID 4604
            // stores UseClassicQuestGrouping = false.
            GroupType currentGroupType = GroupType.Location;

            if (((UIJournalQuestFilterDropdownData)selection).NameStringID == 155)
            {
                currentGroupType = GroupType.Classic;
            }

            GroupingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4550), selection);
            // Saved before RefreshItems, so CurrentGroup already reports the new choice when the
            // refresh runs.
            GameState.Option.UseClassicQuestGrouping = (currentGroupType == GroupType.Classic);

            UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
        }

        void OnSortingDropdownChanged(object selection)
        {
            // Name ID 166 selects Difficulty; anything else, such as 4551, falls back to
            // Chronological.
            SortType currentSortType = SortType.Chronological;

            if (((UIJournalQuestFilterDropdownData)selection).NameStringID == 166)
            {
                currentSortType = SortType.Difficulty;
            }

            SortingDropdown.SelectedText.text = string.Format(GuiStringTable.GetText(4553), selection);
            GameState.Option.UseDifficultyQuestSorting = (currentSortType == SortType.Difficulty);

            UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
        }

        void OnClearSearchButtonClicked(GameObject go)
        {
            // Does nothing when no filter is active, so repeated clicks cause no extra refresh.
            // Only the field and the flag are reset; m_searchText keeps the old text while
            // UseFilter is false.
            if (m_useTextFilter)
            {
                InputField.text     = string.Empty;
                m_useTextFilter     = false;

                UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
            }
        }

        void OnShowCompletedCheckBoxToggleStateChanged(UIMultiSpriteImageButton sender, bool state)
        {
            GameState.Option.ShowCompletedQuests = state;
            UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
        }

        void OnSearchTextAccepted(string str)
        {
            m_searchText = str;

            // Null or empty text turns filtering off. Either way the journal refreshes, and
            // m_searchText stores the submitted value even when it is empty.
            if (!string.IsNullOrEmpty(str))
            {
                m_useTextFilter = true;
                UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
            }
            else
            {
                m_useTextFilter = false;
                UISingletonHudWindow<UIJournalManager>.Instance.RefreshItems();
            }
        }

        /// <summary>
        /// Same as RefreshScreen; both names lead to the same visibility update.
        /// </summary>
        public void ChangeScreen(UIJournalManager.JournalScreen screenType) { RefreshScreen(screenType); }

        /// <summary>
        /// Every filter control shows only on the Quests screen. For example, switching to any
        /// other screen deactivates the dropdowns, search field, checkbox with its label, and the
        /// flap panel.
        /// </summary>
        public void RefreshScreen(UIJournalManager.JournalScreen screenType)
        {
            SetShowSorting(screenType == UIJournalManager.JournalScreen.Quests);
            SetShowGrouping(screenType == UIJournalManager.JournalScreen.Quests);
            SetShowSearch(screenType == UIJournalManager.JournalScreen.Quests);
            SetShowCompleted(screenType == UIJournalManager.JournalScreen.Quests);
            SetShowFlap(screenType == UIJournalManager.JournalScreen.Quests);
        }

        private void SetShowSorting(bool state)
        {
            SortingDropdown.gameObject.SetActive(state);
        }

        private void SetShowGrouping(bool state)
        {
            GroupingDropdown.gameObject.SetActive(state);
        }

        /// <summary>
        /// The label is a separate object, so it is toggled with the checkbox to keep them in step.
        /// </summary>
        private void SetShowCompleted(bool state)
        {
            ShowCompletedCheckbox.gameObject.SetActive(state);
            ShowCompletedLabel.gameObject.SetActive(state);
        }

        private void SetShowFlap(bool state)
        {
            FlapPanel.gameObject.SetActive(state);
        }

        private void SetShowSearch(bool state)
        {
            InputField.gameObject.SetActive(state);
        }
    }
}
