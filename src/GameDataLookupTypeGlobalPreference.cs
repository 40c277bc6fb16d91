/*
 * Configures a GameDataLookupType for global preference data: .globalpreference files under
 * DesignSource/GlobalScripts/Preferences, a GlobalPreferenceLookup.xml cache, overrides from
 * Override/GlobalScripts/Preferences, and GlobalScriptBundle bundles from the
 * /Design/GlobalScripts subdirectory shared with expressions and scripts.
 */
using System;
using UnityEngine;

public class GameDataLookupTypeGlobalPreference : GameDataLookupType<OEIFormats.GlobalScripts.GlobalPreferenceData, Onyx.GlobalScriptBundle>
{
    public GameDataLookupTypeGlobalPreference()
    {
    }

    public override string SourceExtension { get { return ".globalpreference"; } }
    protected override string CacheFile { get { return "DesignSource/GameDataFormats/Cache/GlobalPreferenceLookup.xml"; } }
    protected override int CacheSize { get { return 120; } }
    protected override string SourceDirectory { get { return "DesignSource/GlobalScripts/Preferences"; } }
    protected override string BundleSubDirectory { get { return "/Design/GlobalScripts"; } }
    protected override string OverrideDirectory { get { return "Override/GlobalScripts/Preferences"; } }

    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        OEIFormats.GlobalScripts.GlobalPreferenceData data = OEIFormats.GlobalScripts.GlobalPreferenceData.Load(filename);
        // A file that does not load still yields a result: Guid.Empty as the id and package 1.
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
