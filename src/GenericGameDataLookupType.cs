/*
 * Keeps, for one kind of game data, an index from data Guid to entry (file, package, display name)
 * and loads data objects from JSON bundles on demand. The index lives in EntryLookup.Entries and
 * the LookupCache dictionary, which are read and changed under m_entryLookupLock. UpdateLookup
 * refreshes the index in two passes: FindOutOfDateFiles fills the path map m_lookup, and
 * FindNewFiles reads and then clears it. GetDataObject answers from a per-Guid cache, then an
 * override bundle, then the named main bundles. Update handles the reload queue and then empties
 * the per-Guid and override caches.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OEIFormats;
using OEIFormats.Localization;
using OEIFormats.Tools;
using Onyx;
using System;
using System.IO;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Game.AI;

/// <summary>
/// DataType must be a reference type so that a miss can be returned and cached as null; BundleType
/// supplies the bundle's DataObjects and LookupTable.
/// </summary>
public abstract class GameDataLookupType<DataType, BundleType> : GameDataLookupType where DataType : class, IDataObject where BundleType : IDataBundle<DataType>
{
    /// <summary>
    /// Bundle name to the bundles loaded for it, at most one per BundleDirectories entry whose file
    /// exists. Names compare through PathComparer, and this cache is never cleared by Update.
    /// </summary>
    private Dictionary<string, List<BundleType>> m_gameDataBundleCache = new Dictionary<string, List<BundleType>>(PathComparer.Instance);
    /// <summary>
    /// Override bundle path to its loaded bundle. A null result from LoadJson is stored too, so a
    /// failed file is not read again until Update clears this cache.
    /// </summary>
    private Dictionary<string, BundleType> m_overrideGameDataBundleCache = new Dictionary<string, BundleType>(PathComparer.Instance);
    /// <summary>
    /// Resolved objects by Guid, including null for known misses; a stored null short-circuits
    /// later lookups until Update clears it.
    /// </summary>
    private Dictionary<Guid, DataType> m_gameDataCache = new Dictionary<Guid, DataType>();
    /// <summary>
    /// Full source path to entry. It is valid only between FindOutOfDateFiles and the end of
    /// FindNewFiles, and Init also clears it.
    /// </summary>
    protected Dictionary<string, GameDataEntry> m_lookup = new Dictionary<string, GameDataEntry>(PathComparer.Instance);
    /// <summary>
    /// Guards the entry list and LookupCache against the background threads mentioned at TryInit;
    /// the entries' own fields are changed outside it.
    /// </summary>
    protected ReaderWriterLockSlim m_entryLookupLock = new ReaderWriterLockSlim();

    /// <summary>
    /// The override folder's bundle listing, taken once and reused until Update resets it to null.
    /// </summary>
    private string[] m_overrideDirectoryContentsCache;
    /// <summary>
    /// Non-null only between BeginLookupSnapshot and EndLookupSnapshot; GetDataObject counts into
    /// it.
    /// </summary>
    private GameDataLookupSnapshot m_currentProfile;

    public GameDataLookupType()
    {
        // Init is virtual, so a derived override runs here, after the derived field initializers
        // but before the derived constructor body.
        this.Init();
    }

    public abstract void GetEntryDataFromFile(string filename, out Guid id, out uint package);
    public abstract BundleType LoadJson(string filename);

    /// <summary>
    /// Entry filenames are stored relative to this prefix: FindNewFiles strips its length, and
    /// FindOutOfDateFiles adds it back.
    /// </summary>
    protected string DesignSourcePrefix
    {
        get { return "DesignSource/"; }
    }

    /// <summary>
    /// Each file in this folder holds the path of one source file to reimport.
    /// </summary>
    public static string CacheReloadQueueDir
    {
        get { return "DesignSource/GameDataFormats/Cache/ReloadQueue"; }
    }

    protected GameDataEntryLookup EntryLookup { get; set; }
    protected Dictionary<Guid, GameDataEntry> LookupCache { get; set; }

    /// <summary>
    /// Call this function from a thread-safe place. Addresses an issue when function is called from a background thread.
    /// </summary>
    public void TryInit()
    {
        bool needToInit;
        m_entryLookupLock.EnterReadLock();
        try
        {
            // An index with an empty Entries list counts as missing, so while the cache stays
            // empty each GetEntry calls Init again.
            needToInit = EntryLookup == null || EntryLookup.Entries.Count <= 0;
        }
        finally
        {
            m_entryLookupLock.ExitReadLock();
        }

        if (needToInit)
        {
            // Init runs after the read lock is released.
            this.Init();
        }
    }

    public virtual void Init()
    {
        this.LoadLookup();

        // The path map is dropped after the index is loaded, so no scan state from an earlier
        // index survives.
        m_lookup.Clear();
    }

    public void Update()
    {
        if (Directory.Exists(CacheReloadQueueDir))
        {
            string[] cacheReloadQueueFilenames = Directory.GetFiles(CacheReloadQueueDir);

            bool shouldSave = false;
            for (int loop = 0; loop < cacheReloadQueueFilenames.Length; ++loop)
            {
                // Both the queue file name and its contents use forward slashes, so either
                // separator style in a queued path works.
                string cacheReloadQueueFilename = cacheReloadQueueFilenames[loop].Replace('\\', '/');
                string filenameToReimport = File.ReadAllText(cacheReloadQueueFilename);
                filenameToReimport = filenameToReimport.Replace('\\', '/');

                if (File.Exists(filenameToReimport))
                {
                    string type = Path.GetExtension(filenameToReimport);
                    // string.Compare is case-sensitive here. A queued file of another extension,
                    // or one whose target is missing, is left in the queue and read again on the
                    // next Update.
                    if (string.Compare(type, this.SourceExtension) == 0)
                    {
                        this.Reload(filenameToReimport);
                        shouldSave = true;

                        try
                        {
                            // The queue file is deleted only after its reload. A failed delete
                            // leaves it queued, and it is reloaded again next time.
                            File.Delete(cacheReloadQueueFilename);   
                        }
                        catch (IOException) { }
                    }
                }
            }

            if (shouldSave)
            {
                // The cache file is written once after all reloads rather than once per file.
                this.SaveCache();
            }
        }

        // These run on every Update. Override bundles are then read from disk again, and objects
        // from main bundles are found again in the still-cached bundles, with PerformOnceOnlyInit
        // called for them again.
        m_overrideGameDataBundleCache.Clear();
        m_overrideDirectoryContentsCache = null;
        m_gameDataCache.Clear();
    }

    /// <summary>
    /// On a missing file or a failed load, the out value is a new empty lookup and the result is
    /// false; only a successful load returns true.
    /// </summary>
    public static bool LoadGameDataLookup(string filename, out GameDataEntryLookup lookup)
    {
        if (File.Exists(filename))
        {
            try
            {
                lookup = GameDataEntryLookup.Load(filename);
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("There was an error loading the GameData cache file '" + filename + "'. See the following exception.");
                Debug.LogException(e);
                lookup = new GameDataEntryLookup();
                return false;
            }
        }
        else
        {
            lookup = new GameDataEntryLookup();
            return false;
        }
    }

    public virtual void LoadLookup() { }

    public void UpdateLookup(bool showProgress, ValueTypeReference<bool> sigAbort)
    {
        bool outOfDateData = false;

        if (showProgress)
        {
            EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", string.Empty, 0.0f);
        }

        // sigAbort is checked before each stage and inside each scan loop; an abort skips the
        // save, so a partly scanned index is not written.
        if (sigAbort != null && sigAbort == true)
        {
            if (showProgress)
            {
                EditorSceneUtility.ClearProgressBar();
            }
            return;
        }

        // The task and counters are reset for anyone reading progress while the stage runs.
        this.CurrentTask = GameDataLookupType.TaskType.FindOutOfDateFiles;
        int total = 0;
        CurrentTotal = total;
        CurrentProgress = total;

        // Records the last stage that found changes (1 for out-of-date files, 2 for new files). It
        // is read only when showProgress is false.
        int fileAction = 0;
        if (this.FindOutOfDateFiles(showProgress, sigAbort))
        {
            fileAction = 1;
            outOfDateData = true;
        }

        if (sigAbort != null && sigAbort == true)
        {
            if (showProgress)
            {
                EditorSceneUtility.ClearProgressBar();
            }
            return;
        }

        this.CurrentTask = GameDataLookupType.TaskType.FindNewFiles;
        total = 0;
        CurrentTotal = total;
        CurrentProgress = total;

        if (this.FindNewFiles(showProgress, sigAbort))
        {
            fileAction = 2;
            outOfDateData = true;
        }

        if (outOfDateData)
        {
            if (showProgress)
            {
                EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Saving cache...", 1.0f);
            }
            else if (fileAction == 1)
            {
                EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Found Out of Date Files...", 1.0f);
            }
            else if (fileAction == 2)
            {
                EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Possible duplicate Guids...", 1.0f);
            }

            if (sigAbort != null && sigAbort == true)
            {
                if (showProgress)
                {
                    EditorSceneUtility.ClearProgressBar();
                }
                return;
            }

            this.CurrentTask = GameDataLookupType.TaskType.SaveCache;
            total = 0;
            CurrentTotal = total;
            CurrentProgress = total;

            this.SaveCache();
        }

        if (showProgress || outOfDateData)
        {
            EditorSceneUtility.ClearProgressBar();
        }
    }

    private bool FindOutOfDateFiles(bool showProgress, ValueTypeReference<bool> sigAbort)
    {
        if (showProgress)
        {
            EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding out-of-date files...", 0.0f);
        }

        bool foundOutOfDateFile = false;

        // The source folder is created first, so the Exists check below normally passes on a fresh
        // checkout.
        FileUtility.CreateDirectory(this.SourceDirectory);
        if (Directory.Exists(this.SourceDirectory))
        {
            List<GameDataEntry> entriesCopy = new List<GameDataEntry>();
            List<GameDataEntry> entriesToRemove = new List<GameDataEntry>();

            m_entryLookupLock.EnterReadLock();
            try
            {
                // The entries are copied under the read lock so the file checks below run without
                // holding it.
                entriesCopy.AddRange(this.EntryLookup.Entries);
            }
            finally
            {
                m_entryLookupLock.ExitReadLock();
            }
            
            this.CurrentProgress = 0;
            this.CurrentTotal = entriesCopy.Count;
            for (int loop = 0; loop < entriesCopy.Count; ++loop)
            {
                if (sigAbort != null && sigAbort == true)
                {
                    break;
                }

                GameDataEntry gameDataEntry = entriesCopy[loop];

                string fullPath = FileUtility.CombinePath(this.DesignSourcePrefix, gameDataEntry.Filename);
                if (!File.Exists(fullPath))
                {
                    entriesToRemove.Add(gameDataEntry);
                }
                else
                {
                    // UpdateOutOfDateEntry stamps the current time rather than the file's time, so
                    // an entry stays current until the file is written again.
                    if (File.GetLastWriteTime(fullPath) > gameDataEntry.LastWriteTime)
                    {
                        this.UpdateOutOfDateEntry(fullPath, gameDataEntry);

                        foundOutOfDateFile = true;
                    }
                    // The key is prefix plus Filename. FindNewFiles looks up the paths from
                    // Directory.GetFiles under it, so the two forms must compare equal through
                    // PathComparer.
                    m_lookup[fullPath] = gameDataEntry;
                }

                ++this.CurrentProgress;
                if (showProgress)
                {
                    EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding out-of-date files...", CurrentProgress / (float)this.CurrentTotal);
                }
            }

            if (entriesToRemove.Count > 0)
            {
                // Entries whose file is gone are removed from both the list and LookupCache under
                // one write lock, keeping the two in step.
                m_entryLookupLock.EnterWriteLock();
                try
                {
                    for (int loop = 0; loop < entriesToRemove.Count; ++loop)
                    {
                        GameDataEntry gameDataEntry = entriesToRemove[loop];
                        this.EntryLookup.Entries.Remove(gameDataEntry);
                        this.LookupCache.Remove(gameDataEntry.ID);
                        foundOutOfDateFile = true;
                    }
                }
                finally
                {
                    m_entryLookupLock.ExitWriteLock();
                }
            }
        }

        return foundOutOfDateFile;
    }

    /// <summary>
    /// Reads the id and package again from the file and takes the display name from the file name.
    /// DataType and Filename are left as they were.
    /// </summary>
    protected virtual void UpdateOutOfDateEntry(string entryFilename, GameDataEntry entry)
    {
        Guid id;
        uint package;
        this.GetEntryDataFromFile(entryFilename, out id, out package);

        entry.ID = id;
        entry.Package = package;
        entry.DisplayName = Path.GetFileNameWithoutExtension(entryFilename);
        entry.LastWriteTime = System.DateTime.Now;
    }

    protected virtual bool FindNewFiles(bool showProgress, ValueTypeReference<bool> sigAbort)
    {
        if (showProgress)
        {
            EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding new files...", 0.0f);
        }

        bool foundOutOfDateFile = false;

        List<string> files = new List<string>();
        if (Directory.Exists(this.SourceDirectory))
        {
            // Both searches are recursive and use Filter. Override files join the same list, so
            // they become entries too.
            string[] sourceFiles = Directory.GetFiles(this.SourceDirectory, this.Filter, SearchOption.AllDirectories);
            files.AddRange(sourceFiles);
        }
        if (Directory.Exists(this.OverrideDirectory))
        {
            string[] overrideFiles = Directory.GetFiles(this.OverrideDirectory, this.Filter, SearchOption.AllDirectories);
            files.AddRange(overrideFiles);
        }

        this.CurrentProgress = 0;
        this.CurrentTotal = files.Count;
        for (int loop = 0; loop < files.Count; ++loop)
        {
            if (sigAbort != null && sigAbort == true)
            {
                break;
            }

            string fullPath = files[loop];
            GameDataEntry existingEntry = null;
            // Any path that FindOutOfDateFiles did not record counts as new.
            if (!m_lookup.TryGetValue(fullPath, out existingEntry))
            {
                if (File.Exists(fullPath))
                {
                    Guid id;
                    uint package = 0;
                    this.GetEntryDataFromFile(fullPath, out id, out package);

                    // For example, "DesignSource/Items/a.src" is stored as "Items/a.src".
                    string gameDataEntryFilename = fullPath.Substring(this.DesignSourcePrefix.Length);
                    GameDataEntry gameDataEntry = new GameDataEntry(id, Path.GetFileNameWithoutExtension(gameDataEntryFilename), Guid.Empty, package, gameDataEntryFilename, System.DateTime.Now);
                    GameDataEntry lookupEntry = null;

                    m_entryLookupLock.EnterReadLock();
                    try
                    {
                        // The loop does not break, so if several entries share the id, the last
                        // one is chosen.
                        for (int loop2 = 0; loop2 < this.EntryLookup.Entries.Count; ++loop2)
                        {
                            if (this.EntryLookup.Entries[loop2].ID == id)
                            {
                                lookupEntry = this.EntryLookup.Entries[loop2];
                            }
                        }
                    }
                    finally
                    {
                        m_entryLookupLock.ExitReadLock();
                    }

                    m_entryLookupLock.EnterWriteLock();
                    try
                    {
                        // The newest file takes over the Guid: a moved file drops its old entry
                        // here, or in FindOutOfDateFiles if the old path is gone.
                        if (lookupEntry != null)
                        {
                            this.EntryLookup.Entries.Remove(lookupEntry);
                            this.LookupCache.Remove(lookupEntry.ID);
                        }

                        this.EntryLookup.Entries.Add(gameDataEntry);
                        // The guard keeps Add from throwing when the dictionary already holds this
                        // id.
                        if (!this.LookupCache.ContainsKey(gameDataEntry.ID))
                        {
                            this.LookupCache.Add(gameDataEntry.ID, gameDataEntry);
                        }
                    }
                    finally
                    {
                        m_entryLookupLock.ExitWriteLock();
                    }

                    foundOutOfDateFile = true;
                }
            }

            ++this.CurrentProgress;
            if (showProgress)
            {
                EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding new files...", CurrentProgress / (float)this.CurrentTotal);
            }
        }

        // The map is emptied here, so FindNewFiles must run after FindOutOfDateFiles for the skip
        // check to work.
        m_lookup.Clear();

        return foundOutOfDateFile;
    }

    private void SaveCache()
    {
        string lookupFile = this.CacheFile;

        try
        {
            // The read-only flag is removed before writing. Any error is logged rather than
            // thrown, so a failed save leaves the in-memory index as it is.
            FileUtility.RemoveReadOnly(lookupFile);
            m_entryLookupLock.EnterReadLock();
            try
            {
                GameDataEntryLookup.Save(this.EntryLookup, lookupFile);
            }
            finally
            {
                m_entryLookupLock.ExitReadLock();
            }
        }
        catch (Exception e)
        {
            Debug.LogError("There was an error saving the GameData cache file '" + lookupFile + "'. See the following exception.");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Runs each time an object enters the per-Guid cache, with deepInit passed through from
    /// GetDataObject.
    /// </summary>
    protected virtual void PerformOnceOnlyInit(DataType data, bool deepInit)
    {
    }

    public bool HasEntry(Guid id)
    {
        return this.GetEntry(id) != null;
    }

    public string GetDisplayName(Guid id)
    {
        GameDataEntry entry = this.GetEntry(id);
        if (entry != null)
        {
            return entry.DisplayName;
        }
        else
        {
            // Unknown ids and Guid.Empty both give this placeholder.
            return "(Missing)";
        }
    }

    public List<GameDataEntry> GetEntries()
    {
        List<GameDataEntry> toReturn = new List<GameDataEntry>();
        m_entryLookupLock.EnterReadLock();
        try
        {
            // Returns a copy, so callers can iterate it while other threads change the index.
            toReturn.AddRange(this.EntryLookup.Entries);
        }
        finally
        {
            m_entryLookupLock.ExitReadLock();
        }
        return toReturn;
    }

    public GameDataEntry GetEntry(Guid id)
    {
        // Guid.Empty returns at once, without triggering TryInit.
        if(id == Guid.Empty)
        {
            return null;
        }

        TryInit();
        GameDataEntry entry = null;
        m_entryLookupLock.EnterReadLock();
        try
        {
            this.LookupCache.TryGetValue(id, out entry);
        }
        finally
        {
            m_entryLookupLock.ExitReadLock();
        }

        if (entry != null)
        {
            return entry;
        }

        return null;
    }

    public GameDataEntry GetFirstEntryByType(Type type)
    {
        return this.GetFirstEntryByType(GameDataManager.GetGameDataTypeIdByType(type));
    }

    public GameDataEntry GetFirstEntryByType(Guid typeId)
    {
        m_entryLookupLock.EnterReadLock();
        try
        {
            // Entries are searched in list order. Reload sets DataType to Guid.Empty, so reloaded
            // entries match only an empty typeId.
            for (int loop = 0; loop < this.EntryLookup.Entries.Count; ++loop)
            {
                if (this.EntryLookup.Entries[loop].DataType == typeId)
                {
                    return this.EntryLookup.Entries[loop];
                }
            }
        }
        finally
        {
            m_entryLookupLock.ExitReadLock();
        }

        return null;
    }

    public DataType GetDataObject(Guid dataGuid, string bundleName, bool deepInit)
    {
        GameDataEntry entry = this.GetEntry(dataGuid);
        if (entry != null)
        {
            return this.GetDataObject(entry, bundleName, deepInit);
        }

        return null;
    }

    public virtual DataType GetDataObject(GameDataEntry entry, string bundleName, bool deepInit)
    {
        // An empty bundle name returns null before any counting or caching.
        if (string.IsNullOrEmpty(bundleName))
        {
            return null;
        }

        if (m_currentProfile != null) ++m_currentProfile.Lookups;
        DataType bundleObject;
        // A stored null counts as a hit and returns null.
        if (m_gameDataCache.TryGetValue(entry.ID, out bundleObject))
        {
            return bundleObject;
        }
        if (m_currentProfile != null) ++m_currentProfile.CacheMisses;

        // The override folder takes precedence over the main bundles.
        if (Directory.Exists(OverrideDirectory))
        {
            if (m_overrideDirectoryContentsCache == null)
            {
                m_overrideDirectoryContentsCache = Directory.GetFiles(OverrideDirectory, "*" + BundleExtension, SearchOption.AllDirectories);
            }
            string overrideBundle = null;
            // For example, entry Filename "Items/a.src" is looked up as "override/Items/a" plus
            // BundleExtension, compared with the listed paths through PathComparer.
            string overridePath = FileUtility.CombinePath("override", Path.ChangeExtension(entry.Filename, BundleExtension));
            for (int i = 0; i < m_overrideDirectoryContentsCache.Length; ++i)
            {
                if (PathComparer.Instance.Equals(m_overrideDirectoryContentsCache[i], overridePath))
                {
                    overrideBundle = m_overrideDirectoryContentsCache[i];
                    break;
                }
            }

            if (!string.IsNullOrEmpty(overrideBundle))
            {
                BundleType bundle;
                if (!m_overrideGameDataBundleCache.TryGetValue(overrideBundle, out bundle))
                {
                    if (m_currentProfile != null) ++m_currentProfile.OverrideBundleLoads;
                    bundle = this.LoadJson(overrideBundle);

                    m_overrideGameDataBundleCache[overrideBundle] = bundle;
                }

                // An override bundle supplies its first object, whatever that object's id.
                if (bundle != null && bundle.DataObjects.Count > 0)
                {
                    DataType result = bundle.DataObjects[0];

                    m_gameDataCache[entry.ID] = result;
                    this.PerformOnceOnlyInit(result, deepInit);

                    return result;
                }
            }
        }

        List<BundleType> bundles = null;
        // Main bundles are loaded once per name, trying each directory with the prefix at the same
        // index.
        if (!m_gameDataBundleCache.TryGetValue(bundleName, out bundles))
        {
            bundles = new List<BundleType>();
            for (int i=0; i<BundleDirectories.Length; i++)
            {
                string fullPath = FileUtility.CombinePath(BundleDirectories[i], BundlePrefixes[i] + bundleName + BundleExtension);
                if (!File.Exists(fullPath))
                {
                    // A missing file caches null for this id; a later hit in another bundle
                    // overwrites it.
                    m_gameDataCache[entry.ID] = null;
                }
                else
                {
                    if (m_currentProfile != null) ++m_currentProfile.MainBundleLoads;
                    BundleType bundle = this.LoadJson(fullPath);
                    bundles.Add(bundle);
                    // The list is cached only when at least one file exists. If none exists, the
                    // method returns null and the next call checks the disk again.
                    m_gameDataBundleCache[bundleName] = bundles;
                }
            }
            if (bundles == null || bundles.Count == 0)
            {
                return null;
            }
        }

        // Bundles are searched in directory order, and the first one holding the id wins.
        for (int i=0; i<bundles.Count; i++)
        {
            BundleType bundle = bundles[i];
            if (bundle == null)
            {
                // A null bundle ends the search only when it is the last one; earlier null bundles
                // are skipped.
                if (i == bundles.Count - 1) // if this is the last bundle, and it is null
                {
                    m_gameDataCache[entry.ID] = null;
                    return null;
                }
            }
            else
            {
                DataType result = bundle.LookupTable.TryGetValue(entry.ID, out DataType found) ? found : null;
                if (result != null)
                {
                    m_gameDataCache[entry.ID] = result;
                    this.PerformOnceOnlyInit(result, deepInit);

                    return result;
                }
            }
        }

        // An id found in no bundle returns null, cached only if the directory loop stored a null
        // above.
        return null;
    }

    /// <summary>
    /// Clear a bundle from our cache, so it will be loaded again next time.
    /// </summary>
    /// <param name="bundleName">Exact name of the cached bundle.</param>
    public void ClearBundleCache(string bundleName)
    {
        // Removes only the main bundle list. Objects already in the per-Guid cache stay until
        // Update clears it.
        this.m_gameDataBundleCache.Remove(bundleName);
    }

    public virtual void Reload(string fullPath)
    {
        if (!File.Exists(fullPath))
        {
            return;
        }

        string type = Path.GetExtension(fullPath);
        if (string.Compare(type, this.SourceExtension) == 0)
        {
            // The lowercased path is used to read the id and to form the display name, while
            // subPath keeps the original case.
            string normalizedFilename = fullPath.ToLowerInvariant();

            Guid id;
            uint package = 0;
            this.GetEntryDataFromFile(normalizedFilename, out id, out package);

            string subPath = string.Empty;

            // The SourceDirectory prefix is stripped by length; a path no longer than the prefix
            // gives an empty subPath.
            int prefixLength = this.SourceDirectory.Length;
            if (fullPath.Length > prefixLength)
            {
                subPath = fullPath.Substring(prefixLength);
            }

            // A file without an id is ignored.
            if (id != Guid.Empty)
            {
                GameDataEntry entry = null;
                m_entryLookupLock.EnterReadLock();
                try
                {
                    this.LookupCache.TryGetValue(id, out entry);
                }
                finally
                {
                    m_entryLookupLock.ExitReadLock();
                }

                if (entry != null)
                {
                    // An existing entry is updated in place and keeps its Package and
                    // LastWriteTime.
                    entry.ID = id;
                    entry.DisplayName = Path.GetFileNameWithoutExtension(normalizedFilename);
                    entry.Filename = subPath;
                    entry.DataType = Guid.Empty;
                }
                else
                {
                    entry = new GameDataEntry(id, Path.GetFileNameWithoutExtension(normalizedFilename), Guid.Empty, package, subPath, System.DateTime.Now);

                    m_entryLookupLock.EnterWriteLock();
                    try
                    {
                        this.EntryLookup.Entries.Add(entry);
                        this.LookupCache.Add(id, entry);
                    }
                    finally
                    {
                        m_entryLookupLock.ExitWriteLock();
                    }
                }
            }
        }
    }

    public void BeginLookupSnapshot()
    {
        // Snapshots do not nest: a second Begin before End throws.
        if (m_currentProfile == null)
        {
            m_currentProfile = new GameDataLookupSnapshot();
        }
        else
        {
            throw new InvalidOperationException();
        }
    }

    public GameDataLookupSnapshot EndLookupSnapshot()
    {
        // Returns null if no snapshot was begun.
        GameDataLookupSnapshot profile = m_currentProfile;
        m_currentProfile = null;
        return profile;
    }
}

public class GameDataLookupSnapshot
{
    public int Lookups;
    public int CacheMisses;
    public int OverrideBundleLoads;
    public int MainBundleLoads;

    /// <summary>
    /// Adds field by field into a new object, leaving both operands unchanged; for example, 3
    /// lookups plus 5 lookups gives 8.
    /// </summary>
    public static GameDataLookupSnapshot operator +(GameDataLookupSnapshot a, GameDataLookupSnapshot b)
    {
        GameDataLookupSnapshot c = new GameDataLookupSnapshot();
        c.Lookups = a.Lookups + b.Lookups;
        c.CacheMisses = a.CacheMisses + b.CacheMisses;
        c.OverrideBundleLoads = a.OverrideBundleLoads + b.OverrideBundleLoads;
        c.MainBundleLoads = a.MainBundleLoads + b.MainBundleLoads;
        return c;
    }
}
