/*
 * Supplies the chatter settings for the generic lookup base: source file extension, cache file and
 * size, and the source, bundle and override directories. GetEntryDataFromFile reads the id and
 * package from a chatter source file, and LoadJson delegates bundle loading to ChatterBundle.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OEIFormats;
using OEIFormats.FlowCharts.Chatter;
using OEIFormats.Localization;
using OEIFormats.Tools;
using Onyx;
using System;

public class GameDataLookupTypeChatter : GameDataLookupType<ChatterData, ChatterBundle>
{
    public GameDataLookupTypeChatter()
    {
    }

    public override string SourceExtension
    {
        get { return ".chatter"; }
    }

    protected override string CacheFile
    {
        get { return "DesignSource/GameDataFormats/Cache/ChatterLookup.xml"; }
    }

    protected override int CacheSize
    {
        get { return 1000; }
    }

    protected override string SourceDirectory
    {
        get { return "DesignSource/Chatter"; }
    }

    protected override string BundleSubDirectory
    {
        get { return "/Design/Chatter"; }
    }

    protected override string OverrideDirectory
    {
        get { return "Override/Chatter"; }
    }

    /// <summary>
    /// Reads the id and package stored in a chatter file. If ChatterData.Load returns null, it
    /// still assigns both out values, using Guid.Empty and package 1.
    /// </summary>
    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        ChatterData tempChatterData = ChatterData.Load(filename);
        if (tempChatterData != null)
        {
            id = tempChatterData.ID;
            package = tempChatterData.Package;
        }
        else
        {
            id = Guid.Empty;
            package = 1;
        }
    }

    public override ChatterBundle LoadJson(string filename)
    {
        return ChatterBundle.LoadJson(filename);
    }
}
