/*
 * Defines an Inventory that reports InfiniteStacking as true; its save data is the base
 * inventory's version followed by the base inventory's own data.
 */
using System;
using Onyx;

namespace Game
{
    [Serializable]
    public class InfiniteStackingInventory : Inventory
    {
        public static readonly System.Guid TypeID = new System.Guid("f24a1b07-594f-4dea-ac71-c67d442f801d");
        public const int SaveVersion = 1;
        #region SAVING/LOADING

        [System.NonSerialized] private int m_loadVersion = 0;
        [System.Serializable]
        private class PersistentData
        {
        }
        public InfiniteStackingInventory()
        {
        }

        public override System.Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return SaveVersion;
        }

        public override void Save(System.IO.BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }
        public override void SaveJson(System.Text.StringBuilder writer)
        {
            base.SaveJson(writer);
        }
        public override void Load(System.IO.BinaryReader reader, int version)
        {
            m_loadVersion = version;
            switch (m_loadVersion)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                // Unlike version 1, any other version, 0 included, goes straight to Inventory.Load
                // with no inner version int read first, so an unknown version does not throw here.
                default:
                    // there is no InfiniteStacking for save version 0.
                    base.Load(reader, version);
                    break;
            }
        }

        public override void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(System.IO.BinaryReader reader)
        {
            // Reads the inner version written by Save and uses it, not this class's version, for
            // the base load.
            int abilityVersion = PersistentUtils.ReadInt(reader);
            base.Load(reader, abilityVersion);
        }

        #endregion

        /// <summary>
        /// Overrides Inventory's flag; nothing else in this class changes how stacking behaves.
        /// </summary>
        public override bool InfiniteStacking
        {
            get { return true; }
        }
    }
}
