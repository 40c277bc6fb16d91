/*
 * Builds and keeps the ordered list of installed mods. The list merges entries saved in
 * modconfig.json, subfolders of the resource override directory and subscribed Steam Workshop
 * items. FindMods rebuilds the shared static list s_installedMods, derives the enabled path list
 * from it, saves it back and raises OnPostFindMods. The public setters for enabled state and load
 * order change that same list, then save, recollect paths and set the reload flag. A coroutine
 * that polls CheckReloadModsRoutine runs the OnReloadMods handlers. Init must run first so the
 * list is filled and Workshop install callbacks are registered.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using UnityEngine;
using Steamworks;

namespace Game
{
    public static class ModManager
    {
        /// <summary>
        /// Master switch for mods. A change only sets the reload flag; it doesn't rebuild the path
        /// list, and GetAbsoluteModPaths applies it on each call instead.
        /// </summary>
        public static bool Enabled
        {
            get
            {
                return m_enabled;
            }
            set
            {
                if (m_enabled != value)
                {
                    m_enabled = value;
                    s_needsReload = true;
                }
            }
        }
        
        private static string ModConfigurationPath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, "modconfig.json");
            }
        }
        
        /// <summary>
        /// Held in a static field for the manager's lifetime so the Workshop install callback stays
        /// registered after Init returns.
        /// </summary>
        private static Callback<ItemInstalled_t> m_OnSteamWorkshopItemInstalled;

        /// <summary>
        /// Holds the pending unsubscribe result from Delete until OnSteamWorkshopItemUnsubscribed
        /// clears it. A second Delete before then replaces it.
        /// </summary>
        private static CallResult<RemoteStorageUnsubscribePublishedFileResult_t> s_itemUnsubscribedCall;
        
        /// <summary>
        /// When mods are disabled, every load type except the one with value zero gets the shared
        /// empty list. Otherwise it returns a read-only view of the paths CollectModPaths gathered,
        /// so later rebuilds show through without a new call.
        /// </summary>
        public static IList<string> GetAbsoluteModPaths(ModLoadType loadType)
        {
            return (!Enabled && loadType != 0) ? s_noPathsReadonly : s_installedModsAbsolutePathsReadOnly;
        }
        
        /// <summary>
        /// Read-only wrapper over s_installedMods, so callers see the current load order, including
        /// later changes.
        /// </summary>
        public static IList<ModData> GetAllModData()
        {
            return s_installedModsReadonly;
        }
        
        public static int ModCount
        {
            get
            {
                return s_installedMods.Count;
            }
        }
        
        /// <summary>
        /// FindMods runs before the callback is created, so the first list is built without any
        /// install notification racing it.
        /// </summary>
        public static void Init()
        {
            FindMods();
            m_OnSteamWorkshopItemInstalled = Callback<ItemInstalled_t>.Create(OnSteamWorkshopItemInstalled);
        }
        
        public static void Refresh()
        {
            FindMods();
            SignalModsChanged();
        }
        
        private static void OnSteamWorkshopItemInstalled(ItemInstalled_t result)
        {
            // Install notifications for any other app ID are ignored.
            if (result.m_unAppID.m_AppId == 560130)
            {
                Refresh();
            }
        }
        
        private static void FindMods()
        {
            // Every mod starts from scratch. Config entries are added with IsAlive false and only
            // survive the sweep below if a directory or Workshop scan confirms them.
            s_installedMods.Clear();
            Debug.Log("Loading mod configuration.");
            string modConfigurationPath = ModConfigurationPath;
            if (File.Exists(modConfigurationPath))
            {
                try
                {
                    ModConfiguration modConfiguration = JsonConvert.DeserializeObject<ModConfiguration>(File.ReadAllText(modConfigurationPath));
                    if (modConfiguration != null)
                    {
                        foreach (ModConfiguration.Entry entry in modConfiguration.Entries)
                        {
                            string absolutePath = entry.AbsolutePath;
                            // AbsolutePath returns an empty string for Workshop entries that are
                            // not installed or have an unparsable ID, so those entries are dropped
                            // here.
                            if (!string.IsNullOrEmpty(absolutePath) && Directory.Exists(absolutePath))
                            {
                                ModData modData = new ModData(absolutePath, entry.Enabled);
                                modData.IsAlive = false;
                                // Workshop entries are flagged from the saved IsLoadedFromSteamUGC
                                // value, because their directory lies outside the override folder.
                                modData.LoadedStatus = ((!entry.IsLoadedFromSteamUGC) ? UserGeneratedContentMetadata.Status.Local : UserGeneratedContentMetadata.Status.LoadedFromSteamUGC);
                                s_installedMods.Add(modData);
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogWarning(exception);
                }
            }

            Debug.Log("Checking for local mods.");
            string overrideDirectory = ResourceManager.GetOverrideDirectory();
            if (Directory.Exists(overrideDirectory))
            {
                foreach (string directory in Directory.GetDirectories(overrideDirectory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    // Folders with these names (compared case-insensitively) are the game's own
                    // override data, not mods.
                    if (s_devOverrideDirectories.Contains(directoryInfo.Name))
                    {
                        continue;
                    }
                    // Matching uses PathComparer rather than string equality, so a config entry
                    // and a scanned folder naming the same directory count as one mod.
                    ModData existingMod = s_installedMods.FirstOrDefault((ModData mod) => PathComparer.Instance.Equals(mod.AbsoluteDirectory, directory));
                    if (existingMod != null)
                    {
                        existingMod.IsAlive = true;
                    }
                    else
                    {
                        s_installedMods.Add(new ModData(directory, true));
                    }
                }
            }
            Debug.Log("Checking for Steam Workshop mods");
            if (SteamManager.Initialized)
            {
                uint numSubscribedItems = SteamUGC.GetNumSubscribedItems();
                Debug.Log("Found " + numSubscribedItems + " subscribed Steam Workshop items.");
                // The array is sized from the count taken just before, and GetSubscribedItems is
                // only called when that count is above zero.
                PublishedFileId_t[] subscribedItemIds = new PublishedFileId_t[numSubscribedItems];
                if (numSubscribedItems > 0u)
                {
                    SteamUGC.GetSubscribedItems(subscribedItemIds, (uint)subscribedItemIds.Length);
                    foreach (PublishedFileId_t itemId in subscribedItemIds)
                    {
                        // Items Steam reports as not installed are skipped.
                        if (!(GetSteamItemInstallInfo(itemId, out ulong _, out string itemDirectory, out uint _)))
                        {
                            continue;
                        }
                        ModData existingMod = s_installedMods.FirstOrDefault((ModData mod) => PathComparer.Instance.Equals(mod.AbsoluteDirectory, itemDirectory));
                        if (existingMod != null)
                        {
                            existingMod.IsAlive = true;
                            continue;
                        }
                        if (!Directory.Exists(itemDirectory))
                        {
                            continue;
                        }
                        ModData modData = new ModData(itemDirectory, true);
                        modData.LoadedStatus = UserGeneratedContentMetadata.Status.LoadedFromSteamUGC;
                        // Exported characters go to the front of the load order and story modules
                        // to the end. A new item of any other content type is never added.
                        if (modData.Manifest.ContentType == UserGeneratedContentType.ExportedCharacter)
                        {
                            s_installedMods.Insert(0, modData);
                        }
                        else if (modData.Manifest.ContentType == UserGeneratedContentType.StoryModule)
                        {
                            s_installedMods.Add(modData);
                        }
                    }
                }
            }
            // Walks backwards so RemoveAt doesn't shift indices still to be visited. Every mod
            // whose IsAlive is false is removed, which includes config entries no scan confirmed.
            for (int modIndex = s_installedMods.Count - 1; modIndex >= 0; modIndex--)
            {
                if (!s_installedMods[modIndex].IsAlive)
                {
                    s_installedMods.RemoveAt(modIndex);
                }
            }
            string devModePath = FileUtility.CombinePath(ResourceManager.GetOverrideDirectory(), "devmode.json");
            if (File.Exists(devModePath))
            {
                try
                {
                    // If the file has no DevMode array, the foreach throws, and the catch below
                    // logs it, as it does for malformed JSON. Folder names that match no mod are
                    // ignored.
                    DevModeJson devModeJson = JsonConvert.DeserializeObject<DevModeJson>(File.ReadAllText(devModePath));
                    string[] devMode = devModeJson.DevMode;
                    foreach (string folderName in devMode)
                    {
                        if (TryGetModByFolderName(folderName, out ModData devModeMod))
                        {
                            devModeMod.DevMode = true;
                        }
                    }
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
            Debug.Log("There were " + s_installedMods.Count + " mods enabled.");
            // Paths are gathered before saving, and OnPostFindMods is raised last, so handlers see
            // the finished list.
            CollectModPaths();
            SaveConfiguration();
            OnPostFindMods.Trigger();
        }
        
        public static bool GetSteamItemInstallInfo(PublishedFileId_t itemId, out ulong sizeOnDisk, out string directory, out uint timestamp)
        {
            // The 260 is passed as the size of the buffer Steam fills with the install folder.
            return SteamUGC.GetItemInstallInfo(itemId, out sizeOnDisk, out directory, 260u, out timestamp);
        }
        
        /// <summary>
        /// Drops mods whose directory no longer exists, so indices used for reordering match the
        /// live list.
        /// </summary>
        private static void Validate()
        {
            for (int modIndex = s_installedMods.Count - 1; modIndex >= 0; modIndex--)
            {
                if (!s_installedMods[modIndex].Exists)
                {
                    s_installedMods.RemoveAt(modIndex);
                }
            }
        }
        
        /// <summary>
        /// Only mods that are both enabled and still on disk become load paths, in load-list order.
        /// </summary>
        private static void CollectModPaths()
        {
            s_installedModsAbsolutePaths.Clear();
            foreach (ModData installedMod in s_installedMods)
            {
                if (installedMod.Enabled && installedMod.Exists)
                {
                    s_installedModsAbsolutePaths.Add(installedMod.AbsoluteDirectory);
                }
            }
        }
        
        /// <summary>
        /// Only existing story modules are written, in list order, which is how load order
        /// persists. Exported characters are rebuilt from the Workshop scan each time. Returns
        /// false on I/O or permission failure; other exceptions propagate.
        /// </summary>
        public static bool SaveConfiguration()
        {
            ModConfiguration modConfiguration = new ModConfiguration();
            for (int i = 0; i < s_installedMods.Count; i++)
            {
                if (s_installedMods[i].Exists && s_installedMods[i].Manifest.ContentType == UserGeneratedContentType.StoryModule)
                {
                    ModConfiguration.Entry entry = new ModConfiguration.Entry(s_installedMods[i]);
                    modConfiguration.Entries.Add(entry);
                }
            }
            string configJson = JsonConvert.SerializeObject(modConfiguration, Formatting.Indented);
            try
            {
                File.WriteAllText(ModConfigurationPath, configJson);
                return true;
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
            return false;
        }

        /// <summary>
        /// Returns the first mod whose FolderName matches exactly (case-sensitive ordinal); for
        /// Workshop items this is the folder name of the install path.
        /// </summary>
        public static bool TryGetModByFolderName(string folderName, out ModData modData)
        {
            foreach (ModData installedMod in s_installedMods)
            {
                if (installedMod.FolderName == folderName)
                {
                    modData = installedMod;
                    return true;
                }
            }
            modData = null;
            return false;
        }
        
        /// <summary>
        /// Throws for unknown names. Setting the state a mod already has returns early, without
        /// saving or signalling.
        /// </summary>
        public static void SetEnabled(string folderName, bool state)
        {
            if (TryGetModByFolderName(folderName, out ModData modData))
            {
                if (modData.Enabled == state)
                {
                    return;
                }
                modData.Enabled = state;
            }
            else
            {
                throw new KeyNotFoundException("The mod '" + folderName + "' is not known.");
            }
            SaveConfiguration();
            CollectModPaths();
            SignalModsChanged();
        }
        
        public static void MoveModLoadIndexUp(ModData data)
        {
            // Validate runs first so the index comes from the pruned list. At index 0, or when the
            // mod isn't listed, nothing moves, but listeners are still signalled.
            Validate();
            int currentIndex = s_installedMods.IndexOf(data);
            if (currentIndex > 0)
            {
                SetLoadIndex(data, currentIndex - 1);
            }
            else
            {
                SignalModsChanged();
            }
        }
        
        public static void MoveModLoadIndexDown(ModData data)
        {
            Validate();
            int currentIndex = s_installedMods.IndexOf(data);
            // The last mod still goes to SetLoadIndex. With three mods and data at 2, loadIndex 3
            // differs, so it is removed and reinserted at Clamp(3, 0, 2) = 2, and the list is
            // saved and signalled unchanged.
            if (currentIndex >= 0 && currentIndex < s_installedMods.Count)
            {
                SetLoadIndex(data, currentIndex + 1);
            }
            else
            {
                SignalModsChanged();
            }
        }
        
        public static void Delete(ModData data)
        {
            // A mod not in the list is ignored silently.
            int modIndex = s_installedMods.IndexOf(data);
            if (modIndex >= 0)
            {
                if (data.IsLoadedFromSteamUGC)
                {
                    // Workshop mods are unsubscribed instead of deleted from disk. The list
                    // refreshes only when Steam delivers the result.
                    SteamAPICall_t call = SteamUGC.UnsubscribeItem((PublishedFileId_t)data.Manifest.SteamItemID);
                    s_itemUnsubscribedCall = CallResult<RemoteStorageUnsubscribePublishedFileResult_t>.Create(OnSteamWorkshopItemUnsubscribed);
                    s_itemUnsubscribedCall.Set(call);
                }
                else
                {
                    // Local mods are deleted by folder name under the override directory,
                    // recursively. If that folder is already gone, no refresh happens.
                    string path = FileUtility.CombinePath(ResourceManager.GetOverrideDirectory(), data.FolderName);
                    if (Directory.Exists(path))
                    {
                        Directory.Delete(path, true);
                        Refresh();
                    }
                }
            }
        }

        private static void OnSteamWorkshopItemUnsubscribed(RemoteStorageUnsubscribePublishedFileResult_t result, bool ioFailure)
        {
            // Refreshes whether or not the unsubscribe failed.
            s_itemUnsubscribedCall = null;
            Refresh();
        }
        
        public static void SetLoadIndex(string folderName, int loadIndex)
        {
            if (TryGetModByFolderName(folderName, out ModData modData))
            {
                SetLoadIndex(modData, loadIndex);
            }
            else
            {
                throw new KeyNotFoundException("The mod '" + folderName + "' is not known.");
            }
        }
        
        /// <summary>
        /// Removal happens before the clamp, so the upper bound is the count without this mod.
        /// Example: [a, b, data] with loadIndex 1 becomes [a, b], then data goes in at 1, giving
        /// [a, data, b]. A null mod or the same index does nothing.
        /// </summary>
        public static void SetLoadIndex(ModData data, int loadIndex)
        {
            if (data != null)
            {
                if (s_installedMods.IndexOf(data) != loadIndex)
                {
                    s_installedMods.Remove(data);
                    s_installedMods.Insert(Mathf.Clamp(loadIndex, 0, s_installedMods.Count), data);
                    SaveConfiguration();
                    CollectModPaths();
                    SignalModsChanged();
                }
            }
        }

        /// <summary>
        /// Steps the OnReloadMods routine inside the caller's coroutine, yielding each step it
        /// produces, and clears the flag only after the routine finishes. With no pending change,
        /// it ends at once.
        /// </summary>
        public static IEnumerator CheckReloadModsRoutine()
        {
            if (s_needsReload)
            {
                IEnumerator enumerator = OnReloadMods.TriggerRoutine();
                while (enumerator.MoveNext())
                {
                    object current = enumerator.Current;
                    yield return current;
                }
                s_needsReload = false;
            }
        }
        
        /// <summary>
        /// Schedules a reload through the flag and notifies listeners; it doesn't rescan the disk.
        /// </summary>
        public static void ReloadMods()
        {
            SignalModsChanged();
        }
        
        /// <summary>
        /// Sets the flag that CheckReloadModsRoutine consumes and tells listeners the list changed.
        /// </summary>
        private static void SignalModsChanged()
        {
            s_needsReload = true;
            OnPostFindMods.Trigger();
        }
        
        private static bool m_enabled = true;
        
        private static List<ModData> s_installedMods = new List<ModData>();
        
        /// <summary>
        /// These wrappers are created once over the live lists, so the lists must be cleared and
        /// refilled in place, never replaced.
        /// </summary>
        private static ReadOnlyCollection<ModData> s_installedModsReadonly = new ReadOnlyCollection<ModData>(s_installedMods);
        
        private static ReadOnlyCollection<string> s_noPathsReadonly = new ReadOnlyCollection<string>(new List<string>());
        
        private static List<string> s_installedModsAbsolutePaths = new List<string>();
        
        private static ReadOnlyCollection<string> s_installedModsAbsolutePathsReadOnly = new ReadOnlyCollection<string>(s_installedModsAbsolutePaths);
        
        private static bool s_needsReload = false;

        public static OnyxEventRoutine OnReloadMods = new OnyxEventRoutine();

        public static OnyxEvent OnPostFindMods = new OnyxEvent();

        private static HashSet<string> s_devOverrideDirectories = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "GameData",
            "AI",
            "Conversations",
            "Quests",
            "Chatter",
            "GlobalScripts",
            "Manifests",
            "Localized",
            "GlobalVariables"
        };

        /// <summary>
        /// The JSON shape of modconfig.json: the saved entries, in load order.
        /// </summary>
        private class ModConfiguration
        {
            public List<Entry> Entries = new List<Entry>();

            public class Entry
            {
                /// <summary>
                /// Used when Json.NET deserializes entries from modconfig.json.
                /// </summary>
                public Entry()
                {
                }
                
                public Entry(ModData mod)
                {
                    FolderName = mod.FolderName;
                    IsLoadedFromSteamUGC = mod.IsLoadedFromSteamUGC;
                    Enabled = mod.Enabled;
                }
                
                /// <summary>
                /// Workshop entries keep the item ID in FolderName and resolve it to Steam's
                /// install folder. Local entries are joined to the override directory. An empty
                /// string means the entry cannot be resolved now.
                /// </summary>
                public string AbsolutePath
                {
                    get
                    {
                        if (IsLoadedFromSteamUGC)
                        {
                            ulong steamItemId;
                            if (ulong.TryParse(FolderName, out steamItemId))
                            {
                                ulong sizeOnDisk;
                                string installDirectory;
                                uint timestamp;
                                if (ModManager.GetSteamItemInstallInfo((PublishedFileId_t)steamItemId, out sizeOnDisk, out installDirectory, out timestamp))
                                {
                                    return installDirectory;
                                }
                                // A valid ID for an item Steam doesn't report as installed returns
                                // empty without logging.
                                return string.Empty;
                            }
                            else
                            {
                                Debug.LogError("modconfig: '" + FolderName + "' is not a valid Steam Item ID.");
                            }
                            return string.Empty;
                        }
                        return FileUtility.CombinePath(ResourceManager.GetOverrideDirectory(), FolderName);
                    }
                }
                
                public string FolderName;
                
                public bool IsLoadedFromSteamUGC;
                
                /// <summary>
                /// Defaults to true, so an entry saved without this field loads enabled.
                /// </summary>
                public bool Enabled = true;
            }
        }
        
        /// <summary>
        /// Shape of devmode.json: folder names of mods to flag with DevMode.
        /// </summary>
        private class DevModeJson
        {
            public DevModeJson()
            {
            }

            public string[] DevMode;
        }
    }
}
