/*
 * Identifies one crew slot as a job type plus an index within that job, and can serve as a
 * dictionary key through a cached hash. The constructors, the Type and Index setters and PostLoad
 * all recompute that hash. Binary saving writes the type and then the index; JSON writes the same
 * two values as named fields.
 */
using System;
using System.IO;
using UnityEngine;
using Onyx;
using Game.GameData;
using System.Text;
using Newtonsoft.Json;

namespace Game
{
  /// <summary>
  /// Key to a Ship Crew Slot.
  /// </summary>
  [System.Serializable]
  public struct ShipCrewSlotKey : IPersistentData, IPersistentDataJson, IEquatable<ShipCrewSlotKey>
  {
    #region Persistence Data
    public const int SaveVersion = 1;
    public static readonly Guid TypeID = new Guid(@"481f8aa9-cc00-435a-bbd0-5687b22a74dd");
    [System.NonSerialized]
    private int m_loadVersion;

    [System.Serializable]
    private struct PersistentData
    {
      [System.NonSerialized]
      public ShipCrewJobType m_type;
      [System.NonSerialized]
      public int m_index;
    };

    [HideInInspector]
    private PersistentData m_persistentShipCrewSlotKey;
    [System.NonSerialized]
    private int m_hashCode;

    public ShipCrewSlotKey(ShipCrewJobType type)
    {
      m_persistentShipCrewSlotKey.m_type = type;
      m_persistentShipCrewSlotKey.m_index = 0;
      m_hashCode = 0;
      m_loadVersion = 0;
      CalculateHashCode();
    }

    public ShipCrewSlotKey(ShipCrewJobType type, int index)
    {
      m_persistentShipCrewSlotKey.m_type = type;
      m_persistentShipCrewSlotKey.m_index = index;
      m_hashCode = 0;
      m_loadVersion = 0;
      CalculateHashCode();
    }

    public Guid GetTypeID()
    {
      return ShipCrewSlotKey.TypeID;
    }

    public int GetSaveVersion()
    {
      return SaveVersion;
    }

    /// <summary>
    /// These private wrappers write straight to the persistent fields and do not refresh the hash.
    /// </summary>
    private ShipCrewJobType m_type
    {
      get { return m_persistentShipCrewSlotKey.m_type; }
      set { m_persistentShipCrewSlotKey.m_type = value; }
    }

    private int m_index
    {
      get { return m_persistentShipCrewSlotKey.m_index; }
      set { m_persistentShipCrewSlotKey.m_index = value; }
    }

    public void PreSave()
    {
    }

    public bool ShouldSave()
    {
      return true;
    }

    public void Save(BinaryWriter writer)
    {
      // The order, type first and then index, must match LoadVersion1.
      PersistentUtils.WriteEnum(writer, m_persistentShipCrewSlotKey.m_type);
      PersistentUtils.WriteInt(writer, m_persistentShipCrewSlotKey.m_index);
    }

    public void SaveJson(StringBuilder writer)
    {
      PersistentUtils.WriteJsonEnum(writer, "m_type", m_persistentShipCrewSlotKey.m_type);
      PersistentUtils.WriteJsonComma(writer);
      PersistentUtils.WriteJsonInt(writer, "m_index", m_persistentShipCrewSlotKey.m_index);
    }

    public void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

      switch (m_loadVersion)
      {
        case (1):
          LoadVersion1(reader);
          break;
        default:
          throw new System.Exception(("Invalid version number " + version) + " passed into ShipCrewSlotKey.");
      }
    }

    public void LoadJson(JsonTextReader jsonReader)
    {
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    private void LoadVersion1(BinaryReader reader)
    {
      // Fields are set directly here, so the cached hash stays stale until PostLoad recalculates
      // it.
      m_persistentShipCrewSlotKey.m_type = (GameData.ShipCrewJobType) PersistentUtils.ReadEnum(reader, typeof(ShipCrewJobType));
      m_persistentShipCrewSlotKey.m_index = PersistentUtils.ReadInt(reader);
    }
    #endregion

    #region Accessors

    public bool IsValid
    {
      // Only the job type is checked; any index, including -1, counts as valid.
      get { return Type != ShipCrewJobType.None; }
    }

    /// <summary>
    /// An invalid, and not-staffed Ship Crew Slot Key.
    /// </summary>
    public static readonly ShipCrewSlotKey Invalid = new ShipCrewSlotKey(ShipCrewJobType.None, -1);

    public ShipCrewJobType Type
    {
      get { return m_type; }
      set
      {
        m_type = value;
        CalculateHashCode();
      }
    }

    public int Index
    {
      get { return m_index; }
      set
      {
        m_index = value;
        CalculateHashCode();
      }
    }

    public void PostLoad()
    {
      CalculateHashCode();
    }

    public override bool Equals(object obj)
    {
      return obj is ShipCrewSlotKey && Equals((ShipCrewSlotKey)obj);
    }

    public static bool operator ==(ShipCrewSlotKey a, ShipCrewSlotKey b)
    {
      return a.Equals(b);
    }
    public static bool operator !=(ShipCrewSlotKey a, ShipCrewSlotKey b)
    {
      return !a.Equals(b);
    }

    private void CalculateHashCode()
    {
      // For example, a job type with enum value 2 at index 3 gives 2 + 39 = 41. Different keys can
      // collide, such as value 13 at index 0 and value 0 at index 1, but Equals still tells them
      // apart.
      m_hashCode = (int)this.Type + (this.Index * 13);
    }
    public override int GetHashCode()
    {
      return m_hashCode;
    }

    public override string ToString()
    {
      // Produces a string such as the job type name followed by " (3)".
      return Type.ToString() + " (" + Index + ")";
    }

    public string GetString()
    {
      // The display name comes from the job's game data, looked up by type alone, so the index
      // does not appear in it.
      IDisplayName crewJobData = CustomGameDataLookup.GetShipCrewJobDataObject(Type);
      return IDisplayNameUtilities.GetName(crewJobData);
    }

    public bool Equals(ShipCrewSlotKey other)
    {
      return other.Type == Type && other.Index == Index;
    }
    #endregion
  }
}
