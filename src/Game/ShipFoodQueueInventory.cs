/*
 * Keeps a ship's queued food supply by reusing the consumable queue inventory base and adding only
 * its own type ID and save version. The binary format is a version header followed by the base
 * data: Save writes the base class's save version as an int before the base data. Load accepts
 * only version 1, reads that int back and gives it to the base Load. JSON saving passes straight
 * through to the base.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    [Serializable]
    public class ShipFoodQueueInventory : ShipConsumableQueueInventory
    {
        public const int SaveVersion = 1;

        public static readonly Guid TypeID = new Guid("52aef81d-4a6e-48e7-97ba-ec89006491ac");

        /// <summary>
        /// The version currently being loaded, set in the Load function.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        public ShipFoodQueueInventory()
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(BinaryWriter writer)
        {
            // The base version goes first so LoadVersion1 can read it before handing the rest of
            // the stream to base.Load.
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

            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                // Any version other than 1, including 0 or negative values, throws before the
                // reader is touched.
                default:
                    throw new Exception("Invalid version number " + version + " passed into ShipFoodQueueInventory.");
            }
        }

        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int shipFoodQueueInventorySaveVersion = PersistentUtils.ReadInt(reader);

            base.Load(reader, shipFoodQueueInventorySaveVersion);
        }
        
        [Serializable]
        private class PersistentData
        {
        }
    }
}
