/*
 * Supplies the AI decision tree settings for the generic lookup base: source file extension, cache
 * file and size, and the source, bundle and override directories. GetEntryDataFromFile takes the
 * id and package from a decision tree source file, and LoadJson passes bundle loading to
 * AIDecisionTreeBundle.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OEIFormats;
using OEIFormats.FlowCharts.AI;
using OEIFormats.Localization;
using OEIFormats.Tools;
using Onyx;
using System;
using Game.AI;

public class GameDataLookupTypeDecisionTree : GameDataLookupType<AIDecisionTreeData, AIDecisionTreeBundle>
{

    public GameDataLookupTypeDecisionTree()
    {
    }

    public override string SourceExtension
    {
        get { return ".aidecisiontree"; }
    }

    protected override string CacheFile
    {
        get { return "DesignSource/GameDataFormats/Cache/DecisionTreeLookup.xml"; }
    }

    protected override int CacheSize
    {
        get { return 1000; }
    }

    /// <summary>
    /// The source, bundle and override paths all nest under an AI/AIDecisionTrees folder, unlike
    /// the single-level chatter and conversation folders.
    /// </summary>
    protected override string SourceDirectory
    {
        get { return "DesignSource/AI/AIDecisionTrees"; }
    }

    protected override string BundleSubDirectory
    {
        get { return "/Design/AI/AIDecisionTrees"; }
    }

    protected override string OverrideDirectory
    {
        get { return "Override/AI/AIDecisionTrees"; }
    }

    /// <summary>
    /// Reads the id and package from a decision tree file. If AIDecisionTreeData.Load returns null,
    /// it falls back to Guid.Empty and package 1, so the out values are always set.
    /// </summary>
    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        AIDecisionTreeData tempDecisionTreeData = AIDecisionTreeData.Load(filename);
        if (tempDecisionTreeData != null)
        {
            id = tempDecisionTreeData.ID;
            package = tempDecisionTreeData.Package;
        }
        else
        {
            id = Guid.Empty;
            package = 1;
        }
    }

    public override AIDecisionTreeBundle LoadJson(string filename)
    {
        return AIDecisionTreeBundle.LoadJson(filename);
    }
}
