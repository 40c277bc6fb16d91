/*
 * Finds finished legacy save games and copies selected values from one of them into the current
 * game's global variables. GetGameCompleteLegacySaveGameInfos scans the legacy save folders. It
 * unpacks each archive's info file and images into a temporary folder, and keeps only saves marked
 * game-complete. ExtractValuesFromLegacySaveGame unpacks the chosen save's MobileObjects.save and
 * loads it both as ASCII text and as raw bytes. It searches them for legacy global variables and
 * listed talent or ability names, and gathers the hits in a static list.
 * CopyImportedValuesToCurrentGame then writes that list into GlobalVariables and resets. All state
 * is static, so extraction must come before copying, and each Reset or new extraction discards
 * earlier results.
 */
using Ionic.Zip;
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;

using Game.GameData;

using Onyx;

namespace Game
{
    public static class LegacySaveGameImporter
    {
        /// <summary>
        /// Becomes true only after a whole extraction finishes. While it is false,
        /// CopyImportedValuesToCurrentGame returns at once and the debug output shows no values.
        /// </summary>
        public static bool LegacyValuesValid = false;
        /// <summary>
        /// These character-detail fields are filled by ExtractCharacterDetails and shown by
        /// GetCharacterDetailsDebugString. Reset puts them back to these starting values.
        /// </summary>
        static GameData.Gender LegacyGender = GameData.Gender.Neuter;
        static GameData.Race LegacyRace = GameData.Race.None;
        static GameData.Subrace LegacySubrace = GameData.Subrace.None;
        static GameData.Race LegacyRacialBodyType = GameData.Race.None;
        static LegacyCulture LegacyCulture = LegacyCulture.None;
        static CharacterClassGameData LegacyClass = null;
        static DeityGameData LegacyDeity = null;
        static PaladinOrderGameData LegacyPaladinOrder = null;
        static GameData.Background LegacyBackground = GameData.Background.None;
        static int LegacyMight = 0;
        static int LegacyConstitution = 0;
        static int LegacyDexterity = 0;
        static int LegacyPerception = 0;
        static int LegacyIntellect = 0;
        static int LegacyResolve = 0;
        /// <summary>
        /// Sentinel that GetGlobalVariableValue returns when a name is not found. A legacy variable
        /// whose stored value is exactly -999 is therefore skipped as if it were absent.
        /// </summary>
        static int INVALID_GLOBAL = -999;

        /// <summary>
        /// One pending write: a current-game global variable name and the integer value to give it.
        /// </summary>
        class ExtractedLegacyVariableData
        {
            public string LegacyVarName;
            public int Value;
            public ExtractedLegacyVariableData(string varName, int val)
            {
                LegacyVarName = varName;
                Value = val;
            }
        }
        /// <summary>
        /// Filled during one extraction and read by the copy step and the debug text. Reset
        /// replaces it with a new list rather than clearing it.
        /// </summary>
        static List<ExtractedLegacyVariableData> ExtractedVariables = new List<ExtractedLegacyVariableData>();

        /// <summary>
        /// Returns every piece of static import state to its default. Extraction calls it first,
        /// and copying calls it last, so values from two saves never mix.
        /// </summary>
        public static void Reset()
        {
            LegacyValuesValid = false;
            LegacyGender = GameData.Gender.Neuter;
            LegacyRace = GameData.Race.None;
            LegacySubrace = GameData.Subrace.None;
            LegacyRacialBodyType = GameData.Race.None;
            LegacyCulture = LegacyCulture.None;
            LegacyClass = null;
            LegacyDeity = null;
            LegacyPaladinOrder = null;
            LegacyBackground = GameData.Background.None;
            LegacyMight = 0;
            LegacyConstitution = 0;
            LegacyDexterity = 0;
            LegacyPerception = 0;
            LegacyIntellect = 0;
            LegacyResolve = 0;
            ExtractedVariables = new List<ExtractedLegacyVariableData>();
        }

        /// <summary>
        /// Writes each extracted pair into GlobalVariables in list order. It does nothing unless a
        /// successful extraction has set LegacyValuesValid.
        /// </summary>
        public static void CopyImportedValuesToCurrentGame()
        {
            if (LegacyValuesValid == false)
            {
                return;
            }

            for (int i = 0; i < ExtractedVariables.Count; i++)
            {
                // A GetVariable result of -1 is taken to mean the current game has no such
                // variable. Such entries are logged and skipped instead of being set.
                if (GlobalVariables.Instance.GetVariable(ExtractedVariables[i].LegacyVarName) != -1)
                {
                    GlobalVariables.Instance.SetVariable(ExtractedVariables[i].LegacyVarName, ExtractedVariables[i].Value);
                }
                else
                {
                    Debug.LogError("Global variable: " + ExtractedVariables[i].LegacyVarName + " not found in current game to transfer legacy save game data into.");
                }
            }

            Reset(); // We're done, reset this so we don't accidentally try to import something else on accident.
        }

        public static void ExtractValuesFromLegacySaveGame(SaveGameInfo legacySave)
        {
            Reset(); // Reset the state of the gamestate.

            string saveFileText = null;
            byte[] saveFileBytes = null;
            // The text is used to find names, and the byte array to read the integer stored after
            // them. ASCII decoding gives one char per byte, so a char index in the text is also a
            // byte offset in the array.
            bool success = LoadMobileObjectsFromSaveFile(legacySave, ref saveFileText, ref saveFileBytes);
            if (success == false)
            {
                // On failure ExtractedVariables stays empty and the flag stays false, so a later
                // copy does nothing.
                LegacyValuesValid = false;
                return;
            }

            foreach (string globalVariableName in GlobalVariables.Metadata.Keys)
            {
                // Both names start equal, so each value is stored under the same name it was found
                // under in the legacy file.
                string newGameCustomGameDataVarName = globalVariableName;
                string globalVariableNameToStoreUnder = globalVariableName;

                // Only globals flagged as legacy variables are searched; every other metadata key
                // is ignored.
                if (GlobalVariables.IsPillars1Variable(globalVariableName))
                {
                    int globalVariableValue = GetGlobalVariableValue(newGameCustomGameDataVarName, saveFileText, saveFileBytes);
                    // Names not found in the save are left out, so on copy the current game keeps
                    // its own value for them.
                    if (globalVariableValue != INVALID_GLOBAL)
                    {
                        ExtractedVariables.Add(new ExtractedLegacyVariableData(globalVariableNameToStoreUnder, globalVariableValue));
                    }
                }
            }

            // Slow, but it shouldn't add more than a few frames (should be less than 20) to loading a file, that's a small price to pay for this kind of functionality.
            for (int i = 0; i < SaveGameImportDataGameData.Instance.AbilitiesOrTalentsToSearchFor.Length; i++)
            {
                // Each configured entry pairs a name to search for in the legacy text with the
                // current-game global that records it.
                string legacyName = SaveGameImportDataGameData.Instance.AbilitiesOrTalentsToSearchFor[i].LegacyVariableName;
                string currentGameName = SaveGameImportDataGameData.Instance.AbilitiesOrTalentsToSearchFor[i].CurrentGameVariableName;
                // Any occurrence of the legacy name counts. For example, a hit adds the pair
                // (current-game name, 1), and a miss adds nothing, so that global keeps its
                // present value.
                if (DoesTalentOrAbilityExist(legacyName, saveFileText))
                {
                    ExtractedVariables.Add(new ExtractedLegacyVariableData(currentGameName, 1));
                }
            }
            // Set only after both search passes have run over the loaded data.
            LegacyValuesValid = true;
        }

        // Used for menus
        public static List<SaveGameInfo> AllLegacyCompleteSaveGameInfos
        {
            // Blocks until no save or load is in progress, then returns the shared cache as it is,
            // with no filtering by game completion here.
            get
            {
                // First wait until we are out of the saving/loading process
                SaveGameInfo.WaitUntilSafeToSaveLoad();

                return SaveGameInfo.CachedSaveGameInfo;
            }
        }

        /// <summary>
        /// Returns info for every legacy save marked game-complete. The result is null if abort is
        /// seen true before a file is added or before a save is processed, and an empty array if
        /// nothing qualifies. Corrupt or unreadable saves are logged and skipped.
        /// </summary>
        public static SaveGameInfo[] GetGameCompleteLegacySaveGameInfos(SaveGameInfo.SizeStyle sizeStyle, ref bool abort)
        {
            // Several candidate folders may be listed; any that do not exist are skipped.
            string[] legacyDirectories = SaveLoadUtils.LegacySaveGamePaths;
            List<string> files = new List<string>();
            List<SaveGameInfo> infos = new List<SaveGameInfo>();

            Debug.Log("Attempting to load Pillars 1 GameComplete saves from:" + "\n" + string.Join("\n", legacyDirectories));

            for (int i = 0; i < legacyDirectories.Length; i++)
            {
                if (Directory.Exists(legacyDirectories[i]))
                {
                    // Collects every file with the savegame extension in this folder, without
                    // looking into subfolders.
                    string[] installedSaveFiles = Directory.GetFiles(legacyDirectories[i], "*" + "." + "savegame");
                    for (int j = 0; j < installedSaveFiles.Length; j++)
                    {
                        if (abort)
                            return null;

                        files.Add(FileUtility.CombinePath(legacyDirectories[i], installedSaveFiles[j]));
                    }
                }
            }

            // These are the same temporary paths LoadMobileObjectsFromSaveFile uses. Each method
            // deletes and recreates them, so the two must not run at the same time.
            string tempPath = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "TempSaveData");
            string loadSavePath = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "loadedSave.zip");
            foreach (string savePath in files)
            {
                if (abort)
                    return null;

                string fullPath = savePath;

                // Make sure that the temp paths are clear before we attempt to decompress any save game data into it
                if (Directory.Exists(tempPath))
                    FileUtility.DeleteDirectory(tempPath, true);
                // Recreated empty for every save, so SaveGameInfo.Load below only sees this save's
                // extracted files.
                Directory.CreateDirectory(tempPath);

                // Open up the zip, copy the save game files into a temporary location
                // then work from the temporary copies (the zip library can have problems
                // handling problems if it doesn't have full control of the stream)
                try
                {
                    // File.Copy throws if the destination already exists, so the previous copy is
                    // removed first.
                    if (File.Exists(loadSavePath))
                        File.Delete(loadSavePath);

                    // Copy the file to a new location first in case stream readonly effects the decompress
                    File.Copy(fullPath, loadSavePath);

                    // Only saveinfo.xml and the images are extracted. That is enough for
                    // SaveGameInfo.Load to build a menu entry without unpacking the whole save.
                    using (ZipFile zip = new ZipFile(loadSavePath, Encoding.UTF8))
                    {
                        // Extract the savegame info from the save game
                        zip.ExtractSelectedEntries("name = saveinfo.xml OR name = *.png", null, tempPath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.LogError("ZIP FILE WAS CORRUPT! " + fullPath);
                    // A bad archive only skips this save; the scan carries on with the next file.
                    continue;
                }

                try
                {
                    // Reads the extracted saveinfo.xml from the temporary folder. A null result
                    // means the save is skipped.
                    SaveGameInfo info = SaveGameInfo.Load(tempPath, sizeStyle);

                    if (info == null)
                    {
                        continue;
                    }

                    // Points at the original save file, not the temporary copy.
                    // LoadMobileObjectsFromSaveFile later opens this FullPath to unpack the save
                    // again.
                    info.FileName = Path.GetFileName(savePath);
                    info.FullPath = savePath;
                    
                    // Only saves flagged as game-complete are returned; the rest are dropped
                    // quietly.
                    if (info != null && info.GameComplete == true)
                    {
                        infos.Add(info);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.LogError("Error deserializing save game. Skipping.");
                    continue;
                }
            }

            return infos.ToArray();
        }

        /// <summary>
        /// Finds the first occurrence of characterName and reads each detail field from the text
        /// after it, in a fixed order. Each field's integer code is mapped to a game value or a
        /// data object. It returns false at the first field that is missing or has an unmapped
        /// code, and fields decoded before that point keep their new values.
        /// </summary>
        static bool ExtractCharacterDetails(string characterName, string saveGameText)
        {
            int index = saveGameText.IndexOf(characterName);
            if (index == -1)
            {
                return false;
            }

            // Searching only the text after the name means each field label below matches the
            // first occurrence after the character, not an earlier object's field.
            string playerInfoStringStartingPoint = saveGameText.Substring(index + characterName.Length);

            int gender = 0;
            gender = GetCharacterDetailValue(playerInfoStringStartingPoint, "Gender");
            if (gender == -1)
            {
                return false;
            }
            // Legacy gender codes are 0 to 2. For example, a stored 1 becomes Female; any other
            // value fails the whole read.
            switch (gender)
            {
                case 0:
                    LegacyGender = GameData.Gender.Male;
                    break;
                case 1:
                    LegacyGender = GameData.Gender.Female;
                    break;
                case 2:
                    LegacyGender = GameData.Gender.Neuter;
                    break;
                default:
                    Debug.LogError("Invalid gender parsed from Legacy Save Game!");
                    return false;
            }


            int race = 0;
            race = GetCharacterDetailValue(playerInfoStringStartingPoint, "CharacterRace");
            if (race == -1)
            {
                return false;
            }
            // Codes 1 to 5 and 7 are mapped. A 6, or any other unlisted code, reaches the default
            // case and fails.
            switch (race)
            {
                case 1:
                    LegacyRace = GameData.Race.Human;
                    break;
                case 2:
                    LegacyRace = GameData.Race.Elf;
                    break;
                case 3:
                    LegacyRace = GameData.Race.Dwarf;
                    break;
                case 4:
                    LegacyRace = GameData.Race.Godlike;
                    break;
                case 5:
                    LegacyRace = GameData.Race.Orlan;
                    break;
                case 7:
                    LegacyRace = GameData.Race.Aumaua;
                    break;

                default:
                    Debug.LogError("Invalid race parsed from Legacy Save Game!");
                    return false;
            }


            int subRace = 0;
            subRace = GetCharacterDetailValue(playerInfoStringStartingPoint, "CharacterSubrace");
            if (subRace == -1)
            {
                return false;
            }
            // Codes 1 to 15 map in order onto the subraces of the races above. For example, 9
            // becomes Fire_Godlike.
            switch (subRace)
            {
                case 1:
                    LegacySubrace = GameData.Subrace.Meadow_Human;
                    break;
                case 2:
                    LegacySubrace = GameData.Subrace.Ocean_Human;
                    break;
                case 3:
                    LegacySubrace = GameData.Subrace.Savannah_Human;
                    break;
                case 4:
                    LegacySubrace = GameData.Subrace.Wood_Elf;
                    break;
                case 5:
                    LegacySubrace = GameData.Subrace.Snow_Elf;
                    break;
                case 6:
                    LegacySubrace = GameData.Subrace.Mountain_Dwarf;
                    break;
                case 7:
                    LegacySubrace = GameData.Subrace.Boreal_Dwarf;
                    break;
                case 8:
                    LegacySubrace = GameData.Subrace.Death_Godlike;
                    break;
                case 9:
                    LegacySubrace = GameData.Subrace.Fire_Godlike;
                    break;
                case 10:
                    LegacySubrace = GameData.Subrace.Nature_Godlike;
                    break;
                case 11:
                    LegacySubrace = GameData.Subrace.Moon_Godlike;
                    break;
                case 12:
                    LegacySubrace = GameData.Subrace.Hearth_Orlan;
                    break;
                case 13:
                    LegacySubrace = GameData.Subrace.Wild_Orlan;
                    break;
                case 14:
                    LegacySubrace = GameData.Subrace.Coastal_Aumaua;
                    break;
                case 15:
                    LegacySubrace = GameData.Subrace.Island_Aumaua;
                    break;

                default:
                    Debug.LogError("Invalid subrace parsed from Legacy Save Game!");
                    return false;
            }


            int racialBodyType = 0;
            racialBodyType = GetCharacterDetailValue(playerInfoStringStartingPoint, "RacialBodyType");
            if (racialBodyType == -1)
            {
                return false;
            }
            // Uses the same code table as CharacterRace, with code 6 likewise unmapped.
            switch (racialBodyType)
            {
                case 1:
                    LegacyRacialBodyType = GameData.Race.Human;
                    break;
                case 2:
                    LegacyRacialBodyType = GameData.Race.Elf;
                    break;
                case 3:
                    LegacyRacialBodyType = GameData.Race.Dwarf;
                    break;
                case 4:
                    LegacyRacialBodyType = GameData.Race.Godlike;
                    break;
                case 5:
                    LegacyRacialBodyType = GameData.Race.Orlan;
                    break;
                case 7:
                    LegacyRacialBodyType = GameData.Race.Aumaua;
                    break;

                default:
                    Debug.LogError("Invalid RacialBodyType parsed from Legacy Save Game!");
                    return false;
            }


            int culture = 0;
            culture = GetCharacterDetailValue(playerInfoStringStartingPoint, "CharacterCulture");
            if (culture == -1)
            {
                return false;
            }
            switch (culture)
            {
                case 1:
                    LegacyCulture = LegacyCulture.Aedyr;
                    break;
                case 2:
                    LegacyCulture = LegacyCulture.DeadfireArchipelago;
                    break;
                case 3:
                    LegacyCulture = LegacyCulture.IxamitlPlains;
                    break;
                case 4:
                    LegacyCulture = LegacyCulture.OldVailia;
                    break;
                case 5:
                    LegacyCulture = LegacyCulture.Rauatai;
                    break;
                case 6:
                    LegacyCulture = LegacyCulture.TheLivingLands;
                    break;
                case 7:
                    LegacyCulture = LegacyCulture.TheWhiteThatWends;
                    break;
                case 8:
                    LegacyCulture = LegacyCulture.TheDyrwood;
                    break;
                case 9:
                    LegacyCulture = LegacyCulture.TheVailianRepublics;
                    break;
                case 10:
                    LegacyCulture = LegacyCulture.Naasitaq;
                    break;

                default:
                    Debug.LogError("Invalid Culture parsed from Legacy Save Game!");
                    return false;
            }

            int characterClass = 0;
            characterClass = GetCharacterDetailValue(playerInfoStringStartingPoint, "CharacterClass");
            if (characterClass == -1)
            {
                return false;
            }
            string decodedClassString = string.Empty;
            // The class code is first turned into a name. That name is then matched against each
            // class data object's DebugName below.
            switch (characterClass)
            {
                case 1:
                    decodedClassString = "Fighter";
                    break;
                case 2:
                    decodedClassString = "Rogue";
                    break;
                case 3:
                    decodedClassString = "Priest";
                    break;
                case 4:
                    decodedClassString = "Wizard";
                    break;
                case 5:
                    decodedClassString = "Barbarian";
                    break;
                case 6:
                    decodedClassString = "Ranger";
                    break;
                case 7:
                    decodedClassString = "Druid";
                    break;
                case 8:
                    decodedClassString = "Paladin";
                    break;
                case 9:
                    decodedClassString = "Monk";
                    break;

                case 10:
                    decodedClassString = "Cipher";
                    break;
                case 11:
                    decodedClassString = "Chanter";
                    break;

                default:
                    Debug.LogError("Invalid Class parsed from Legacy Save Game!");
                    return false;
            }
            if (string.IsNullOrEmpty(decodedClassString) == false)
            {
                // Linear search over all classes; the first object whose DebugName matches is
                // taken.
                foreach (CharacterClassGameData classData in CustomGameDataLookup.GetAllClasses())
                {
                    if (classData.DebugName == decodedClassString)
                    {
                        LegacyClass = classData;
                        break;
                    }
                }
                // Reset left LegacyClass null, so null here means no class data carried the
                // decoded name.
                if (LegacyClass == null)
                {
                    Debug.LogError("Invalid Class parsed from Legacy Save Game!");
                    return false;
                }
            }

            int deity = 0;
            deity = GetCharacterDetailValue(playerInfoStringStartingPoint, "Deity");
            if (deity == -1)
            {
                return false;
            }
            string decodedDeityString = string.Empty;
            switch (deity)
            {
                // Code 0 means no deity. It leaves LegacyDeity null and lets the read continue.
                case 0:
                    decodedDeityString = string.Empty;
                    break;
                case 1:
                    decodedDeityString = "Berath";
                    break;
                case 2:
                    decodedDeityString = "Eothas";
                    break;
                case 3:
                    decodedDeityString = "Magran";
                    break;
                case 4:
                    decodedDeityString = "Skaen";
                    break;
                case 5:
                    decodedDeityString = "Wael";
                    break;
                default:
                    Debug.LogError("Invalid Deity parsed from Legacy Save Game!");
                    return false;
            }
            if (string.IsNullOrEmpty(decodedDeityString) == false)
            {
                List<DeityGameData> allDeities = new List<DeityGameData>();
                // Fills the list with every deity data object, so the loop below can match by
                // DebugName.
                ResourceManager.GetGameDataObjects(allDeities);

                for (int i = 0; i < allDeities.Count; i++)
                {
                    if (allDeities[i].DebugName == decodedDeityString)
                    {
                        LegacyDeity = allDeities[i];
                        break;
                    }
                }
                if (LegacyDeity == null)
                {
                    Debug.LogError("Invalid Deity parsed from Legacy Save Game!");
                    return false;
                }
            }


            int paladinOrder = 0;
            paladinOrder = GetCharacterDetailValue(playerInfoStringStartingPoint, "PaladinOrder");
            if (paladinOrder == -1)
            {
                return false;
            }
            string decodedShrineString = string.Empty;
            switch (paladinOrder)
            {
                // Code 0 means no order. It leaves LegacyPaladinOrder null and lets the read
                // continue.
                case 0:
                    decodedShrineString = string.Empty;
                    break;
                case 1:
                    decodedShrineString = "Bleak_Walkers";
                    break;
                case 2:
                    decodedShrineString = "Darcozzi_Paladini";
                    break;
                case 3:
                    decodedShrineString = "Goldpact_Knights";
                    break;
                case 4:
                    decodedShrineString = "KindWay_farers";
                    break;
                case 5:
                    decodedShrineString = "Shieldbearers_Of_St_Elcga";
                    break;
                case 6:
                    decodedShrineString = "Frermas_Mes_Canc_Suolias";
                    break;
                default:
                    Debug.LogError("Invalid PaladinOrder parsed from Legacy Save Game!");
                    return false;
            }
            if (string.IsNullOrEmpty(decodedShrineString) == false)
            {
                List<PaladinOrderGameData> allPaladinOrders = new List<PaladinOrderGameData>();
                ResourceManager.GetGameDataObjects(allPaladinOrders);

                for (int i = 0; i < allPaladinOrders.Count; i++)
                {
                    if (allPaladinOrders[i].DebugName == decodedShrineString)
                    {
                        LegacyPaladinOrder = allPaladinOrders[i];
                        break;
                    }
                }
                if (LegacyPaladinOrder == null)
                {
                    Debug.LogError("Invalid PaladinOrder parsed from Legacy Save Game!");
                    return false;
                }
            }


            int background = 0;
            background = GetCharacterDetailValue(playerInfoStringStartingPoint, "CharacterBackground");
            if (background == -1)
            {
                return false;
            }
            // Codes 1 to 22 map in order. For example, 19 becomes Soldier; anything else fails.
            switch (background)
            {
                case 1:
                    LegacyBackground = GameData.Background.Aristocrat;
                    break;
                case 2:
                    LegacyBackground = GameData.Background.Artist;
                    break;
                case 3:
                    LegacyBackground = GameData.Background.Colonist;
                    break;
                case 4:
                    LegacyBackground = GameData.Background.Dissident;
                    break;
                case 5:
                    LegacyBackground = GameData.Background.Drifter;
                    break;
                case 6:
                    LegacyBackground = GameData.Background.Explorer;
                    break;
                case 7:
                    LegacyBackground = GameData.Background.Hunter;
                    break;
                case 8:
                    LegacyBackground = GameData.Background.Laborer;
                    break;
                case 9:
                    LegacyBackground = GameData.Background.Mercenary;
                    break;
                case 10:
                    LegacyBackground = GameData.Background.Merchant;
                    break;
                case 11:
                    LegacyBackground = GameData.Background.Mystic;
                    break;
                case 12:
                    LegacyBackground = GameData.Background.Philosopher;
                    break;
                case 13:
                    LegacyBackground = GameData.Background.Clergy;
                    break;
                case 14:
                    LegacyBackground = GameData.Background.Raider;
                    break;
                case 15:
                    LegacyBackground = GameData.Background.Slave;
                    break;
                case 16:
                    LegacyBackground = GameData.Background.Scholar;
                    break;
                case 17:
                    LegacyBackground = GameData.Background.Scientist;
                    break;
                case 18:
                    LegacyBackground = GameData.Background.Farmer;
                    break;
                case 19:
                    LegacyBackground = GameData.Background.Soldier;
                    break;
                case 20:
                    LegacyBackground = GameData.Background.Midwife;
                    break;
                case 21:
                    LegacyBackground = GameData.Background.Gentry;
                    break;
                case 22:
                    LegacyBackground = GameData.Background.Trapper;
                    break;
                default:
                    Debug.LogError("Invalid Background parsed from Legacy Save Game!");
                    return false;
            }


            // Attribute values are stored as read, without range checks. The only rejected result
            // is -1, which means the label was not found.
            int statMight = 0;
            statMight = GetCharacterDetailValue(playerInfoStringStartingPoint, "BaseMight");
            if (statMight == -1)
            {
                return false;
            }
            LegacyMight = statMight;

            int statConstitution = 0;
            statConstitution = GetCharacterDetailValue(playerInfoStringStartingPoint, "BaseConstitution");
            if (statConstitution == -1)
            {
                return false;
            }
            LegacyConstitution = statConstitution;

            int statDexterity = 0;
            statDexterity = GetCharacterDetailValue(playerInfoStringStartingPoint, "BaseDexterity");
            if (statDexterity == -1)
            {
                return false;
            }
            LegacyDexterity = statDexterity;


            int statPerception = 0;
            statPerception = GetCharacterDetailValue(playerInfoStringStartingPoint, "BasePerception");
            if (statPerception == -1)
            {
                return false;
            }
            LegacyPerception = statPerception;


            int statIntellect = 0;
            statIntellect = GetCharacterDetailValue(playerInfoStringStartingPoint, "BaseIntellect");
            if (statIntellect == -1)
            {
                return false;
            }
            LegacyIntellect = statIntellect;

            int statResolve = 0;
            statResolve = GetCharacterDetailValue(playerInfoStringStartingPoint, "BaseResolve");
            if (statResolve == -1)
            {
                return false;
            }
            LegacyResolve = statResolve;

            return true;
        }

        /// <summary>
        /// Finds a whole-word match of the name in the text and returns the 4 bytes six bytes past
        /// its end as an Int32. For example, for "Foo" found at index 100 the value is read from
        /// bytes 109 to 112. If "Foo" is only found as part of "Foo_2", the search moves on. It
        /// returns INVALID_GLOBAL if there is no whole-word match.
        /// </summary>
        static int GetGlobalVariableValue(string globalVariableName, string saveFileText, byte[] byteData)
        {
            string workingFileText = saveFileText;
            int charIndex = workingFileText.IndexOf(globalVariableName);
            // Skip a longer variable name that starts with this one.
            while (charIndex != -1 && charIndex + globalVariableName.Length < workingFileText.Length
                && (char.IsLetterOrDigit(workingFileText[charIndex + globalVariableName.Length]) || workingFileText[charIndex + globalVariableName.Length] == '_'))
            {
                // Searches again from one char past the rejected match, so overlapping candidates
                // are still checked.
                charIndex = workingFileText.IndexOf(globalVariableName, charIndex + 1);
            }
            if (charIndex == -1)
            {
                return INVALID_GLOBAL;
            }

            // + 1 is purposely ommitted in this case.
            int dataOffset = charIndex + globalVariableName.Length + 6;
            // There is no bounds check. A match ending fewer than ten bytes from the end of the
            // data makes this indexing throw IndexOutOfRangeException to the caller.
            byte[] bytes = { byteData[dataOffset], byteData[dataOffset + 1], byteData[dataOffset + 2], byteData[dataOffset + 3] };
            // BitConverter uses the machine's byte order, so on little-endian hardware the bytes
            // 0A 00 00 00 give 10.
            return BitConverter.ToInt32(bytes, 0); // Value is at the end of the save data's offset, as an integer.
        }

        /// <summary>
        /// A plain substring test with no word-boundary check, unlike GetGlobalVariableValue. A
        /// name that is part of a longer one also counts as present.
        /// </summary>
        static bool DoesTalentOrAbilityExist(string talentOrAbilityName, string saveFileText)
        {
            int charIndex = saveFileText.IndexOf(talentOrAbilityName);
            if (charIndex == -1)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Takes the four chars that sit six chars past the end of the label and turns them back
        /// into bytes with ASCII encoding, then reads them as an Int32. For example, the chars 01
        /// 00 00 00 give 1 on little-endian hardware. It returns -1 only when the label is absent,
        /// and Substring throws if fewer than four chars follow.
        /// </summary>
        static int GetCharacterDetailValue(string saveFileTextStartingAtPlayerInfo, string nameType)
        {
            string workingFileText = saveFileTextStartingAtPlayerInfo;
            int charIndex = workingFileText.IndexOf(nameType);
            if (charIndex == -1)
            {
                return -1;
            }

            int dataOffset = charIndex + nameType.Length;
            string legacyGenderString = workingFileText.Substring(dataOffset + 6, 4); // Default offset

            // ASCII encoding turns any char above 127 into '?', which is byte 63, so field bytes
            // at 128 or above do not come back unchanged.
            byte[] bytes = Encoding.ASCII.GetBytes(legacyGenderString);

            return BitConverter.ToInt32(bytes, 0); // Value is at the end of the save data's offset, as an integer.
        }

        /// <summary>
        /// Unpacks MobileObjects.save from the given save and returns its contents twice: as text
        /// and as raw bytes. It returns false without touching either output if the save file is
        /// gone or the archive cannot be read.
        /// </summary>
        static bool LoadMobileObjectsFromSaveFile(SaveGameInfo saveGameInfo, ref string readText, ref byte[] byteData)
        {
            string personSavePath = saveGameInfo.FullPath;

            if (File.Exists(personSavePath) == false)
            {
                return false;
            }

            string tempPath = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "TempSaveData");
            string loadSavePath = FileUtility.CombinePath(SaveLoadUtils.TemporaryCachePath, "loadedSave.zip");
            if (Directory.Exists(tempPath))
            {
                // Clearing the folder first means the file read below is always the one just
                // extracted from this save.
                FileUtility.DeleteDirectory(tempPath, true); // Avoid duplicate files
            }
            Directory.CreateDirectory(tempPath);
            try
            {
                if (File.Exists(loadSavePath))
                {
                    File.Delete(loadSavePath);
                }

                // Copy the file to a new location first in case stream readonly effects the decompress
                File.Copy(personSavePath, loadSavePath);

                using (ZipFile zip = new ZipFile(loadSavePath, Encoding.UTF8))
                {
                    // If the archive has no such entry, extraction still succeeds, but the file
                    // open below throws, and that is not caught in this method.
                    zip.ExtractSelectedEntries("name = MobileObjects.save", null, tempPath);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                Debug.LogError(personSavePath + " ZIP FILE IS CORRUPT!");
                return false;
            }

            string fullPath = FileUtility.CombinePath(tempPath, "MobileObjects.save");

            // Load text
            StringBuilder textBuilder = new StringBuilder();
            // Decodes the file as ASCII so each byte becomes exactly one char, which keeps text
            // indices equal to byte offsets in the array built next. The buffer holds 262144
            // chars.
            using (var reader = new StreamReader(File.OpenText(fullPath).BaseStream, Encoding.ASCII, true, 262144))
            {
                var charBuffer = new char[262144];
                int bytesRead;
                while (!reader.EndOfStream)
                {
                    bytesRead = reader.Read(charBuffer, 0, 262144);
                    if (bytesRead > 0)
                    {
                        // Appends only the count actually read, since the last read usually fills
                        // part of the buffer.
                        textBuilder.Append(charBuffer, 0, bytesRead);
                    }
                }
            }

            List<byte> byteList = new List<byte>();
            // A second pass over the same file that collects the raw bytes; ReadBytes returns an
            // empty array once the stream is exhausted.
            using (var reader = new BinaryReader(File.OpenText(fullPath).BaseStream, Encoding.ASCII))
            {
                bool endMet = false;
                while (endMet == false)
                {
                    var byteBuffer = reader.ReadBytes(262144);
                    if (byteBuffer.Length > 0)
                    {
                        byteList.AddRange(byteBuffer);
                    }
                    else
                    {
                        endMet = true;
                    }
                }
            }

            byteData = byteList.ToArray();
            readText = textBuilder.ToString();

            return true;
        }

        /// <summary>
        /// Records whether DisplayDebugInfo is currently subscribed, so each toggle alternates
        /// between subscribing and unsubscribing.
        /// </summary>
        static bool s_displayingDebug = false;
        /// <summary>
        /// Shared by both debug string methods. Each clears it before building, and ToString copies
        /// the result out before the other method clears it again.
        /// </summary>
        static StringBuilder s_stringBuilder = new StringBuilder();
        /// <summary>
        /// Each call flips the overlay. Turning it off also removes the text entry so nothing stale
        /// stays on screen.
        /// </summary>
        public static void ToggleDisplayDebug()
        {
            s_displayingDebug = !s_displayingDebug;

            if (s_displayingDebug)
            {
                // Once subscribed, DisplayDebugInfo runs every update and rebuilds the overlay
                // text from current state.
                GameState.OnUpdate.Subscribe(DisplayDebugInfo);
            }
            else
            {
                GameState.OnUpdate.Unsubscribe(DisplayDebugInfo);
                UIDebug.Instance.RemoveText("LegacySaveDebug");
            }
        }

        public static void DisplayDebugInfo()
        {
            // Rebuilds the full debug text on every call, so the overlay always shows the latest
            // imported values.
            UIDebug.Instance.SetText("LegacySaveDebug", GetDebugOutput(), Color.green);
            // The coordinates are screen fractions, placing the text near the top-left corner.
            UIDebug.Instance.SetTextPosition("LegacySaveDebug", 0.025f, 0.975f, UI.IUIWidgetPivot.TopLeft);
        }

        /// <summary>
        /// Joins the character details and the extracted globals into one overlay text once values
        /// have been imported.
        /// </summary>
        public static string GetDebugOutput()
        {
            if (LegacyValuesValid)
            {
                return "-- Legacy Save Debug --\n" + GetCharacterDetailsDebugString() + "\n" + GetGlobalVariablesDebugString();
            }
            else
            {
                return "-- Legacy Save Debug --\n\nNo Values Imported";
            }
        }

        public static string GetCharacterDetailsDebugString()
        {
            s_stringBuilder.Remove(0, s_stringBuilder.Length);
            
            s_stringBuilder.Append("Gender: ");
            s_stringBuilder.Append(LegacyGender.ToString());

            s_stringBuilder.Append("\nRace: ");
            s_stringBuilder.Append(LegacyRace.ToString());

            s_stringBuilder.Append("\nSubRace: ");
            s_stringBuilder.Append(LegacySubrace.ToString());

            s_stringBuilder.Append("\nRacialBodyType: ");
            s_stringBuilder.Append(LegacyRacialBodyType.ToString());

            s_stringBuilder.Append("\nCulture: ");
            s_stringBuilder.Append(LegacyCulture.ToString());

            s_stringBuilder.Append("\nClass: ");
            // A null class, deity or order leaves its label with nothing after it. The class
            // prints through ToString, the other two through DebugName.
            if (LegacyClass != null)
            {
                s_stringBuilder.Append(LegacyClass.ToString());
            }

            s_stringBuilder.Append("\nDeity: ");
            if (LegacyDeity != null)
            {
                s_stringBuilder.Append(LegacyDeity.DebugName.ToString());
            }

            s_stringBuilder.Append("\nPaladinOrder: ");
            if (LegacyPaladinOrder != null)
            {
                s_stringBuilder.Append(LegacyPaladinOrder.DebugName.ToString());
            }

            s_stringBuilder.Append("\nBackground: ");
            s_stringBuilder.Append(LegacyBackground.ToString());

            s_stringBuilder.Append("\nMight: ");
            s_stringBuilder.Append(LegacyMight.ToString());

            s_stringBuilder.Append("\nConstitution: ");
            s_stringBuilder.Append(LegacyConstitution.ToString());

            s_stringBuilder.Append("\nDexterity: ");
            s_stringBuilder.Append(LegacyDexterity.ToString());

            s_stringBuilder.Append("\nPerception: ");
            s_stringBuilder.Append(LegacyPerception.ToString());

            s_stringBuilder.Append("\nIntellect: ");
            s_stringBuilder.Append(LegacyIntellect.ToString());

            s_stringBuilder.Append("\nResolve: ");
            s_stringBuilder.Append(LegacyResolve.ToString());
            
            return s_stringBuilder.ToString();
        }

        /// <summary>
        /// Lists each pending name and value pair on its own line, in extraction order.
        /// </summary>
        public static string GetGlobalVariablesDebugString()
        {
            s_stringBuilder.Remove(0, s_stringBuilder.Length);
            s_stringBuilder.Append("\nGlobal Variables:\n");

            for (int i = 0; i < ExtractedVariables.Count; i++)
            {
                s_stringBuilder.Append("\n");
                s_stringBuilder.Append(ExtractedVariables[i].LegacyVarName);
                s_stringBuilder.Append(" : ");
                s_stringBuilder.Append(ExtractedVariables[i].Value);
            }

            return s_stringBuilder.ToString();
        }
    }
}
