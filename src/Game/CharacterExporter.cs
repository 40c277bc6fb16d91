/*
 * Builds and keeps the list of shareable character packages from three sources: premade .character
 * zip files under the game data folder, locally exported zip files under the save folder, and
 * installed Steam Workshop item directories. It also writes new packages from live characters.
 * RecacheCharacters reads the Unity paths on the main thread and then scans on a background
 * thread. AvailableCharacters, ExportCharacter and LoadCharacter join that thread before they use
 * the list or the shared temporary folder. Each zip is unpacked into that one temporary folder,
 * which is cleared before every use. Listeners on OnAvailableCharactersChanged are notified after
 * workshop installs, exports and deletions.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Threading;
using Ionic.Zip;
using Newtonsoft.Json;
using Onyx;
using Steamworks;
using UnityEngine;
using Game.UI;

namespace Game
{
	public static class CharacterExporter
	{
		/// <summary>
		/// Workshop install callbacks whose app id differs from this value are ignored.
		/// </summary>
		private const uint SteamAppId = 0u;

		public static readonly string ExportedCharactersFolder = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, "ExportedCharacters");
		/// <summary>
		/// Resolved lazily from Application.dataPath; RecacheCharacters reads the property on the
		/// main thread so the background scan finds it already set.
		/// </summary>
		private static string s_premadeCharactersFolder = null;
		public static string PremadeCharactersFolder
		{
			get
			{
				if(s_premadeCharactersFolder == null)
				{
					s_premadeCharactersFolder = FileUtility.CombinePath(Application.dataPath, "data/premadecharacters");
				}
				return s_premadeCharactersFolder;
			}
		}
		private static List<CharacterExportMetadata> s_availableCharacters = new List<CharacterExportMetadata>();
		private static ReadOnlyCollection<CharacterExportMetadata> s_availableCharactersReadOnly = null;
		/// <summary>
		/// The read-only wrapper is created once over the live list; the getter blocks until any
		/// running scan ends so callers never get a list that is still filling.
		/// </summary>
		public static IList<CharacterExportMetadata> AvailableCharacters
		{
			get
			{
				if(s_availableCharactersReadOnly == null)
				{
					s_availableCharactersReadOnly = new ReadOnlyCollection<CharacterExportMetadata>(s_availableCharacters);
				}
				WaitForCachingThread();
				return s_availableCharactersReadOnly;
			}
		}
		public static readonly OnyxEvent OnAvailableCharactersChanged = new OnyxEvent();

		/// <summary>
		/// Holds the callback registration created by Init.
		/// </summary>
		private static Callback<ItemInstalled_t> m_OnSteamWorkshopItemInstalled;
		private static Thread s_cachingThread;

		private static string s_zipTempDirectory;
		/// <summary>
		/// Copy of Application.dataPath taken on the main thread; the background scan uses it as
		/// the destination root for extracted portraits.
		/// </summary>
		private static string s_applicationDataPath;
		/// <summary>
		/// One temporary folder is shared by scanning, exporting and loading, and each of them
		/// clears it before use, so these must not run at the same time.
		/// </summary>
		private static string ZipTempDirectory
		{
			get
			{
				if(s_zipTempDirectory == null)
				{
					s_zipTempDirectory = FileUtility.CombinePath(Application.temporaryCachePath, "characterexport");
				}
				return s_zipTempDirectory;
			}
		}

		/// <summary>
		/// False before the first scan and after the latest scan has finished.
		/// </summary>
		public static bool IsCachingCharacters
		{
			get
			{
				return s_cachingThread != null && s_cachingThread.IsAlive;
			}
		}

		/// <summary>
		/// Workshop install notifications are only handled after this registers
		/// OnSteamWorkshopItemInstalled with the Steam callback dispatch.
		/// </summary>
		public static void Init()
		{
			m_OnSteamWorkshopItemInstalled = Callback<ItemInstalled_t>.Create(OnSteamWorkshopItemInstalled);
		}

		/// <summary>
		/// Reads an installed item directory as a character only if it belongs to this app and
		/// Steam returns install info for it; listeners are notified afterwards.
		/// </summary>
		private static void OnSteamWorkshopItemInstalled(ItemInstalled_t result)
		{
			if(result.m_unAppID.m_AppId == SteamAppId)
			{
				ulong sizeOnDisk;
				string absolutePath;
				uint timestamp;
				if(ModManager.GetSteamItemInstallInfo(result.m_nPublishedFileId, out sizeOnDisk, out absolutePath, out timestamp))
				{
					CacheWorkshopCharacter(absolutePath);
					OnAvailableCharactersChanged.Trigger();
				}
			}
		}

		public static void WaitForCachingThread()
		{
			// Returns at once if no scan was ever started; joining a thread that has already
			// finished also returns immediately.
			if(s_cachingThread != null)
			{
				s_cachingThread.Join();
			}
		}

		/// <summary>
		/// Only one scan may write the list and the temporary folder, so any running scan is joined
		/// before the new thread starts.
		/// </summary>
		public static void RecacheCharacters()
		{
			if(s_cachingThread != null)
			{
				s_cachingThread.Join(); // .NET cannot abort a thread: wait for the caching to end
			}
			s_zipTempDirectory = ZipTempDirectory; // We must call this on the main thread to set the correct cache directory!
			s_applicationDataPath = Application.dataPath;
			s_premadeCharactersFolder = PremadeCharactersFolder;
			// Also access the instance of UIDebug (that is used for debug messages in this routine)
			// for the same reason:
			UIDebug.EnsureInstance();
			// The new thread replaces the old reference, so IsCachingCharacters and
			// WaitForCachingThread track only the latest scan.
			s_cachingThread = new Thread(CacheCharactersThreadWrapper);
			s_cachingThread.Start();
		}

		/// <summary>
		/// Logs any exception that escapes the scan as a whole, such as a failure listing a folder,
		/// so the thread ends with whatever entries were already added.
		/// </summary>
		private static void CacheCharactersThreadWrapper()
		{
			try
			{
				CacheCharactersThread();
			}
			catch(Exception ex)
			{
				Debug.LogException(ex);
			}
		}
		/// <summary>
		/// Rebuilds the list from empty in a fixed order: premade packages, then local exports,
		/// then subscribed workshop items. Each package is loaded inside its own try block, so a
		/// bad file is logged and skipped and the remaining files are still read.
		/// </summary>
		private static void CacheCharactersThread()
		{
			s_availableCharacters.Clear();
			if(Directory.Exists(PremadeCharactersFolder))
			{
				foreach(string file in Directory.GetFiles(PremadeCharactersFolder, "*.character"))
				{
					try
					{
						CharacterExportMetadata metadata = CacheZippedCharacter(file);
						// CacheZippedCharacter has already added this object to the list, so
						// setting the status here changes the stored entry.
						metadata.LoadedStatus = UserGeneratedContentMetadata.Status.PackagedWithGame;
					}
					catch(Exception ex)
					{
						Debug.LogError("Error loading premade character '" + file + "'. See the following exception.");
						Debug.LogException(ex);
					}
				}
			}
			if(Directory.Exists(ExportedCharactersFolder))
			{
				foreach(string file in Directory.GetFiles(ExportedCharactersFolder, "*.character"))
				{
					try
					{
						CacheZippedCharacter(file);
					}
					catch(Exception ex)
					{
						Debug.LogError("Error loading exported character (local) '" + file + "'. See the following exception.");
						Debug.LogException(ex);
					}
				}
			}
			Debug.Log("Checking for Steam Workshop exported characters.");
			// When Steam is not initialized, workshop items are skipped and only the packages on
			// disk are listed.
			if(SteamManager.Initialized)
			{
				uint subscribedCount = SteamUGC.GetNumSubscribedItems();
				Debug.Log("Found " + subscribedCount + " subscribed Steam Workshop items.");
				PublishedFileId_t[] subscribedModIDs = new PublishedFileId_t[subscribedCount];
				if(subscribedCount > 0)
				{
					SteamUGC.GetSubscribedItems(subscribedModIDs, (uint)subscribedModIDs.Length);
					foreach(PublishedFileId_t modID in subscribedModIDs)
					{
						ulong sizeOnDisk;
						string absolutePath;
						uint timestamp;
						// Subscribed items that are not installed return false here and are
						// skipped.
						if(ModManager.GetSteamItemInstallInfo(modID, out sizeOnDisk, out absolutePath, out timestamp))
						{
							try
							{
								CacheWorkshopCharacter(absolutePath);
							}
							catch(Exception ex)
							{
								Debug.LogError("Error loading exported character (Steam Workshop) '" + absolutePath + "'. See the following exception.");
								Debug.LogException(ex);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Extracts only manifest.json and the PNG files into the cleared temporary folder,
		/// deserializes the manifest and stores the zip path as AbsolutePath. The entry is added to
		/// the list before any portrait is copied. PNG files whose relative path starts with
		/// gui/portraits/player are then copied to the same relative path under the game data
		/// folder, and files that already exist there are not overwritten.
		/// </summary>
		private static CharacterExportMetadata CacheZippedCharacter(string characterFile)
		{
			string tempDirectory = ZipTempDirectory;

			string manifestFile = FileUtility.CombinePath(tempDirectory, "manifest.json");
			// Clearing first means a zip with no manifest.json makes ReadAllText throw instead of
			// reading the previous package's manifest; the caller logs that error.
			FileUtility.ClearDirectory(tempDirectory);
			using(var zip = new ZipFile(characterFile, Encoding.UTF8))
			{
				ExtractEntriesInsideDirectory(zip, "name = manifest.json", tempDirectory);
				ExtractEntriesInsideDirectory(zip, "name = *.png", tempDirectory);
			}
			string json = File.ReadAllText(manifestFile, Encoding.UTF8);
			CharacterExportMetadata metadata = JsonConvert.DeserializeObject<CharacterExportMetadata>(json);
			metadata.AbsolutePath = characterFile;
			s_availableCharacters.Add(metadata);

			foreach(string file in Directory.GetFiles(tempDirectory, "*.png", SearchOption.AllDirectories))
			{
				string relativePath = FileUtility.MakePathRelative(file, tempDirectory);
				if(relativePath.StartsWith("gui/portraits/player", PathComparer.Instance))
				{
					string destinationPath = FileUtility.CombinePath(s_applicationDataPath, relativePath);
					// Resolving the full path keeps an entry such as
					// gui/portraits/player/../../../x.png, which lands above the data folder, from
					// being copied.
					if(IsPathInsideDirectory(destinationPath, s_applicationDataPath) && !File.Exists(destinationPath))
					{
						File.Copy(file, destinationPath);
					}
				}
			}

			return metadata;
		}

		/// <summary>
		/// Only entries that match the DotNetZip selection string are extracted, and any entry
		/// whose name would resolve outside the target directory is skipped.
		/// </summary>
		private static void ExtractEntriesInsideDirectory(ZipFile zip, string selectionCriteria, string directory)
		{
			foreach(ZipEntry entry in zip.SelectEntries(selectionCriteria))
			{
				if(IsPathInsideDirectory(Path.Combine(directory, entry.FileName), directory))
				{
					entry.Extract(directory);
				}
			}
		}

		/// <summary>
		/// A separator is appended to the root before comparing, so for directory C:\tmp\a the path
		/// C:\tmp\a\x passes while C:\tmp\ab\x and C:\tmp\a itself fail. The comparison is ordinal,
		/// so a path that differs only in letter case counts as outside.
		/// </summary>
		private static bool IsPathInsideDirectory(string path, string directory)
		{
			string root = Path.GetFullPath(directory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return Path.GetFullPath(path).StartsWith(root, StringComparison.Ordinal);
		}

		/// <summary>
		/// Workshop items are already unpacked directories. The manifest is read once as generic
		/// content metadata to check its type, then read again as character metadata; content of
		/// any other type is ignored.
		/// </summary>
		private static void CacheWorkshopCharacter(string directory)
		{
			string manifestPath = FileUtility.CombinePath(directory, "manifest.json");
			var manifestDeserialized = JsonConvert.DeserializeObject<UserGeneratedContentMetadata>(File.ReadAllText(manifestPath, Encoding.UTF8));
			if(manifestDeserialized.ContentType == UserGeneratedContentType.ExportedCharacter)
			{
				string json = File.ReadAllText(manifestPath, Encoding.UTF8);
				var metadata = JsonConvert.DeserializeObject<CharacterExportMetadata>(json);
				metadata.AbsolutePath = directory;
				metadata.LoadedStatus = UserGeneratedContentMetadata.Status.LoadedFromSteamUGC;
				s_availableCharacters.Add(metadata);
			}
		}

		/// <summary>
		/// Linear search over the current list that returns null when no entry matches; it does not
		/// wait for a running scan.
		/// </summary>
		public static CharacterExportMetadata GetExportedCharacter(Guid instanceId)
		{
			foreach(var entry in s_availableCharacters)
			{
				if(entry.InstanceID == instanceId)
				{
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// Filter given to the save call: Player, BaseInventory and PartyMemberStats components are
		/// left out of the exported data.
		/// </summary>
		private static bool ShouldSaveComponent(IPersistentData component)
		{
			return !(component is Player) && !(component is BaseInventory) && !(component is PartyMemberStats);
		}

		/// <summary>
		/// Returns null after showing a message box when combat is active or an equipped item is a
		/// quest item or restricted to the player. The character's name, prefab and guid are
		/// changed only while it is saved, and the finally block restores them even if saving
		/// throws.
		/// </summary>
		public static CharacterExportMetadata ExportCharacter(GameObject character)
		{
			if(character == null)
			{
				throw new ArgumentNullException("character");
			}

			if(GameState.InCombat)
			{
				UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(5056), GuiStringTable.GetText(5159));
				return null;
			}

			var equipment = character.GetComponent<Equipment>();
			if(equipment != null)
			{
				foreach(Equippable item in equipment.CurrentItems)
				{
					if(item.ItemData.IsQuestItem || item.EquippableGameData.RestrictedToPlayer)
					{
						UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(5056), GuiStringTable.Format(5138, IDisplayNameUtilities.GetName(item)));
						return null;
					}
				}
			}

			// The scan also uses the temporary folder and the list, so it must finish before the
			// folder is cleared.
			WaitForCachingThread();
			FileUtility.ClearDirectory(ZipTempDirectory);

			InstanceID instanceId = character.GetComponent<InstanceID>();
			Guid cachedGuid = instanceId.Guid;
			CharacterStats stats = character.GetComponent<CharacterStats>();
			Persistence persistence = character.GetComponent<Persistence>();
			string cachedName = character.name;
			string cachedPrefab = persistence.Prefab;
			try
			{
				character.name = "Companion_E_" + IDisplayNameUtilities.GetName(stats);
				string prefabName = Path.GetFileNameWithoutExtension(persistence.Prefab);

				// Characters built from Player_ or Companion_ prefabs are saved with the
				// new-companion prefab instead.
				if(prefabName.StartsWith("Player_", StringComparison.Ordinal) || prefabName.StartsWith("Companion_", StringComparison.Ordinal))
				{
					persistence.Prefab = UICharacterCreationManager.Instance.NewCompanionPrefabString;
				}
				// The player character is exported under its session id, and the lookup below uses
				// that id.
				if(GameState.PlayerCharacter.gameObject == character)
				{
					instanceId.ForceAssignGuid(GameState.PlayerCharacter.SessionID);
				}

				string manifestPath = FileUtility.CombinePath(ZipTempDirectory, "manifest.json");
				// Exporting a character with the same guid again updates its existing entry in
				// place instead of adding a second one.
				var existingMetadata = GetExportedCharacter(instanceId.Guid);
				if(existingMetadata != null)
				{
					existingMetadata.Update(character);
				}
				else
				{
					existingMetadata = new CharacterExportMetadata(character);
					s_availableCharacters.Add(existingMetadata);
				}
				File.WriteAllText(manifestPath, JsonConvert.SerializeObject(existingMetadata, Formatting.Indented), Encoding.UTF8);

				// LoadCharacter parses this file name back into a Guid, so the name must stay the
				// bare guid.
				string savedDataPath = FileUtility.CombinePath(ZipTempDirectory, existingMetadata.InstanceID + ".objsav");
				SaveLoadManager.SavePersistentDataForObject(character, savedDataPath, ShouldSaveComponent);

				var portrait = character.GetComponent<Portrait>();
				if(portrait != null)
				{
					CopyTextureToZipDirectory(portrait.TextureSmallPath);
					CopyTextureToZipDirectory(portrait.TextureConversationSmallPath);
					CopyTextureToZipDirectory(portrait.TextureLargePath);
					CopyTextureToZipDirectory(portrait.TextureConversationLargePath);
				}

				// Adding the guid keeps two characters with the same display name in separate
				// files.
				string placeholderFileName = Path.ChangeExtension(StringUtility.MakeFilenameSafe(IDisplayNameUtilities.GetName(stats) + " (" + instanceId.Guid + ")"), "character");
				string destinationFile = FileUtility.CombinePath(ExportedCharactersFolder, placeholderFileName);
				Directory.CreateDirectory(ExportedCharactersFolder);
				using(var zip = new ZipFile(Encoding.UTF8))
				{
					zip.AddDirectory(ZipTempDirectory);
					zip.Save(destinationFile);
				}
				existingMetadata.AbsolutePath = destinationFile;

				FileUtility.ClearDirectory(ZipTempDirectory);

				OnAvailableCharactersChanged.Trigger();
				return existingMetadata;
			}
			finally
			{
				instanceId.ForceAssignGuid(cachedGuid);
				persistence.Prefab = cachedPrefab;
				character.name = cachedName;
			}
		}
		/// <summary>
		/// Places the texture at the same relative path inside the package, so CacheZippedCharacter
		/// can later copy player portraits back to that path under the data folder. The target
		/// directory is created even when the source file is missing, in which case nothing is
		/// copied.
		/// </summary>
		private static void CopyTextureToZipDirectory(string relativePath)
		{
			string sourcePath = ResourceManager.MakeTexturePathAbsolute(relativePath);
			string destinationPath = FileUtility.CombinePath(ZipTempDirectory, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(destinationPath));
			if(File.Exists(sourcePath))
			{
				File.Copy(sourcePath, destinationPath, overwrite: true);
			}
		}

		/// <summary>
		/// Any path with an extension is treated as a zip, and only its .objsav entries are
		/// extracted into the temporary folder, which then serves as the directory; other paths are
		/// treated as unpacked directories. The first .objsav name must be a guid: an empty folder
		/// makes files[0] throw, and a name that is not a guid makes the Guid constructor throw.
		/// </summary>
		public static GameObject LoadCharacter(string characterPath)
		{
			if(Path.HasExtension(characterPath))
			{
				// Presume it's an actual zip and not a directory.
				string tempDirectory = FileUtility.CombinePath(Application.temporaryCachePath, "characterexport");
				WaitForCachingThread();
				FileUtility.ClearDirectory(tempDirectory);
				using(var zip = new ZipFile(characterPath, Encoding.UTF8))
				{
					ExtractEntriesInsideDirectory(zip, "name = *.objsav", tempDirectory);
				}
				characterPath = tempDirectory;
			}

			string[] files = Directory.GetFiles(characterPath, "*.objsav");
			string gameObjectFile = files[0];
			string id = Path.GetFileNameWithoutExtension(gameObjectFile);
			Guid guid = new Guid(id);
			GameObject instantiated = SaveLoadManager.LoadPersistentDataForObject(guid, gameObjectFile, RootObjectContainer.ContainerType.Temporary);
			return instantiated;
		}

		/// <summary>
		/// Entries that are not in the list are ignored. Workshop entries are unsubscribed, and any
		/// other entry has its file deleted if it exists; the entry is then removed and listeners
		/// are notified.
		/// </summary>
		public static void Delete(CharacterExportMetadata metadata)
		{
			int index = s_availableCharacters.IndexOf(metadata);
			if(index < 0)
			{
				return;
			}
			if(metadata.LoadedStatus == UserGeneratedContentMetadata.Status.LoadedFromSteamUGC)
			{
				SteamUGC.UnsubscribeItem((PublishedFileId_t)metadata.SteamItemID);
			}
			else if(File.Exists(metadata.AbsolutePath))
			{
				File.Delete(metadata.AbsolutePath);
			}
			s_availableCharacters.RemoveAt(index);
			OnAvailableCharactersChanged.Trigger();
		}
	}
}
