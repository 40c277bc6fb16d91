/*
 * Holds the global list of loading screens as two arrays, groups and images, read through a
 * LoadingScreenList component. The data object links that component in AssignComponentLinks and
 * falls back to its Empty when it is missing; both array properties read through it. Instance
 * caches the first such object ResourceManager returns. LoadingScreenListGameDataReference
 * resolves a serialized ID lazily and falls back to Empty when lookup fails, clearing the ID
 * during play. An implicit conversion turns a reference into its data object.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
  public class LoadingScreenListGameData : GameDataObject
  {
    private static LoadingScreenListGameData s_empty;
    private static LoadingScreenListGameData s_instance;

    public static new LoadingScreenListGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new LoadingScreenListGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    public static LoadingScreenListGameData Instance
    {
      get
      {
        if (s_instance == null)
        {
          // A null lookup result is not cached, so the next access searches again.
          s_instance = ResourceManager.GetFirstGameDataObject<LoadingScreenListGameData>();
        }
        return s_instance;
      }
    }
    public LoadingScreenList LoadingScreenList
    {
      get;
      private set;
    }
    public LoadingScreensGroup[] LoadingScreenGroups
    {
      get
      {
        return LoadingScreenList.LoadingScreenGroups;
      }
    }
    public LoadingScreenImage[] LoadingScreenImages
    {
      get
      {
        return LoadingScreenList.LoadingScreenImages;
      }
    }

    public const string DataTypeID = "4280bd6f-50d4-42b0-9a89-c120be74a8ff";
    public const string BundleName = "gui";

    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // Must run before LoadingScreenGroups or LoadingScreenImages is read, since both dereference
      // this component.
      LoadingScreenList = GetComponent(typeof(LoadingScreenList)) as LoadingScreenList;
      if (LoadingScreenList == null)
      {
        LoadingScreenList = GameData.LoadingScreenList.Empty;
      }
    }
  }
  [Serializable]
  public class LoadingScreenListGameDataReference : GameDataReference
  {
    static Guid[] s_dataTypeIDs = new[] { new Guid("4280bd6f-50d4-42b0-9a89-c120be74a8ff") };
    LoadingScreenListGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    public LoadingScreenListGameData Data
    {
      get
      {
        if (m_data != null)
          return m_data;

        AssignReference();
        return m_data;
      }
    }

    /// <summary>
    /// Reads Data, so converting a reference resolves it on first use.
    /// </summary>
    public static implicit operator LoadingScreenListGameData(LoadingScreenListGameDataReference reference)
    {
      return reference.Data;
    }

    public override void AssignReference()
    {
      base.AssignReference();
      m_data = ResourceManager.GetGameDataObject(ID) as LoadingScreenListGameData;
      if (m_data == null)
      {
        m_data = LoadingScreenListGameData.Empty;
        if (Application.isPlaying)
        {
          // Cleared only during play; in the editor the unresolved ID stays as stored.
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// When nothing is cached, the reference is resolved first, like Data.
    /// </summary>
    public LoadingScreenList LoadingScreenList
    {
      get
      {
        if (m_data != null)
          return m_data.LoadingScreenList;

        AssignReference();
        return m_data.LoadingScreenList;
      }
    }
    public LoadingScreensGroup[] LoadingScreenGroups
    {
      get
      {
        return LoadingScreenList.LoadingScreenGroups;
      }
    }
    public LoadingScreenImage[] LoadingScreenImages
    {
      get
      {
        return LoadingScreenList.LoadingScreenImages;
      }
    }
  }
}
