using System;
using System.IO;

/// <summary>
/// There's a lot of duplicated code on loading filenames from assets.  The only complete solution may be to move all of these to use this structure.
/// </summary>
[Serializable]
public class FilenameObject
{
    #region Fields
    public string Filename;
    public UnityEngine.Object Asset;
    public string ExtensionFilter;
    #endregion

    public FilenameObject(string extensionFilter)
    {
        this.Filename = String.Empty;
        this.ExtensionFilter = extensionFilter;
    }

    public void Start()
    {
        string path = GameResources.GetOverridePath(System.IO.Path.GetFileName(Filename));
        if (!String.IsNullOrEmpty(path))
        {
            Filename = path;
        }
    }
}
