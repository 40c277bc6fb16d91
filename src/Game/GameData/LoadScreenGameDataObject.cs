/*
 * Describes a single load screen through its LoadScreenImage string and provides a serializable
 * reference that looks the object up by ID. The data object links its LoadScreenComponent in
 * AssignComponentLinks, using the component's Empty when none is attached, and LoadScreenImage
 * reads through that component. The reference resolves lazily, caches the result and falls back to
 * LoadScreenGameData.Empty, clearing its ID during play.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
  public class LoadScreenGameData : GameDataObject
  {
    private static LoadScreenGameData s_empty;

    public static new LoadScreenGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new LoadScreenGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    public LoadScreenComponent LoadScreenComponent
    {
      get;
      private set;
    }
    public string LoadScreenImage
    {
      get
      {
        return LoadScreenComponent.LoadScreenImage;
      }
    }

    public const string DataTypeID = "4868f0c8-93ab-40f9-b600-706bd3f9ff03";
    public const string BundleName = "gui";

    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // LoadScreenImage reads through this component, so this call must come before it.
      LoadScreenComponent = GetComponent(typeof(LoadScreenComponent)) as LoadScreenComponent;
      if (LoadScreenComponent == null)
      {
        LoadScreenComponent = GameData.LoadScreenComponent.Empty;
      }
    }
  }
  [Serializable]
  public class LoadScreenGameDataReference : GameDataReference
  {
    static Guid[] s_dataTypeIDs = new[] { new Guid("4868f0c8-93ab-40f9-b600-706bd3f9ff03") };
    LoadScreenGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    public LoadScreenGameData Data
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
      m_data = ResourceManager.GetGameDataObject(ID) as LoadScreenGameData;
      if (m_data == null)
      {
        m_data = LoadScreenGameData.Empty;
        // The unresolved ID is reset to Guid.Empty only while playing; in the editor the stored ID
        // is kept.
        if (Application.isPlaying)
        {
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// Resolves through AssignReference on the first read, as Data does.
    /// </summary>
    public LoadScreenComponent LoadScreenComponent
    {
      get
      {
        if (m_data != null)
          return m_data.LoadScreenComponent;

        AssignReference();
        return m_data.LoadScreenComponent;
      }
    }
    public string LoadScreenImage
    {
      get
      {
        return LoadScreenComponent.LoadScreenImage;
      }
    }
  }
}
