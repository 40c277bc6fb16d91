/*
 * Configures a GameDataLookupType for quests: .quest files under DesignSource/Quests, a
 * QuestLookup.xml cache, bundles from /Design/Quests and overrides from Override/Quests, with each
 * bundle read through QuestBundle.LoadJson.
 */
using System;
using UnityEngine;

public class GameDataLookupTypeQuest : GameDataLookupType<OEIFormats.FlowCharts.Quests.QuestData, QuestBundle>
{
    public GameDataLookupTypeQuest()
    {
    }

    public override string SourceExtension { get { return ".quest"; } }
    protected override string CacheFile { get { return "DesignSource/GameDataFormats/Cache/QuestLookup.xml"; } }
    protected override int CacheSize { get { return 120; } }
    protected override string SourceDirectory { get { return "DesignSource/Quests"; } }
    protected override string BundleSubDirectory
    {
        get { return "/Design/Quests"; }
    }

    protected override string OverrideDirectory { get { return "Override/Quests"; } }

    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        OEIFormats.FlowCharts.Quests.QuestData data = OEIFormats.FlowCharts.Quests.QuestData.Load(filename);
        // A quest file that fails to load gives Guid.Empty and package 1 instead of throwing.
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

    public override QuestBundle LoadJson(string filename)
    {
        return QuestBundle.LoadJson(filename);
    }
}
