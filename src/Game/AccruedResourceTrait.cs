using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

using Onyx;
using UnityEngine;

namespace Game
{
  [Serializable]
  public abstract class AccruedResourceTrait : GenericAbility
  {
    /********* HIDDEN SELF *********/
    [NonSerialized]
    private int m_loadVersion = 0;

    protected AccruedResourceTrait() { }

    public static readonly System.Guid TypeID = new System.Guid("c13146fa-66a3-4cea-a033-09b6f6e289bb");
    public override System.Guid GetTypeID() { return TypeID; }

    /********* PERSISTENT SELF *********/
    public const int SaveVersion = 1;

    public override int GetSaveVersion()
    {
      return SaveVersion;
    }

    [Serializable]
    private class PersistentData
    {
    }

    public abstract void ExpendResource(OnyxInt amount);
    public abstract void RestoreResource(OnyxInt amount);
    public abstract OnyxInt GetResource();
    public abstract OnyxInt GetResourceMax();

    /// <summary>
    /// The amount of a resource to restore when a unit "breaks empower",
    /// aka ends its turn without taking any damage to the resource.
    /// Should round up if it's an odd number).  Typically will be 50% 
    /// of the unit's total resource max.
    /// </summary>
    /// <returns>The amount of resource to restore when a unit maintains their empower and ends their turn.</returns>
    public OnyxInt GetSelfEmpowerRestoreCount()
    {
      return (GetResourceMax() + 1) / 2;
    }

    public bool IsResourceAtMax()
    {
      return GetResource() >= GetResourceMax();
    }

    public override void Save(BinaryWriter writer)
    {
      writer.WriteInt(base.GetSaveVersion());
      base.Save(writer);
    }

    public override void SaveJson(StringBuilder writer)
    {
      base.SaveJson(writer);
    }

    public override void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;
      switch (m_loadVersion)
      {
        case 1: LoadVersion1(reader); break;
        default: throw new Exception("Invalid version number " + version + " passed into AccruedResourceTrait.");
      }
    }

    public override void LoadJson(JsonTextReader jsonReader)
    {
    }

    private void LoadVersion1(BinaryReader reader)
    {
      int baseVersion = reader.ReadInt();
      base.Load(reader, baseVersion);
    }
  }
}
