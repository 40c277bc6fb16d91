/*
 * Defines the linked-effect ability data type, a GenericAbilityGameData that adds one
 * LinkedEffectAbilityComponent, and the serializable reference that resolves it by ID. The data
 * object links the component in AssignComponentLinks after the base call, falling back to the
 * component's Empty. The reference caches the resolved object and substitutes Empty when
 * resolution fails, also clearing its ID during play. It can be converted implicitly to the data
 * object.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
  public class LinkedEffectAbilityGameData : GenericAbilityGameData
  {
    private static LinkedEffectAbilityGameData s_empty;

    public static new LinkedEffectAbilityGameData Empty
    {
      get
      {
        if (s_empty == null)
        {
          s_empty = new LinkedEffectAbilityGameData();
          s_empty.InitEmptyGameDataObject();
        }
        return s_empty;
      }
    }
    public LinkedEffectAbilityComponent LinkedEffectAbilityComponent
    {
      get;
      private set;
    }

    public const string DataTypeID = "c1ba46db-e2b3-4f59-86df-f76e1edcef84";
    public const string BundleName = "abilities";

    public override void AssignComponentLinks()
    {
      base.AssignComponentLinks();
      // A missing component is replaced by LinkedEffectAbilityComponent.Empty, so readers of this
      // property never get null.
      LinkedEffectAbilityComponent = GetComponent(typeof(LinkedEffectAbilityComponent)) as LinkedEffectAbilityComponent;
      if (LinkedEffectAbilityComponent == null)
      {
        LinkedEffectAbilityComponent = GameData.LinkedEffectAbilityComponent.Empty;
      }
    }
  }
  [Serializable]
  public class LinkedEffectAbilityGameDataReference : GameDataReference
  {
    static Guid[] s_dataTypeIDs = new[] { new Guid("c1ba46db-e2b3-4f59-86df-f76e1edcef84") };
    LinkedEffectAbilityGameData m_data;
    public override Guid[] GetDataTypes()
    {
      return s_dataTypeIDs;
    }
    protected override GameDataObject GetGameDataObject()
    {
      return Data;
    }

    public LinkedEffectAbilityGameData Data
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
    /// Lets a reference be used directly where the data object is expected; the conversion reads
    /// Data, so it resolves the ID on first use.
    /// </summary>
    public static implicit operator LinkedEffectAbilityGameData(LinkedEffectAbilityGameDataReference reference)
    {
      return reference.Data;
    }

    public override void AssignReference()
    {
      base.AssignReference();
      m_data = ResourceManager.GetGameDataObject(ID) as LinkedEffectAbilityGameData;
      if (m_data == null)
      {
        m_data = LinkedEffectAbilityGameData.Empty;
        if (Application.isPlaying)
        {
          // Cleared only while playing; in the editor an unresolved ID is kept as stored.
          ID = Guid.Empty;
        }
      }
    }
    /// <summary>
    /// Exposes the component inherited from GenericAbilityGameData, resolving the reference first
    /// if nothing is cached.
    /// </summary>
    public GenericAbilityComponent GenericAbilityComponent
    {
      get
      {
        if (m_data != null)
          return m_data.GenericAbilityComponent;

        AssignReference();
        return m_data.GenericAbilityComponent;
      }
    }
    /// <summary>
    /// Same lazy resolution, for the inherited ProgressionUnlockableComponent.
    /// </summary>
    public ProgressionUnlockableComponent ProgressionUnlockableComponent
    {
      get
      {
        if (m_data != null)
          return m_data.ProgressionUnlockableComponent;

        AssignReference();
        return m_data.ProgressionUnlockableComponent;
      }
    }
    public LinkedEffectAbilityComponent LinkedEffectAbilityComponent
    {
      get
      {
        if (m_data != null)
          return m_data.LinkedEffectAbilityComponent;

        AssignReference();
        return m_data.LinkedEffectAbilityComponent;
      }
    }
  }
}
