/*
 * Tracks how each team stands toward other teams and toward the player, keeping one TeamInstance
 * per TeamGameData in TeamManager's dictionary. Each TeamInstance seeds a per-team relationship
 * map, a player relationship and a default relationship from its game data, and TeamManager's
 * getters and setters read and change those at runtime. For saving, PreSave flattens the
 * dictionaries into parallel key and value lists, and Save or SaveJson writes only those lists.
 * Loading fills the same lists, and PostLoad rebuilds the dictionaries from them. PreSave must
 * therefore run before a save and PostLoad after a load, or the lists written or read are stale or
 * empty.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Onyx;
using Game.GameData;

namespace Game
{
/// <summary>
/// This is the primary class shared by all team instances.
/// </summary>
[Serializable]
public class TeamInstance : IPersistentData, IPersistentDataJson, IGameDataInstance 
{
  /// <summary>
  /// A persistent data structure that contains only the elements of this class
  /// that need to be persisted.
  /// </summary>
  [Serializable]
  private class PersistentData
  {
    [NonSerialized]
    public Relationship PlayerRelationship;
    [NonSerialized]
    public Relationship DefaultRelationship;
    /// <summary>
    /// The key and value lists are kept index-aligned, so RelationshipValues[i] is the relationship
    /// toward RelationshipKeys[i]; they are only transfer buffers between TeamRelationships and the
    /// save data.
    /// </summary>
    [NonSerialized]
    public List<TeamGameData> RelationshipKeys = new List<TeamGameData>();
    [NonSerialized]
    public List<Relationship> RelationshipValues = new List<Relationship>();
  }

  /// <summary>
  /// TeamManager.Save writes this version ahead of each instance and hands it back to Load, which
  /// accepts only 1.
  /// </summary>
  public const int SaveVersion = 1;
  /// <summary>
  /// Written with each instance by TeamManager.Save so that LoadVersion1 can look up which type to
  /// construct through SaveLoadManager.GetObjectTypeForIPersistentGuid.
  /// </summary>
  public static readonly Guid TypeID = new Guid("65b5cec2-d977-4b2b-a04e-53c38720e0ef");
  [NonSerialized]
  private int m_loadVersion;

  /// <summary>
  /// This holds the persistent data structure, allowing for the
  /// class to have any additional data that need not be persisted.
  /// </summary>
  [HideInInspector]
  private PersistentData m_persistentTeamInstance = new PersistentData();

  /// <summary>
  /// Needed by Activator.CreateInstance in TeamManager.LoadVersion1; GameData stays unset until
  /// TeamManager.PostLoad assigns it.
  /// </summary>
  public TeamInstance()
  {
  }

  public TeamInstance(TeamGameData gameData)
    : this()
  {
    // GameData must be assigned before SetDefaultRelationships, which reads every starting list
    // from it.
    GameData = gameData;
    SetDefaultRelationships();
  }

  public virtual Guid GetTypeID()
  {
    return TypeID;
  }

  public virtual int GetSaveVersion()
  {
    return SaveVersion;
  }

  /// <summary>
  /// Gets or sets the relationship of this team to the player.
  /// </summary>
  public Relationship PlayerRelationship
  {
    get
    {
      return m_persistentTeamInstance.PlayerRelationship;
    }
    set
    {
      m_persistentTeamInstance.PlayerRelationship = value;
    }
  }

  /// <summary>
  /// Gets or sets the default relationship of this team to all other teams in the game.
  /// </summary>
  public Relationship DefaultRelationship
  {
    get
    {
      return m_persistentTeamInstance.DefaultRelationship;
    }
    set
    {
      m_persistentTeamInstance.DefaultRelationship = value;
    }
  }

  /// <summary>
  /// Gets or sets the set of manually overriden relationship guids
  /// that will be used until the save happens, and the data is written
  /// to the dictionary.
  /// </summary>
  public List<TeamGameData> RelationshipKeys
  {
    get
    {
      return m_persistentTeamInstance.RelationshipKeys;
    }
    set
    {
      m_persistentTeamInstance.RelationshipKeys = value;
    }
  }

  /// <summary>
  /// Gets or sets the set of manually overriden relationship values
  /// that will be used until the save happens, and the data is written
  /// to the dictionary.
  /// </summary>
  public List<Relationship> RelationshipValues
  {
    get
    {
      return m_persistentTeamInstance.RelationshipValues;
    }
    set
    {
      m_persistentTeamInstance.RelationshipValues = value;
    }
  }

  /// <summary>
  /// Should return true if this instance should be saved.
  /// </summary>
  public virtual bool ShouldSave()
  {
    return true;
  }

  /// <summary>
  /// Save the object instance.
  /// </summary>
  public virtual void Save(BinaryWriter writer)
  {
    // Binary layout: player relationship, default relationship, key count, each key's guid, value
    // count, each value. With two overrides this is enum, enum, 2, guid, guid, 2, enum, enum, and
    // LoadVersion1 reads back in exactly this order.
    PersistentUtils.WriteEnum(writer, m_persistentTeamInstance.PlayerRelationship);
    PersistentUtils.WriteEnum(writer, m_persistentTeamInstance.DefaultRelationship);

    PersistentUtils.WriteInt(writer, m_persistentTeamInstance.RelationshipKeys.Count);
    for (int i = 0; i < m_persistentTeamInstance.RelationshipKeys.Count; ++i)
    {
      // Only the team's ID is stored, and LoadVersion1 resolves it back to game data through
      // ResourceManager.
      PersistentUtils.WriteGuid(writer, m_persistentTeamInstance.RelationshipKeys[i].ID);
    }

    PersistentUtils.WriteInt(writer, m_persistentTeamInstance.RelationshipValues.Count);
    for (int i = 0; i < m_persistentTeamInstance.RelationshipValues.Count; ++i)
    {
      PersistentUtils.WriteEnum(writer, m_persistentTeamInstance.RelationshipValues[i]);
    }
  }

  /// <summary>
  /// Used to save the persistent data into the given JSON file.
  /// </summary>
  public virtual void SaveJson(StringBuilder writer)
  {
    PersistentUtils.WriteJsonEnum(writer, "PlayerRelationship", m_persistentTeamInstance.PlayerRelationship);
    PersistentUtils.WriteJsonComma(writer);

    PersistentUtils.WriteJsonEnum(writer, "DefaultRelationship", m_persistentTeamInstance.DefaultRelationship);
    PersistentUtils.WriteJsonComma(writer);

    PersistentUtils.WriteJsonArrayBegin(writer, "RelationshipKeys");
    for (int i = 0; i < m_persistentTeamInstance.RelationshipKeys.Count; ++i)
    {
      // A comma goes before every element except the first, so three keys give a,b,c with two
      // separators.
      if (i != 0)
      {
        PersistentUtils.WriteJsonComma(writer);
      }
      PersistentUtils.WriteJsonArrayValue(writer, m_persistentTeamInstance.RelationshipKeys[i].ID.ToString());
    }
    PersistentUtils.WriteJsonArrayEnd(writer);
    PersistentUtils.WriteJsonComma(writer);

    PersistentUtils.WriteJsonArrayBegin(writer, "RelationshipValues");
    for (int i = 0; i < m_persistentTeamInstance.RelationshipValues.Count; ++i)
    {
      if (i != 0)
      {
        PersistentUtils.WriteJsonComma(writer);
      }
      // Relationship values are written by enum name through ToString, unlike the binary path.
      PersistentUtils.WriteJsonArrayValue(writer, m_persistentTeamInstance.RelationshipValues[i].ToString());
    }
    PersistentUtils.WriteJsonArrayEnd(writer);
  }

  /// <summary>
  /// Load the object instance.
  /// </summary>
  public virtual void Load(BinaryReader reader, int version)
  {
    m_loadVersion = version;

    // Register this object for post load mapping
    SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

    // Only version 1 has a reader; any other version throws and aborts the load.
    switch (m_loadVersion)
    {
    case 1:
      {
        LoadVersion1(reader);
      }
      break;
    default:
      {
        throw new Exception("Invalid version number " + version + " passed into TeamInstance.");
      }
    }
  }

  /// <summary>
  /// Used to load the persistent data from the given JSON file.
  /// </summary>
  public virtual void LoadJson(JsonTextReader jsonReader)
  {
    // Register this object for post load mapping
    SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
  }

  private void LoadVersion1(BinaryReader reader)
  {
    m_persistentTeamInstance.PlayerRelationship = (Relationship)PersistentUtils.ReadEnum(reader, typeof(Relationship));
    m_persistentTeamInstance.DefaultRelationship = (Relationship)PersistentUtils.ReadEnum(reader, typeof(Relationship));

    // Cleared first so that loading into an instance that already holds entries does not append to
    // them.
    RelationshipKeys.Clear();
    int numKeys = PersistentUtils.ReadInt(reader);
    for (int i = 0; i < numKeys; ++i)
    {
      // The as cast yields null when the guid resolves to nothing or to a non-team object.
      m_persistentTeamInstance.RelationshipKeys.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as TeamGameData);
      if (m_persistentTeamInstance.RelationshipKeys[i] == null)
      {
        // A missing key is replaced by Empty instead of dropped so that key i still pairs with
        // value i; PostLoad later skips these Empty entries.
        m_persistentTeamInstance.RelationshipKeys[i] = TeamGameData.Empty;
      }
    }

    RelationshipValues.Clear();
    int numVals = PersistentUtils.ReadInt(reader);
    for (int i = 0; i < numVals; ++i)
    {
      m_persistentTeamInstance.RelationshipValues.Add((Relationship)PersistentUtils.ReadEnum(reader, typeof(Relationship)));
    }
  }

  /// <summary>
  /// Rebuilds the lists from TeamRelationships in dictionary order. For example, {A: Hostile, B:
  /// Friendly} gives keys [A, B] and values [Hostile, Friendly].
  /// </summary>
  public void PreSave()
  {
    RelationshipKeys.Clear();
    RelationshipValues.Clear();
    foreach (KeyValuePair<TeamGameData, Relationship> teamDictionaryEntry in TeamRelationships)
    {
      RelationshipKeys.Add(teamDictionaryEntry.Key);
      RelationshipValues.Add(teamDictionaryEntry.Value);
    }
  }

  public void PostLoad()
  {
    int count = RelationshipKeys.Count;
    // Mismatched counts throw rather than pair relationships with the wrong teams.
    if (count != RelationshipValues.Count)
    {
      throw new Exception("Count mismatch between team guids and relationships");
    }

    TeamRelationships.Clear();
    for (int x = 0; x < count; ++x)
    {
      // Empty placeholders from LoadVersion1 are skipped; a repeated key would make Dictionary.Add
      // throw.
      if (!Onyx.DataObject.IsNullOrEmpty(RelationshipKeys[x]))
      {
        TeamRelationships.Add(RelationshipKeys[x], RelationshipValues[x]);
      }
    }
  }

  /// <summary>
  /// Discards all runtime changes and rebuilds from game data, with both the player and default
  /// relationships starting at GameData.DefaultRelationship.
  /// </summary>
  public void SetDefaultRelationships()
  {
    TeamRelationships.Clear();
    DefaultRelationship = GameData.DefaultRelationship;
    PlayerRelationship = GameData.DefaultRelationship;

    // Set the Hostile relationships.
    foreach (TeamGameData hostileTeam in GameData.HostileTeams)
    {
      // Hostile entries are added first, then Neutral, then Friendly, so a team named in several
      // lists keeps the first one. A team in both HostileTeams and FriendlyTeams stays Hostile,
      // and the later lists only log a warning.
      if (TeamRelationships.ContainsKey(hostileTeam))
      {
        UIDebug.LogOnScreenWarning("Team Game Data '" + GameData.DebugName + "' has multiple differing starting relationships with team '" + hostileTeam.DebugName + "'.", UIDebug.Department.Design, 10.0f);
      }
      else
      {
        TeamRelationships.Add(hostileTeam, Relationship.Hostile);
      }
    }

    // Set the Neutral relationships.
    foreach (TeamGameData nuetralTeam in GameData.NeutralTeams)
    {
      if (TeamRelationships.ContainsKey(nuetralTeam))
      {
        UIDebug.LogOnScreenWarning("Team Game Data '" + GameData.DebugName + "' has multiple differing starting relationships with team '" + nuetralTeam.DebugName + "'.", UIDebug.Department.Design, 10.0f);
      }
      else
      {
        TeamRelationships.Add(nuetralTeam, Relationship.Neutral);
      }
    }

    // Set the Friendly relationships.
    foreach (TeamGameData friendlyTeam in GameData.FriendlyTeams)
    {
      if (TeamRelationships.ContainsKey(friendlyTeam))
      {
        UIDebug.LogOnScreenWarning("Team Game Data '" + GameData.DebugName + "' has multiple differing starting relationships with team '" + friendlyTeam.DebugName + "'.", UIDebug.Department.Design, 10.0f);
      }
      else
      {
        TeamRelationships.Add(friendlyTeam, Relationship.Friendly);
      }
    }

    Relationship playerRelationship;
    // Requires TeamManager.Instance and its PlayerTeam to be reachable. If the player team appears
    // in the starting lists, that entry overrides the default: default Neutral with the player
    // team in HostileTeams gives PlayerRelationship Hostile.
    if (TeamRelationships.TryGetValue(TeamManager.Instance.PlayerTeam.Data, out playerRelationship))
    {
      PlayerRelationship = playerRelationship;
    }
  }

  public GameDataObject GetGameData()
  {
    return GameData;
  }

  /// <summary>
  /// Explicit relationships toward other teams; teams absent from this map fall back to
  /// DefaultRelationship in TeamManager.GetRelationship.
  /// </summary>
  public Dictionary<TeamGameData, Relationship> TeamRelationships = new Dictionary<TeamGameData, Relationship>();
  /// <summary>
  /// After TeamManager.PostLoad this can hold a null or Empty value for a team missing from game
  /// data, and such an instance is then left out of the manager's dictionary.
  /// </summary>
  public TeamGameData GameData;
}

/// <summary>
/// This is the primary persistent class within the game.  This class should not be
/// derived from for versioning and save compatibility issues.
/// 
/// Version 1 - The first version that uses explicit custom serialization with the custom
///             save framework and not the default .NET framework.
/// </summary>
[Serializable]
public class TeamManager : SingletonBehavior<TeamManager>, IPersistentData, IPersistentDataJson 
{
  /// <summary>
  /// A persistent data structure that contains only the elements of this class
  /// that need to be persisted.
  /// </summary>
  [Serializable]
  private class PersistentData
  {
    [NonSerialized]
    public List<Guid> TeamGuids = new List<Guid>();
    [NonSerialized]
    public List<TeamInstance> TeamInstances = new List<TeamInstance>();
  }

  /// <summary>
  /// Written by the save framework's caller; Load accepts only 1.
  /// </summary>
  public const int SaveVersion = 1;
  public static readonly Guid TypeID = new Guid("7b3e6cc5-4f1f-4f44-90b0-6c0311bb0956");
  [NonSerialized]
  private int m_loadVersion;

  // Members To Be Saved

  /// <summary>
  /// This holds the persistent data structure, allowing for the
  /// class to have any additional data that need not be persisted.
  /// </summary>
  [HideInInspector]
  private PersistentData m_persistentTeamManager = new PersistentData();
  /// <summary>
  /// Authoritative runtime state, with one instance per TeamGameData created in
  /// InitializeDefaultValues; PostLoad replaces entries with loaded instances.
  /// </summary>
  private Dictionary<TeamGameData, TeamInstance> m_teamDictionary = new Dictionary<TeamGameData, TeamInstance>();

  /// <summary>
  /// Used by the relationship lookups here and by TeamInstance.SetDefaultRelationships through
  /// TeamManager.Instance.
  /// </summary>
  public TeamGameDataReference PlayerTeam;

  /// <summary>
  /// Raised by BroadcastTeamDeathEvent with the dying object and its current team.
  /// </summary>
  public OnyxEvent<GameObject, TeamGameData> OnTeamDeath = new OnyxEvent<GameObject, TeamGameData>();

  public TeamManager()
  {}

  public virtual Guid GetTypeID()
  {
    return TypeID;
  }

  public virtual int GetSaveVersion()
  {
    return SaveVersion;
  }

  /// <summary>
  /// Gets or sets the set of team guids
  /// that will be used until the save happens, and the data is written
  /// to the dictionary.
  /// </summary>
  public List<Guid> TeamGuids
  {
    get
    {
      return m_persistentTeamManager.TeamGuids;
    }
    set
    {
      m_persistentTeamManager.TeamGuids = value;
    }
  }

  /// <summary>
  /// Gets or sets the set of manually overriden team instance values
  /// that will be used until the save happens, and the data is written
  /// to the dictionary.
  /// </summary>
  public List<TeamInstance> TeamInstances
  {
    get
    {
      return m_persistentTeamManager.TeamInstances;
    }
    set
    {
      m_persistentTeamManager.TeamInstances = value;
    }
  }

  /// <summary>
  /// Should return true if this instance should be saved.
  /// </summary>
  public virtual bool ShouldSave()
  {
    return true;
  }

  /// <summary>
  /// Save the object instance.
  /// </summary>
  public virtual void Save(BinaryWriter writer)
  {
    // Layout: guid count, the guids, instance count, then for each instance its save version, its
    // type guid and its own body. LoadVersion1 mirrors this order.
    PersistentUtils.WriteInt(writer, m_persistentTeamManager.TeamGuids.Count);
    for (int i = 0; i < m_persistentTeamManager.TeamGuids.Count; ++i)
    {
      PersistentUtils.WriteGuid(writer, m_persistentTeamManager.TeamGuids[i]);
    }

    PersistentUtils.WriteInt(writer, m_persistentTeamManager.TeamInstances.Count);
    for (int i = 0; i < m_persistentTeamManager.TeamInstances.Count; ++i)
    {
      PersistentUtils.WriteInt(writer, m_persistentTeamManager.TeamInstances[i].GetSaveVersion());
      PersistentUtils.WriteGuid(writer, m_persistentTeamManager.TeamInstances[i].GetTypeID());
      // Each instance flattens its dictionary immediately before writing, so its lists match its
      // current relationships.
      m_persistentTeamManager.TeamInstances[i].PreSave();
      m_persistentTeamManager.TeamInstances[i].Save(writer);
    }
  }

  /// <summary>
  /// Used to save the persistent data into the given JSON file.
  /// </summary>
  public virtual void SaveJson(StringBuilder writer)
  {
    PersistentUtils.WriteJsonArrayBegin(writer, "TeamGuids");
    for (int i = 0; i < m_persistentTeamManager.TeamGuids.Count; ++i)
    {
      if (i != 0)
      {
        PersistentUtils.WriteJsonComma(writer);
      }
      PersistentUtils.WriteJsonArrayValue(writer, m_persistentTeamManager.TeamGuids[i].ToString());
    }
    PersistentUtils.WriteJsonArrayEnd(writer);
    PersistentUtils.WriteJsonComma(writer);

    PersistentUtils.WriteJsonArrayBegin(writer, "TeamInstances");
    for (int i = 0; i < m_persistentTeamManager.TeamInstances.Count; ++i)
    {
      if (i != 0)
      {
        PersistentUtils.WriteJsonComma(writer);
      }

      PersistentUtils.WriteJsonObjectBegin(writer);
      // Same per-instance flattening as the binary path, with each instance wrapped in its own
      // JSON object.
      m_persistentTeamManager.TeamInstances[i].PreSave();
      m_persistentTeamManager.TeamInstances[i].SaveJson(writer);
      PersistentUtils.WriteJsonObjectEnd(writer);
    }
    PersistentUtils.WriteJsonArrayEnd(writer);
  }

  /// <summary>
  /// Load the object instance.
  /// </summary>
  public virtual void Load(BinaryReader reader, int version)
  {
    m_loadVersion = version;

    // Register this object for post load mapping
    SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

    switch (m_loadVersion)
    {
    case 1:
      {
        LoadVersion1(reader);
      }
      break;
    default:
      {
        throw new Exception("Invalid version number " + version + " passed into TeamManager.");
      }
    }
  }

  /// <summary>
  /// Used to load the persistent data from the given JSON file.
  /// </summary>
  public virtual void LoadJson(JsonTextReader jsonReader)
  {
    // Register this object for post load mapping
    SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
  }

  private void LoadVersion1(BinaryReader reader)
  {
    // Cleared so that a repeated load does not append to earlier contents.
    TeamGuids.Clear();
    int numGuids = PersistentUtils.ReadInt(reader);
    for (int i = 0; i < numGuids; ++i)
    {
      m_persistentTeamManager.TeamGuids.Add(PersistentUtils.ReadGuid(reader));
    }

    TeamInstances.Clear();
    int numTeamInstances = PersistentUtils.ReadInt(reader);
    for (int i = 0; i < numTeamInstances; ++i)
    {
      int saveVersion = PersistentUtils.ReadInt(reader);
      // The type comes from the saved guid, so a subclass registered with its own TypeID is
      // recreated as that subclass.
      Type type = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
      TeamInstance teamInstance = Activator.CreateInstance(type) as TeamInstance;
      // Each instance gets its own saved version, so its own switch selects the matching reader.
      teamInstance.Load(reader, saveVersion);
      m_persistentTeamManager.TeamInstances.Add(teamInstance);
    }
  }

  protected override void OnyxAwake()
  {
    base.OnyxAwake();
    // Paired with the unsubscribe in OnyxDestroy so that a destroyed manager receives no resets.
    GameState.OnReset.Subscribe(OnGameStateReset);
  }

  protected override void OnyxDestroy()
  {
    OnyxEventUtility.UnsubscribeSafe(GameState.OnReset, OnGameStateReset);
    base.OnyxDestroy();
  }

  protected override void InitializeDefaultValues()
  {
    base.InitializeDefaultValues();
    List<TeamGameData> allTeamData = new List<TeamGameData>();
    // Every TeamGameData gets an instance, and each constructor calls SetDefaultRelationships,
    // which reaches TeamManager.Instance.
    ResourceManager.GetGameDataObjects(allTeamData);
    foreach(TeamGameData data in allTeamData)
    {
      m_teamDictionary.Add(data, new TeamInstance(data));
    }
  }

  private void OnGameStateReset(GameState.ResetStyle resetStyle)
  {
    // Only a LoadedGame reset restores the starting relationships; other reset styles leave the
    // current state alone.
    if (resetStyle == GameState.ResetStyle.LoadedGame)
    {
      foreach (KeyValuePair<TeamGameData, TeamInstance> kvp in m_teamDictionary)
      {
        TeamInstance t = kvp.Value;
        t.SetDefaultRelationships();
      }
    }
  }

  public Relationship GetRelationship(TeamGameData sourceTeam, TeamGameData otherTeam)
  {
    // An empty team on either side logs an error and yields Neutral.
    if (sourceTeam.IsEmpty() || otherTeam.IsEmpty())
    {
      Debug.LogError("Empty team reference passed to GetRelationship");
      return Relationship.Neutral;
    }

    // A team compared with == to itself is always Friendly, before any lookup.
    if (sourceTeam == otherTeam)
    {
      return Relationship.Friendly;
    }

    TeamInstance returnTeam;
    if (m_teamDictionary.TryGetValue(sourceTeam, out returnTeam))
    {
      // Resolution order is explicit map entry, then the player-team fallback, then the source's
      // default. If A maps {B: Hostile} with default Neutral, then (A,B) gives Hostile and (A,C)
      // gives Neutral.
      Relationship relation = returnTeam.DefaultRelationship;
      if (returnTeam.TeamRelationships.TryGetValue(otherTeam, out relation))
      {
        return relation;
      }
      // For the player team with no explicit entry, the other team's game-data default is used
      // instead of the player team's own default.
      if (sourceTeam.ID == PlayerTeam.ID)
      {
        return otherTeam.DefaultRelationship;
      }
      return returnTeam.DefaultRelationship;
    }

    // A source team with no instance yields Neutral.
    return Relationship.Neutral;
  }

  public void SetRelationship(TeamGameData sourceTeam, TeamGameData otherTeam, Relationship relation, bool mutual)
  {
    if (sourceTeam.IsEmpty() || otherTeam.IsEmpty())
    {
      Debug.LogError("Empty team reference passed to SetRelationship");
      return;
    }

    TeamInstance returnTeam;
    if (m_teamDictionary.TryGetValue(sourceTeam, out returnTeam))
    {
      // Updates an existing entry or adds a new one, so repeated calls overwrite.
      if (returnTeam.TeamRelationships.ContainsKey(otherTeam))
      {
        returnTeam.TeamRelationships[otherTeam] = relation;
      }
      else
      {
        returnTeam.TeamRelationships.Add(otherTeam, relation);
      }

      // Keeps the cached PlayerRelationship in step, because GetRelationshipToPlayer reads that
      // field rather than the map.
      if (otherTeam == PlayerTeam.Data)
      {
        returnTeam.PlayerRelationship = relation;
      }
    }

    if (mutual)
    {
      // The reverse call passes false, so recursion stops after one level; it runs even when
      // sourceTeam had no instance.
      SetRelationship(otherTeam, sourceTeam, relation, false);
    }
  }

  public Relationship GetRelationshipToPlayer(TeamGameData team)
  {
    if (team.IsEmpty())
    {
      Debug.LogError("Empty team reference passed to GetRelationshipToPlayer");
      return Relationship.Neutral;
    }

    // The player team is always Friendly to itself.
    if (PlayerTeam.Data == team)
    {
      return Relationship.Friendly;
    }

    TeamInstance returnTeam;
    if (m_teamDictionary.TryGetValue(team, out returnTeam))
    {
      // Returns the cached field, which SetRelationship updates whenever the player team is the
      // target.
      return returnTeam.PlayerRelationship;
    }

    return Relationship.Neutral;
  }

  public void SetRelationshipToPlayer(TeamGameData team, Relationship relation)
  {
    // Always mutual. SetRelationshipToPlayer(T, Hostile) sets T's map entry and PlayerRelationship
    // to Hostile, then sets the player team's entry for T to Hostile.
    SetRelationship(team, PlayerTeam.Data, relation, true);
  }

  public void SetFactionRelationshipToPlayer(FactionGameData faction, Relationship relation)
  {
    // Only the instances' own maps are changed inside the loop, never m_teamDictionary, so this
    // enumeration is not disturbed.
    foreach (KeyValuePair<TeamGameData, TeamInstance> kvp in m_teamDictionary)
    {
      TeamGameData team = kvp.Value.GameData;
      if (team.Faction == faction)
      {
        SetRelationshipToPlayer(team, relation);
      }
    }
  }

  public void SetDefaultRelationship(TeamGameData team, Relationship relation)
  {
    if (team.IsEmpty())
    {
      Debug.LogError("Empty team reference passed to SetDefaultRelationship");
      return;
    }

    TeamInstance returnTeam;
    if (m_teamDictionary.TryGetValue(team, out returnTeam))
    {
      // Changes only the fallback; explicit map entries still take precedence in GetRelationship.
      returnTeam.DefaultRelationship = relation;
    }
  }

  public void BroadcastTeamDeathEvent(GameObject go)
  {
    // Objects without a Faction component raise no event.
    Faction faction = ComponentUtils.GetComponent<Faction>(go);
    if (faction == null)
    {
      return;
    }

    OnTeamDeath.Trigger(go, faction.CurrentTeam);
  }

  public void PreSave()
  {
    // Flattens the dictionary into index-aligned lists; Save and SaveJson write only these lists.
    TeamGuids.Clear();
    TeamInstances.Clear();
    foreach (KeyValuePair<TeamGameData, TeamInstance> teamDictionaryEntry in m_teamDictionary)
    {
      TeamGuids.Add(teamDictionaryEntry.Key.ID);
      TeamInstances.Add(teamDictionaryEntry.Value);
    }
  }

  public void PostLoad()
  {
    int count = TeamGuids.Count;
    if (count != TeamInstances.Count)
    {
      Debug.LogError("Count mismatch between team guids and instances");
      return;
    }

    for (int x = 0; x < count; ++x)
    {
      // GameData is assigned even when missing, but such an instance is then skipped and never
      // reaches the dictionary.
      TeamGameData data = ResourceManager.GetGameDataObject<TeamGameData>(TeamGuids[x]);
      TeamInstances[x].GameData = data;
      if(Onyx.DataObject.IsNullOrEmpty(data))
      {
        Debug.LogError("The save file references team '" + TeamGuids[x] + "', which is missing.");
        continue;
      }

      // The indexer replaces the default instance built in InitializeDefaultValues; teams absent
      // from the save keep their starting relationships.
      m_teamDictionary[data] = TeamInstances[x];
    }

    // The lists are only load buffers, so they are emptied once the dictionary is rebuilt.
    TeamGuids.Clear();
    TeamInstances.Clear();
  }

  public void LogAllTeamInfo()
  {
    string logText = string.Empty;
    foreach (KeyValuePair<TeamGameData, TeamInstance> kvp in m_teamDictionary)
    {
      // Joins each team's block, each of which begins with a newline.
      logText += GetTeamDebugInfo(kvp.Key);
    }

    Debug.Log(logText);
  }

  public string GetTeamDebugInfo(TeamGameData teamData)
  {
    string logText = string.Empty;
    TeamInstance teamInstance;
    // A team with no instance contributes an empty string.
    if (m_teamDictionary.TryGetValue(teamData, out teamInstance))
    {
      logText += "\nTeam Name: " + teamInstance.GameData.DebugName;
      logText += "\nPlayer Relationship: " + teamInstance.PlayerRelationship.ToString();
      foreach (KeyValuePair<TeamGameData, Relationship> relationship in teamInstance.TeamRelationships)
      {
        logText += "\n" + relationship.Key.DebugName + ": " + relationship.Value.ToString();
      }
    }

    return logText;
  }
}
}
