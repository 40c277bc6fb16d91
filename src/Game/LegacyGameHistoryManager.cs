/*
 * Manages histories of choices imported from the previous game: named integer values that are
 * saved as files, listed for the player and written into the game's global variables. Built-in
 * histories come from resources named in LegacyHistoryMappingGameData and cannot be edited.
 * Player-made histories are files under the save folder. A working history collects values through
 * SetVariable. SaveWorkingGameHistory then asks the player for a name, and the history is saved
 * and registered when they confirm. DefaultHistory resolves to either a named override or the
 * first built-in history.
 */
using System;
using System.IO;
using UnityEngine;
using Onyx;
using System.Collections.Generic;
using Game;
using Game.UI;
using Game.GameData;

namespace Game
{
    public static class LegacyGameHistoryManager
    {
        public static string LegacyGameHistorySaveFolder = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, "LegacyGameHistories");
        /// <summary>
        /// Serves both as the file search pattern and as the suffix added to a history's name when
        /// saving.
        /// </summary>
        public static string LegacyGameHistoryFileExtention = ".legacyhistory";

        /// <summary>
        /// Rebuilt from scratch by LoadAllLegacyGameHistories, with built-in histories first and
        /// saved files after them.
        /// </summary>
        public static List<LegacyGameHistory> LegacyGameHistories = new List<LegacyGameHistory>();

        /// <summary>
        /// Created on first use by the variable methods. It is discarded after the save prompt
        /// closes or when ClearVariables runs.
        /// </summary>
        private static LegacyGameHistory s_workingGameHistory = null;
        
        private static string m_overrideDefaultHistoryFileName = string.Empty;
        public static string OverrideDefaultHistoryFileName
        {
            get { return m_overrideDefaultHistoryFileName; }
            // Clearing the cached default makes the next DefaultHistory read resolve it again
            // against the new name.
            set
            {
                m_overrideDefaultHistoryFileName = value;
                s_defaultHistory = null;
            }
        }

        private static LegacyGameHistory s_defaultHistory = null;
        public static LegacyGameHistory DefaultHistory
        {
            get
            {
                if (s_defaultHistory == null)
                {
                    SetDefaultHistoryToLoad();
                }
                return s_defaultHistory;
            }
        }

        public static void ClearVariables()
        {
            s_workingGameHistory = null;
        }

        public static void SetVariable(string variableName, int value)
        {
            if (s_workingGameHistory == null)
            {
                s_workingGameHistory = new LegacyGameHistory();
            }
            s_workingGameHistory.LegacyValues[variableName] = value;
        }

        /// <summary>
        /// A name that was never set reads as -1, the same value as a stored -1.
        /// </summary>
        public static int GetVariable(string variableName)
        {
            if (s_workingGameHistory == null)
            {
                s_workingGameHistory = new LegacyGameHistory();
            }
            if (s_workingGameHistory.LegacyValues.ContainsKey(variableName))
            {
                return s_workingGameHistory.LegacyValues[variableName];
            }
            return -1;
        }

        /// <summary>
        /// Writes the file, then reloads every history so the list holds the saved copy, then
        /// refreshes the history window.
        /// </summary>
        public static void SaveAndRegisterGameHistory(LegacyGameHistory history)
        {
            SaveLegacyGameHistoryToFile(history);
            LoadAllLegacyGameHistories();
            UISingletonHudWindow<UILegacyHistoryManager>.Instance.Refresh();
        }

        public static void SaveWorkingGameHistory()
        {
            if (s_workingGameHistory == null)
            {
                s_workingGameHistory = new LegacyGameHistory();
            }

            UISingletonHudWindow<UILegacyHistoryManager>.Instance.ShowWindow();
            // The prompt returns at once; the name is applied and the history saved only in the
            // end handler.
            UIStringPromptBox dialog = UIWindowManager.ShowStringPrompt(3687, string.Empty);
            dialog.OnDialogEnd += OnSaveWorkingHistoryDialogEnd;
        }
        
        private static void OnSaveWorkingHistoryDialogEnd(UIMessageBox.Result result, UIStringPromptBox sender)
        {
            // A confirmed empty name falls back to string table entry 4416. On cancel, the working
            // history is dropped without saving.
            if (result == UIMessageBox.Result.Affirmative)
            {
                if (!string.IsNullOrEmpty(sender.Text))
                {
                    s_workingGameHistory.Name = sender.Text;
                }
                else
                {
                    s_workingGameHistory.Name = GuiStringTable.GetText(4416);
                }

                SaveAndRegisterGameHistory(s_workingGameHistory);
            }
            s_workingGameHistory = null;
        }

        public static void ApplyLegacyHistoryToGame(LegacyGameHistory history)
        {
            Debug.Log("Applying Pillars 1 History: " + (history != null ? history.Name : "null"));
            // Copies every named value into GlobalVariables, skipping empty keys. Nothing happens
            // without a history or a GlobalVariables instance.
            if (history != null && GlobalVariables.Instance)
            {
                foreach (KeyValuePair<string, int> pair in history.LegacyValues)
                {
                    if (!string.IsNullOrEmpty(pair.Key))
                    {
                        GlobalVariables.Instance.SetVariable(pair.Key, pair.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves in this order: a saved player file whose name matches the override, ignoring
        /// case and extension; then the built-in history with that name; then the first built-in
        /// history that loads. Without an override, the first loadable built-in is taken at once.
        /// For example, the override "run2" with files run1 and run2 picks run2's file before any
        /// built-in is read.
        /// </summary>
        public static void SetDefaultHistoryToLoad()
        {
            bool overrideDefaultHistoryFile = !string.IsNullOrEmpty(OverrideDefaultHistoryFileName);
            
            if (overrideDefaultHistoryFile && Directory.Exists(LegacyGameHistorySaveFolder))
            {
                // Setup the default based on a user history file override.
                // Try to override the default with a user created history.
                string[] files = Directory.GetFiles(LegacyGameHistorySaveFolder, "*" + LegacyGameHistoryFileExtention, SearchOption.AllDirectories);
                for (int j = 0; j < files.Length; ++j)
                {
                    LegacyGameHistory history = LoadLegacyGameHistory(files[j]);
                    if (history != null)
                    {
                        history.FileName = files[j];
                        // Player files always take their description from string table entry 4416.
                        history.DescriptionText = GuiStringTable.GetText(4416);

                        if (Path.GetFileNameWithoutExtension(history.FileName).ToLower() == OverrideDefaultHistoryFileName.ToLower())
                        {
                            s_defaultHistory = history;
                            return;
                        }
                    }
                }
            }

            for (int i = 0; i < LegacyHistoryMappingGameData.Instance.DefaultHistories.Length; ++i)
            {
                LegacyHistoryMappingStructure legacyHistory = LegacyHistoryMappingGameData.Instance.DefaultHistories[i];
                string fileName = Path.GetFileNameWithoutExtension(LegacyHistoryMappingGameData.Instance.DefaultHistories[i].HistoryFile);
                // Built-in histories load as TextAsset resources under Histories, by file name
                // without extension. A missing or unreadable one is skipped.
                TextAsset asset = Resources.Load("Histories/" + fileName) as TextAsset;
                if (asset != null)
                {
                    LegacyGameHistory history = SaveLoadManager.LoadPersistentStructureFromBytes(asset.bytes) as LegacyGameHistory;
                    if (history != null)
                    {
                        history.CanEdit = false;
                        history.Name = legacyHistory.GetDisplayName();
                        history.DescriptionText = legacyHistory.GetDisplayDescription();

                        // Keeps the first loadable built-in as a fallback while the loop keeps
                        // looking for the override name.
                        if (s_defaultHistory == null)
                        {
                            s_defaultHistory = history;
                        }

                        if (overrideDefaultHistoryFile)
                        {
                            if (Path.GetFileNameWithoutExtension(fileName).ToLower() == OverrideDefaultHistoryFileName.ToLower())
                            {
                                s_defaultHistory = history;
                                return;
                            }
                        }
                        else
                        {
                            return;
                        }
                    }
                }
            }
        }

        public static void LoadAllLegacyGameHistories()
        {
            LegacyGameHistories.Clear();

            // Pillars 1 Histories.
            for (int i = 0; i < LegacyHistoryMappingGameData.Instance.DefaultHistories.Length; ++i)
            {
                LegacyHistoryMappingStructure legacyHistory = LegacyHistoryMappingGameData.Instance.DefaultHistories[i];
                string fileName = Path.GetFileNameWithoutExtension(LegacyHistoryMappingGameData.Instance.DefaultHistories[i].HistoryFile);
                TextAsset asset = Resources.Load("Histories/" + fileName) as TextAsset;
                if (asset != null)
                {
                    LegacyGameHistory history = SaveLoadManager.LoadPersistentStructureFromBytes(asset.bytes) as LegacyGameHistory;
                    if (history != null)
                    {
                        history.CanEdit = false;
                        history.Name = legacyHistory.GetDisplayName();
                        history.DescriptionText = legacyHistory.GetDisplayDescription();

                        LegacyGameHistories.Add(history);

                        // Seeds the cached default with the first built-in history when none is
                        // cached yet and no override name is set.
                        if (s_defaultHistory == null && string.IsNullOrEmpty(OverrideDefaultHistoryFileName))
                        {
                            s_defaultHistory = history;
                        }
                    }
                }
            }

            if (Directory.Exists(LegacyGameHistorySaveFolder))
            {
                string[] files = Directory.GetFiles(LegacyGameHistorySaveFolder, "*" + LegacyGameHistoryFileExtention, SearchOption.AllDirectories);
                for (int j = 0; j < files.Length; ++j)
                {
                    LegacyGameHistory history = LoadLegacyGameHistory(files[j]);
                    if (history != null)
                    {
                        history.FileName = files[j];
                        history.DescriptionText = GuiStringTable.GetText(4416);
                        LegacyGameHistories.Add(history);
                    }
                }
            }
        }

        /// <summary>
        /// Only editable histories, which are the player files, are rewritten. Each one goes
        /// through the renaming in SaveLegacyGameHistoryToFile.
        /// </summary>
        public static void SaveAllLegacyGameHistories()
        {
            for (int i = 0; i < LegacyGameHistories.Count; ++i)
            {
                if (LegacyGameHistories[i].CanEdit)
                {
                    SaveLegacyGameHistoryToFile(LegacyGameHistories[i]);
                }
            }
        }

        private static void SaveLegacyGameHistoryToFile(LegacyGameHistory history)
        {
            if (!Directory.Exists(LegacyGameHistorySaveFolder))
            {
                Directory.CreateDirectory(LegacyGameHistorySaveFolder);
            }

            // The history's previous file is removed first so that a rename does not leave the old
            // copy behind. The new path is always built from Name.
            if (File.Exists(history.FileName))
            {
                File.Delete(history.FileName);
            }

            string newFileName = string.Join("_", history.Name.Split(Path.GetInvalidFileNameChars())) + LegacyGameHistoryFileExtention;
            history.FileName = FileUtility.CombinePath(LegacyGameHistorySaveFolder, newFileName);

            // Appends _1, _2 and so on until the path is free, changing Name as well. For example,
            // saving "Run" when Run.legacyhistory exists gives Run_1. Because the old file was
            // deleted first, saving an unchanged history again keeps its name.
            int i = 0;
            string oldName = history.Name;
            while (File.Exists(history.FileName))
            {
                i++;
                history.Name = oldName + "_" + i;
                newFileName = string.Join("_", history.Name.Split(Path.GetInvalidFileNameChars())) + LegacyGameHistoryFileExtention;
                history.FileName = FileUtility.CombinePath(LegacyGameHistorySaveFolder, newFileName);
            }

            SaveLoadManager.SaveAllPersistentDataForStructure(history, history.FileName);
        }

        /// <summary>
        /// Read errors are not caught here, unlike in the achievement loader.
        /// </summary>
        public static LegacyGameHistory LoadLegacyGameHistory(string fileName)
        {
            return SaveLoadManager.LoadPersistentStructureFromFile(fileName) as LegacyGameHistory;
        }

        /// <summary>
        /// Removes the history from the in-memory list and lets it delete itself.
        /// </summary>
        public static void DeleteLegacyGameHistory(LegacyGameHistory history)
        {
            if (history != null)
            {
                LegacyGameHistories.Remove(history);
                history.Delete();
            }
        }
    }
}
