/*
 * Holds a quest's ID, a list of active state numbers and a quest description number, and writes or
 * reads them for the save system. The three values live in one nested PersistentData object that
 * the public properties forward to, so the constructor, Save, SaveJson and LoadVersion1 all work
 * on that single object. Save and LoadVersion1 use the same field order: Guid, state count, each
 * state, then description number. Load chooses how to read from the version number the caller
 * passes in.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using Onyx;

namespace Game
{
    /// <summary>
    /// A instance of a quest that is useful for serialization.
    /// </summary>
    [System.Serializable]
    public class QuestSerializerPacket : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Records the version passed to the most recent Load call.
        /// </summary>
        [NonSerialized]
        int m_loadVersion;

        [HideInInspector]
        PersistentData m_persistentQuestSerializerPacket = new PersistentData();

        /// <summary>
        /// The fields are marked NonSerialized, so the built-in serializer skips them; they reach a
        /// save only through Save and SaveJson.
        /// </summary>
        [Serializable]
        class PersistentData
        {
            [NonSerialized]
            public int QuestDescriptionID;
            [NonSerialized]
            public System.Guid ID = new System.Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized]
            public System.Collections.Generic.List<int> ActiveStates = new List<int>();
        }

        public QuestSerializerPacket()
        {

        }

        /// <summary>
        /// The list is stored by reference, so later changes the caller makes to it show up in this
        /// packet. LoadVersion1 clears that same list before refilling it.
        /// </summary>
        public QuestSerializerPacket(System.Guid id, List<int> activeStates, int questDescriptionID)
        {
            this.ActiveStates = activeStates;
            this.ID = id;
            this.QuestDescriptionID = questDescriptionID;
        }

        /// <summary>
        /// Identifies this type to the save system; GetTypeID returns it.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("c8ad95c2-d64e-402a-9caa-06855cb9126d");

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        /// <summary>
        /// Load has a case only for version 1, so a new layout needs both a new value here and a
        /// matching case there.
        /// </summary>
        public const int SaveVersion = 1;

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public System.Guid ID
        {
            get { return m_persistentQuestSerializerPacket.ID; }
            set { m_persistentQuestSerializerPacket.ID = value; }
        }
        public System.Collections.Generic.List<int> ActiveStates
        {
            get { return m_persistentQuestSerializerPacket.ActiveStates; }
            set { m_persistentQuestSerializerPacket.ActiveStates = value; }
        }

        public int QuestDescriptionID
        {
            get { return m_persistentQuestSerializerPacket.QuestDescriptionID; }
            set { m_persistentQuestSerializerPacket.QuestDescriptionID = value; }
        }

        public virtual void PreSave()
        {

        }

        public virtual void PostLoad()
        {

        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Writes ID, then the ActiveStates count followed by each state, then QuestDescriptionID.
        /// LoadVersion1 reads in exactly this order, so the two must change together. An empty list
        /// writes a count of 0 and no states.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteGuid(writer, m_persistentQuestSerializerPacket.ID);
            PersistentUtils.WriteInt(writer, m_persistentQuestSerializerPacket.ActiveStates.Count);

            for (int i = 0; i < m_persistentQuestSerializerPacket.ActiveStates.Count; ++i)
            {
                PersistentUtils.WriteInt(writer, m_persistentQuestSerializerPacket.ActiveStates[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentQuestSerializerPacket.QuestDescriptionID);
        }

        /// <summary>
        /// Emits the same three fields as named JSON members, with a comma between members.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonGuid(writer, "ID", m_persistentQuestSerializerPacket.ID);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "ActiveStates");
            for (int i = 0; i < m_persistentQuestSerializerPacket.ActiveStates.Count; ++i)
            {
                // A comma goes only before the second and later items, so states 3 and 7 come out
                // as two values with one comma between them and none trailing.
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentQuestSerializerPacket.ActiveStates[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonInt(writer, "QuestDescriptionID", m_persistentQuestSerializerPacket.QuestDescriptionID);
        }

        /// <summary>
        /// Registers the object with SaveLoadManager before reading, then dispatches on version;
        /// any version other than 1 throws.
        /// </summary>
        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (version)
            {
                case 1:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into QuestSerializerPacket.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// Clearing first makes a load replace existing states rather than append to them. The
        /// count read from the stream decides how many ints follow.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_persistentQuestSerializerPacket.ID= PersistentUtils.ReadGuid(reader);
            ActiveStates.Clear();

            int activeStatesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < activeStatesCount; ++i)
            {
                m_persistentQuestSerializerPacket.ActiveStates.Add(PersistentUtils.ReadInt(reader));
            }

            m_persistentQuestSerializerPacket.QuestDescriptionID = PersistentUtils.ReadInt(reader);
        }
    }
}
