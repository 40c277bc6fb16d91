/*
 * Abstract base for one kind of lookup cache. Subclasses supply the source extension, the cache
 * file and size, and the source, bundle and override directories. The base class derives the
 * bundle extension, the file filter and one bundle path per package from those values. The
 * progress properties have protected setters, so only subclasses advance them, and the editor only
 * reads them.
 */
using Newtonsoft.Json;
using OEIFormats.Tools;
using UnityEngine;

public abstract class GameDataLookupType
{
    /// <summary>
    /// Values a subclass can assign to CurrentTask.
    /// </summary>
    public enum TaskType
    {
        FindOutOfDateFiles,
        FindNewFiles,
        SaveCache
    }

    public TaskType CurrentTask { get; protected set; }

    public int CurrentProgress { get; protected set; }

    public int CurrentTotal { get; protected set; }

    public abstract string SourceExtension { get; }

    /// <summary>
    /// Appends "bundle" with no separator, so the extension ".abc" gives ".abcbundle"; subclasses
    /// may override it.
    /// </summary>
    public virtual string BundleExtension => SourceExtension + "bundle";

    protected abstract string CacheFile { get; }
    protected abstract int CacheSize { get; }
 
    protected abstract string SourceDirectory { get; }
    protected abstract string BundleSubDirectory { get; }
    protected abstract string OverrideDirectory { get; }

    private string[] m_BundleDirectories = null;
    /// <summary>
    /// Built once on first read and then cached, so later changes to PackageDataFolders are not
    /// seen. The folder and BundleSubDirectory are joined with no separator, so data folder "A"
    /// with sub-directory "/B" gives dataPath + "/A/B".
    /// </summary>
    protected string[] BundleDirectories
    {
        get
        {
            if (m_BundleDirectories == null)
            {
                var bundleDirectories = new System.Collections.Generic.List<string>();

                for (int i = 0; i < ProductConfiguration.PackageDataFolders.Length; i++)
                {
                    var dataFolder = ProductConfiguration.PackageDataFolders[i];

                    var bundleDirectory = Application.dataPath + "/" + dataFolder + BundleSubDirectory;
                    bundleDirectories.Add(bundleDirectory);
                }

                m_BundleDirectories = bundleDirectories.ToArray();
            }

            return m_BundleDirectories;
        }
    }

    private string[] m_BundlePrefixes = null;
    /// <summary>
    /// Copies PackageDataPrefixes unchanged into an array, once, on first read.
    /// </summary>
    protected string[] BundlePrefixes
    {
        get
        {
            if (m_BundlePrefixes == null)
            {
                var bundlePrefixes = new System.Collections.Generic.List<string>();
                for (int i = 0; i < ProductConfiguration.PackageDataPrefixes.Length; i++)
                {
                    var dataFolder = ProductConfiguration.PackageDataPrefixes[i];

                    var bundleFolder = dataFolder;
                    bundlePrefixes.Add(bundleFolder);
                }

                m_BundlePrefixes = bundlePrefixes.ToArray();
            }

            return m_BundlePrefixes;
        }
    }

    protected string Filter
    {
        // With the extension ".abc" this gives "*.abc", a wildcard that matches any file name
        // ending that way.
        get { return "*" + SourceExtension; }
    }
}
