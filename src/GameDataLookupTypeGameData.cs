using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

public class GameDataLookupTypeGameData : GameDataLookupType<Onyx.GameDataObject, Game.GameData.GameDataBundle>, IGameDataProvider
{
    private const float WaitDuration = 120.0f;

    public GameDataLookupTypeGameData()
    {
    }

    private Dictionary<Guid, List<OEIFormats.Tools.GameDataEntry>> DataTypeLookup { get; set; }

    private Dictionary<Guid, System.Type> GameDataObjectTypeLookup { get; set; }

    public override string SourceExtension
    {
        get { return ".gamedata"; }
    }

    protected override string CacheFile
    {
        get { return "DesignSource/GameDataFormats/Cache/GameDataLookup.xml"; }
    }

    protected override int CacheSize
    {
        get { return 5000; }
    }

    protected override string SourceDirectory
    {
        get { return "DesignSource/GameData"; }
    }

    protected override string BundleSubDirectory
    {
        get { return "/Design/GameData"; }
    }

    protected override string OverrideDirectory
    {
        get { return "Override/GameData"; }
    }

    public override void GetEntryDataFromFile(string filename, out System.Guid id, out uint package)
    {
        id = Guid.Empty;
        package = 1;
    }

    public override Game.GameData.GameDataBundle LoadJson(string filename)
    {
        return Game.GameData.GameDataBundle.LoadJson(filename);
    }

    public override void LoadLookup()
    {
    }

    private void GenerateGameDataTypeMap()
    {
        // Add a mapping for all game data types so that our game data objects can
        // be created correctly at run-time.
        System.Type[] types = typeof(Onyx.GameDataObject).Assembly.GetTypes();
        foreach (System.Type type in types)
        {
            if (type.IsSubclassOf(typeof(Onyx.GameDataObject)) && !type.IsAbstract)
            {
                // Try to extract the DataTypeID from the type.
                FieldInfo field = type.GetField("DataTypeID");
                if (field != null)
                {
                    string dataType = field.GetRawConstantValue() as string;
                    if (dataType != null)
                    {
                        GameDataObjectTypeLookup[new Guid(dataType)] = type;
                    }
                    else
                    {
                        Debug.LogError("GameDataObject inheritor '" + type.Name + "' field 'DataTypeID' is not a constant string.");
                    }
                }
                else
                {
                    Debug.LogError("GameDataObject inheritor '" + type.Name + "' has no field 'DataTypeID'.");
                }
            }
        }
    }

    protected override bool FindNewFiles(bool showProgress, ValueTypeReference<bool> sigAbort)
    { 
        if (showProgress)
        {
            EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding new files...", 0.0f);
        }

        bool newFileFound = false;

        string[] allFiles = Directory.GetFiles(this.SourceDirectory, Filter, SearchOption.AllDirectories);

        // Update the files.
        this.CurrentProgress = 0;
        this.CurrentTotal = allFiles.Length;
        for (int i = 0; i < allFiles.Length; ++i)
        {
            if (sigAbort != null && (bool)sigAbort)
            {
                break;
            }

            string file = allFiles[i];
            
            // We only care about this file if it is not already in the look-up cache.
            OEIFormats.Tools.GameDataEntry lookupEntry = null;
            if (!m_lookup.TryGetValue(file, out lookupEntry))
            {
                // See if we need to update the file.
                if (File.Exists(file))
                {
                    OEIFormats.GameData.GameData data = OEIFormats.GameData.GameData.Load(file);
                    
                    string relativePath = file.Substring(DesignSourcePrefix.Length);
                    OEIFormats.Tools.GameDataEntry newEntry = new OEIFormats.Tools.GameDataEntry(data.ID, data.DisplayName, data.DataType, data.Package, relativePath, System.DateTime.Now);

                    OEIFormats.Tools.GameDataEntry oldEntry = null;

                    // Find old entries.
                    m_entryLookupLock.EnterReadLock();
                    try
                    {
                        for (int j = 0; j < this.EntryLookup.Entries.Count; j++)
                        {
                            if (this.EntryLookup.Entries[j].ID == data.ID)
                            {
                                oldEntry = this.EntryLookup.Entries[j];
                            }
                        }
                    }
                    finally
                    {
                        m_entryLookupLock.ExitReadLock();
                    }

                    // Write into the cache and all entries.
                    m_entryLookupLock.EnterWriteLock();
                    try
                    {
                        // Remove the old temp entries
                        if (oldEntry != null)
                        {
                            // Remove this one, since it will be replaced with the updated one.
                            this.EntryLookup.Entries.Remove(oldEntry);
                            this.LookupCache.Remove(oldEntry.ID);

                            List<OEIFormats.Tools.GameDataEntry> oldDataLookup;
                            if (this.DataTypeLookup.TryGetValue(oldEntry.DataType, out oldDataLookup) && oldDataLookup != null)
                            {
                                oldDataLookup.Remove(oldEntry);
                            }
                        }

                        // Add the new entries.
                        this.EntryLookup.Entries.Add(newEntry);
                        if (!this.LookupCache.ContainsKey(newEntry.ID))
                        {
                            this.LookupCache.Add(newEntry.ID, newEntry);
                        }
                    }
                    finally
                    {
                        m_entryLookupLock.ExitWriteLock();
                    }

                    // Add the entry to the data type lookup so it can be queried and sorted.
                    List<OEIFormats.Tools.GameDataEntry> dataLookup;
                    if (!this.DataTypeLookup.TryGetValue(newEntry.DataType, out dataLookup) || dataLookup == null)
                    {
                        dataLookup = new List<OEIFormats.Tools.GameDataEntry>();
                        this.DataTypeLookup[newEntry.DataType] = dataLookup;
                    }

                    // With this check, we are allowed to call GetEntries() in the middle of an UpdateCache.
                    if (dataLookup.Find(s => s.ID == newEntry.ID) == null)
                    {
                        dataLookup.Add(newEntry);
                    }

                    // Always re-sort.  The following code is slow/garbage and we should always be doing
                    // something else, but we have no other mechanism to fix data lookup table ordering.
                    dataLookup.Sort();
                    newFileFound = true;
                }
            }
            
            this.CurrentProgress++;
            if (showProgress)
            {
                EditorSceneUtility.DisplayProgressBar("Updating " + this.SourceExtension + " Cache...", "Finding new files...", CurrentProgress / (float)this.CurrentTotal);
            }
        }

        m_lookup.Clear();

        return newFileFound;
    }

    protected override void UpdateOutOfDateEntry(string entryFilename, OEIFormats.Tools.GameDataEntry entry)
    {
        // Updating ourselves is easy, just read the file and copy the data...
        OEIFormats.GameData.GameData data = OEIFormats.GameData.GameData.Load(entryFilename);
        entry.ID = data.ID;
        entry.DisplayName = data.DisplayName;
        entry.DataType = data.DataType;
        entry.LastWriteTime = System.DateTime.Now;  // The cache should set this for us, but whatever...
    }

    public override void Reload(string fullPath)
    {
        string nFilename = fullPath.ToLowerInvariant();
        nFilename = nFilename.Replace('/', '/');

        OEIFormats.GameData.GameData gameData = OEIFormats.GameData.GameData.Load(nFilename);

        string relativePath = string.Empty;
        int coreLength = DesignSourcePrefix.Length;
        if (fullPath.Length > coreLength)
        {
            relativePath = fullPath.Substring(coreLength);
        }

        if (gameData != null && gameData.ID != System.Guid.Empty)
        {
            // The entry that we are going to fill out.
            OEIFormats.Tools.GameDataEntry entry = null;

            m_entryLookupLock.EnterReadLock();
            try
            {
                // See if we already know about this guy...
                LookupCache.TryGetValue(gameData.ID, out entry);
            }
            finally
            {
                m_entryLookupLock.ExitReadLock();
            }

            if (entry != null)
            {
                entry.ID = gameData.ID;
                entry.DisplayName = gameData.DisplayName;
                entry.Filename = relativePath;
                entry.DataType = gameData.DataType;
            }
            else
            {
                entry = new OEIFormats.Tools.GameDataEntry(gameData.ID, gameData.DisplayName, gameData.DataType, gameData.Package,
                                                           relativePath, System.DateTime.Now);

                m_entryLookupLock.EnterWriteLock();
                try
                {
                    EntryLookup.Entries.Add(entry);
                    LookupCache.Add(gameData.ID, entry);
                }
                finally
                {
                    m_entryLookupLock.ExitWriteLock();
                }
            }

            // Update the data type table.
            List<OEIFormats.Tools.GameDataEntry> dataLookup;
            if (!DataTypeLookup.TryGetValue(gameData.DataType, out dataLookup) || dataLookup == null)
            {
                dataLookup = new List<OEIFormats.Tools.GameDataEntry>();
                DataTypeLookup[gameData.DataType] = dataLookup;
            }

            OEIFormats.Tools.GameDataEntry foundEntry = dataLookup.Find(s => s.ID == gameData.ID);
            if (foundEntry != null && foundEntry != entry)
            {
                m_entryLookupLock.EnterWriteLock();
                try
                {
                    // Remove the entry if we found one but we already updated it, because it was out of order.
                    dataLookup.Remove(foundEntry);
                    EntryLookup.Entries.Remove(foundEntry);
                }
                finally
                {
                    m_entryLookupLock.ExitWriteLock();
                }
            }

            // With this check, we are allowed to call GetEntries() in the middle of an UpdateCache.
            if (dataLookup.Find(s => s.ID == entry.ID) == null)
            {
                dataLookup.Add(entry);
            }

            // Add the entry if we never knew about this one and the above search hasn't done it for us already.
            if (EntryLookup.Entries.Find(s => s.ID == entry.ID) == null)
            {
                m_entryLookupLock.EnterWriteLock();
                try
                {
                    EntryLookup.Entries.Add(entry);
                }
                finally
                {
                    m_entryLookupLock.ExitWriteLock();
                }
            }

            // Sort the lookup json
            dataLookup.Sort();
        }
    }

    public Onyx.GameDataObject GetGameDataObject(Guid dataGuid)
    {
        return GetGameDataObject(dataGuid, true);
    }

    public Onyx.GameDataObject GetGameDataObject(Guid dataGuid, bool deepInit)
    {
        OEIFormats.Tools.GameDataEntry entry = this.GetEntry(dataGuid);
        if (entry != null)
        {
            return GetGameDataObject(entry, deepInit);
        }
        else
        {
            return null;
        }
    }

    public Onyx.GameDataObject GetGameDataObject(OEIFormats.Tools.GameDataEntry entry, bool deepInit)
    {
        if (entry == null)
        {
            throw new ArgumentNullException("entry");
        }

        string bundleId = GameDataManager.GetGameDataBundleByTypeId(entry.DataType);
        return base.GetDataObject(entry, bundleId, deepInit);
    }

    public T GetFirstGameDataObject<T>(System.Predicate<GameDataObject> predicate, bool deepInit)
        where T : GameDataObject
    {
        // Search efficiently for the first match!
        // This returns the first match on the list, which are sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(typeof(T));
        for (int i = 0; i < entries.Count; i++)
        {
            T data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit) as T;
            if (data != null && predicate(data))
            {
                return data;
            }
        }

        return null;
    }

    public Onyx.GameDataObject GetFirstGameDataObject(System.Predicate<Onyx.GameDataObject> predicate, System.Type gameDataType, bool deepInit)
    {
        // Search efficiently for the first match!
        // This returns the first match on the list, which are sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(gameDataType);
        for (int i = 0; i < entries.Count; i++)
        {
            GameDataObject data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit);
            if (data != null && predicate(data))
            {
                return data;
            }
        }

        return null;
    }

    public void GetGameDataObjects<T>(List<T> buffer, bool deepInit)
        where T : GameDataObject
    {
        // Search for all GameDataObjects of a given type.
        // This returns the all objects on the list sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(typeof(T));
        for (int i = 0; i < entries.Count; i++)
        {
            T data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit) as T;
            if (data != null)
            {
                buffer.Add(data);
            }
        }
    }

    public void GetGameDataObjects(List<GameDataObject> buffer, System.Type gameDataType, bool deepInit)
    {
        // Search for all GameDataObjects of a given type.
        // This returns the all objects on the list sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(gameDataType);
        for (int i = 0; i < entries.Count; i++)
        {
            GameDataObject data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit);
            if (data != null)
            {
                buffer.Add(data);
            }
        }
    }

    public void GetGameDataObjects<T>(List<T> buffer, System.Predicate<GameDataObject> predicate, bool deepInit)
        where T : GameDataObject
    {
        // Search for all GameDataObjects that are of a given type and also match a certain predicate.
        // This returns the all objects on the list sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(typeof(T));
        for (int i = 0; i < entries.Count; i++)
        {
            T data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit) as T;
            if (data != null && predicate(data))
            {
                buffer.Add(data);
            }
        }
    }

    public void GetGameDataObjects(List<GameDataObject> buffer, System.Predicate<GameDataObject> predicate, System.Type gameDataType, bool deepInit)
    {
        // Search for all GameDataObjects that are of a given type and also match a certain predicate.
        // This returns the all objects on the list sorted by name.
        List<OEIFormats.Tools.GameDataEntry> entries = GameDataLookupEditor.GameDataLookup.GetEntries(gameDataType);
        for (int i = 0; i < entries.Count; i++)
        {
            GameDataObject data = GameDataLookupEditor.GameDataLookup.GetGameDataObject(entries[i], deepInit);
            if (data != null && predicate(data))
            {
                buffer.Add(data);
            }
        }
    }

    public Guid[] GetDataTypeIDs(System.Type dataType)
    {
        System.Type referenceType = dataType.Assembly.GetType(dataType.FullName + "Reference");
        return (Guid[])referenceType.GetField("s_dataTypeIDs", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).GetValue(null);
    }

    private List<OEIFormats.Tools.GameDataEntry> GetEntries(System.Type dataType)
    {
        return GameDataLookupEditor.GameDataLookup.GetEntries(GetDataTypeIDs(dataType));
    }

    protected override void PerformOnceOnlyInit(Onyx.GameDataObject data, bool deepInit)
    {
        if (data != null)
        {
            data.AssignComponentLinks();

            if (deepInit)
            {
                data.UpdateReferences(this);
            }
        }

        base.PerformOnceOnlyInit(data, deepInit);
    }

    private void UpdateDataTypes()
    {
        m_entryLookupLock.EnterWriteLock();
        try
        {
            for (int i = 0; i < this.EntryLookup.Entries.Count; i++)
            {
                OEIFormats.Tools.GameDataEntry entry = this.EntryLookup.Entries[i];
                
                if (!this.LookupCache.ContainsKey(entry.ID))
                {
                    this.LookupCache.Add(entry.ID, entry);
                }

                List<OEIFormats.Tools.GameDataEntry> dataEntry;
                if (!this.DataTypeLookup.TryGetValue(entry.DataType, out dataEntry) || (dataEntry == null))
                {
                    dataEntry = new List<OEIFormats.Tools.GameDataEntry>();
                    this.DataTypeLookup[entry.DataType] = dataEntry;
                }

                dataEntry.Add(entry);
            }
        }
        finally
        {
            m_entryLookupLock.ExitWriteLock();
        }
    }

    // Scalable due to no Linq.
    public List<OEIFormats.Tools.GameDataEntry> GetEntries(Guid[] dataTypes)
    {
        TryInit();

        List<OEIFormats.Tools.GameDataEntry> result = new List<OEIFormats.Tools.GameDataEntry>();

        List<OEIFormats.Tools.GameDataEntry> dataType;
        foreach (Guid type in dataTypes)
        {
            if (this.DataTypeLookup.TryGetValue(type, out dataType) && dataType != null)
            {
                // Remove any entries that point to missing cache files.
                for (int i = dataType.Count - 1; i >= 0; i--)
                {
                    if (!this.LookupCache.ContainsKey(dataType[i].ID))
                    {
                        dataType.RemoveAt(i);
                    }
                }

                result.AddRange(dataType);
            }
        }

        return result;
    }

    // Scalable + name checks.
    public OEIFormats.Tools.GameDataEntry GetEntry(Guid dataTypeID, string name)
    {
        TryInit();

        List<OEIFormats.Tools.GameDataEntry> dataType;
        if (this.DataTypeLookup.TryGetValue(dataTypeID, out dataType) && dataType != null)
        {
            foreach (OEIFormats.Tools.GameDataEntry entry in dataType)
            {
                if (String.Compare(name, entry.DisplayName, true) == 0)
                {
                    return entry;
                }
            }
        }

        return null;
    }
}
