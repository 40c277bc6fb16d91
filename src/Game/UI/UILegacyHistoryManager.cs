/*
 * Runs the window where the player picks a legacy history of past choices. From the main menu the
 * player can create, rename or delete histories; in game they can select one or import an old
 * save. Show reloads all histories, fills the grid, clears the selection and sets buttons by Mode,
 * so Mode must be set before showing. A chosen history, or valid imported values on return, closes
 * the window and broadcasts OnLegacyHistorySelected. ApplySelectedHistory then copies either
 * source into the game.
 */
namespace Game.UI
{
    using Game.GameData;
    using System;
    using System.Text;
    using TMPro;
    using UnityEngine;

    public class UILegacyHistoryManager : UISingletonHudWindow<UILegacyHistoryManager>
    {
        private LegacyGameHistory m_selectedHistory;
        /// <summary>
        /// Set by ApplySelectedHistory to record whether the applied values came from an imported
        /// save rather than a stored history.
        /// </summary>
        private bool m_importedLegacySave;
        /// <summary>
        /// The overlay flag and the reused builder are static because DisplayDebugInfo runs from
        /// GameState.OnUpdate, not through an instance.
        /// </summary>
        private static bool s_displayingDebug = false;
        private static StringBuilder s_stringBuilder = new StringBuilder();
        public UIMultiSpriteImageButton CloseButton;
        public UIMultiSpriteImageButton CreateNewButton;
        public TextMeshPro DescriptionText;
        private System.Collections.Generic.List<LegacyGameHistory> Histories;
        public UILegacyHistoriesItemGrid HistoriesGrid;
        public UIMultiSpriteImageButton LoadSaveButton;
        public UIMultiSpriteImageButton SelectButton;

        public bool ImportedLegacyHistory()
        {
            return this.m_importedLegacySave;
        }

        /// <summary>
        /// When the main menu exists, closing this window brings the options window back in its
        /// main-menu layout before the base hide runs.
        /// </summary>
        protected override bool Hide(bool forced)
        {
            UIMainMenuManager instance = Onyx.SingletonBehavior<UIMainMenuManager>.Instance;
            if (instance)
            {
                UISingletonHudWindow<UIOptionsManager>.Instance.SetMenuLayout(UIOptionsManager.OptionsMenuLayout.MainMenu);
                UISingletonHudWindow<UIOptionsManager>.Instance.ShowWindow();
            }
            return base.Hide(forced);
        }

        /// <summary>
        /// Each call flips the overlay. Turning it on subscribes DisplayDebugInfo to
        /// GameState.OnUpdate so the text refreshes every update; turning it off unsubscribes and
        /// removes the text.
        /// </summary>
        public static void ToggleDisplayDebug()
        {
            s_displayingDebug = !s_displayingDebug;
            if (s_displayingDebug)
            {
                GameState.OnUpdate.Subscribe(new Action(UILegacyHistoryManager.DisplayDebugInfo));
            }
            else
            {
                GameState.OnUpdate.Unsubscribe(new Action(UILegacyHistoryManager.DisplayDebugInfo));
                UIDebug.Instance.RemoveText("LegacyHistoryDebug");
            }
        }

        public static void DisplayDebugInfo()
        {
            UIDebug.Instance.SetText("LegacyHistoryDebug", GetDebugOutput(), Color.green);
            UIDebug.Instance.SetTextPosition("LegacyHistoryDebug", 0.975f, 0.975f, IUIWidgetPivot.TopRight);
        }

        /// <summary>
        /// A fixed message is returned when there is no window instance or no selection, because
        /// GetGlobalVariablesDebugString reads the selected history's values directly.
        /// </summary>
        public static string GetDebugOutput()
        {
            if (UISingletonHudWindow<UILegacyHistoryManager>.Instance && (UISingletonHudWindow<UILegacyHistoryManager>.Instance.m_selectedHistory != null))
            {
                return ("-- Legacy History Debug --\n" + GetGlobalVariablesDebugString());
            }
            return "-- Legacy History Debug --\n\nNo Values Imported";
        }

        public static string GetGlobalVariablesDebugString()
        {
            // Pairs are laid out two per line. Four values A..D give a newline, "A : 1,  B : 2",
            // then a newline and "C : 3,  D : 4".
            s_stringBuilder.Remove(0, s_stringBuilder.Length);
            s_stringBuilder.Append("\nGlobal Variables:\n");
            int pairIndex = 0;
            foreach (System.Collections.Generic.KeyValuePair<string, int> pair in UISingletonHudWindow<UILegacyHistoryManager>.Instance.m_selectedHistory.LegacyValues)
            {
                if ((pairIndex % 2) == 0)
                {
                    s_stringBuilder.Append("\n");
                }
                else
                {
                    s_stringBuilder.Append(",  ");
                }
                s_stringBuilder.Append(pair.Key);
                s_stringBuilder.Append(" : ");
                s_stringBuilder.Append(pair.Value);
                pairIndex++;
            }
            return s_stringBuilder.ToString();
        }

        /// <summary>
        /// On return from the save-load window, valid imported values count as a finished choice,
        /// so the window closes and broadcasts just as a selection would.
        /// </summary>
        protected override void DoUnsuspend()
        {
            base.DoUnsuspend();
            if (LegacySaveGameImporter.LegacyValuesValid)
            {
                this.CloseAndBroadcastComplete();
            }
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();
            this.CreateNewButton.onClick += new Action<GameObject>(this.OnCreateNewClicked);
            this.SelectButton.onClick += new Action<GameObject>(this.OnSelectClicked);
            this.LoadSaveButton.onClick += new Action<GameObject>(this.OnLoadSaveClicked);
            this.CloseButton.onClick += new Action<GameObject>(this.OnCloseClicked);
        }

        public void OnCloseClicked(GameObject sender)
        {
            base.HideWindow(false);
        }

        public void OnDeleteClicked(LegacyGameHistory history)
        {
            // Deleting the selected history also clears the selection, which disables SelectButton
            // and resets the description. The grid is then refilled from the Histories list.
            if (history != null)
            {
                LegacyGameHistoryManager.DeleteLegacyGameHistory(history);
                if (this.m_selectedHistory == history)
                {
                    this.SetSelectedHistory(null);
                }
                this.Refresh();
            }
        }

        public void OnRenameClicked(LegacyGameHistory history)
        {
            // The prompt starts empty and nothing changes unless the player confirms. An empty
            // entry gets a default name from the string table. The history is then saved and
            // registered again before the selection is cleared.
            UIWindowManager.ShowStringPrompt(0xe67, string.Empty).OnDialogAffirmative += delegate (UIStringPromptBox sender) {
                if (!string.IsNullOrEmpty(sender.Text))
                {
                    history.Name = sender.Text;
                }
                else
                {
                    history.Name = GuiStringTable.GetText(0x1140);
                }
                LegacyGameHistoryManager.SaveAndRegisterGameHistory(history);
                this.SetSelectedHistory(null);
            };
        }

        private void OnLoadSaveClicked(GameObject sender)
        {
            // This window is suspended for the save-load window in legacy-load mode. DoUnsuspend
            // therefore runs when that window closes, and that is where an imported save is picked
            // up.
            Onyx.SingletonBehavior<UIWindowManager>.Instance.SuspendFor(UISingletonHudWindow<UISaveLoadManager>.Instance);
            UISingletonHudWindow<UISaveLoadManager>.Instance.ToggleLoadLegacy();
        }

        private void OnSelectClicked(GameObject sender)
        {
            // Nothing happens without a selection; SetSelectedHistory also keeps SelectButton
            // disabled in that case.
            if (this.m_selectedHistory != null)
            {
                this.CloseAndBroadcastComplete();
            }
        }

        protected override void Show()
        {
            base.Show();
            // Histories keeps the manager's list, so Refresh after a delete redraws from that same
            // list.
            LegacyGameHistoryManager.LoadAllLegacyGameHistories();
            this.Histories = LegacyGameHistoryManager.LegacyGameHistories;
            this.HistoriesGrid.SetHistories(this.Histories);
            this.SetSelectedHistory(null);
            // In game the player can select a history or import a save; from the main menu they
            // can create a new one or close.
            this.LoadSaveButton.gameObject.SetActive(UIMode.InGame == this.Mode);
            this.SelectButton.gameObject.SetActive(UIMode.InGame == this.Mode);
            this.CreateNewButton.gameObject.SetActive(UIMode.MainMenu == this.Mode);
            this.CloseButton.gameObject.SetActive(UIMode.MainMenu == this.Mode);
            if (UISingletonHudWindow<UIOptionsManager>.Instance.IsVisible)
            {
                UISingletonHudWindow<UIOptionsManager>.Instance.HideWindow(false);
            }
            // The importer is reset on every show, before any load from this window can run.
            LegacySaveGameImporter.Reset();
            this.DescriptionText.text = (UIMode.MainMenu == this.Mode) ? GuiStringTable.GetText(0x1155) : GuiStringTable.GetText(0x1156);
        }

        /// <summary>
        /// Valid imported values take precedence over the selected history. m_importedLegacySave
        /// records which source was used and is read back through ImportedLegacyHistory.
        /// </summary>
        public void ApplySelectedHistory()
        {
            if (LegacySaveGameImporter.LegacyValuesValid)
            {
                LegacySaveGameImporter.CopyImportedValuesToCurrentGame();
                this.m_importedLegacySave = true;
            }
            else
            {
                LegacyGameHistoryManager.ApplyLegacyHistoryToGame(this.m_selectedHistory);
                this.m_importedLegacySave = false;
            }
        }

        public void Refresh()
        {
            this.HistoriesGrid.SetHistories(this.Histories);
        }

        /// <summary>
        /// Null clears the selection: all rows untoggle, SelectButton is disabled and the
        /// description falls back to the mode's default text, the same text Show sets.
        /// </summary>
        public void SetSelectedHistory(LegacyGameHistory history)
        {
            this.m_selectedHistory = history;
            this.HistoriesGrid.SelectHistory(history);
            this.SelectButton.SetEnabled(history != null);
            if (history != null)
            {
                this.DescriptionText.text = history.DescriptionText;
            }
            else
            {
                this.DescriptionText.text = (UIMode.MainMenu == this.Mode) ? GuiStringTable.GetText(0x1155) : GuiStringTable.GetText(0x1156);
            }
        }

        /// <summary>
        /// Select and a returned import both end here, so OnLegacyHistorySelected listeners see the
        /// same single event either way.
        /// </summary>
        private void CloseAndBroadcastComplete()
        {
            base.HideWindow(false);
            ScriptEvent.BroadcastEvent(ScriptEvent.ScriptEvents.OnLegacyHistorySelected);
        }

        private void OnCreateNewClicked(GameObject sender)
        {
            // Variables are cleared before the scripted conversation that builds a new history
            // starts. This window stays suspended for the scripted interaction window while the
            // conversation runs.
            LegacyGameHistoryManager.ClearVariables();
            Onyx.SingletonBehavior<UIWindowManager>.Instance.SuspendFor(UISingletonHudWindow<UIScriptedInteractionManager>.Instance);
            Onyx.SingletonBehavior<ConversationManager>.Instance.StartConversation(GlobalGameSettingsGameData.Instance.LegacyHistoryScriptedInteraction.ID, 0, base.gameObject);
        }

        /// <summary>
        /// Rows and the grid also read this, so Mode decides delete/rename visibility and row
        /// filtering across the whole list.
        /// </summary>
        public UILegacyHistoryManager.UIMode Mode { get; set; }

        public enum UIMode
        {
            MainMenu,
            InGame
        }
    }
}
