/*
 * Keeps the game-wide session state: options mirrored into a versioned save record, combat
 * detection with its reasons and timers, autopause rules, objects kept across scene loads, Trial
 * of Iron saving, and the reset used for the front end or a loaded game. Most members are static,
 * and one MonoBehaviour instance reached through Instance runs Awake, Update and teardown. Before
 * a save, PreSave copies the live GameMode options into m_persistentGameState, which Save and
 * SaveJson then write. Load reads a given version back into that record, and PostLoad pushes it
 * into the options again. On each frame Update rebuilds the combat flags in
 * UpdateIsInCombatAndGameOver, fires combat start and end, schedules autopauses and counts down to
 * the death window.
 */
using UnityEngine;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Game;
using Game.GameData;
using Game.UI;
using Newtonsoft.Json;

namespace Game
{
[System.Serializable, ScriptEventTypeAttribute(ScriptEvent.ScriptEvents.OnLevelLoaded), ScriptEventTypeAttribute(ScriptEvent.ScriptEvents.OnSceneEntered)]
public partial class GameState : UnityEngine.MonoBehaviour, Onyx.IPersistentData, Onyx.IPersistentDataJson
{
    static public readonly Guid TypeID = new Guid("b7d08627-2aa9-48c7-86cd-87533437c79a");
    /// <summary>
    /// Version of the layout that Save writes. Load dispatches on the version stored with the data.
    /// So when a value is added to Save, this number goes up, and a matching LoadVersionN and
    /// switch case are added while the older readers stay as they are.
    /// </summary>
    public const int SaveVersion = 8;
    public virtual Guid GetTypeID() { return TypeID; }
    public virtual int GetSaveVersion() { return SaveVersion; }
    /// <summary>
    /// Set from the version argument at the start of Load, before it dispatches to a reader.
    /// </summary>
    [System.NonSerialized]
    private int m_loadVersion;

    public TextAsset TrialOfIronReadme;

    /// <summary>
    /// Plain record of everything Save and Load move through the stream. Every field is
    /// NonSerialized, so Unity and .NET serialization skip them all, and the only way in or out is
    /// the explicit Save, SaveJson and LoadVersionN code.
    /// </summary>
    [System.Serializable]
    private class PersistentData
    {
        public PersistentData() { }

        /// <summary>
        /// Restores the defaults that every LoadVersionN relies on. Each loader calls Clear first
        /// and then reads only the fields its version contains, so a field missing from an older
        /// save keeps the value set here. For example, a version 4 save has no m_levelScaleUpOnly
        /// and loads with false, and any save older than version 7 loads with
        /// TacticalMode.Disabled.
        /// </summary>
        public void Clear()
        {
            m_difficulty = GameDifficulty.Easy;
            m_trialOfIron = false;
            m_expertMode = false;
            m_levelScaling = LevelScalingOption.All;
            m_levelScaleUpOnly = false;
            m_AutosaveCycleNumber = 0;
            m_cachedPlayerLevel = 0;
            CheatsEnabled = false;
            IgnoreResourceLimits = false;
            WordCountSeen = 0;
            UnlockPets = false;
            m_showCompletedQuests = true;
            m_useDifficultyQuestSorting = true;
            m_useClassicQuestGrouping = true;
            m_enabledGodChallenges.Clear();
            m_tacticalMode = Game.GameData.TacticalMode.Disabled;
            PreviousScene = MapGameData.Empty;
        }

        [NonSerialized]
        public GameDifficulty m_difficulty;
        /// <summary>
        /// Not reset by Clear. Every LoadVersionN reads it from the stream right after the
        /// difficulty, so it is overwritten on each load.
        /// </summary>
        [NonSerialized]
        public Game.GameData.DifficultyScaler m_activeScalers;
        [NonSerialized]
        public bool m_trialOfIron = false;
        [NonSerialized]
        public bool m_expertMode = false;
        [NonSerialized]
        public LevelScalingOption m_levelScaling = LevelScalingOption.All;
        [NonSerialized]
        public bool m_levelScaleUpOnly = false;
        [NonSerialized]
        public int m_AutosaveCycleNumber = 0;
        [NonSerialized]
        public int m_cachedPlayerLevel = 0;

        [NonSerialized]
        public bool CheatsEnabled = false;
        [NonSerialized]
        public bool IgnoreResourceLimits = false;
        [NonSerialized]
        public int WordCountSeen = 0;
        [NonSerialized]
        public bool UnlockPets = false;
        [NonSerialized]
        public bool m_showCompletedQuests = true;
        [NonSerialized]
        public bool m_useDifficultyQuestSorting = true;
        [NonSerialized]
        public bool m_useClassicQuestGrouping = true;
        [NonSerialized]
        public List<GodChallengeGameData> m_enabledGodChallenges = new List<GodChallengeGameData>();
        [NonSerialized]
        public Game.GameData.TacticalMode m_tacticalMode;

        /// <summary>
        /// Starts as MapGameData.Empty rather than null. Save writes Guid.Empty when it is null, so
        /// the stream always holds exactly one Guid here.
        /// </summary>
        [NonSerialized]
        public MapGameData PreviousScene = MapGameData.Empty;
    }

    /// <summary>
    /// The single record that the m_-named properties and several public properties below forward
    /// to. Assignments such as those in PreSave therefore land directly in the object that Save
    /// writes.
    /// </summary>
    [HideInInspector]
    private PersistentData m_persistentGameState = new PersistentData();

    /// <summary>
    /// The m_-prefixed members from here down are properties, not fields, and each forwards to the
    /// matching member of m_persistentGameState. PreSave and PostLoad use these short names to read
    /// and write the persisted copy. The public Difficulty, TrialOfIron and similar properties
    /// further down forward to the live GameMode in Option instead.
    /// </summary>
    public DifficultyScaler m_activeScalers
    {
        get { return m_persistentGameState.m_activeScalers; }
        set { m_persistentGameState.m_activeScalers = value; }
    }

    private GameDifficulty m_difficulty
    {
        get { return m_persistentGameState.m_difficulty; }
        set { m_persistentGameState.m_difficulty = value; }
    }

    private bool m_trialOfIron
    {
        get { return m_persistentGameState.m_trialOfIron; }
        set { m_persistentGameState.m_trialOfIron = value; }
    }

    private bool m_expertMode
    {
        get { return m_persistentGameState.m_expertMode; }
        set { m_persistentGameState.m_expertMode = value; }
    }

    private LevelScalingOption m_levelScaling
    {
        get { return m_persistentGameState.m_levelScaling; }
        set { m_persistentGameState.m_levelScaling = value; }
    }

    private bool m_levelScaleUpOnly
    {
        get { return m_persistentGameState.m_levelScaleUpOnly; }
        set { m_persistentGameState.m_levelScaleUpOnly = value; }
    }
    //AutosaveCycleNumber also needs to be saved.
    private int m_AutosaveCycleNumber
    {
        get { return m_persistentGameState.m_AutosaveCycleNumber; }
        set { m_persistentGameState.m_AutosaveCycleNumber = value; }
    }

    private int m_cachedPlayerLevel
    {
        get { return m_persistentGameState.m_cachedPlayerLevel; }
        set { m_persistentGameState.m_cachedPlayerLevel = value; }
    }

    /// <summary>
    /// Unlike Difficulty or TrialOfIron, this value and the next few have no counterpart in Option
    /// and live only in the persisted record. PreSave and PostLoad therefore leave them alone, and
    /// they travel with the save unchanged. Reset sets CheatsEnabled and IgnoreResourceLimits back
    /// to false.
    /// </summary>
    public bool CheatsEnabled
    {
        get
        {
            return m_persistentGameState.CheatsEnabled;
        }

        set
        {
            m_persistentGameState.CheatsEnabled = value;
        }
    }
    public bool IgnoreResourceLimits
    {
        get
        {
            return m_persistentGameState.IgnoreResourceLimits;
        }

        set
        {
            m_persistentGameState.IgnoreResourceLimits = value;
        }
    }
    /// <summary>
    /// Running total increased by CountWords, one per counted word, and saved with the game as an
    /// int.
    /// </summary>
    public int WordCountSeen
    {
        get
        {
            return m_persistentGameState.WordCountSeen;
        }

        set
        {
            m_persistentGameState.WordCountSeen = value;
        }
    }
    public bool UnlockPets
    {
        get
        {
            return m_persistentGameState.UnlockPets;
        }

        set
        {
            m_persistentGameState.UnlockPets = value;
        }
    }
    public bool m_showCompletedQuests
    {
        get
        {
            return m_persistentGameState.m_showCompletedQuests;
        }

        set
        {
            m_persistentGameState.m_showCompletedQuests = value;
        }
    }
    public bool m_useDifficultyQuestSorting
    {
        get
        {
            return m_persistentGameState.m_useDifficultyQuestSorting;
        }

        set
        {
            m_persistentGameState.m_useDifficultyQuestSorting = value;
        }
    }
    public bool m_useClassicQuestGrouping
    {
        get
        {
            return m_persistentGameState.m_useClassicQuestGrouping;
        }

        set
        {
            m_persistentGameState.m_useClassicQuestGrouping = value;
        }
    }
    //Ordered copy of the enabled god challenges from the options, saved with the game.
    private List<GodChallengeGameData> m_enabledGodChallenges
    {
        get
        {
            return m_persistentGameState.m_enabledGodChallenges;
        }

        set
        {
            m_persistentGameState.m_enabledGodChallenges = value;
        }
    }

    private Game.GameData.TacticalMode m_tacticalMode
    {
        get { return m_persistentGameState.m_tacticalMode; }
        set {
            m_persistentGameState.m_tacticalMode = value;
        }
    }

    /// <summary>
    /// SetActiveScene moves the map being left into this property. It is stored by ID, and only
    /// version 8 saves restore it, through ResourceManager.
    /// </summary>
    public MapGameData PreviousScene
    {
        get { return m_persistentGameState.PreviousScene; }
        set { m_persistentGameState.PreviousScene = value; }
    }

    #region Persistence
    /// <summary>
    /// Returns true unconditionally, so this object is written with every save.
    /// </summary>
    public virtual bool ShouldSave()
    {
        return true;
    }
    /// <summary>
    /// Writes the record as a flat sequence of values with no names or lengths, except the god
    /// challenge list, which is written as a count followed by one Guid per entry. Readers rely
    /// only on order, so LoadVersion8 has to read exactly this sequence. For example, three enabled
    /// challenges put an int 3 and then three Guids between the quest grouping bool and the
    /// tactical mode enum. Values are taken from m_persistentGameState as it stands, so PreSave has
    /// to run first for the live options to be included.
    /// </summary>
    public virtual void Save(BinaryWriter writer)
    {
        PersistentUtils.WriteEnum(writer, m_persistentGameState.m_difficulty);
        PersistentUtils.WriteEnum(writer, m_persistentGameState.m_activeScalers);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_trialOfIron);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_expertMode);
        PersistentUtils.WriteEnum(writer, m_persistentGameState.m_levelScaling);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_levelScaleUpOnly);
        PersistentUtils.WriteInt(writer, m_persistentGameState.m_AutosaveCycleNumber);
        PersistentUtils.WriteInt(writer, m_persistentGameState.m_cachedPlayerLevel);
        PersistentUtils.WriteBool(writer, m_persistentGameState.CheatsEnabled);
        PersistentUtils.WriteBool(writer, m_persistentGameState.IgnoreResourceLimits);
        PersistentUtils.WriteInt(writer, m_persistentGameState.WordCountSeen);
        PersistentUtils.WriteBool(writer, m_persistentGameState.UnlockPets);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_showCompletedQuests);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_useDifficultyQuestSorting);
        PersistentUtils.WriteBool(writer, m_persistentGameState.m_useClassicQuestGrouping);
        PersistentUtils.WriteInt(writer, m_persistentGameState.m_enabledGodChallenges.Count);
        for (int i = 0; i < m_persistentGameState.m_enabledGodChallenges.Count; i++)
        {
            // Only the ID is stored. On load each ID is resolved back to its data object through
            // ResourceManager.
            PersistentUtils.WriteGuid(writer, m_persistentGameState.m_enabledGodChallenges[i].ID);
        }
        PersistentUtils.WriteEnum(writer, m_persistentGameState.m_tacticalMode);
        // A null scene is written as Guid.Empty, so this slot always takes one Guid and the layout
        // stays fixed.
        if (m_persistentGameState.PreviousScene != null)
        {
            PersistentUtils.WriteGuid(writer, m_persistentGameState.PreviousScene.ID);
        }
        else
        {
            PersistentUtils.WriteGuid(writer, Guid.Empty);
        }
    }

    /// <summary>
    /// Writes the same values as Save, in the same order, as named JSON members. Commas go between
    /// members only, with none after the final PreviousScene entry, and no enclosing braces are
    /// written here. Inside the array a comma goes before every element except the first, so two
    /// challenges give two quoted IDs separated by a single comma.
    /// </summary>
    public virtual void SaveJson(StringBuilder writer)
    {
        PersistentUtils.WriteJsonEnum(writer, "m_difficulty", m_persistentGameState.m_difficulty);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "m_activeScalers", m_persistentGameState.m_activeScalers);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_trialOfIron", m_persistentGameState.m_trialOfIron);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_expertMode", m_persistentGameState.m_expertMode);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "m_levelScaling", m_persistentGameState.m_levelScaling);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_levelScaleUpOnly", m_persistentGameState.m_levelScaleUpOnly);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonInt(writer, "m_AutosaveCycleNumber", m_persistentGameState.m_AutosaveCycleNumber);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonInt(writer, "m_cachedPlayerLevel", m_persistentGameState.m_cachedPlayerLevel);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "CheatsEnabled", m_persistentGameState.CheatsEnabled);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "IgnoreResourceLimits", m_persistentGameState.IgnoreResourceLimits);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonInt(writer, "WordCountSeen", m_persistentGameState.WordCountSeen);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "UnlockPets", m_persistentGameState.UnlockPets);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_showCompletedQuests", m_persistentGameState.m_showCompletedQuests);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_useDifficultyQuestSorting", m_persistentGameState.m_useDifficultyQuestSorting);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonBool(writer, "m_useClassicQuestGrouping", m_persistentGameState.m_useClassicQuestGrouping);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonArrayBegin(writer, "m_enabledGodChallenges");
        for (int i = 0; i < m_persistentGameState.m_enabledGodChallenges.Count; i++)
        {
            if (i != 0)
            {
                PersistentUtils.WriteJsonComma(writer);
            }
            PersistentUtils.WriteJsonArrayValue(writer, m_persistentGameState.m_enabledGodChallenges[i].ID.ToString());
        }
        PersistentUtils.WriteJsonArrayEnd(writer);
        PersistentUtils.WriteJsonComma(writer);
        PersistentUtils.WriteJsonEnum(writer, "m_tacticalMode", m_persistentGameState.m_tacticalMode);
        PersistentUtils.WriteJsonComma(writer);

        if (m_persistentGameState.PreviousScene != null)
        {
            PersistentUtils.WriteJsonGuid(writer, "PreviousScene", m_persistentGameState.PreviousScene.ID);
        }
        else
        {
            PersistentUtils.WriteJsonGuid(writer, "PreviousScene", Guid.Empty);
        }
    }

    /// <summary>
    /// Registers the object with SaveLoadManager before reading, then picks the reader for the
    /// version stored in the save. An unknown version, such as 0 or 9, throws before anything is
    /// read.
    /// </summary>
    public virtual void Load(BinaryReader reader, int version)
    {
        m_loadVersion = version;
        SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
        switch (m_loadVersion)
        {
            //Keep up to date with all save versions.
            case 8:
                LoadVersion8(reader);
                break;
            case 7:
                LoadVersion7(reader);
                break;
            case 6:
                LoadVersion6(reader);
                break;
            case 5:
                LoadVersion5(reader);
                break;
            case 4:
                LoadVersion4(reader);
                break;
            case 3:
                LoadVersion3(reader);
                break;
            case 2:
                LoadVersion2(reader);
                break;
            case 1:
                LoadVersion1(reader);
                break;
            default:
                throw new Exception("Invalid version number " + version.ToString() + " passed into GameState.");
        }
    }

    public virtual void LoadJson(JsonTextReader jsonReader)
    {
	SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    /// <summary>
    /// Mirrors Save value for value. Clear runs first, so anything not in the stream starts from
    /// its default. A version 8 stream differs from version 7 only by the trailing PreviousScene
    /// Guid.
    /// </summary>
    private void LoadVersion8(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_levelScaleUpOnly = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_showCompletedQuests = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useDifficultyQuestSorting = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useClassicQuestGrouping = PersistentUtils.ReadBool(reader);
        // This property and m_persistentGameState name the same list, which Clear has already
        // emptied. It has to be empty here because the loop below reads entries back by index i as
        // it appends them.
        m_enabledGodChallenges.Clear();
        int numGodChallenges = PersistentUtils.ReadInt(reader);
        for (int i = 0; i < numGodChallenges; i++)
        {
            // A Guid that no longer resolves to a GodChallengeGameData is replaced with
            // GodChallengeGameData.Empty rather than dropped, so the list length still matches the
            // count read from the stream.
            m_persistentGameState.m_enabledGodChallenges.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GodChallengeGameData);
            if (m_persistentGameState.m_enabledGodChallenges[i] == null)
            {
                m_persistentGameState.m_enabledGodChallenges[i] = GodChallengeGameData.Empty;
            }
        }
        m_persistentGameState.m_tacticalMode = (Game.GameData.TacticalMode)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.TacticalMode));
        // Any lookup that does not give a MapGameData leaves PreviousScene as MapGameData.Empty
        // rather than null.
        m_persistentGameState.PreviousScene = ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as MapGameData;
        if (m_persistentGameState.PreviousScene == null)
        {
            m_persistentGameState.PreviousScene = MapGameData.Empty;
        }
    }

    /// <summary>
    /// Same layout as version 8 without the final PreviousScene Guid, so PreviousScene keeps the
    /// MapGameData.Empty set by Clear.
    /// </summary>
    private void LoadVersion7(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_levelScaleUpOnly = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_showCompletedQuests = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useDifficultyQuestSorting = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useClassicQuestGrouping = PersistentUtils.ReadBool(reader);
        m_enabledGodChallenges.Clear();
        int numGodChallenges = PersistentUtils.ReadInt(reader);
        for (int i = 0; i < numGodChallenges; i++)
        {
            m_persistentGameState.m_enabledGodChallenges.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GodChallengeGameData);
            if (m_persistentGameState.m_enabledGodChallenges[i] == null)
            {
                m_persistentGameState.m_enabledGodChallenges[i] = GodChallengeGameData.Empty;
            }
        }
        m_persistentGameState.m_tacticalMode = (Game.GameData.TacticalMode)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.TacticalMode));
    }

    /// <summary>
    /// Version 6 ends after the god challenge list, so m_tacticalMode stays at
    /// TacticalMode.Disabled from Clear.
    /// </summary>
    private void LoadVersion6(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_levelScaleUpOnly = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_showCompletedQuests = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useDifficultyQuestSorting = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useClassicQuestGrouping = PersistentUtils.ReadBool(reader);
        m_enabledGodChallenges.Clear();
        int numGodChallenges = PersistentUtils.ReadInt(reader);
        for (int i = 0; i < numGodChallenges; i++)
        {
            m_persistentGameState.m_enabledGodChallenges.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GodChallengeGameData);
            if (m_persistentGameState.m_enabledGodChallenges[i] == null)
            {
                m_persistentGameState.m_enabledGodChallenges[i] = GodChallengeGameData.Empty;
            }
        }
    }

    /// <summary>
    /// Ends after the three quest display bools. The god challenge list stays empty and tactical
    /// mode stays disabled.
    /// </summary>
    private void LoadVersion5(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_levelScaleUpOnly = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_showCompletedQuests = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useDifficultyQuestSorting = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useClassicQuestGrouping = PersistentUtils.ReadBool(reader);
    }

    /// <summary>
    /// Same as version 5 but without m_levelScaleUpOnly between m_levelScaling and the autosave
    /// counter. The bytes that version 5 reads as that bool are the start of the int here, so
    /// reading this data with the version 5 reader would shift every later value.
    /// </summary>
    private void LoadVersion4(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_showCompletedQuests = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useDifficultyQuestSorting = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_useClassicQuestGrouping = PersistentUtils.ReadBool(reader);
    }

    /// <summary>
    /// Stops after UnlockPets, so the three quest display bools keep their Clear defaults of true.
    /// </summary>
    private void LoadVersion3(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_levelScaling = (Game.GameData.LevelScalingOption)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.LevelScalingOption));
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
    }

    /// <summary>
    /// Has no level scaling value, so m_levelScaling stays LevelScalingOption.All. Otherwise it
    /// uses the version 3 order minus that one enum.
    /// </summary>
    private void LoadVersion2(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
        m_persistentGameState.UnlockPets = PersistentUtils.ReadBool(reader);
    }

    /// <summary>
    /// Oldest layout: like version 2 but ending at WordCountSeen, so UnlockPets loads as false.
    /// </summary>
    private void LoadVersion1(BinaryReader reader)
    {
        m_persistentGameState.Clear();
        m_persistentGameState.m_difficulty = (Game.GameData.GameDifficulty)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.GameDifficulty));
        m_persistentGameState.m_activeScalers = (Game.GameData.DifficultyScaler)PersistentUtils.ReadEnum(reader, typeof(Game.GameData.DifficultyScaler));
        m_persistentGameState.m_trialOfIron = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_expertMode = PersistentUtils.ReadBool(reader);
        m_persistentGameState.m_AutosaveCycleNumber = PersistentUtils.ReadInt(reader);
        m_persistentGameState.m_cachedPlayerLevel = PersistentUtils.ReadInt(reader);
        m_persistentGameState.CheatsEnabled = PersistentUtils.ReadBool(reader);
        m_persistentGameState.IgnoreResourceLimits = PersistentUtils.ReadBool(reader);
        m_persistentGameState.WordCountSeen = PersistentUtils.ReadInt(reader);
    }

    /// <summary>
    /// Copies the live values from the static Option object into the persisted record before
    /// writing. Only the option-backed values are refreshed here; cheats, word count, autosave
    /// cycle, cached level and previous scene are already held in the record itself. The god
    /// challenge list is rebuilt with Clear and AddRange, so the saved copy keeps the options'
    /// order in its own list.
    /// </summary>
    public void PreSave()
    {
        m_difficulty = Difficulty;
        m_activeScalers = ActiveScalers;
        m_trialOfIron = TrialOfIron;
        m_expertMode = ExpertMode;
        m_levelScaling = this.LevelScaling;
        m_levelScaleUpOnly = LevelScaleUpOnly;
        m_showCompletedQuests = ShowCompletedQuests;
        m_useClassicQuestGrouping = UseClassicQuestGrouping;
        m_useDifficultyQuestSorting = UseDifficultyQuestSorting;
        m_tacticalMode = this.TacticalMode;
        m_enabledGodChallenges.Clear();
        m_enabledGodChallenges.AddRange(Option.EnabledGodChallenges);
    }

    /// <summary>
    /// Reverse of PreSave. It pushes the loaded record back into Option so the loaded difficulty,
    /// scaling, quest display and tactical settings take effect, and replaces the options' god
    /// challenge list with the saved one. It then adjusts old global variable values.
    /// </summary>
    public void PostLoad()
    {
        Difficulty = m_difficulty;
        ActiveScalers = m_activeScalers;
        TrialOfIron = m_trialOfIron;
        ExpertMode = m_expertMode;
        this.LevelScaling = m_levelScaling;
        LevelScaleUpOnly = m_levelScaleUpOnly;
        ShowCompletedQuests = m_showCompletedQuests;
        UseClassicQuestGrouping = m_useClassicQuestGrouping;
        UseDifficultyQuestSorting = m_useDifficultyQuestSorting;
        this.TacticalMode = m_tacticalMode;
        Option.EnabledGodChallenges.Clear();
        IListExtender.AddRange(Option.EnabledGodChallenges, m_enabledGodChallenges);
        FixUpLegacyVariables();
    }

    /// <summary>
    /// Runs only when a GlobalVariables instance exists. Each of the three named variables holding
    /// a value above 100 is set to -1, and values of 100 or less are left alone, so 101 becomes -1
    /// while 100 stays 100.
    /// </summary>
    private void FixUpLegacyVariables()
    {
        if (Onyx.SingletonBehavior<GlobalVariables>.Instance)
        {
            if (Onyx.SingletonBehavior<GlobalVariables>.Instance.GetVariable("n_Eder_Faith_Axis") > 100)
            {
                Onyx.SingletonBehavior<GlobalVariables>.Instance.SetVariable("n_Eder_Faith_Axis", -1);
            }
            if (Onyx.SingletonBehavior<GlobalVariables>.Instance.GetVariable("n_Zahua_Legacy_Axis") > 100)
            {
                Onyx.SingletonBehavior<GlobalVariables>.Instance.SetVariable("n_Zahua_Legacy_Axis", -1);
            }
            if (Onyx.SingletonBehavior<GlobalVariables>.Instance.GetVariable("n_Zahua_Persist_Axis") > 100)
            {
                Onyx.SingletonBehavior<GlobalVariables>.Instance.SetVariable("n_Zahua_Persist_Axis", -1);
            }
        }
    }
    #endregion

    #region Public Static State
    /// <summary>
    /// This flag is set to true by the editor when we're destroying objects as part of a scene load and we don't want other objects to try to do anything in
    /// their OnDestroy routines. This is set back to false at the successful conclusion of a scene load.
    /// </summary>
    public static bool IsDestroyingObjectsViaEditorSceneLoad
    {
        get { return false; }
    }

    /// <summary>
    /// Returns the hash of the player's session ID while a player exists. Without a player it
    /// returns a fresh random non-negative number, so two reads outside a game session usually
    /// differ.
    /// </summary>
    public static int SessionHash
    {
        get
        {
            if (PlayerCharacter != null)
            {
                return PlayerCharacter.SessionID.GetHashCode();
            }
            return OEIRandom.NonNegativeInt();
        }
    }

    public static GameObject LastPersonToUseScriptedInteraction { get; set; }

    /// <summary>
    /// OnCombatStart and OnCombatEnd are fired by the combat code below, OnReset by Reset, and
    /// OnUpdate at the end of Update. The level events are fired from the level loading code.
    /// Events declared without readonly can also be replaced outright by assignment.
    /// </summary>
    public static readonly OnyxEvent OnCombatStart = new OnyxEvent();
    public static readonly OnyxEvent OnCombatEnd = new OnyxEvent();
    public static OnyxEvent<MapGameData> OnLevelUnload = new OnyxEvent<MapGameData>();
    public static OnyxEvent<string> OnLevelLoaded = new OnyxEvent<string>();
    public static OnyxEvent<string> OnSceneEntered = new OnyxEvent<string>();
    public static readonly OnyxEvent<string> OnFinalizeLevelLoaded = new OnyxEvent<string>();
    public static OnyxEvent<string> OnFirstLevelLoaded = new OnyxEvent<string>();
    public static readonly OnyxEvent<ResetStyle> OnReset = new OnyxEvent<ResetStyle>();
    public static readonly OnyxEvent OnResting = new OnyxEvent();
    public static readonly OnyxEvent OnUpdate = new OnyxEvent();
    public static readonly OnyxEvent<Game.GameData.GameDifficulty> OnDifficultyChanged = new OnyxEvent<Game.GameData.GameDifficulty>();
    public static readonly OnyxEvent<Game.GameData.LevelScalingOption> OnLevelScalingChanged = new OnyxEvent<Game.GameData.LevelScalingOption>();
    public static readonly OnyxEvent<Game.GameData.TacticalMode> OnTacticalModeChanged = new OnyxEvent<Game.GameData.TacticalMode>();

    /// <summary>
    /// Null outside a game session. IsInGameSession, SessionHash and the combat update all test it,
    /// and Reset sets it back to null.
    /// </summary>
    public static Player PlayerCharacter = null;
    /// <summary>
    /// Captured in Awake. Until then it is null, so IsMainThread is false on every thread and
    /// AssertIsMainThread throws.
    /// </summary>
    public static Thread MainThread = null;
    /// <summary>
    /// The live option set. The public Difficulty, TrialOfIron and similar properties read and
    /// write it directly, while the persisted record only holds the copy made by PreSave.
    /// </summary>
    public static readonly GameMode Option = new GameMode();
    /// <summary>
    /// Starts from the default mapping; Awake then loads the stored preferences into it with
    /// LoadFromPrefs.
    /// </summary>
    public static ControlMapping Controls = MappedInput.DefaultMapping.Copy();
    public static bool DebugNoMiss = false;
    /// <summary>
    /// Incremented once per Update of the instance; Reset does not clear it.
    /// </summary>
    public static int FrameCount = 0;
    #endregion

    #region Per Game Session Flags

    public bool IsDifficultyStoryTime
    {
        get { return Difficulty == GameDifficulty.StoryTime; }
    }

    static bool s_applicationIsPlaying = true;

    /// <summary>
    /// This flag is set to true when the application is quitting so that other components can perform cleanup code in OnDestroy/OnApplicationQuit, etc
    /// without causing errors.
    /// </summary>
    public static bool isQuittingApplication = false;

    /// <summary>
    /// This flag is set to true when we're loading scenes via the editor scene loading tool (it is not set when launching a game via the editor play button,) so that make-believe saving from the editor loads have the data they need with unique names.
    /// </summary>
    public static bool isLoadingScenesViaEditorTool = false;

    /// <summary>
    /// Compares thread references, so it is true only for the thread that ran Awake.
    /// </summary>
    public static bool IsMainThread { get { return MainThread == Thread.CurrentThread; } }

    /// <summary>
    /// Asserts (throws an exception) if not on the main thread.
    /// </summary>
    public static void AssertIsMainThread()
    {
        if (!IsMainThread)
        {
            throw new NotOnMainThreadException();
        }
    }

    /// <summary>
    /// Refreshes through CheckPlaymode only when called on the main thread; other threads read the
    /// last stored value.
    /// </summary>
    public static bool ApplicationIsPlaying
    {
        get
        {
            if (IsMainThread)
            {
                CheckPlaymode();
            }

            return s_applicationIsPlaying;
        }
    }

    static public void CheckPlaymode()
    {
        s_applicationIsPlaying = true;
    }
    #endregion

    #region options

    /// <summary>
    /// Forwards straight to Option, unlike the private m_difficulty, which holds the persisted
    /// copy. A change made here after PreSave and before Save is not included in that save.
    /// </summary>
    public GameDifficulty Difficulty
    {
        get { return Option.Difficulty; }
        set { Option.Difficulty = value; }
    }

    public DifficultyScaler ActiveScalers
    {
        get { return Option.ActiveScalers; }
        set { Option.ActiveScalers = value; }
    }

    public bool TrialOfIron
    {
        get { return Option.TrialOfIron; }
        set { Option.TrialOfIron = value; }
    }

    public bool ExpertMode
    {
        get { return Option.Expert; }
        set { Option.Expert = value; }
    }

    public LevelScalingOption LevelScaling
    {
        get { return Option.LevelScaling; }
        set { Option.LevelScaling = value; }
    }

    /// <summary>
    /// Stored in GameMode as a bool option flag rather than through a dedicated property.
    /// </summary>
    public bool LevelScaleUpOnly
    {
        get { return Option.GetOption(GameOption.BoolOption.LEVEL_SCALE_UP_ONLY); }
        set { Option.SetOption(GameOption.BoolOption.LEVEL_SCALE_UP_ONLY, value); }
    }

    public bool ShowCompletedQuests
    {
        get { return Option.ShowCompletedQuests; }
        set { Option.ShowCompletedQuests = value; }
    }

    public bool UseDifficultyQuestSorting
    {
        get { return Option.UseDifficultyQuestSorting; }
        set { Option.UseDifficultyQuestSorting = value; }
    }

    public bool UseClassicQuestGrouping
    {
        get { return Option.UseClassicQuestGrouping; }
        set { Option.UseClassicQuestGrouping = value; }
    }

    public Game.GameData.TacticalMode TacticalMode
    {
        get { return Option.TacticalMode; }
        set { Option.TacticalMode = value; }
    }
    #endregion

    #region debug
    /// <summary>
    /// Turn on to see on-screen information.
    /// </summary>
    static public bool ShowDebug = false;
    
    /// <summary>
    /// If set to a file name, all conversation text will be copied to this file.
    /// </summary>
    public string LogConversationsToFile
    {
        // Setting a non-empty path turns logging on, and setting null or empty turns it off. While
        // it is on, CountWords appends each string it receives to this file.
        get { return m_logConversationsToFile; }
        set { m_logConversationsToFile = value; m_logConversations = !string.IsNullOrEmpty(m_logConversationsToFile); }
    }
    bool m_logConversations;
    string m_logConversationsToFile;

    static public bool ShowObjectCountDebug = false;

    static bool s_showBatchProgramDebug = false;
    #endregion    
   
    public static bool LoadedGame { get; set; }
    public static bool NewGame { get; set; }

    public static bool GameComplete { get; set; }

    public static bool IsRestoredLevel { get; set; }

    public static string LoadedFileName { get; set; }

    public static bool IsLoading { get; set; }

    public static bool IsLoadingAutosave { get; set; }

    public static bool IsSoulMemoryEnabled { get; set; }

    public static bool IsInGameSession
    {
        get { return PlayerCharacter != null; }
    }

    public static bool ForceCombatMode { get; set; }
    public static bool PlayerSafeMode { get; set; }

    public static bool PartyDead { get; set; }
    
    public static int NumSceneLoads { get; set; }

    public static bool IsFirstSceneLoad { get { return NumSceneLoads == 0; } }

    public static bool IsWindows32Bit { get; private set; }

    private static bool m_backerBetaMode = false;

    /// <summary>
    /// The setter adds or removes the BackerBeta flag in ProductConfiguration.ActivePackage with a
    /// bitwise or and an and-not, leaving the other package flags unchanged. It then refreshes
    /// every version number label.
    /// </summary>
    public static bool BackerBetaMode
    {
        get { return m_backerBetaMode; }
        set
        {
            m_backerBetaMode = value;
            if (m_backerBetaMode)
            {
                ProductConfiguration.ActivePackage |= ProductPackage.BackerBeta;
            }
            else
            {
                ProductConfiguration.ActivePackage &= ~ProductPackage.BackerBeta;
            }
            UIVersionNumber.UpdateAll();
        }
    }

    /// <summary>
    /// Each read wraps the stored counter modulo Option.MaxAutosaves and writes the wrapped value
    /// back. With MaxAutosaves at 3, Autosave's ++ on a stored 2 reads 2 and stores 3, and the next
    /// read stores and returns 0, so the counter cycles 0, 1, 2.
    /// </summary>
    public int AutosaveCycleNumber
    {
        get
        {
            //The property is to avoid programs where this number gets too big to load and find the save file.
            m_AutosaveCycleNumber %= Option.MaxAutosaves;
            return m_AutosaveCycleNumber;
        }
        set { m_AutosaveCycleNumber = value; }
    }

    /// <summary>
    /// Treats 0 as not yet computed. The first read asks the player's CharacterStatsMutable for
    /// GetMaxLevelCanLevelUpTo and keeps the answer. If there is no stats component, or it reports
    /// 0, the value stays 0 and is looked up again on the next read. Reset writes 0 to force a
    /// fresh lookup.
    /// </summary>
    public int CachedPlayerLevel
    {
        get
        {
            if (m_cachedPlayerLevel == 0)
            {
                CharacterStatsMutable playerStats = ComponentUtils.GetComponent<CharacterStatsMutable>(PlayerCharacter);
                if (playerStats)
                {
                    m_cachedPlayerLevel = playerStats.GetMaxLevelCanLevelUpTo();
                }
            }
            return m_cachedPlayerLevel;
        }
        set { m_cachedPlayerLevel = value; }
    }

    /// <summary>
    /// Turning the flag off hides the batch program display at once. Turning it on only sets the
    /// flag, and Update then draws the display on every frame while it stays set.
    /// </summary>
    public static bool ShowBatchProgramDebug
    {
        get { return s_showBatchProgramDebug; }
        set
        {
            s_showBatchProgramDebug = value;
            if (!s_showBatchProgramDebug)
            {
                CommandLineRun.HideBatchProgramDebug();
            }
        }
    }

    public MapGameData CurrentMap { get; set; }
    /// <summary>
    /// Without a current map, these fall back to the values of MapGameData.Empty instead of reading
    /// through null.
    /// </summary>
    public bool CurrentMapIsInterior { get { return CurrentMap != null ? CurrentMap.Interior : MapGameData.Empty.Interior; } }
    public bool CurrentMapIsWellLit { get { return CurrentMap != null ? CurrentMap.IsWellLit : MapGameData.Empty.IsWellLit; } }
    public bool CouldAccessStashOnLastMap { get; private set; }

    /// <summary>
    /// True if the current map is a sea map, if it has a ship crew, or if the world map player is
    /// sailing. The checks run in that order and stop at the first true one.
    /// </summary>
    public bool IsAtSea
    {
        get
        {
            if (CurrentMapIsSeaMap) { return true; }
            if (CurrentMapHasShipCrew) { return true; }
            if (WorldMapPlayer.Instance != null && WorldMapPlayer.Instance.CurrentTransitMode == WorldMapTransitMode.Sailing) { return true; }
            return false;
        }
    }

    /// <summary>
    /// Indicates whether the current map is a sea map. Calling code should generally
    /// use IsAtSea rather than CurrentMapIsSeaMap.
    /// </summary>
    public bool CurrentMapIsSeaMap
    {
        get { return CurrentMap != null && CurrentMap.IsSeaMap; }
    }

    /// <summary>
    /// Indicates whether the current map is one where the player can see a ship outside the windows.
    /// This is not sufficient to determine if the player can set sail (e.g., because no map exists.)
    /// Calling code should generally use IsAtSea rather than CurrentMapHasShipCrew.
    /// </summary>
    public bool CurrentMapHasShipCrew
    {
        get { return CurrentMap != null && CurrentMap.HasShipCrew; }
    }

    /// <summary>
    /// Returns the instance stored by Awake. If none is stored, it searches with
    /// ResourceManager.FindObjectOfType and caches the result, which is null when no GameState
    /// exists.
    /// </summary>
    public static GameState Instance
    {
        get { 
			if (s_instance == null) {
				s_instance = ResourceManager.FindObjectOfType<GameState>(); //Find if it isn't set to get editor change flows working.
			}
			return s_instance; 
		}
    }

    /// <summary>
    /// FrontEnd is passed when returning to the main menu and LoadedGame when loading a save. Reset
    /// handles them differently for s_firstLoad, the working save data and the analytics end type.
    /// </summary>
    public enum ResetStyle
    {
        FrontEnd = 0,
        LoadedGame = 1,
    }

    /// <summary>
    /// Returns the static session state to a clean start. Random encounters and conversations are
    /// stopped before OnReset fires, and listeners still see the old PlayerCharacter because it is
    /// cleared only afterwards. FrontEnd sets s_firstLoad, which keeps UpdateIsInCombatAndGameOver
    /// idle until a level load clears it, and wipes the working save data. LoadedGame instead sets
    /// s_firstLoad to false and leaves the working save data alone.
    /// </summary>
    public void Reset(ResetStyle style)
    {
        if (Onyx.SingletonBehavior<RandomEncounterManager>.Instance)
        {
            Onyx.SingletonBehavior<RandomEncounterManager>.Instance.OnGameStateReset(style);
        }

        if (Onyx.SingletonBehavior<ConversationManager>.Instance)
        {
            Onyx.SingletonBehavior<ConversationManager>.Instance.KillAll();
        }

        OnReset.Trigger(style);
        PartyDead = false;
        ForceCombatMode = false;
        DebugNoMiss = false;
        PlayerSafeMode = false;
        CheatsEnabled = false;

        AnalyticsManager.Instance.GameSessionEnd(style == ResetStyle.FrontEnd ? AnalyticsManager.EGameEndType.EndFrontend : AnalyticsManager.EGameEndType.EndReload);

        // Combat statics are zeroed directly rather than through EndCombat, so OnCombatEnd does
        // not fire. The next combat update then starts with no previous reasons and detects no end
        // transition for the reset.
        s_isInCombat = InCombatReasons.None;
        s_noSaveInCombatCountdown = 0;
        s_isInTrapTriggeredCombat = false;
        s_outOfCombatTimer = 0f;
        s_inCombatTimer = 0;
        s_combatPauseTimer = 0f;
        s_deadTimer = 0f;

        GameOver = false;
        PlayerCharacter = null;

        LoadedGame = false;
        IsLoadingAutosave = false;
        NewGame = false;
        GameComplete = false;
        IsRestoredLevel = false;
        LoadedFileName = string.Empty;
        // Makes the next finalized level count as the first scene load again, so FinalizeLevelLoad
        // reruns its first-level setup.
        NumSceneLoads = 0;
        IgnoreResourceLimits = false;
        RecipeData.FreeRecipes = false;
        // Drops any pending faded level change, so HasPendingMap turns false and a new
        // ChangeLevelAfterFade request is accepted.
        m_pendingMap = null;
        CachedPlayerLevel = 0;

        if (style == ResetStyle.FrontEnd)
        {
            s_firstLoad = true;
            SaveLoadManager.ClearWorkingSaveData();
        }
        else
        {
            s_firstLoad = false;
        }

        GameInput.DisableInput = false;
        GameInput.EndBlockAllKeys();
        UICamera.DisableSelectionInput = false;
        SceneLoadManager.Instance.ResetGameState();

        BigHeads.Reset();

        if (Onyx.SingletonBehavior<PartyManager>.Instance)
        {
            Onyx.SingletonBehavior<PartyManager>.Instance.ResetGameState();
        }

        Cutscene.ForceEndAllCutscenes(false);

        if (Onyx.SingletonBehavior<UIWindowManager>.Instance)
        {
            Onyx.SingletonBehavior<UIWindowManager>.Instance.CloseAllWindows();
        }

        if (Onyx.SingletonBehavior<InGameHUD>.Instance)
        {
            Onyx.SingletonBehavior<InGameHUD>.Instance.ForceShowUI();
        }

        if (Onyx.SingletonBehavior<UIDisembodiedBark>.Instance)
        {
            Onyx.SingletonBehavior<UIDisembodiedBark>.Instance.ResetGameState();
        }

        if (Onyx.SingletonBehavior<AchievementTracker>.Instance)
        {
            Onyx.SingletonBehavior<AchievementTracker>.Instance.ResetGameState();
        }

        if (Onyx.SingletonBehavior<NewGameBonusManager>.Instance)
        {
            Onyx.SingletonBehavior<NewGameBonusManager>.Instance.ResetGameState();
        }

        LegacySaveGameImporter.Reset();
        SpecialGameDataID.Reset();

        OnyxObject.ClearInstanceList();

        if (Onyx.SingletonBehavior<ShipCrewManager>.Instance)
        {
            Onyx.SingletonBehavior<ShipCrewManager>.Instance.ResetGameState();
        }

        if (Onyx.SingletonBehavior<SevereInjuryManager>.Instance)
        {
            Onyx.SingletonBehavior<SevereInjuryManager>.Instance.ResetGameState();
        }

        UICityMapManager.ResetGameState();
    }

    #region Unity messages
    /// <summary>
    /// Sets MainThread and s_instance first, so IsMainThread and Instance are valid for everything
    /// initialized after them. The managers are then initialized and the stored control bindings
    /// restored. Only in play mode are save metadata caching started and OnTimeElapsed subscribed
    /// for combat time. Finally the object is parented to the GameGlobal root container, and
    /// Unity's asset bundle cache compression is switched off.
    /// </summary>
    private void Awake()
    {
        MainThread = Thread.CurrentThread;
        s_instance = this;
        StringTableManager.Init();
        SaveLoadManager.Init();
        ResourceManager.Init();
        CompiledScriptCache.Init();
        GameOver = false;
        PartyDead = false;
        IsLoading = false;
        Controls.LoadFromPrefs();
        Controls.Restored();
        if (Application.isPlaying)
        {
            SaveLoadManager.OnSaveCachingComplete += SaveGameInfo.OnDeadfireSaveCachingComplete;
            SaveLoadManager.CacheSaveGameMetadata();
            CharacterExporter.RecacheCharacters();
            TacticalModeManager.SubscribeTimeElapsed(null, new Action<TimeType, float>(OnTimeElapsed));
        }
        CustomAIBehaviorManager.LoadAllCustomBehaviors();
        GlobalAchievementTracker.LoadAllGlobalAchievementData();
        Debug.Log("\n");
        Debug.Log("---- GAME BUILD VERSION: " + ProductConfiguration.GetVersion().ToString() + " ----\n");
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.GameGlobal).ParentGameObjectToRootContainer(gameObject);
        Caching.compressionEnabled = false;
    }

    // The game starts at the main menu.
    private void Start()
    {
        // A FrontEnd reset sets s_firstLoad, so combat tracking stays idle until the first level
        // has been loaded.
        Reset(ResetStyle.FrontEnd);
    }

    /// <summary>
    /// Clears s_instance only if it still refers to this object, so destroying a second GameState
    /// does not erase the one in use. The unsubscribe passes a newly created delegate for the same
    /// method and target, which delegate equality matches to the one Awake added.
    /// </summary>
    private void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
        TacticalModeManager.UnsubscribeTimeElapsed(null, new Action<TimeType, float>(OnTimeElapsed));
        ComponentUtils.NullOutObjectReferences(this);
        ResourceManager.ClearAssetReferences(false);
        QuestManager.UnloadPreloadedQuestData();
        UIDynamicFontSize.Cleanup();
        StringTableManager.Cleanup();
        SaveGameInfo.CleanCache();
        ComponentUtils.Cleanup();
    }

    /// <summary>
    /// Per-frame driver: debug overlays, the pause on focus loss, the combat and game over update,
    /// enemy spotting, fades and display mode syncing, then OnUpdate last, so its listeners see
    /// this frame's combat state.
    /// </summary>
    private void Update()
    {
        FrameCount++;
        if (ShowDebug)
        {
            DrawDebugInfo();
        }
        if (ShowObjectCountDebug)
        {
            DrawObjectCountDebugInfo();
        }
        if (ShowBatchProgramDebug)
        {
            CommandLineRun.DrawBatchProgramDebug();
        }
        // The skill check overlay text is set while its debug flag is on and removed on any frame
        // where the flag is off.
        if (SpecialCharacterInstanceID.SkillCheckDebugEnabled)
        {
            UIDebug.Instance.SetText("SkillCheck Debug", SpecialCharacterInstanceID.GetSkillCheckDebug(), Color.cyan);
            UIDebug.Instance.SetTextPosition("SkillCheck Debug", 0.5f, 0.95f, IUIWidgetPivot.Top);
        }
        else
        {
            UIDebug.Instance.RemoveText("SkillCheck Debug");
        }
        ScriptManager.DrawScriptHistory();
        DebugHotkeyBindings.HandleInput();
        DebugMapUI.Update();

        //Pause when losing focus in exclusive fullscreen, unless character creation is open.
        if (!ApplicationIsFocused && ResolutionController.Instance.IsExclusiveFullscreen && Onyx.SingletonBehavior<TimeController>.Instance != null)
        {
            if (!UISingletonHudWindow<UICharacterCreationManager>.Instance || !UISingletonHudWindow<UICharacterCreationManager>.Instance.WindowActive())
            {
                Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused = true;
            }
        }

        UpdateIsInCombatAndGameOver();

        if (Onyx.SingletonBehavior<PartyManager>.Instance != null)
        {
            Onyx.SingletonBehavior<PartyManager>.Instance.UpdateEnemySpottedTimer();
        }

        GameUtilities.UpdateFadingEffects();

        // Syncs the live display mode into Option. Borderless is recorded as Windowed, and the
        // enum's default value is never copied. When the stored value changes, the options window
        // is told to refresh its fullscreen control.
        if (ResolutionController.Instance != null)
        {
            ResolutionController.DisplayModes displayMode = ResolutionController.Instance.CurrentDisplayMode;
            if (displayMode == ResolutionController.DisplayModes.Borderless)
            {
                displayMode = ResolutionController.DisplayModes.Windowed;
            }
            if (Option.DisplayMode != displayMode && displayMode != default(ResolutionController.DisplayModes))
            {
                Option.DisplayMode = displayMode;
                if (UISingletonHudWindow<UIOptionsManager>.Instance)
                {
                    UISingletonHudWindow<UIOptionsManager>.Instance.ForceUpdateFullscreen();
                }
            }
        }

        OnUpdate.Trigger();
    }

    /// <summary>
    /// Runs the static stealth logic after every Update of the frame, so it works from the combat
    /// state this frame's Update produced.
    /// </summary>
    public void LateUpdate()
    {
        Stealth.UpdateStaticLogic();
    }

    private void OnGUI()
    {
        DebugMapUI.OnGUI();
        GameDataHUD.OnGUI();
    }
    #endregion

    #region debug display
    /// <summary>
    /// Countdown in unscaled time, so the object count overlay refreshes once per real second even
    /// when the time scale changes.
    /// </summary>
    float EverySecond = 0.0f;
    void DrawObjectCountDebugInfo()
    {
        EverySecond -= Time.unscaledDeltaTime;
        if (EverySecond <= 0.0f)
        {
            EverySecond = 1.0f;
            UIDebug.Instance.SetText("OnyxObject Count Debug", OnyxObject.GetCountDebug(), Color.cyan);
            UIDebug.Instance.SetTextPosition("OnyxObject Count Debug", .05f, .95f, IUIWidgetPivot.TopLeft);
            UIDebug.Instance.SetText("Unity Object Count Debug", GetUnityCountDebug(), Color.cyan);
            UIDebug.Instance.SetTextPosition("Unity Object Count Debug", 0.5f, 0.95f, IUIWidgetPivot.Top);
            UIDebug.Instance.SetText("OnyxBehavior Count Debug", OnyxBehavior.GetCountDebug(), Color.cyan);
            UIDebug.Instance.SetTextPosition("OnyxBehavior Count Debug", .95f, .95f, IUIWidgetPivot.TopRight);
        }
    }

    /// <summary>
    /// Builds the text for the middle overlay. For each loaded scene it lists the scene name with
    /// object, particle and light counts, then adds the counts of loaded textures, meshes and
    /// materials. The whole block is wrapped in rich text tags that shrink it to 75 percent and
    /// make it bold.
    /// </summary>
    string GetUnityCountDebug()
    {
        StringBuilder SB = new StringBuilder();

        SB.AppendLine("-- Total Unity Objects --");
        SB.Append("<size=75%><b>");

        int numScenes = UnityEngine.SceneManagement.SceneManager.sceneCount;
        SB.AppendLine("Active Scenes " + numScenes);
        for (int i = 0; i < numScenes; i++)
        {
            SB.AppendLine("Scene - " + UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
            GetObjectsInScene(SB, UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).GetRootGameObjects());
        }

        SB.AppendLine("Textures " + Resources.FindObjectsOfTypeAll(typeof(Texture)).Length);
        SB.AppendLine("Meshes " + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length);
        SB.AppendLine("Materials " + Resources.FindObjectsOfTypeAll(typeof(Material)).Length);
        SB.Append("</b></size>");

        return SB.ToString();
    }

    /// <summary>
    /// Appends every descendant of obj depth first, each child before its own children, but not obj
    /// itself. A null obj adds nothing.
    /// </summary>
    void GetChildRecursive(GameObject obj, List<GameObject> fillMe)
    {
        if (null == obj)
            return;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
                continue;

            fillMe.Add(child.gameObject);
            GetChildRecursive(child.gameObject, fillMe);
        }
    }

    /// <summary>
    /// Collects the descendants of all given roots once, then walks that list three times. The
    /// first pass counts all and active GameObjects. The second counts particle systems, the ones
    /// still alive, and the particles of the alive ones only. The third counts lights and the
    /// enabled ones, so an enabled Light on an inactive object still counts as active.
    /// </summary>
    private void GetObjectsInScene(StringBuilder sb, GameObject[] roots)
    {
        List<GameObject> objectsInScene = new List<GameObject>();

        for (int r = 0; r < roots.Length; r++)
        {
            GetChildRecursive(roots[r], objectsInScene);
        }

        int totalObjects = 0;
        int activeObjects = 0;
        for (int j = 0; j < objectsInScene.Count; j++)
        {
            totalObjects += 1;
            if (objectsInScene[j].activeInHierarchy) { activeObjects += 1; }
        }
        sb.AppendLine("Total GameObjects " + totalObjects);
        sb.AppendLine("Active GameObjects " + activeObjects);

        totalObjects = 0;
        activeObjects = 0;
        int partCount = 0;
        for (int j = 0; j < objectsInScene.Count; j++)
        {
            ParticleSystem obj = objectsInScene[j].GetComponent<ParticleSystem>();
            if (obj != null)
            {
                totalObjects += 1;
                if (obj.IsAlive()) { activeObjects += 1; partCount += obj.particleCount; }
            }
        }
        sb.AppendLine("Total Particle Systems " + totalObjects);
        sb.AppendLine("Active Particle Systems " + activeObjects);
        sb.AppendLine("Total Active Particles " + partCount);

        totalObjects = 0;
        activeObjects = 0;
        for (int j = 0; j < objectsInScene.Count; j++)
        {
            Light obj = objectsInScene[j].GetComponent<Light>();
            if (obj != null)
            {
                totalObjects += 1;
                if (obj.enabled) { activeObjects += 1; }
            }
        }
        sb.AppendLine("Total Lights " + totalObjects);
        sb.AppendLine("Active Lights " + activeObjects);
    }

    void DrawDebugInfo()
    {
        UIDebug.Instance.SetText("GameState Debug", GetDebugOutput(), Color.cyan);
        UIDebug.Instance.SetTextPosition("GameState Debug", .95f, .95f, IUIWidgetPivot.TopRight);
    }

    /// <summary>
    /// Static, so it can be called without the instance. Timers use the format #0.0, so 3.14 prints
    /// as 3.1 and 0.04 as 0.0. The active combatant line appears only when GetActiveCombatant finds
    /// one, and that search runs twice for the line.
    /// </summary>
    public static string GetDebugOutput()
    {
        StringBuilder output = new StringBuilder();

        output.AppendLine("-- Combat State Debug --");
        output.Append("In Combat: ");
        output.AppendLine(InCombat.ToString());
        output.Append("Why: ");
        output.AppendLine(s_isInCombat.ToString());
        output.Append("Why (Pre-out timer): ");
        output.AppendLine(s_isInCombatTimerReasons.ToString());
        if (GetActiveCombatant())
        {
            output.Append("Active Combatant: ");
            output.AppendLine(GetActiveCombatant().name);
        }
        output.Append("Timers - In:"); output.Append(s_inCombatTimer.ToString("#0.0"));
        output.Append(" / Pause:"); output.Append(s_combatPauseTimer.ToString("#0.0"));
        output.Append(" / Out:"); output.AppendLine(s_outOfCombatTimer.ToString("#0.0"));
        output.AppendLine();

        output.AppendLine("-- Game State Debug --");
        output.Append("Party Dead: ");
        output.AppendLine(PartyDead.ToString());
        
        output.Append("Force Combat Mode: ");
        output.AppendLine(ForceCombatMode.ToString());
               
        output.Append("Is Restored Level: ");
        output.AppendLine(IsRestoredLevel.ToString());
                       
        output.Append("Game Over: ");
        output.AppendLine(GameOver.ToString());
        
        output.Append("Loaded Game: ");
        output.AppendLine(LoadedGame.ToString());
        
        output.Append("Player Safe Mode: ");
        output.AppendLine(PlayerSafeMode.ToString());

        output.Append("GameInput.DisableInput: ");
        output.AppendLine(GameInput.DisableInput.ToString());

        output.Append("UICamera.DisableSelectionInput: ");
        output.AppendLine(UICamera.DisableSelectionInput.ToString());

        return output.ToString();
    }
    #endregion

    #region keeping objects between levels
    /// <summary>
    /// Holds only the objects passed to PersistAcrossSceneLoadsTracked.
    /// CleanupPersistAcrossSceneLoadObjects destroys these and nothing else.
    /// </summary>
    static List<UnityEngine.Object> m_persistAcrossSceneLoadObjects = new List<UnityEngine.Object>();

    static private void CleanupNullsInPersistAcrossSceneLoadList()
    {
        m_persistAcrossSceneLoadObjects.RemoveAllNull();
    }

    /// <summary>
    /// Cleans up and destroys any objects that are being kept alive across scene loads.
    /// </summary>
    static public void CleanupPersistAcrossSceneLoadObjects()
    {
        CleanupNullsInPersistAcrossSceneLoadList();

        // GameObjects are deactivated before being destroyed through ResourceManager. Entries that
        // test false are skipped, and the list is emptied at the end either way.
        foreach (UnityEngine.Object obj in m_persistAcrossSceneLoadObjects)
        {
            if (obj)
            {
                GameObject go = obj as GameObject;
                if (go)
                {
                    go.SetActive(false);
                }
                ResourceManager.DestroyGenericObject(obj);
            }
        }
        m_persistAcrossSceneLoadObjects.Clear();
    }

    /// <summary>
    /// Tags the given object as something that is kept alive across scene loads and will be exempt from being destroyed in
    /// RootObjectContainer.DeletedAllObjectsInContainer(). Must be removed via PersistAcrossSceneLoadsUntracked to be cleaned up.
    /// </summary>
    static public void PersistAcrossSceneLoadsTracked(UnityEngine.Object obj)
    {
        // DontDestroyOnLoad is applied on every call, but the object is added only once, so
        // tracking the same object twice leaves a single entry.
        CleanupNullsInPersistAcrossSceneLoadList();
        UnityEngine.Object.DontDestroyOnLoad(obj);
        if (m_persistAcrossSceneLoadObjects.Contains(obj)) { return; }
        m_persistAcrossSceneLoadObjects.Add(obj);
    }

    /// <summary>
    /// Keeps the given object alive across scene loads without tracking it.
    /// </summary>
    static public void PersistAcrossSceneLoadsUntracked(UnityEngine.Object obj)
    {
        UnityEngine.Object.DontDestroyOnLoad(obj);
    }
    #endregion

    #region private static var
    /// <summary>
    /// Set by TrialOfIronSave to whether the latest Trial of Iron save came from quitting.
    /// CanTrialOfIronQuitSave refuses another quit save while it is true.
    /// </summary>
    static private bool s_applicationQuitTrialOfIronSaveTriggered = false;
    /// <summary>
    /// Deletes the loaded save only when a file name is known and Trial of Iron is on. It then
    /// clears LoadedFileName, so a second call does nothing.
    /// </summary>
    public static void TrialOfIronDelete()
    {
        if (!string.IsNullOrEmpty(LoadedFileName) && Option.TrialOfIron)
        {
            SaveLoadManager.DeleteSavedGame(LoadedFileName);
            LoadedFileName = string.Empty;
        }
    }
    #endregion

    #region OnApplicationQuit/Focus
    /// <summary>
    /// Either makes a final Trial of Iron save, which blocks until saving is safe, or cancels the
    /// background save threads. Analytics then closes any open game session and the application
    /// session before a fixed wait. isQuittingApplication is set only at the very end, so code run
    /// during this method still reads it as false.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (CanTrialOfIronQuitSave(true))
        {
            TrialOfIronSave(true);
        }
        else
        {
            SaveGameInfo.CancelRunningThreads();
            SaveLoadManager.CancelRunningThreads();
        }

        //Game Play Statistics
        if (AnalyticsManager.Instance != null)
        {
            //Close any game session that is still in progress.
            if (IsInGameSession)
            {
                AnalyticsManager.Instance.GameSessionEnd(AnalyticsManager.EGameEndType.EndFrontend);
            }

            AnalyticsManager.EApplicationEndType eType = (IsInGameSession) ? AnalyticsManager.EApplicationEndType.EndIngame : AnalyticsManager.EApplicationEndType.EndFrontend;

            AnalyticsManager.Instance.ApplicationSessionEnd(eType);
            AnalyticsManager.Instance.Shutdown();

            //There's nothing more we can do besides hold on and hope everything finishes flushing.
            System.Threading.Thread.Sleep(3000); //3000 = 3 seconds should be ample time for our routines to gain access to resources and do their work.
        }

        ResourceManager.Shutdown();

        isQuittingApplication = true;
    }

    /// <summary>
    /// Read by Update, which pauses the game when focus is lost in exclusive fullscreen.
    /// </summary>
    public static bool ApplicationIsFocused = true;
    /// <summary>
    /// The cursor clip follows the focus state on every call. On regaining focus after losing it,
    /// the pause is lifted only when the game is paused and a cutscene or conversation is running.
    /// In ordinary play the game stays paused until the player resumes.
    /// </summary>
    void OnApplicationFocus(bool status)
    {
        bool wasFocused = ApplicationIsFocused;

        WinCursor.Clip(status);
        ApplicationIsFocused = status;

        if (!wasFocused)
        {
            if (status && Paused && IsCutsceneOrConversationRunning())
            {
                Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused = false;
            }
        }
    }
    #endregion

    #region load levels
    /// <summary>
    /// Returns true if a cutscene or any conversation is currently running.
    /// </summary>
    public static bool IsCutsceneOrConversationRunning()
    {
        // The && binds before the two ||, so a missing ConversationManager only removes the
        // conversation check. An active cutscene or panning introduction still returns true.
        ConversationManager conversationManager = Onyx.SingletonBehavior<ConversationManager>.Instance;
        if (conversationManager != null && conversationManager.IsConversationOrSIRunning() ||
            Cutscene.CutsceneActive ||
            CinematicIntroduction.IsPanningIntroductionRunning)
        {
            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Cached delegate created on first use, so the instance that LoadMainMenu combines into
    /// OnFadeEnded is the same instance removed here.
    /// </summary>
    static FadeManager.OnFadeEnd s_loadToMainMenu = null;
    /// <summary>
    /// One-shot fade end handler. It re-enables the input LoadMainMenu disabled and unhooks itself
    /// so later fades do not repeat it. It then performs the same reset, cross-scene cleanup and
    /// main menu load as the no-fade path.
    /// </summary>
    static void LoadToMainMenuOnFadeEnd()
    {
        GameInput.DisableInput = false;
        UICamera.DisableSelectionInput = false;
        FadeManager fadeManager = Onyx.SingletonBehavior<FadeManager>.Instance;
        FadeManager.OnFadeEnd eh = fadeManager.OnFadeEnded;
        if (s_loadToMainMenu == null) { s_loadToMainMenu = LoadToMainMenuOnFadeEnd; }
        fadeManager.OnFadeEnded = (FadeManager.OnFadeEnd)System.Delegate.Remove(eh, s_loadToMainMenu);

        Debug.Log("\n");
        Debug.Log("------- LOAD TO MAIN MENU --------\n\n");

        Instance.Reset(ResetStyle.FrontEnd);
        RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).DeletedAllObjectsInContainer();
        SceneLoadManager.Instance.LoadScene("MainMenu", SceneLoadMode.NonAdditive);
    }

    /// <summary>
    /// Makes a Trial of Iron save first when one is allowed, so the run is stored before leaving.
    /// IsLoading is set before the music stops. With fadeOut, the reset and scene load wait for the
    /// fade to end and input stays disabled until then; without it, they happen at once.
    /// </summary>
    public static void LoadMainMenu(bool fadeOut)
    {
        if (CanTrialOfIronQuitSave(false))
        {
            TrialOfIronSave(false);
        }
        IsLoading = true;
        GameMusicManager.Instance.SetAmbientNoneOnLoad();
        GameMusicManager.Instance.StopScriptedMusic();
        if (fadeOut)
        {
            FadeManager.Instance.FadeToBlackForTransition(AudioFadeMode.MusicAndFx);
            FadeManager fadeManager = Onyx.SingletonBehavior<FadeManager>.Instance;
            FadeManager.OnFadeEnd eh = fadeManager.OnFadeEnded;
            if (s_loadToMainMenu == null) { s_loadToMainMenu = LoadToMainMenuOnFadeEnd; }
            fadeManager.OnFadeEnded = (FadeManager.OnFadeEnd)System.Delegate.Combine(eh, s_loadToMainMenu);
            GameInput.DisableInput = true;
            UICamera.DisableSelectionInput = true;
        }
        else
        {
            Debug.Log("\n");
            Debug.Log("------- LOAD TO MAIN MENU --------\n\n");
            Instance.Reset(ResetStyle.FrontEnd);
            RootObjectContainer.GetRootObjectContainer(RootObjectContainer.ContainerType.CrossScene).DeletedAllObjectsInContainer();
            SceneLoadManager.Instance.LoadScene("MainMenu", SceneLoadMode.NonAdditive);
        }
    }

    /// <summary>
    /// In Trial of Iron mode the autosave becomes a Trial of Iron save, which replaces the run's
    /// previous file. Otherwise an ordinary autosave is written and the cycle number advances,
    /// wrapped by the AutosaveCycleNumber getter.
    /// </summary>
    public static void Autosave()
    {
        if (Option.TrialOfIron)
        {
            TrialOfIronSave(false);
        }
        else
        {
            SaveLoadManager.SaveGame(SaveLoadManager.SaveGameType.Autosave, string.Empty);
            ++Instance.AutosaveCycleNumber;
        }
    }

    /// <summary>
    /// Refuses while in combat or loading. It does not consult CannotSaveBecauseInCombat, so the
    /// countdown that follows combat does not block it.
    /// </summary>
    public static bool CanTrialOfIronSave()
    {
        if (InCombat) { return false; }
        if (IsLoading) { return false; }
        return true;
    }

    /// <summary>
    /// Requires a game session, an InGameHUD that allows the quit save, Trial of Iron on, and no
    /// game over. A call made for application quit is refused once a quit save has already run.
    /// </summary>
    public static bool CanTrialOfIronQuitSave(bool viaApplicaitonQuit)
    {
        if (viaApplicaitonQuit && s_applicationQuitTrialOfIronSaveTriggered) { return false; }
        return IsInGameSession && Onyx.SingletonBehavior<InGameHUD>.Instance && Onyx.SingletonBehavior<InGameHUD>.Instance.TrialOfIronQuitSaveAllowed && Option != null && Option.TrialOfIron && !GameOver;
    }

    /// <summary>
    /// Forces a save regardless of Autosave settings, deleting the previous save of the run.
    /// </summary>
    public static void TrialOfIronSave(bool viaApplicationQuit)
    {
        // Nothing is saved while in combat or loading, even on application quit.
        if (CanTrialOfIronSave())
        {
            // Records whether this save comes from quitting. A later ordinary Trial of Iron save
            // sets it back to false.
            s_applicationQuitTrialOfIronSaveTriggered = viaApplicationQuit;
            string oldFile = LoadedFileName;
            var result = SaveLoadManager.SaveGame(SaveLoadManager.SaveGameType.TrialOfIron, string.Empty);
            SaveLoadUtils.WriteTrialOfIronReadme();
            // Compares the new file name with the old one, so a save that reused the same name is
            // not deleted. The first save of a run has no old name and deletes nothing.
            if (!string.IsNullOrEmpty(oldFile) && !result.Equals(oldFile))
            {
                //We want to remove the previous file of the Trial run.
                SaveLoadManager.DeleteSavedGame(oldFile);
            }

            if (s_applicationQuitTrialOfIronSaveTriggered)
            {
                //Don't allow the app to die until the saving is complete for serious emergencies
                //Solves these dumps, when lower FPS cause unsafe callbacks to operate during an OnApplicationQuit
                SaveLoadManager.WaitUntilSafeToSaveLoad();
            }
        }
    }

    /// <summary>
    /// Resolves the name to map data and changes level at once, without a fade. An unknown name is
    /// only logged.
    /// </summary>
    public static void ChangeLevel(string level)
    {
        MapGameData mapData = WorldMap.GetMapData(level);
        if (mapData != null)
        {
            ChangeLevel(mapData);
        }
        else
        {
            Debug.LogError("Unable to find a map named '" + level + "'. Ensure it has a corresponding Game Data 'MapGameData' object.");
        }
    }

    public static void ChangeLevel(MapType level)
    {
        MapGameData mapData = WorldMap.GetMapData(level);
        if (mapData != null)
        {
            ChangeLevel(mapData);
        }
        else
        {
            Debug.LogError("Unable to find a map with ID '" + level + "'. Ensure it has a corresponding Game Data 'MapGameData' object.");
        }
    }

    /// <summary>
    /// Resolves the map type and hands off to the fading overload. An unknown type is logged and no
    /// fade starts.
    /// </summary>
    public static void ChangeLevelAfterFade(MapType level, AudioFadeMode audioFadeMode)
    {
        MapGameData map = WorldMap.GetMapData(level);
        if (map == null)
        {
            Debug.LogError("Unable to find a map with ID '" + level + "'. Ensure it has a corresponding Game Data 'MapGameData' object.");
            return;
        }
        ChangeLevelAfterFade(map, audioFadeMode);
    }

    /// <summary>
    /// True from ChangeLevelAfterFade until its fade completes, and further faded changes are
    /// ignored during that time. DataObject.IsNullOrEmpty is used, so an empty map also counts as
    /// none.
    /// </summary>
    public static bool HasPendingMap { get { return !DataObject.IsNullOrEmpty(m_pendingMap); } }
    static MapGameData m_pendingMap = null;
    #endregion

    #region Private Static Var
    /// <summary>
    /// Set when the player character dies.
    /// </summary>
    public static bool GameOver = false;

    /// <summary>
    /// True from a FrontEnd reset until the first level load clears it. While it is true,
    /// UpdateIsInCombatAndGameOver does nothing.
    /// </summary>
    private static bool s_firstLoad = true;
    private static GameState s_instance = null;
    #endregion

    #region InCombat
    /// <summary>
    /// Bit flags, each a separate power of two, so several reasons can combine in s_isInCombat.
    /// None means out of combat.
    /// </summary>
    [System.Flags]
    public enum InCombatReasons
    {
        None = 0,
        DebugForced = 1,
        ActiveEnemy = 2,
        EncounterForced = 4,
        WaitingForTimer = 8,
        TrapTriggered = 16,
    }

    /// <summary>
    /// Rebuilt from nothing on each combat update. InCombat is true when any bit is set.
    /// </summary>
    private static InCombatReasons s_isInCombat = InCombatReasons.None;
    /// <summary>
    /// Copy of the reasons from the last update that found a real cause (forced, enemy or
    /// encounter). It is kept while only the WaitingForTimer bit remains.
    /// </summary>
    private static InCombatReasons s_isInCombatTimerReasons = InCombatReasons.None;
    /// <summary>
    /// EncounterForced and TrapTriggered are not in this set, so on their own they never count
    /// toward tactical combat.
    /// </summary>
    const InCombatReasons ShouldBeInTacticalCombatReasons = InCombatReasons.DebugForced | InCombatReasons.ActiveEnemy | InCombatReasons.WaitingForTimer;
    /// <summary>
    /// Decreased by one per combat update that gets past the early returns, not per second.
    /// EndCombat with the delay sets it to 10.
    /// </summary>
    private static int s_noSaveInCombatCountdown = 0;
    private static bool s_isInTrapTriggeredCombat = false;
    /// <summary>
    /// s_outOfCombatTimer is refilled to HealthRechargeDelay on each update with a real combat
    /// cause and drains in scaled seconds. s_combatPauseTimer spaces the repeated combat round
    /// autopauses, and s_deadTimer delays the death window.
    /// </summary>
    private static float s_outOfCombatTimer = 0f;
    private static float s_inCombatTimer = 0f;
    private static float s_combatPauseTimer = 0f;
    private static float s_deadTimer = 0f;

    public static bool InCombat { get { return s_isInCombat != InCombatReasons.None; } }
    /// <summary>
    /// Takes this frame's reasons, drops WaitingForTimer when the last real cause was not a
    /// tactical one, and then tests for any tactical reason. ActiveEnemy plus WaitingForTimer gives
    /// true. EncounterForced plus WaitingForTimer, with EncounterForced as the last real cause,
    /// gives false: the timer bit is removed, and EncounterForced is not in
    /// ShouldBeInTacticalCombatReasons.
    /// </summary>
    public static bool ShouldBeInTacticalCombat
    {
        get
        {
            InCombatReasons checkReasons = s_isInCombat;
            if ((s_isInCombatTimerReasons & ShouldBeInTacticalCombatReasons) == InCombatReasons.None)
            {
                //Take out the Waiting for Timer flag
                checkReasons &= ~InCombatReasons.WaitingForTimer;
            }
            return (checkReasons & ShouldBeInTacticalCombatReasons) != InCombatReasons.None;
        }
    }

    /// <summary>
    /// True while the out-of-combat timer is below HealthRechargeDelay. The timer sits at the full
    /// delay while a cause is present and drops below it only once the causes stop. Out of combat
    /// the timer is 0, so this also reads true for any positive delay.
    /// </summary>
    public static bool IsCombatWaitingToEnd { get { return s_outOfCombatTimer < GlobalGameSettingsGameData.Instance.HealthRechargeDelay; } }
    /// <summary>
    /// Stays true for the countdown's remaining updates after combat ends, not only while InCombat.
    /// </summary>
    public static bool CannotSaveBecauseInCombat { get { return InCombat || s_noSaveInCombatCountdown > 0; } }
    public static bool IsInTrapTriggeredCombat { get { return s_isInTrapTriggeredCombat; } }
    public static float InCombatDuration { get { return s_inCombatTimer; } }

    // Called from Trap that has been manually triggered for demos
    public void ForceIsInTrapTriggeredCombat()
    {
        // Has no effect if already in combat. The next combat update rebuilds s_isInCombat without
        // TrapTriggered, so combat then lasts through the WaitingForTimer bit for
        // HealthRechargeDelay seconds. Because the previous flags were not None, that update sees
        // no transition and fires no combat start. An enemy that becomes active later triggers the
        // start through the trap flag branch.
        if (GameState.InCombat == false)
        {
            s_outOfCombatTimer = GlobalGameSettingsGameData.Instance.HealthRechargeDelay;
            s_isInCombat = InCombatReasons.TrapTriggered;
            s_isInCombatTimerReasons = s_isInCombat;
            s_isInTrapTriggeredCombat = true;
        }
    }

    /// <summary>
    /// Total current health over total max health of the active primary members, clamped to 0..1.
    /// Members with 100 and 50 max health at 60 and 30 give 90 / 150 = 0.6. Null members are
    /// skipped, and it returns 1 when there is no PartyManager or the total max health is 0.
    /// </summary>
    public static float FriendlyHealthRemainingPercentage
    {
        get
        {
            if (Onyx.SingletonBehavior<PartyManager>.Instance != null)
            {
                List<PartyMember> playerParty = Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers();

                float partyMemberMaxHealth = 0;
                float partyMemberCurrentHealth = 0;

                for (int i = 0; i < playerParty.Count; ++i)
                {
                    if (playerParty[i] != null)
                    {
                        partyMemberMaxHealth += playerParty[i].Health.MaxHealth;
                        partyMemberCurrentHealth += playerParty[i].Health.CurrentHealth;
                    }
                }

                if (partyMemberMaxHealth > 0)
                {
                    var result = partyMemberCurrentHealth / partyMemberMaxHealth;
                    return Mathf.Clamp01(result);
                }
            }

            return 1.0f;
        }
    }

    /// <summary>
    /// Fraction of active primary members that are neither dead nor unconscious. Null entries count
    /// toward the total but never as standing, so four entries with one down give 3 / 4 = 0.75. It
    /// returns 1 when there is no PartyManager or the party is empty.
    /// </summary>
    public static float FriendlyRemainingPercentage
    {
        get
        {
            if (Onyx.SingletonBehavior<PartyManager>.Instance != null)
            {
                List<PartyMember> playerParty = Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePrimaryPartyMembers();

                int partyMemberCount = playerParty.Count;
                float partyMemberCurrentStanding = 0;

                foreach (PartyMember pm in playerParty)
                {
                    if (pm != null && !pm.IsDead && !pm.IsUnconscious)
                    {
                        partyMemberCurrentStanding++;
                    }
                }

                if (partyMemberCount > 0)
                {
                    var result = partyMemberCurrentStanding / partyMemberCount;
                    return Mathf.Clamp01(result);
                }
            }

            return 1.0f;
        }
    }

    /// <summary>
    /// Sums across all active encounters before dividing. Encounters of 6 with 2 left and 4 with 2
    /// left give 4 / 10 = 0.4, not an average of the two ratios. With no encounters, or a total of
    /// 0, it returns 1.
    /// </summary>
    public static float HostileRemainingPercentage
    {
        get
        {
            int enemyCount = 0;
            float enemyCurrentStanding = 0;

            foreach (Encounter enc in Encounter.ActiveEncounters)
            {
                enemyCount += enc.TotalEncounterCount;
                enemyCurrentStanding += enc.RemainingEncounters;
            }

            if (enemyCount > 0)
            {
                var result = enemyCurrentStanding / enemyCount;
                return Mathf.Clamp01(result);
            }

            return 1.0f;
        }
    }

    /// <summary>
    /// Returns the first faction in ActiveFactionComponents that keeps combat going, so with
    /// several candidates the list order decides. Inactive objects are skipped. A Sigil that must
    /// die counts even without an AIController. Otherwise a faction needs an AIController and then
    /// counts if it is hostile and fighting the party, if it must die and has a living Health, if
    /// it is a townie under a change form effect, or if it is dominated. The last three are
    /// exclusive branches, so a dead must-die faction is never tested for domination.
    /// </summary>
    public static Faction GetActiveCombatant()
    {
        List<Faction> factions = Faction.ActiveFactionComponents;
        int numFactions = factions.Count;
        for (int i = 0; i < numFactions; i++)
        {
            Faction faction = factions[i];
            if (faction == null || faction.gameObject.activeInHierarchy == false)
                continue;

            Sigil sigil = ComponentUtils.GetComponentUnlikely<Sigil>(faction);
            if (sigil != null && sigil.MustDieForCombatToEnd)
            {
                return faction;
            }

            if (faction.AIController == null)
                continue;

            if (faction.AIController.Faction.IsHostileToPlayer() && faction.AIController.IsInCombatAgainstParty())
            {
                return faction;
            }

            if (faction.AIController.MustDieForCombatToEnd)
            {
                Health health = faction.AIController.GetComponent<Health>();
                if (health && !health.IsDead)
                {
                    return faction;
                }
            }
            else if (faction.AIController.IsTownie)
            {
                if (faction.AIController.CharacterStats != null && faction.AIController.CharacterStats.HasChangeFormEffect)
                {
                    return faction;
                }
            }
            else if (faction.IsDominated)
            {
                return faction;
            }
        }

        return null;
    }

    /// <summary>
    /// Appends rather than clearing, and the caller here clears the list after each use. Unlike
    /// GetActiveCombatant, it collects every match, tests IsInPlayerFaction instead of hostility,
    /// and has no Sigil or townie checks. A faction without an AIController is never added.
    /// </summary>
    public static void GetAllActiveCombatants(List<Faction> combatantsOut)
    {
        List<Faction> factions = Faction.ActiveFactionComponents;
        int numFactions = factions.Count;
        for (int i = 0; i < numFactions; i++)
        {
            Faction faction = factions[i];
            if (faction == null || faction.gameObject.activeInHierarchy == false)
                continue;
            
            AIController ai = faction.AIController;
            if (ai == null)
                continue;

            if (!faction.IsInPlayerFaction && ai.IsInCombatAgainstParty())
            {
                combatantsOut.Add(faction);
            }
            else if (ai.MustDieForCombatToEnd)
            {
                Health health = ai.GetComponent<Health>();
                if (health && !health.IsDead)
                {
                    combatantsOut.Add(faction);
                }
            }
            else if (faction.IsDominated)
            {
                combatantsOut.Add(faction);
            }
        }
    }
    #endregion
    
    /// <summary>
    /// Adds effect-time deltas to the in-combat duration while InCombat is true and ignores other
    /// time types. The total goes back to 0 on every combat transition.
    /// </summary>
    private void OnTimeElapsed(TimeType timeType, float deltaTime)
    {
        if (timeType == TimeType.EffectTime && InCombat)
        {
            s_inCombatTimer += deltaTime;
        }
    }

    /// <summary>
    /// Reused across frames rather than allocated per call. GetAllActiveCombatants fills it, and it
    /// is cleared once the camera has taken the entries.
    /// </summary>
    static List<Faction> s_activeEnemyList = new List<Faction>(50);

    /// <summary>
    /// Deals with updating combat state transitions and starting, stopping game over routines.
    /// </summary>
	static private void UpdateIsInCombatAndGameOver()
    {	
		//Leave me alone if we're not ready, because I can cause weird situations like false player aggression.
		if (s_firstLoad) {
			return;
		}
		//Leave me alone if the game is paused.
		if (Paused) {
			return;
		}
        if (PlayerCharacter == null) { return; } //Require a player for this function to operate.
        //Update timers
        if (s_outOfCombatTimer > 0f)
        {
            // Timers use scaled Time.deltaTime, so a slowed game stretches them in real time, and
            // none of them move while paused because the method returns early.
            s_outOfCombatTimer -= Time.deltaTime;
        }

        if (InCombat && s_combatPauseTimer > 0f)
        {
            s_combatPauseTimer -= Time.deltaTime;
        }

        // Counts updates, not seconds. With the 10 set by EndCombat, saving is blocked for ten
        // updates after combat ends.
        if (s_noSaveInCombatCountdown > 0)
        {
            --s_noSaveInCombatCountdown;
        }

        //Check for exit combat
        GameObject someoneWeAreFighting = null;
        // Takes a snapshot of last frame's reasons, then rebuilds the flags from nothing. A reason
        // that no longer holds is simply not set again.
        InCombatReasons sillyStateTrackerChecker = s_isInCombat; //Test if we've made a combat transition.
        bool wasInCombat = false;
        s_isInCombat = InCombatReasons.None;

        if (ForceCombatMode)
        {
            s_isInCombat |= InCombatReasons.DebugForced;
            wasInCombat = true;
            s_outOfCombatTimer = GlobalGameSettingsGameData.Instance.HealthRechargeDelay;
            Stealth.GlobalSetInStealthMode(false); //Turn the forced bit into switch off stealth.
        }

		//Nothing to check without active faction components.
		if (Faction.ActiveFactionComponents.Count == 0) {
			// With no active factions the method stops here, so this frame's flags hold at most
			// DebugForced. The timer bit, autopause, camera, transition and game over steps below
			// are skipped for this frame.
			return;
		}

        // A combatant found this frame refreshes the out-of-combat timer. Its AI's current target
        // is kept as the focus for the combat start autopause.
        Faction activeCombatant = GetActiveCombatant();
        if (activeCombatant)
        {
            if (activeCombatant.AIController != null)
            {
                someoneWeAreFighting = activeCombatant.AIController.CurrentTarget;
            }
            s_isInCombat |= InCombatReasons.ActiveEnemy;
            wasInCombat = true;
            s_outOfCombatTimer = GlobalGameSettingsGameData.Instance.HealthRechargeDelay;
        }

        // One encounter that forces combat is enough, so the loop stops at the first one.
        foreach (Encounter encounter in Encounter.ActiveEncounters)
        {
            if (encounter.ForceCombat)
            {
                s_isInCombat |= InCombatReasons.EncounterForced;
                wasInCombat = true;
                s_outOfCombatTimer = GlobalGameSettingsGameData.Instance.HealthRechargeDelay;
                break;
            }
        }

        // Only a frame with a real cause updates the timer reasons. Frames held in combat by the
        // timer alone keep the last real set for ShouldBeInTacticalCombat.
        if (wasInCombat)
        {
            s_isInCombatTimerReasons = s_isInCombat;
        }
        //Failsafe to trigger if we have had any form of combat in this past frame.

        if (s_outOfCombatTimer > 0f)
        {
            // Keeps InCombat true until the timer drains. With a delay of 5, combat lasts about 5
            // seconds of unpaused game time after the last cause ends.
            s_isInCombat |= InCombatReasons.WaitingForTimer;
        }

        // s_combatPauseTimer is 0 when combat begins, because EndCombat and Reset zero it. So the
        // first combat frame also raises a CombatTimer autopause before the CombatStart one, and
        // after that one fires every CombatRoundTime seconds of combat.
        if (InCombat && s_combatPauseTimer <= 0f)
        {
            AutoPause(AutoPauseOptions.PauseEvent.CombatTimer, null, null);
            s_combatPauseTimer = Option.AutoPause.CombatRoundTime;
        }

        // Replaces the camera's enemy tracking set with this frame's combatants: the existing
        // enemy targets are removed first, then each current one is added.
        if (InCombat && Onyx.SingletonBehavior<SmartCamera>.Instance != null)
        {
            GetAllActiveCombatants(s_activeEnemyList);
            Onyx.SingletonBehavior<SmartCamera>.Instance.RemoveGameObjectTypesToFollow(SmartCamera.TrackingTargetType.Enemy, 1.5f);
            for(int i = 0; i < s_activeEnemyList.Count; i++)
            {
                Onyx.SingletonBehavior<SmartCamera>.Instance.AddAdditionalGameObjectToFollow(SmartCamera.TrackingTargetType.Enemy, s_activeEnemyList[i].gameObject);
            }
            s_activeEnemyList.Clear();
        }

        // A transition is either a change in InCombat between last frame and now, or a real cause
        // appearing while trap-triggered combat is flagged. && binds tighter than ||, so the trap
        // test applies only to the second part.
        InCombatReasons actualCombatReasons = (InCombatReasons.DebugForced | InCombatReasons.ActiveEnemy);
        bool combatStateChanged = ((sillyStateTrackerChecker != InCombatReasons.None) != InCombat);
        if (combatStateChanged || (s_isInCombat & actualCombatReasons) != 0 && s_isInTrapTriggeredCombat == true)
        {
            // The in-combat duration restarts on every transition, whether combat starts or ends.
            s_inCombatTimer = 0f;
            if (InCombat)
            {
                s_isInTrapTriggeredCombat = false;

                if (s_isInTrapTriggeredCombat == false)
                {
                    TutorialManager.STriggerTutorialsOfType(TutorialEventType.CombatStart);
                }

                OnCombatStart.Trigger();
                if (AnalyticsManager.Instance != null)
                {
                    AnalyticsManager.Instance.CombatStatusChanged(AnalyticsManager.ECombatStatus.CombatStart);
                }

                if (s_isInTrapTriggeredCombat == false)
                {
                    AutoPause(AutoPauseOptions.PauseEvent.CombatStart, someoneWeAreFighting, null);
                }
            }
            else
            {
                // Leaving combat through a transition uses the end delay, which blocks saving for
                // ten more updates.
                GameState.EndCombat(true);
            }            
        }

        // DoGameOver sets GameOver, so this branch runs once per death. The 4 second delay is
        // counted down through s_deadTimer below.
        if (GameOver == false && PartyDead)
        {
            GameState.DoGameOver(4.0f);
            UIAudioManager.Instance.Play(UIAudioEventType.PartyDeath);
        }

        // Counts the delay down in scaled time while not paused and shows the death window once it
        // reaches zero.
        if (GameOver == true && s_deadTimer > 0f)
        {
            s_deadTimer -= Time.deltaTime;
            if (s_deadTimer <= 0f)
            {
                s_deadTimer = 0f;
                UIDeathManager.Instance.ShowWindow();
            }
        }
    }

    /// <summary>
    /// A zero delay shows the death window immediately.
    /// </summary>
    public static void DoGameOver()
    {
        DoGameOver(0f);
    }

    /// <summary>
    /// A positive delay leaves the window to UpdateIsInCombatAndGameOver, and zero or a negative
    /// delay opens it now.
    /// </summary>
    public static void DoGameOver(float delay)
    {
        GameOver = true;
        s_deadTimer = delay;
        if (s_deadTimer <= 0f)
        {
            UIDeathManager.Instance.ShowWindow();
        }
    }

    /// <summary>
    /// Clears every combat reason and timer immediately, so the next update starts from no combat
    /// and sees no further transition. OnCombatEnd fires before s_isInCombat is cleared, so its
    /// listeners still read InCombat as true. With useEndCombatDelay saving stays blocked for ten
    /// updates; without it, saving is allowed at once.
    /// </summary>
    public static void EndCombat(bool useEndCombatDelay)
    {
        s_combatPauseTimer = 0f;
        s_outOfCombatTimer = 0f;
        s_noSaveInCombatCountdown = useEndCombatDelay ? 10 : 0;
        OnCombatEnd.Trigger();
        s_isInTrapTriggeredCombat = false;
        s_isInCombat = InCombatReasons.None;
        Projectile.DestroyPulsingProjectiles();
        Trap.DestroyWallTraps();

        if (AnalyticsManager.Instance != null)
        {
            AnalyticsManager.Instance.CombatStatusChanged(AnalyticsManager.ECombatStatus.CombatEnd);
        }
    }

    /// <summary>
    /// Indicates whether we are in a state where a cutscene may happen.
    /// </summary>
    public static bool CutsceneAllowed
    {
        get { return !GameState.PartyDead && !GameState.GameOver; }
    }

    /// <summary>
    /// False when no TimeController exists.
    /// </summary>
    public static bool Paused
    {
        get
        {
            TimeController timing = Onyx.SingletonBehavior<TimeController>.Instance;
            return timing != null && timing.IsPaused;
        }
    }

	//Evaluate this first as a bool and act accordingly.
	public static bool CanAutopauseInTacticalMode(AutoPauseOptions.PauseEvent evt) {
		// Only DebugEvent, EnemySpotted, HiddenObjectFound and TrapDetected may pause while
		// tactical mode is on. Combat start, the combat timer and every other event return false.
		switch (evt) {
		case AutoPauseOptions.PauseEvent.DebugEvent:
		case AutoPauseOptions.PauseEvent.EnemySpotted:
        case AutoPauseOptions.PauseEvent.HiddenObjectFound:
		case AutoPauseOptions.PauseEvent.TrapDetected:
			return true;
		default:
			break;
		}
		return false;
	}

    /// <summary>
    /// Given a certain reason to pause, we'll determine if the game should pause based
    /// on the player options.
    /// </summary>
	public static void AutoPause(AutoPauseOptions.PauseEvent evt, UnityEngine.GameObject target, UnityEngine.GameObject triggerer = null, GenericAbility ability = null)
    {
		// In tactical mode, every event outside that short list is dropped before any other check.
		if (TacticalModeManager.IsTacticalModeEnabled && !CanAutopauseInTacticalMode(evt)) {
			return;
		}

        // Safe mode or disabled input suppresses every autopause, including the combat start one.
        if (PlayerSafeMode || GameInput.DisableInput)
        {
            return;
        }

        // Combat starting during a conversation or scripted interaction pauses regardless of the
        // player's autopause settings and skips the camera and movement handling. The message is
        // printed only if the TimeController kept the pause after the assignment.
        if (evt == AutoPauseOptions.PauseEvent.CombatStart && Onyx.SingletonBehavior<ConversationManager>.Instance.IsConversationOrSIRunning())
        {
            Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused = true;
            if (Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused)
            {
                Game.Console.AddMessage(AutoPauseOptions.GetResponseString(evt, target, ability), Color.red);
            }
            
            return;
        }

        //The Generic events: Combat Start and Combat Timer.
        switch (evt)
        {
            case AutoPauseOptions.PauseEvent.CombatTimer:
            case AutoPauseOptions.PauseEvent.CombatStart:
                break;
            default:
                // Events other than these two are dropped when they have no target.
                if (target == null)
                {
                    return;
                }

                if ((evt != AutoPauseOptions.PauseEvent.EnemySpotted 
                    && evt != AutoPauseOptions.PauseEvent.SpellCast) 
                    && !Onyx.SingletonBehavior<PartyManager>.Instance.IsActivePartyMember(target))
                {
                    //For other events the target must be a member of the player's party.
                    return;
                }
                break;
        }

        // Slowing and pausing are separate settings, so an event can slow time without pausing,
        // pause without slowing, or do both.
        if (Option.AutoPause.IsSlowEventSet(evt))
        {
            Option.CombatSpeed = Onyx.SingletonBehavior<TimeController>.Instance.SlowTime;
        }

        if (Option.AutoPause.IsEventSet(evt))
        {
            // Head toward the target a bit if Option.AutoPause.CenterOnCharacter
            if (Paused == false && Option.AutoPause.CenterOnCharacter == true)
            {
                CameraControl cameraControl = Onyx.OnyxMainCamera.MainCamera.GetComponent<CameraControl>();
                if (cameraControl != null && target != null)
                {
                    Vector3 focusPoint = target.transform.position;
                    if (triggerer)
                    {
                        // The focus moves 85 percent of the way from the target toward the
                        // triggerer. A target at (0,0,0) and a triggerer at (10,0,0) give a
                        // distance of 8.5 and a focus point of (8.5,0,0).
                        Vector3 toTriggerer = triggerer.transform.position - focusPoint;
                        float distance = toTriggerer.magnitude * 0.85f;
                        toTriggerer.Normalize();
                        focusPoint = toTriggerer * distance + target.transform.position;
                    }
                    cameraControl.FocusOnPoint(focusPoint, 0.25f);
                }
            }

            // When the matching stop-movement option is set for CombatStart, EnemySpotted or
            // TrapDetected, calls PopAllBehaviorsBelowPriority with the Party priority on each
            // active party member.
            if ((evt == AutoPauseOptions.PauseEvent.CombatStart && Option.AutoPause.EnteringCombatStopsMovement) ||
                (evt == AutoPauseOptions.PauseEvent.EnemySpotted && Option.AutoPause.EnemySpottedStopMovement) ||
                (evt == AutoPauseOptions.PauseEvent.TrapDetected && Option.AutoPause.TrapDetectedStopMovement))
            {
                foreach (var partyMember in Onyx.SingletonBehavior<PartyManager>.Instance.GetActivePartyMembers())
                {
                    if (partyMember == null) { continue; }

                    partyMember.AIController.BehaviorStack.PopAllBehaviorsBelowPriority((int)AIStatePriority.Party);
                }
            }

            // The console message is printed only if the pause actually took effect after the
            // assignment.
            Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused = true;
            if (Onyx.SingletonBehavior<TimeController>.Instance.IsSafePaused)
            {
                Game.Console.AddMessage(AutoPauseOptions.GetResponseString(evt, target, ability), Color.red);
            }
        }
    }
}
}
