/*
 * A trigger zone: the saved part of every zone that acts when a character enters it (TriggerLink
 * and the zones built on it). It keeps how many times the zone has fired, so a zone that has used
 * up its triggers stays spent after a load.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Onyx;

namespace Game
{
    public class Trigger : OnyxBehavior, IPersistentData, IPersistentDataJson
    {
        /// <summary>Names this type in save files.</summary>
        public static readonly Guid TypeID = new Guid("6a7d9933-e3a8-43c2-9129-6e4ba162dd5f");
        public const int SaveVersion = 1;

        protected int m_triggeredCount;

        public Guid GetTypeID() { return TypeID; }
        public int GetSaveVersion() { return SaveVersion; }
        public void PreSave() { }
        public void PostLoad() { }
        public bool ShouldSave() { return true; }
        public void Save(BinaryWriter writer) { PersistentUtils.WriteInt(writer, m_triggeredCount); }
        public void SaveJson(StringBuilder writer) { PersistentUtils.WriteJsonInt(writer, "TriggeredCount", m_triggeredCount); }

        public void Load(BinaryReader reader, int version)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            m_triggeredCount = PersistentUtils.ReadInt(reader);
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
            while (jsonReader.Read() && jsonReader.TokenType != JsonToken.EndObject)
                if (jsonReader.TokenType == JsonToken.PropertyName && (string)jsonReader.Value == "TriggeredCount") m_triggeredCount = int.Parse(jsonReader.ReadAsString());
        }
    }
}
