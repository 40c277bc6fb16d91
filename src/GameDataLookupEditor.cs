/*
 * Holds the eight content lookups and keeps them current from a background loop. The static
 * constructor creates every lookup before any member is used. UpdateThread refreshes them in a
 * fixed order on each pass and sets CurrentLookup so the status properties can report which one is
 * working. The query methods route a DataObjectType or an id to the matching lookup.
 */
using OEIFormats.Tools;
using Onyx;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class GameDataLookupEditor
{
    static Thread m_updateThread = null;
	/// <summary>
	/// Abort flag shared by the loop and every UpdateLookup call. The loop tests it at the top of
	/// each pass, after the sleep and between lookups, so setting it ends work at the next of those
	/// checks.
	/// </summary>
	static ValueTypeReference<bool> m_updateThreadSigAbort = new ValueTypeReference<bool>();

    /// <summary>
    /// Passed to Thread.Sleep as milliseconds, so each pass starts only after a 5 second wait.
    /// </summary>
    const long MinUpdateThreadTime = 5000;
    static Stopwatch s_updateThreadStopwatch = new Stopwatch();

    static public float ToolsUpdateTime = 5;
    static public float ToolsUpdateTimer = 0;

    /// <summary>
    /// These four report on the lookup the update thread is running; when none is running they give
    /// "Waiting", FindNewFiles, 0 and 0.
    /// </summary>
    static public string CurrentUpdateType { get { var lookup = CurrentLookup; return lookup == null ? "Waiting" : lookup.SourceExtension; } }
    static public GameDataLookupType.TaskType CurrentTask { get { var lookup = CurrentLookup; return lookup == null ? GameDataLookupType.TaskType.FindNewFiles : lookup.CurrentTask; } }
    static public int CurrentProgress { get { var lookup = CurrentLookup; return lookup == null ? 0 : lookup.CurrentProgress; } }
    static public int CurrentTotal { get { var lookup = CurrentLookup; return lookup == null ? 0 : lookup.CurrentTotal; } }

    /// <summary>
    /// Written only by UpdateThread: set before each lookup's refresh and cleared after the last
    /// one.
    /// </summary>
    private static GameDataLookupType CurrentLookup { get; set; }

    public static GameDataLookupTypeGameData GameDataLookup { get; private set; } 
    public static GameDataLookupTypeDecisionTree AIDecisionTreeLookup { get; private set; }
    public static GameDataLookupTypeConversation ConversationLookup { get; private set; }
    public static GameDataLookupTypeQuest QuestLookup { get; private set; }
    public static GameDataLookupTypeChatter ChatterLookup { get; private set; }
    public static GameDataLookupTypeGlobalScript GlobalScriptLookup { get; private set; }
    public static GameDataLookupTypeGlobalExpression GlobalExpressionLookup { get; private set; }
    public static GameDataLookupTypeGlobalPreference GlobalPreferenceLookup { get; private set; }

    /// <summary>
    /// The runtime runs this once before any static member is used, so callers never see a null
    /// lookup property.
    /// </summary>
    static GameDataLookupEditor()
    {
        Init();
    }

    private static void Init()
    {
        GameDataLookup = new GameDataLookupTypeGameData();
        AIDecisionTreeLookup = new GameDataLookupTypeDecisionTree();
        ConversationLookup = new GameDataLookupTypeConversation();
        QuestLookup = new GameDataLookupTypeQuest();
        ChatterLookup = new GameDataLookupTypeChatter();
        GlobalScriptLookup = new GameDataLookupTypeGlobalScript();
        GlobalExpressionLookup = new GameDataLookupTypeGlobalExpression();
        GlobalPreferenceLookup = new GameDataLookupTypeGlobalPreference();
    }

    private static void RestartFileThread()
    {
    }

    /// <summary>
    /// Does nothing when the file is missing; otherwise all eight lookups receive the same path,
    /// whatever kind of file it is.
    /// </summary>
    static void OnReloadGameDataFile(string filename)
    {
        if (File.Exists(filename))
        {
            GameDataLookup.Reload(filename);
            AIDecisionTreeLookup.Reload(filename);
            ConversationLookup.Reload(filename);
            QuestLookup.Reload(filename);
            ChatterLookup.Reload(filename);
            GlobalScriptLookup.Reload(filename);
            GlobalExpressionLookup.Reload(filename);
            GlobalPreferenceLookup.Reload(filename);
        }
    }

    /// <summary>
    /// Blocks its caller until the abort flag is set. Each pass sleeps, then refreshes the lookups
    /// one after another, passing false and the shared flag to every call.
    /// </summary>
    public static void UpdateThread()
    {
        while (!m_updateThreadSigAbort)
        {
            Thread.Sleep((int)MinUpdateThreadTime);
            s_updateThreadStopwatch.Reset();
            s_updateThreadStopwatch.Start();

            // Checked after the sleep so that an abort raised during the 5 second wait skips the
            // whole pass.
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the game data
            CurrentLookup = GameDataLookup;
            GameDataLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the decision tree
            CurrentLookup = AIDecisionTreeLookup;
            AIDecisionTreeLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the conversations
            CurrentLookup = ConversationLookup;
            ConversationLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the quests
            CurrentLookup = QuestLookup;
            QuestLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the chatter
            CurrentLookup = ChatterLookup;
            ChatterLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the global scripts
            CurrentLookup = GlobalScriptLookup;
            GlobalScriptLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the global expressions
            CurrentLookup = GlobalExpressionLookup;
            GlobalExpressionLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // Stop if the thread requested us to stop
            if (m_updateThreadSigAbort)
            {
                break;
            }

            // Build the global preferences
            CurrentLookup = GlobalPreferenceLookup;
            // CurrentLookup is cleared after this last refresh, so the status shows "Waiting"
            // until the next pass. No abort check follows because the loop condition tests the
            // flag before the next pass starts.
            GlobalPreferenceLookup.UpdateLookup(false, m_updateThreadSigAbort);

            // We aren't doing any build tasks
            CurrentLookup = null;
        }

        CurrentLookup = null;
    }

    /// <summary>
    /// Maps only conversation, quest, chatter, decision tree and game data to a command string.
    /// Global scripts, expressions, preferences and None throw NotImplementedException.
    /// </summary>
    public static string GetObsidianToolsOpenCommand(DataObjectType dataType)
    {
        switch (dataType)
        {
            case DataObjectType.Conversation:
                return "OPEN_CONVERSATION";
            case DataObjectType.Quest:
                return "OPEN_QUEST";
            case DataObjectType.Chatter:
                return "OPEN_CHATTER";
            case DataObjectType.DecisionTree:
                return "OPEN_AI_DECISION_TREE";
            case DataObjectType.GameData:
                return "OPEN_GAME_DATA";
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Routes the request to the lookup for the given type; None and any other unlisted value
    /// throw, with the type named in the message.
    /// </summary>
    public static List<GameDataEntry> GetEntries(DataObjectType dataType)
    {
        switch (dataType)
        {
            case DataObjectType.Conversation:
                return ConversationLookup.GetEntries();
            case DataObjectType.DecisionTree:
                return AIDecisionTreeLookup.GetEntries();
            case DataObjectType.GameData:
                return GameDataLookup.GetEntries();
            case DataObjectType.GlobalExpression:
                return GlobalExpressionLookup.GetEntries();
            case DataObjectType.GlobalPreference:
                return GlobalPreferenceLookup.GetEntries();
            case DataObjectType.GlobalScript:
                return GlobalScriptLookup.GetEntries();
            case DataObjectType.Quest:
                return QuestLookup.GetEntries();
            case DataObjectType.Chatter:
                return ChatterLookup.GetEntries();
            default:
                throw new NotImplementedException($"GetEntries does not support dataType '{dataType}'.");
        }
    }

    /// <summary>
    /// Asks the lookups in a fixed order and returns the first one that holds the id. An id held by
    /// two lookups is therefore reported as the earlier type, with game data first. None means no
    /// lookup has the id.
    /// </summary>
    public static DataObjectType GetDataObjectType(Guid id)
    {
        if (GameDataLookup.HasEntry(id))
        {
            return DataObjectType.GameData;
        }

        if (AIDecisionTreeLookup.HasEntry(id))
        {
            return DataObjectType.DecisionTree;
        }

        if (ConversationLookup.HasEntry(id))
        {
            return DataObjectType.Conversation;
        }

        if (QuestLookup.HasEntry(id))
        {
            return DataObjectType.Quest;
        }

        if (ChatterLookup.HasEntry(id))
        {
            return DataObjectType.Chatter;
        }

        if (GlobalScriptLookup.HasEntry(id))
        {
            return DataObjectType.GlobalScript;
        }

        if (GlobalExpressionLookup.HasEntry(id))
        {
            return DataObjectType.GlobalExpression;
        }

        if (GlobalPreferenceLookup.HasEntry(id))
        {
            return DataObjectType.GlobalPreference;
        }

        return DataObjectType.None;
    }

    /// <summary>
    /// Only game data applies the type filter. A null or empty filter, or any other data type,
    /// falls back to the unfiltered list, so a filter passed with Quest is ignored.
    /// </summary>
    public static List<GameDataEntry> GetEntries(DataObjectType dataType, Guid[] gameDataTypes)
    {
        if (gameDataTypes == null || gameDataTypes.Length == 0)
        {
            return GetEntries(dataType);
        }

        if (dataType == DataObjectType.GameData)
        {
            return GameDataLookup.GetEntries(gameDataTypes);
        }

        return GetEntries(dataType);
    }

    /// <summary>
    /// Unlike GetEntries, an unhandled type throws with no message; this includes None.
    /// </summary>
    public static GameDataEntry GetEntry(DataObjectType dataType, Guid id)
    {
        switch (dataType)
        {
            case DataObjectType.Conversation:
                return ConversationLookup.GetEntry(id);
            case DataObjectType.DecisionTree:
                return AIDecisionTreeLookup.GetEntry(id);
            case DataObjectType.Chatter:
                return ChatterLookup.GetEntry(id);
            case DataObjectType.GameData:
                return GameDataLookup.GetEntry(id);
            case DataObjectType.GlobalExpression:
                return GlobalExpressionLookup.GetEntry(id);
            case DataObjectType.GlobalPreference:
                return GlobalPreferenceLookup.GetEntry(id);
            case DataObjectType.GlobalScript:
                return GlobalScriptLookup.GetEntry(id);
            case DataObjectType.Quest:
                return QuestLookup.GetEntry(id);
            default:
                throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Returns an empty string when the lookup has no entry for the id, but still throws for a type
    /// that GetEntry does not handle, such as None.
    /// </summary>
    public static String GetDisplayName(DataObjectType dataType, System.Guid id)
    {
        var entry = GetEntry(dataType, id);
        if (entry != null)
        {
            return entry.DisplayName;
        }

        return String.Empty;
    }

    /// <summary>
    /// Only the game data lookup's bundle cache is cleared; the other seven lookups are left as
    /// they are.
    /// </summary>
    public static void ClearBundleCache(string bundleName)
    {
        GameDataLookup.ClearBundleCache(bundleName);
    }
}
