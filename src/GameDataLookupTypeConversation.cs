/*
 * Supplies the conversation settings for the generic lookup base: source file extension, cache
 * file and size, and the source, bundle and override directories. GetEntryDataFromFile pulls the
 * identifying id and package out of a conversation source file, while LoadJson hands bundle
 * loading to ConversationBundle.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using OEIFormats;
using OEIFormats.FlowCharts.Conversations;
using OEIFormats.Localization;
using OEIFormats.Tools;
using Onyx;
using System;

public class GameDataLookupTypeConversation : GameDataLookupType<ConversationData, ConversationBundle>
{
    public GameDataLookupTypeConversation()
    {
    }

    public override string SourceExtension
    {
        get { return ".conversation"; }
    }

    protected override string CacheFile
    {
        get { return "DesignSource/GameDataFormats/Cache/ConversationLookup.xml"; }
    }

    protected override int CacheSize
    {
        get { return 1000; }
    }

    protected override string SourceDirectory
    {
        get { return "DesignSource/Conversations"; }
    }

    /// <summary>
    /// Unlike the source and override directories, this path starts with a slash.
    /// </summary>
    protected override string BundleSubDirectory
    {
        get { return "/Design/Conversations"; }
    }

    protected override string OverrideDirectory
    {
        get { return "Override/Conversations"; }
    }

    /// <summary>
    /// Loads the conversation file only to read its id and package. When ConversationData.Load
    /// returns null, both out values still get assigned: Guid.Empty and package 1.
    /// </summary>
    public override void GetEntryDataFromFile(string filename, out Guid id, out uint package)
    {
        ConversationData tempConversationData = ConversationData.Load(filename);
        if (tempConversationData != null)
        {
            id = tempConversationData.ID;
            package = tempConversationData.Package;
        }
        else
        {
            id = Guid.Empty;
            package = 1;
        }
    }

    public override ConversationBundle LoadJson(string filename)
    {
        return ConversationBundle.LoadJson(filename);
    }
}
