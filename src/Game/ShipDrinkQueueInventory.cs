/*
 * Drink queue inventory that adds its own type ID and version on top of
 * ShipConsumableQueueInventory and leaves the saved contents to the base class.
 */
using System;
using Onyx;
using System.Text;
using Newtonsoft.Json;
using System.IO;

namespace Game
{
  [System.Serializable]
  public class ShipDrinkQueueInventory : ShipConsumableQueueInventory
  {
    #region Persistence Data
    public const int SaveVersion = 1;
    public static readonly Guid TypeID = new Guid(@"4768b74b-b1c2-447b-919e-c66fd5e272db");
    [System.NonSerialized]
    private int m_loadVersion;

    [System.Serializable]
    private class PersistentData
    { }

    public override Guid GetTypeID()
    {
      return ShipDrinkQueueInventory.TypeID;
    }

    public override int GetSaveVersion()
    {
      return SaveVersion;
    }

    public override void Save(BinaryWriter writer)
    {
      // The base class's version is written before its data, so LoadVersion1 can read it and pass
      // it to base.Load, and the two layers are versioned separately.
      PersistentUtils.WriteInt(writer, base.GetSaveVersion());
      base.Save(writer);
    }

    public override void SaveJson(StringBuilder writer)
    {
      base.SaveJson(writer);
    }

    public override void Load(BinaryReader reader, int version)
    {
      m_loadVersion = version;

      // Only version 1 is accepted; any other version throws before anything is read.
      switch (m_loadVersion)
      {
        case (1):
          LoadVersion1(reader);
          break;
        default:
          throw new Exception(("Invalid version number " + version) + " passed into ShipDrinkQueueInventory.");
      }
    }

    public override void LoadJson(JsonTextReader jsonReader)
    {
    }

    private void LoadVersion1(BinaryReader reader)
    {
      // Reads the base version that Save wrote ahead of the base data.
      int saveVersion = PersistentUtils.ReadInt(reader);
      base.Load(reader, saveVersion);
    }

    #endregion
  }
}
