/*
 * Configures a GameDataLookupType for global scripts: .globalscript files under
 * DesignSource/GlobalScripts/Scripts, a GlobalScriptLookup.xml cache, overrides from
 * Override/GlobalScripts/Scripts, and GlobalScriptBundle bundles from the /Design/GlobalScripts
 * subdirectory shared with expressions and preferences.
 */
using System;
using UnityEngine;

public class GameDataLookupTypeGlobalScript : GameDataLookupType<OEIFormats.GlobalScripts.GlobalScriptData, Onyx.GlobalScriptBundle>
{
    public GameDataLookupTypeGlobalScript()
    {
    }

    public override string SourceExtension { get { return ".globalscript"; } }
    protected override string CacheFile { get { return "DesignSource/GameDataFormats/Cache/GlobalScriptLookup.xml"; } }
    protected override int CacheSize { get { return 120; } }
    protected override string SourceDirectory { get { return "DesignSource/GlobalScripts/Scripts"; } }
    protected override string BundleSubDirectory { get { return "/Design/GlobalScripts"; } }
    protected override string OverrideDirectory { get { return "Override/GlobalScripts/Scripts"; } }

    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        OEIFormats.GlobalScripts.GlobalScriptData data = OEIFormats.GlobalScripts.GlobalScriptData.Load(filename);
        // When loading returns null, the id falls back to Guid.Empty and the package to 1.
        if (data != null)
        {
            id = data.ID;
            package = data.Package;
        }
        else
        {
            id = System.Guid.Empty;
            package = 1;
        }
    }

    public override Onyx.GlobalScriptBundle LoadJson(string filename)
    {
        return Onyx.GlobalScriptBundle.LoadJson(filename);
    }
}
