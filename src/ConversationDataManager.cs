/*
 * Maps conversation IDs to bundle file names read from conversation manifests, loads a bundle the
 * first time one of its conversations is requested, and caches each ConversationData with a
 * reference count. Init or ReloadManifests must run first, since loading, DoesConversationExist
 * and the name searches all read the manifest table. Each successful LoadConversationData should
 * be matched by a FreeConversationData, and an entry leaves the cache once its count reaches zero.
 * ReloadConversationBundle swaps fresh data into entries that are already cached.
 */
using Onyx;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.Tools;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ConversationDataManager
{
    #region Private types
    private class ConversationReference
    {
        public int RefCount;
        public ConversationData ConversationData;
    }
    #endregion


    #region Private members
    private Dictionary<Guid, string> m_conversationFilenameLookup = new Dictionary<Guid, string>();
    private Dictionary<Guid, ConversationReference> m_loadedConversations = new Dictionary<Guid, ConversationReference>();
    private bool m_initialized = false;
    private ConversationBundle m_loadingConversationBundle = null;
    #endregion


    #region Constructors
    public ConversationDataManager()
    {
    }
    #endregion


    #region Public functions
    public void Init()
    {
        // Repeat calls do nothing, so manifests load only once; call ReloadManifests to read them
        // again.
        if (m_initialized)
            return;

        ReloadManifests();

        m_initialized = true;
    }

    public void ReloadManifests()
    {
        // Cleared first so IDs dropped from the manifests disappear, while conversations already
        // cached stay in m_loadedConversations.
        m_conversationFilenameLookup.Clear();

        Game.ResourceManager.LoadBundles(
            "design/manifests",
            "*conversations.manifest",
            "manifests",
            LoadManifestData);
    }

    void LoadManifestData(string filename)
    {
        var manifestData = ManifestData.LoadJson(filename);

        foreach (var entry in manifestData.Entries)
        {
            // When two manifests list the same ID, the first one read keeps its file name.
            if (!m_conversationFilenameLookup.ContainsKey(entry.ID))
                m_conversationFilenameLookup.Add(entry.ID, entry.Filename);
        }
    }

    public void ReloadConversationBundle(string filename)
    {
        if (File.Exists(filename))
        {
            ConversationBundle conversationBundle = ConversationBundle.LoadJson(filename);
            for (int i = 0; i < conversationBundle.DataObjects.Count; ++i)
            {
                // Only conversations that are already cached are updated, and their reference
                // counts are kept; a missing file or an uncached ID is ignored.
                if (m_loadedConversations.ContainsKey(conversationBundle.DataObjects[i].ID))
                {
                    m_loadedConversations[conversationBundle.DataObjects[i].ID].ConversationData = conversationBundle.DataObjects[i];
                }
            }
        }
    }

    public bool DoesConversationExist(Guid conversationID)
    {
        return (m_conversationFilenameLookup.ContainsKey(conversationID));
    }

    public ConversationData LoadConversationData(Guid conversationID)
    {
        ConversationReference conversationRef = null;
        // A cache hit only raises the count: loading the same ID twice gives RefCount 2, so two
        // FreeConversationData calls are needed to evict it.
        if (m_loadedConversations.TryGetValue(conversationID, out conversationRef))
        {
            ++conversationRef.RefCount;

            return conversationRef.ConversationData;
        }


        ConversationData conversationData = null;

        string conversationFilename = String.Empty;
        m_conversationFilenameLookup.TryGetValue(conversationID, out conversationFilename);

        if (!String.IsNullOrEmpty(conversationFilename))
        {
            ConversationBundle conversationBundle = LoadConversationData(conversationFilename);

            if (conversationBundle != null)
            {
                foreach (ConversationData data in conversationBundle.DataObjects)
                {
                    if (data.ID == conversationID)
                    {
                        conversationData = data;
                        break;
                    }
                }
            }
        }

        // Failed loads are not cached, so the caller gets null and the next request reads the file
        // again.
        if (conversationData != null)
        {
            conversationRef = new ConversationReference();
            conversationRef.RefCount = 1;
            conversationRef.ConversationData = conversationData;

            m_loadedConversations.Add(conversationID, conversationRef);
        }

        return conversationData;
    }

    public void FreeConversationData(Guid conversationID)
    {
        ConversationReference conversationRef = null;
        if (m_loadedConversations.TryGetValue(conversationID, out conversationRef))
        {
            --conversationRef.RefCount;

            // Unknown IDs are ignored, and removal drops only the cache entry.
            if (conversationRef.RefCount <= 0)
            {
                m_loadedConversations.Remove(conversationID);
            }
        }
    }

    public IEnumerable<string> GetAllConversations()
    {
        // Yields lazily, so reloading manifests while a caller is still iterating makes the
        // dictionary enumerator throw.
        foreach (string conversationFilename in m_conversationFilenameLookup.Values)
        {
            yield return conversationFilename;
        }
    }

    public Guid FindConversationIDByName(string name)
    {
        foreach (var pair in m_conversationFilenameLookup)
        {
            // Matches on the file name alone, e.g. 'conversations/town/Intro.conversation' matches
            // 'Intro'; the first hit in dictionary order wins, and Guid.Empty means none matched.
            if (StringUtility.CompareOrdinal(Path.GetFileNameWithoutExtension(pair.Value), name, true) == 0)
                return pair.Key;
        }

        return Guid.Empty;
    }

    public string FindConversationNameByID(Guid conversationID)
    {
        string name = string.Empty;
        // Returns the stored manifest file name as is, with path and extension, not the short name
        // that FindConversationIDByName matches.
        if (m_conversationFilenameLookup.TryGetValue(conversationID, out name))
            return name;

        return string.Empty;
    }
    #endregion


    #region Private functions
    private ConversationBundle LoadConversationData(string conversationFilename)
    {
        // Reset first so a bundle left over from an earlier load is never returned for this file.
        m_loadingConversationBundle = null;
        conversationFilename = conversationFilename.TrimStart('/');
        // The field is read right after this call, so the callback must run before LoadBundles
        // returns; if several bundles match, the last one read wins.
        Game.ResourceManager.LoadBundles(FileUtility.CombinePath("design", conversationFilename), "*.conversationbundle", conversationFilename, LoadConversationBundle);

        if (m_loadingConversationBundle != null)
        {
            return m_loadingConversationBundle;
        }

        Debug.LogError("Could not find the conversation file '" + conversationFilename + "'.");
        return null;
    }

    private void LoadConversationBundle(string filename)
    {
        ConversationBundle conversationBundle = ConversationBundle.LoadJson(filename);
        m_loadingConversationBundle = conversationBundle;
    }
    #endregion
}
