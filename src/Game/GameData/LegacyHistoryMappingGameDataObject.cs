/*
 * Exposes a global table of default histories held as an array of LegacyHistoryMappingStructure
 * entries. The data object links its LegacyHistoryMappingComponent in AssignComponentLinks,
 * falling back to the component's Empty, and DefaultHistories reads through it. Instance caches
 * the first such object ResourceManager finds. LegacyHistoryMappingGameDataReference resolves a
 * serialized ID to the object on first access and substitutes Empty when the lookup fails.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
  public class LegacyHistoryMappingGameData : GameDataObject
  {
    private static LegacyHistoryMappingGameData s_empty;
    private static LegacyHistoryMappingGameData s_instance;

    public static new LegacyHistoryMappingGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new LegacyHistoryMappingGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    public static LegacyHistoryMappingGameData Instance
    {
      get
      {
        if (s_instance == null)
        {
          // A null result is not cached, so a later access tries the lookup again.
          s_instance = ResourceManager.GetFirstGameDataObject<LegacyHistoryMappingGameData>();
        }
        return s_instance;
      }
    }
    public LegacyHistoryMappingComponent LegacyHistoryMappingComponent
    {
      get;
      private set;
    }
    public LegacyHistoryMappingStructure[] DefaultHistories
    {
      get
      {
        return LegacyHistoryMappingComponent.DefaultHistories;
      }
    }

    public const string DataTypeID = "e53204d1-ee39-4d80-ab9a-ceb3c0fb986d";
    public const string BundleName = "global";

    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // Must run before DefaultHistories is read, since that property dereferences the component.
      LegacyHistoryMappingComponent = GetComponent(typeof(LegacyHistoryMappingComponent)) as LegacyHistoryMappingComponent;
      if (LegacyHistoryMappingComponent == null)
      {
        LegacyHistoryMappingComponent = GameData.LegacyHistoryMappingComponent.Empty;
      }
    }
  }
  [Serializable]
  public class LegacyHistoryMappingGameDataReference : GameDataReference
  {
    static Guid[] s_dataTypeIDs = new[] { new Guid("e53204d1-ee39-4d80-ab9a-ceb3c0fb986d") };
    LegacyHistoryMappingGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    public LegacyHistoryMappingGameData Data
    {
      get
      {
        if (m_data != null)
          return m_data;

        AssignReference();
        return m_data;
      }
    }

    public override void AssignReference()
    {
      base.AssignReference();
      // After a failed lookup or a type mismatch the reference holds Empty, and during play its ID
      // is also cleared to Guid.Empty.
      m_data = ResourceManager.GetGameDataObject(ID) as LegacyHistoryMappingGameData;
      if (m_data == null)
      {
        m_data = LegacyHistoryMappingGameData.Empty;
        if (Application.isPlaying)
        {
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// Triggers AssignReference on first use, the same way Data does, so DefaultHistories below
    /// works on an unresolved reference.
    /// </summary>
    public LegacyHistoryMappingComponent LegacyHistoryMappingComponent
    {
      get
      {
        if (m_data != null)
          return m_data.LegacyHistoryMappingComponent;

        AssignReference();
        return m_data.LegacyHistoryMappingComponent;
      }
    }
    public LegacyHistoryMappingStructure[] DefaultHistories
    {
      get
      {
        return LegacyHistoryMappingComponent.DefaultHistories;
      }
    }
  }
}
