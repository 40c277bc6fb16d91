/*
 * Caches opened AssetBundles keyed by the hash of each lowercased bundle name, and loads assets by
 * searching those bundles. Init sets a folder under Application.dataPath, and OpenAssetBundle
 * loads a bundle once and returns its hash as a handle. The Load methods take such handles as
 * hints for where to look first, and the Close methods unload bundles and remove them from the
 * cache. A hash of zero means failure throughout.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game;

public class AssetBundleManager
{
    public const int InvalidHash = 0;

    private const int AssetBundleVersion = 1;

    /// <summary>
    /// Keys come from GetAssetBundleNameHash, so names that differ only in case share one entry.
    /// Repeated opens return the same handle without reference counting, so one Close removes it
    /// for every holder.
    /// </summary>
    private Dictionary<int, AssetBundle> m_openedAssetBundles = new Dictionary<int, AssetBundle>();
    private string m_assetBundleDirectory = string.Empty;

    public AssetBundleManager()
    {

    }

    public void Init(string assetBundleDirectory)
    {
        m_assetBundleDirectory = assetBundleDirectory;
    }

    public static int GetAssetBundleNameHash(string bundleName)
    {
        // Lowercasing before Animator.StringToHash makes handles case-insensitive: "Characters"
        // and "characters" give the same int.
        return Animator.StringToHash(bundleName.ToLowerInvariant());
    }

    public int OpenAssetBundle(string bundleName)
    {
        // The folder given to Init is joined under Application.dataPath, so Init must run before
        // this overload is used.
        string assetBundlePath = FileUtility.CombinePath(Application.dataPath, m_assetBundleDirectory);
        assetBundlePath = FileUtility.CombinePath(assetBundlePath, bundleName);
        return OpenAssetBundle(bundleName, assetBundlePath);
    }

    public int OpenAssetBundle(string bundleName, string bundlePath)
    {
        int bundleNameHash = GetAssetBundleNameHash(bundleName);

        // The cache is checked before the file, so an open bundle keeps returning its handle even
        // if its file has since left the disk.
        if (m_openedAssetBundles.ContainsKey(bundleNameHash) == true)
        {
            return bundleNameHash;
        }
        
        // A missing file or a failed load returns InvalidHash and caches nothing, so a later call
        // tries again.
        if (File.Exists(bundlePath) == false)
        {
            return InvalidHash;
        }
        
        AssetBundle assetBundle = AssetBundle.LoadFromFile(bundlePath);
        if (assetBundle == null)
        {
            return InvalidHash;
        }

        m_openedAssetBundles[bundleNameHash] = assetBundle;
        return bundleNameHash;
    }

    public void CloseAssetBundle(int bundleNameHash, bool unloadLoadedAssets)
    {
        if (m_openedAssetBundles.ContainsKey(bundleNameHash) == false)
        {
            return;
        }

        // An unknown handle returns early. A cached bundle is unloaded, passing on whether its
        // loaded assets go too, and then handed to ResourceManager.DestroyAssetBundle; a null
        // entry is only removed.
        AssetBundle assetBundle = m_openedAssetBundles[bundleNameHash];
        if (assetBundle != null)
        {
            assetBundle.Unload(unloadLoadedAssets);
            ResourceManager.DestroyAssetBundle(assetBundle);
        }

        m_openedAssetBundles.Remove(bundleNameHash);
    }

    public void CloseAllAssetBundles(bool unloadLoadedAssets)
    {
        foreach (KeyValuePair<int, AssetBundle> entry in m_openedAssetBundles)
        {
            AssetBundle assetBundle = entry.Value;
            if (assetBundle != null)
            {
                assetBundle.Unload(unloadLoadedAssets);
                ResourceManager.DestroyAssetBundle(assetBundle);
            }
        }

        // The dictionary is cleared once after the loop, since removing entries while enumerating
        // it would throw.
        m_openedAssetBundles.Clear();
    }

    /// <summary>
    /// Synchroneously loads an asset from the asset bundles.
    /// </summary>
    public UnityEngine.Object LoadAsset(string assetPath, List<int> suggestedBundleNameHashes)
    {
        // Only the file name is used, lowercased and without its extension:
        // "Assets/Art/Hero.prefab" looks up "hero". Assets that share a file name resolve to
        // whichever bundle is searched first.
        string resourceName = Path.GetFileNameWithoutExtension(assetPath).ToLowerInvariant();
        AssetBundle assetBundle = null;

        // Test suggested bundles.
        for (int iSug = 0; suggestedBundleNameHashes != null && iSug < suggestedBundleNameHashes.Count; iSug++)
        {
            int bundleNameHash = suggestedBundleNameHashes[iSug];
            if (m_openedAssetBundles.TryGetValue(bundleNameHash, out assetBundle) == true)
            {
                // Suggested handles that are not open are skipped. The first open suggested bundle
                // that reports the asset ends the search, and its load result is returned even
                // when null.
                if (assetBundle.Contains(resourceName))
                {
                    UnityEngine.Object returnObj = assetBundle.LoadAsset(resourceName);
                    // Return if the asset exists.
                    if (returnObj != null)
                    {
                        return returnObj;
                    }
                    // The AssetBundle.Contains() function checks for asset name being in the bundle case insensitively.
                    // It's better to return and know about the issue before it goes out of hand.
                    return null;
                }
            }
        }

        // Test all opened bundles.
        foreach (KeyValuePair<int, AssetBundle> entry in m_openedAssetBundles)
        {
            // Suggested handles were already tried, so they are skipped here; the rest are
            // searched in dictionary enumeration order.
            if (suggestedBundleNameHashes != null && suggestedBundleNameHashes.Contains(entry.Key))
            {
                continue;
            }

            assetBundle = entry.Value;
            if (assetBundle != null && assetBundle.Contains(resourceName))
            {
                UnityEngine.Object returnObj = assetBundle.LoadAsset(resourceName);
                if (returnObj == null)
                {
                    Debug.LogError("LoadAsset(): Failed to load asset '" + resourceName + "' despite AssetBundle.Contains() telling us it exists.");
                }
                return returnObj;
            }
        }

        return null;
    }

    /// <summary>
    /// Asynchroneously loads an asset from the asset bundles
    /// </summary>
    public Onyx.AssetBundleRequest LoadAssetAsync(string assetPath, List<int> suggestedBundleNameHashes)
    {
        string resourceName = Path.GetFileNameWithoutExtension(assetPath).ToLowerInvariant();
        AssetBundle assetBundle = null;

        // Test suggested bundles.
        for (int iSug = 0; suggestedBundleNameHashes != null && iSug < suggestedBundleNameHashes.Count; iSug++)
        {
            int bundleNameHash = suggestedBundleNameHashes[iSug];
            if (m_openedAssetBundles.TryGetValue(bundleNameHash, out assetBundle) == true)
            {
                // A request is built for each open suggested bundle without a Contains check, and
                // it is returned only when AssetExists is true.
                Onyx.AssetBundleRequest request = new Onyx.AssetBundleRequest(resourceName, assetBundle);

                // Return if the asset exists.
                if (request.AssetExists)
                {
                    return request;
                }
            }
        }

        // Test all opened bundles.
        foreach (KeyValuePair<int, AssetBundle> entry in m_openedAssetBundles)
        {
            if (suggestedBundleNameHashes != null && suggestedBundleNameHashes.Contains(entry.Key))
            {
                continue;
            }

            assetBundle = entry.Value;
            if (assetBundle != null && assetBundle.Contains(resourceName))
            {
                Onyx.AssetBundleRequest request = new Onyx.AssetBundleRequest(resourceName, assetBundle);

                // Sanity check, should never happen
                if (!request.AssetExists)
                {
                    Debug.LogError("LoadAssetAsync(): Failed to async load asset '" + resourceName + "' despite AssetBundle.Contains() telling us it exists.");
                }
                // Here the request is returned even when AssetExists is false, after logging.
                // Unlike LoadAsset, a complete miss below is also logged.
                return request;
            }
        }

        Debug.LogError("LoadAssetAsync(): Unable to find '" + resourceName + "' in any asset bundle.");
        return null;
    }

    public UnityEngine.Object[] LoadAllAssets(int bundleNameHash)
    {
        AssetBundle assetBundle;
        if (m_openedAssetBundles.TryGetValue(bundleNameHash, out assetBundle) && assetBundle != null)
        {
            // Returns null for an unknown handle or a null entry, whereas GetAllAssetNames returns
            // an empty array in that case.
            return assetBundle.LoadAllAssets();
        }

        return null;
    }

    public string[] GetAllAssetNames(int bundleNameHash)
    {
        AssetBundle assetBundle;
        if (m_openedAssetBundles.TryGetValue(bundleNameHash, out assetBundle) == true && assetBundle != null)
        {
            return assetBundle.GetAllAssetNames();
        } 

        return new string[0];
    }

    public string GetDebugOutput()
    {
        string output = string.Empty; 
        return output;
    }

    public void DebugClear()
    {
    }

    private void DebugAssetBundle(string bundleName, int bundleNameHash, bool opened)
    {
    }

    private void DebugAssetLoad(string bundleName, int bundleNameHash, string assetName, bool success, long elapsed)
    {
    }
}
