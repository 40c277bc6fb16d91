/*
 * Configures a GameDataLookupType for global expression data: .globalexpression source files under
 * DesignSource/GlobalScripts/Expressions, a cache in its own XML file, and GlobalScriptBundle
 * bundles read from the /Design/GlobalScripts subdirectory that the preference and script lookups
 * also use.
 */
using System;
using UnityEngine;

public class GameDataLookupTypeGlobalExpression : GameDataLookupType<OEIFormats.GlobalScripts.GlobalExpressionData, Onyx.GlobalScriptBundle>
{
    public GameDataLookupTypeGlobalExpression()
    {
    }

    public override string SourceExtension { get { return ".globalexpression"; } }
    protected override string CacheFile { get { return "DesignSource/GameDataFormats/Cache/GlobalExpressionLookup.xml"; } }
    protected override int CacheSize {get{ return 120; }}
    protected override string SourceDirectory { get { return "DesignSource/GlobalScripts/Expressions"; } }
    protected override string BundleSubDirectory { get { return "/Design/GlobalScripts"; } }
    protected override string OverrideDirectory { get { return "Override/GlobalScripts/Expressions"; } }

    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        OEIFormats.GlobalScripts.GlobalExpressionData data = OEIFormats.GlobalScripts.GlobalExpressionData.Load(filename);
        // If the file fails to load, the entry gets Guid.Empty and package 1 rather than an error.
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
