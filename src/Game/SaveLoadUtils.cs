using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using Onyx;

namespace Game
{
	/// <summary>
	/// The base util class for Save/Load managers
	/// </summary>
	public static class SaveLoadUtils
	{
		/// <summary>
		/// The save temporary cache path.
		/// </summary>
		private static string sTemporaryCachePath = string.Empty;

		/// <summary>
		/// The save games path.
		/// </summary>
		private static string sPersistentDataPath = string.Empty;

		/// <summary>
		/// The quick save suffix.
		/// </summary>
		public const string QUICK_SAVE = "quicksave";

		/// <summary>
		/// The auto save suffix.
		/// </summary>
		public const string AUTO_SAVE = "autosave";

		/// <summary>
		/// The trial of iron save name.
		/// </summary>
		public const string TRIAL_OF_IRON = "trialofiron";

		/// <summary>
		/// The point of no return save name.
		/// </summary>
		public const string POINT_OF_NO_RETURN_SAVE = "noreturnsave";

		/// <summary>
		/// The game complete save name.
		/// </summary>
		public const string GAME_COMPLETE_SAVE = "gamecomplete";

		/// <summary>
		/// The pre-DLC save name.
		/// </summary>
		public const string PRE_DLC_SAVE = "predlcsave";

		/// <summary>
		/// The bug file.
		/// </summary>
		public const string BUG_FILE = "bug.savegame";

		/// <summary>
		/// The save extension.
		/// </summary>
		public const string SAVE_EXTENSION = ".savegame";

		/// <summary>
		/// Gets the save temporary cache path.
		/// </summary>
		/// <value>The save temporary cache path.</value>
		public static string TemporaryCachePath
		{
			get
			{
				if (string.IsNullOrEmpty(sTemporaryCachePath))
				{
					sTemporaryCachePath = Application.temporaryCachePath;
				}

				return sTemporaryCachePath;
			}
		}

		/// <summary>
		/// Gets the save games path.
		/// </summary>
		/// <value>The save games path.</value>
		public static string PersistentDataPath
		{
			get
			{
				if (string.IsNullOrEmpty(sPersistentDataPath))
				{
					sPersistentDataPath = Application.persistentDataPath;
				}

				return sPersistentDataPath;
			}
		}

		/// <summary>
		/// Saves the game path.
		/// </summary>
		/// <value>The save game path.</value>
		public static string SaveGamePath
		{
			get
			{
				string saveGamePath = PersistentDataPath;

				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				{
					// Can't use Environment.SpecialFolder.MyDocuments here,
					// because it will return a path to OneDrive on Windows 10.
					// OneDrive will internally sync the save data file as we
					// save it, which can cause performance issues.
					// We need to use the directory path that older versions of
					// Windows use, which is "My Documents".
					var documentsPath = WindowsPathHelper.GetSaveGameDirectory();
					saveGamePath = FileUtility.CombinePath(documentsPath, "Pillars of Eternity II");
				}
				else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
				{
					var unsandboxedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					saveGamePath = FileUtility.CombinePath(unsandboxedPath, "Library/Application Support/Pillars of Eternity II/Saved Games");
				}
				else if (Application.platform == RuntimePlatform.LinuxPlayer)
				{
					var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
					if (String.IsNullOrEmpty(dataHome))
					{
						dataHome = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					}
					saveGamePath = FileUtility.CombinePath(dataHome, "PillarsOfEternityII/SavedGames");
				}

				// Create The Folder If It Does Not Exist.
				if (!Directory.Exists(saveGamePath))
				{
					Directory.CreateDirectory(saveGamePath);
				}

				return saveGamePath;
			}
		}

		public static string GetSaveGamePath(SaveLoadManager.SaveGameType saveGameType)
		{
			if (saveGameType == SaveLoadManager.SaveGameType.Bug)
			{
				return Application.temporaryCachePath;
			}
			return SaveGamePath;
		}

		/// <summary>
		/// Gets the legacy save paths.
		/// </summary>
		/// <value>The legacy save game paths.</value>
		public static string[] LegacySaveGamePaths
		{
			get
			{
				var paths = new List<string>();

				string saveGamePath = PersistentDataPath;

				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				{
					var documentsPath = WindowsPathHelper.GetSaveGameDirectory();
					saveGamePath = FileUtility.CombinePath(documentsPath, "Pillars of Eternity");
				}
				else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
				{
					var unsandboxedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
					Debug.Log("Environment personal folder is '" + unsandboxedPath + "'");
					unsandboxedPath = unsandboxedPath.Replace("/Library/Containers/com.evsarex.pillars2/Data", string.Empty);

					// Pillars 1 Beta directory
					paths.Add(FileUtility.CombinePath(unsandboxedPath, "Library/Containers/com.evsarex.pillarsofeternity/Data/Library/Application Support/Pillars of Eternity/Saved Games"));

					// Pillars 1 Release directory
					paths.Add(FileUtility.CombinePath(unsandboxedPath, "Library/Containers/com.evsarex.poecomplete/Data/Library/Application Support/Pillars of Eternity/Saved Games"));

					saveGamePath = FileUtility.CombinePath(unsandboxedPath, "Library/Application Support/Pillars of Eternity/Saved Games");
				}
				else if (Application.platform == RuntimePlatform.LinuxPlayer)
				{
					var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
					if (String.IsNullOrEmpty(dataHome))
					{
						dataHome = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					}
					saveGamePath = FileUtility.CombinePath(dataHome, "PillarsOfEternity/SavedGames");
				}

				paths.Add(saveGamePath);

				saveGamePath = PersistentDataPath;

				if (Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.WindowsPlayer)
				{
					var documentsPath = WindowsPathHelper.GetSaveGameDirectory();
					saveGamePath = FileUtility.CombinePath(FileUtility.CombinePath(documentsPath, "Pillars of Eternity II"), "Pillars 1 Game Complete Saves");
				}
				else if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.OSXPlayer)
				{
					saveGamePath = FileUtility.CombinePath(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Library/Application Support/Pillars of Eternity II/Saved Games/Pillars 1 Game Complete Saves");
				}
				else if (Application.platform == RuntimePlatform.LinuxPlayer)
				{
					var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
					if (String.IsNullOrEmpty(dataHome))
					{
						dataHome = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
					}
					saveGamePath = FileUtility.CombinePath(dataHome, "PillarsOfEternityII/SavedGames/Pillars1GameCompleteSaves");
				}

				paths.Add(saveGamePath);

				return paths.ToArray();
			}
		}

		/// <summary>
		/// Gets the working save path.
		/// </summary>
		/// <value>The working save game path.</value>
		public static string WorkingSaveGamePath
		{
			get
			{
				string workingDirectory = FileUtility.CombinePath(PersistentDataPath, "CurrentGame");

				// Create The Folder If It Does Not Exist.
				if (!Directory.Exists(workingDirectory))
				{
					Directory.CreateDirectory(workingDirectory);
				}

				return workingDirectory;
			}
		}

		/// <summary>
		/// Gets the Temporary save path which can be used to load and read a save game without saving the game data to the "CurrentGame" folder.
		/// </summary>
		public static string TempSavePath
		{
			get
			{
				string tempSaveFolder = FileUtility.CombinePath(TemporaryCachePath, "TempSaveData");

				// Create The Folder If It Does Not Exist.
				if (!Directory.Exists(tempSaveFolder))
				{
					Directory.CreateDirectory(tempSaveFolder);
				}

				return tempSaveFolder;
			}
		}

		/// <summary>
		/// Name of the session folder.
		/// </summary>
		public static string GetSaveFolderForPlayer(Player player)
		{
			if (player)
			{
				var characterStats = player.GetComponent<CharacterStats>();
				if (characterStats)
				{
					string sessionID = player.SessionID.ToString();
					return IDisplayNameUtilities.GetName(characterStats) + " " + sessionID;
				}
			}
			return "SessionNameError";
		}

		/// <summary>
		/// Returns what the beginning of a new save game name should be based on the time and the character's name.
		/// </summary>
		/// <returns>The base save file name.</returns>
		private static string GetBaseSaveFileName(bool includeMapName)
		{
			string characterName = "NULL";
			string sessionID = "session";

			if (GameState.PlayerCharacter)
			{
				CharacterStats currentCharacter = GameState.PlayerCharacter.GetComponent<CharacterStats>();
				if (currentCharacter)
				{
					characterName = IDisplayNameUtilities.GetName(currentCharacter);
				}
				Guid currentSessionID = GameState.PlayerCharacter.SessionID;
				sessionID = currentSessionID.ToString();
			}
			else
			{
				Debug.LogError("GameState.PlayerCharacter is NULL when attempting to save.");
			}

			// Some quick save names can't figure out the map at the time that the save name is created, which is super annoying, should clean this up at some point
			string fileName = characterName;
			if (GameState.Instance && GameState.Instance.CurrentMap != null)
			{
				if (includeMapName)
				{
					fileName += GuiStringTable.Format(1731, GameState.Instance.CurrentMap.GetDisplayName().Replace(" ", string.Empty));
				}
			}
			fileName += GuiStringTable.Format(1731, sessionID);
			fileName = StringUtility.MakeFilenameSafe(fileName);
			string addedPacks = string.Empty;
			if (GameUtilities.HasAnyLAX())
			{
				addedPacks += " (LAX-";
				foreach (ProductPackage package in Enum.GetValues(typeof(ProductPackage)))
				{
					string packageName = package.ToString();
					if (packageName.Contains("LAX") && GameUtilities.HasPackage(package))
					{
						addedPacks += packageName[packageName.Length - 1];
					}
				}
				addedPacks += ")";
			}
			fileName += addedPacks;
			return fileName;
		}

		/// <summary>
		/// Returns a string that can be used as a "regular" save file name.
		/// </summary>
		/// <returns>The save file name.</returns>
		public static string GetUserSaveFileName()
		{
			string sFileName = GetBaseSaveFileName(true);

			string sSeconds = "worldtime";
			if (WorldTime.Instance)
			{
				sSeconds = WorldTime.Instance.CurrentTime.TotalSeconds.ToString();
			}
			else
			{
				Debug.LogError("WorldTime.Instance is NULL when attempting to save.");
			}

			sFileName += GuiStringTable.Format(1731, sSeconds);
			sFileName = StringUtility.MakeFilenameSafe(sFileName);

			sFileName += SAVE_EXTENSION;

			return sFileName;
		}

		/// <summary>
		/// Gets the name of the autosave file.
		/// </summary>
		/// <returns>The autosave file name.</returns>
		public static string GetAutosaveFileName()
		{
			return GetSpecialSaveFileName("autosave_" + GameState.Instance.AutosaveCycleNumber.ToString(), false);
		}

		/// <summary>
		/// Gets the name of the last autosave file.
		/// </summary>
		/// <returns>The name of the last autosave file.</returns>
		public static string GetLastAutosaveFileName()
		{
			int lastNumber = 0;
			if (GameState.Instance != null)
			{
				lastNumber = GameState.Instance.AutosaveCycleNumber - 1;
			}
			if (lastNumber < 0)
			{
				if (null != GameState.Option)
				{
					lastNumber += GameState.Option.MaxAutosaves;
				}
			}
			return GetSpecialSaveFileName("autosave_" + lastNumber, false);
		}

		/// <summary>
		/// Gets the name of the quicksave file.
		/// </summary>
		public static string GetQuicksaveFileName()
		{
			return GetSpecialSaveFileName(QUICK_SAVE, false);
		}

		/// <summary>
		/// Gets the name of the trial of iron save file.
		/// </summary>
		public static string GetTrialOfIronSaveFileName()
		{
			return GetSpecialSaveFileName(TRIAL_OF_IRON, false);
		}

		/// <summary>
		/// Gets the name of the point of no return save file.
		/// </summary>
		public static string GetPointOfNoReturnSaveFileName()
		{
			return GetSpecialSaveFileName(POINT_OF_NO_RETURN_SAVE, false);
		}

		/// <summary>
		/// Gets the name of the game complete save file.
		/// </summary>
		public static string GetGameCompleteSaveFileName()
		{
			return GetSpecialSaveFileName(GAME_COMPLETE_SAVE, false);
		}

		/// <summary>
		/// Gets the name of the bug save file.
		/// </summary>
		public static string GetBugSaveFileName()
		{
			return BUG_FILE;
		}

		/// <summary>
		/// Gets the name of the pre-DLC save file.
		/// </summary>
		public static string GetPreDlcFileName()
		{
			return GetSpecialSaveFileName(PRE_DLC_SAVE, false);
		}

		/// <summary>
		/// Gets the name of the special save type file. This includes the name of the Player Character and ends
		/// in an identifying word reflecting the Save type (e.g. autosave, quicksave, etc.)
		/// </summary>
		private static string GetSpecialSaveFileName(string saveType, bool includeMapName)
		{
			string fileName = string.Empty;
			string baseFileName = GetBaseSaveFileName(includeMapName);
			fileName = baseFileName;
			fileName = System.Text.RegularExpressions.Regex.Replace(fileName, @"[^A-Za-z0-9 ()-]", string.Empty);
			return (fileName + " " + saveType + SAVE_EXTENSION);
		}

		/// <summary>
		/// Copies the current save games to a folder backup.
		/// </summary>
		private static void BackupSaveGames(string backupFolderName)
		{
			try
			{
				// Get The Root Folder
				string baseFolder = SaveGamePath;
				string backupFolder = FileUtility.CombinePath(baseFolder, backupFolderName);

				// If The Backup Folder Exists, Don't Recreate Or Overwrite
				if (!Directory.Exists(backupFolder) == false)
				{
					return;
				}

				// Create The Backup Folder
				Directory.CreateDirectory(backupFolder);

				// Get All The Saves
				string[] saves = Directory.GetFiles(baseFolder, "*.savegame");

				// Loop Through And Copy Each One
				foreach (string save in saves)
				{
					string saveName = Path.GetFileName(save);
					File.Copy(FileUtility.CombinePath(baseFolder, saveName), FileUtility.CombinePath(backupFolder, saveName));
				}
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
		}

		/// <summary>
		/// Copies the Trial of Iron readme file to the Saved Games folder, if it hasn't already been copied there.
		/// </summary>
		public static void WriteTrialOfIronReadme()
		{
			string readmeFilePath = FileUtility.CombinePath(SaveGamePath, "_trial_of_iron_read_me.txt");
			if (!File.Exists(readmeFilePath) && GameState.Instance && GameState.Instance.TrialOfIronReadme)
			{
				using (BinaryWriter writer = new BinaryWriter(new FileStream(readmeFilePath, FileMode.Create, FileAccess.Write)))
				{
					writer.Write(GameState.Instance.TrialOfIronReadme.bytes);
				}
			}
		}

		/// <summary>
		/// Creates The Name From The Enum
		/// </summary>
		/// <returns>The save game name from type.</returns>
		/// <param name="saveGameType">Save game type.</param>
		public static string GetSaveGameNameFromType(SaveLoadManager.SaveGameType saveGameType)
		{
			// Auto Save
			if (saveGameType == SaveLoadManager.SaveGameType.Autosave)
			{
				return GetAutosaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.Quicksave)
			{
				return GetQuicksaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.UserSave)
			{
				return GetUserSaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.TrialOfIron)
			{
				return GetTrialOfIronSaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.PointOfNoReturnSave)
			{
				return GetPointOfNoReturnSaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.GameComplete)
			{
				return GetGameCompleteSaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.Bug)
			{
				return GetBugSaveFileName();
			}
			if (saveGameType == SaveLoadManager.SaveGameType.PreDlc)
			{
				return GetPreDlcFileName();
			}

			return null;
		}

		public static bool IsAutoSave(string filename)
		{
			return filename.Contains(" autosave");
		}

		public static bool IsQuickSave(string filename)
		{
			return Path.GetFileNameWithoutExtension(filename).EndsWith(QUICK_SAVE);
		}

		public static bool IsBug(string filename)
		{
			return filename.Equals(BUG_FILE);
		}
	}
}
