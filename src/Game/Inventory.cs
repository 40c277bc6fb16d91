/*
 * Puts a version number in front of BaseInventory's binary data and otherwise leaves the work to
 * BaseInventory. Save writes the base class's save version followed by the base data. Load, given
 * version 1, reads that inner version back and passes it to the base Load, while any other version
 * goes straight to the base without reading anything first.
 */
namespace Game
{
    using Newtonsoft.Json;
    using Onyx;
    using System;
    using System.IO;
    using System.Text;

    [Serializable]
    public class Inventory : BaseInventory
    {
        public static readonly Guid TypeID = new Guid("461c44c1-beed-4a81-b84d-631f7a0b66bc");
        public const int SaveVersion = 1;
        [NonSerialized]
        private int m_loadVersion;

        public Inventory()
        {
        }

        public override Guid GetTypeID()
        {
            return TypeID;
        }

        public override int GetSaveVersion()
        {
            return 1;
        }

        public override void Save(BinaryWriter writer)
        {
            // Calls base.GetSaveVersion rather than this class's override, so the stored number is
            // the base version that LoadVersion1 later hands to base.Load.
            PersistentUtils.WriteInt(writer, base.GetSaveVersion());
            base.Save(writer);
        }

        public override void SaveJson(StringBuilder writer)
        {
            base.SaveJson(writer);
        }

        public override void Load(BinaryReader reader, int version)
        {
            this.m_loadVersion = version;
            switch (this.m_loadVersion)
            {
                case 1:
                    this.LoadVersion1(reader);
                    break;

                default:
                    // Any other version passes the reader on unchanged, with no leading inner
                    // version read.
                    base.Load(reader, version);
                    break;
            }
        }

        /// <summary>
        /// Does nothing, and it does not call the base LoadJson.
        /// </summary>
        public override void LoadJson(JsonTextReader jsonReader)
        {
        }

        private void LoadVersion1(BinaryReader reader)
        {
            int version = PersistentUtils.ReadInt(reader);
            base.Load(reader, version);
        }

        [Serializable]
        private class PersistentData
        {
        }
    }
}
