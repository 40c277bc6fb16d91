/*
 * Holds one crew-member reference per slot for a single job, with null meaning an unstaffed slot,
 * and moves it to and from save data. Binary saving writes the slot count, then for each slot a
 * presence flag followed by the member's version, type GUID and own data. Loading reads the same
 * sequence back and creates each member from its GUID. JSON output lists only the staffed slots.
 */
using System;
using System.IO;
using UnityEngine;
using Onyx;
using System.Text;
using Newtonsoft.Json;

namespace Game
{
  /// <summary>
  /// Persistent array of ShipCrewMember for a particular job type. Will use null
  /// ShipCrewMembers for slots that are unstaffed. 
  /// </summary>
  [System.Serializable]
  public struct ShipCrewMemberArray : IPersistentData, IPersistentDataJson, IEquatable<ShipCrewMemberArray>
  {
    #region Persistence Data
    public const int SaveVersion = 1;
    public static readonly Guid TypeID = new Guid(@"bf3dc2c4-5a57-4313-ab0e-38bd362fdc28");
    [System.NonSerialized]
    private int m_loadVersion;

    [System.Serializable]
    private struct PersistentData
    {
      [System.NonSerialized]
      public ShipCrewMember[] CrewMembers;
    };

    [HideInInspector]
    private PersistentData m_persistentShipCrewMemberArray;

    public ShipCrewMemberArray(int slots)
    {
      // Every slot starts out null, meaning unstaffed.
      m_persistentShipCrewMemberArray.CrewMembers = new ShipCrewMember[slots];

      m_loadVersion = 0;
    }

    public ShipCrewMemberArray(GameData.ShipGameData shipData, GameData.ShipCrewJobType jobType)
    {
      // The array length is the slot count the ship data gives for this job type, so there is one
      // entry per position the ship offers for that job.
      m_persistentShipCrewMemberArray.CrewMembers = new ShipCrewMember[shipData.GetSlotCount(jobType)];

      m_loadVersion = 0;
    }

    public Guid GetTypeID()
    {
      return ShipCrewMemberArray.TypeID;
    }

    public int GetSaveVersion()
    {
      return SaveVersion;
    }

    public ShipCrewMember[] CrewMembers
    {
      get { return m_persistentShipCrewMemberArray.CrewMembers; }
      set { m_persistentShipCrewMemberArray.CrewMembers = value; }
    }

    public void PreSave()
    {
    }

    public void PostLoad()
    {
    }

    public bool ShouldSave()
    {
      return true;
    }

    public void Save(BinaryWriter writer)
    {
      // A null array is written as a count of 0, so it loads back as an empty array rather than
      // null.
      if (m_persistentShipCrewMemberArray.CrewMembers == null)
      {
        PersistentUtils.WriteInt(writer, 0);
      }
      else
      {
        PersistentUtils.WriteInt(writer, m_persistentShipCrewMemberArray.CrewMembers.Length);
        for (int i = 0; i < m_persistentShipCrewMemberArray.CrewMembers.Length; ++i)
        {
          // Each slot gets a presence flag so that empty slots keep their position in the stream.
          if (m_persistentShipCrewMemberArray.CrewMembers[i] == null)
          {
            PersistentUtils.WriteBool(writer, false);
          }
          else
          {
            PersistentUtils.WriteBool(writer, true);
            // The version and type GUID go before the member's data because LoadVersion1 needs
            // both to create the right type and load it.
            PersistentUtils.WriteInt(writer, m_persistentShipCrewMemberArray.CrewMembers[i].GetSaveVersion());
            PersistentUtils.WriteGuid(writer, m_persistentShipCrewMemberArray.CrewMembers[i].GetTypeID());
            // PreSave runs on each member immediately before its own Save.
            m_persistentShipCrewMemberArray.CrewMembers[i].PreSave();
            m_persistentShipCrewMemberArray.CrewMembers[i].Save(writer);
          }
        }
      }
    }

    public void SaveJson(StringBuilder writer)
    {
      // Only staffed slots are written, separated by commas, with no slot count or positions: for
      // slots [null, A, B] the output is A's entry, a comma, then B's entry.
      if (m_persistentShipCrewMemberArray.CrewMembers != null)
      {
        bool written = false;
        for (int i = 0; i < m_persistentShipCrewMemberArray.CrewMembers.Length; ++i)
        {
          if (m_persistentShipCrewMemberArray.CrewMembers[i] != null)
          {
            if (written)
            {
              PersistentUtils.WriteJsonComma(writer);
            }
            written = true;
            PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentShipCrewMemberArray.CrewMembers[i].GetTypeID());
            m_persistentShipCrewMemberArray.CrewMembers[i].PreSave();
            m_persistentShipCrewMemberArray.CrewMembers[i].SaveJson(writer);
          }
        }
      }
    }

    public void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;
      // Registration with SaveLoadManager happens before any data is read; only version 1 is
      // accepted and any other version throws.
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

      switch (m_loadVersion)
      {
        case (1):
          LoadVersion1(reader);
          break;
        default:
          throw new System.Exception(("Invalid version number " + version) + " passed into ShipCrewMemberArray.");
      }
    }

    public void LoadJson(JsonTextReader jsonReader)
    {
      SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
    }

    private void LoadVersion1(BinaryReader reader)
    {
      int count = PersistentUtils.ReadInt(reader);
      // An existing array is reused; if its length differs from the saved count, Array.Resize
      // keeps the elements up to the new length.
      if (m_persistentShipCrewMemberArray.CrewMembers == null)
      {
        m_persistentShipCrewMemberArray.CrewMembers = new ShipCrewMember[count];
      }
      if (m_persistentShipCrewMemberArray.CrewMembers.Length != count)
      {
        Array.Resize<ShipCrewMember>(ref m_persistentShipCrewMemberArray.CrewMembers, count);
      }
      for (int i = 0; i < count; ++i)
      {
        bool dataAvailable = PersistentUtils.ReadBool(reader);
        // Slots whose flag is false are not assigned, so they keep whatever the existing array
        // already held at that index.
        if (dataAvailable)
        {
          int saveVersion = PersistentUtils.ReadInt(reader);
          // SaveLoadManager maps the saved GUID back to a type and Activator builds it, so a
          // ShipCrewMember subclass is restored as that subclass; the saved version is then passed
          // to its Load.
          Type objectType = SaveLoadManager.GetObjectTypeForIPersistentGuid(PersistentUtils.ReadGuid(reader));
          m_persistentShipCrewMemberArray.CrewMembers[i] = Activator.CreateInstance(objectType) as ShipCrewMember;
          m_persistentShipCrewMemberArray.CrewMembers[i].Load(reader, saveVersion);
        }
      }
    }

    public bool Equals(ShipCrewMemberArray other)
    {
      // Compares array references, not contents: two values are equal only when they share one
      // array instance, or when both arrays are null.
      return (other.CrewMembers == CrewMembers);
    }

    public override bool Equals(object obj)
    {
      return obj is ShipCrewMemberArray && Equals((ShipCrewMemberArray)obj);
    }

    public override int GetHashCode()
    {
      // Uses the array's reference hash, which matches the reference equality above; a null array
      // hashes to 0.
      return CrewMembers == null ? 0 : CrewMembers.GetHashCode();
    }

    public static bool operator ==(ShipCrewMemberArray a, ShipCrewMemberArray b)
    {
      return a.Equals(b);
    }
    public static bool operator !=(ShipCrewMemberArray a, ShipCrewMemberArray b)
    {
      return !a.Equals(b);
    }

    #endregion
  }
}
