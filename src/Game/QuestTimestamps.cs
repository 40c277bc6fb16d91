/*
 * Stores when a quest started and when each objective node and addendum was reached, as
 * GameDateTime values, and saves or loads them in binary and JSON form. The start time and the two
 * arrays live in a nested PersistentData object behind the public properties. The arrays are
 * indexed directly by node ID and addendum ID. The Quest constructor sizes them from the highest
 * IDs, SetObjective and SetAddendum stamp the current world time into a slot, and the getters read
 * the slots back. Save writes each timestamp with its own version number, so LoadVersion1 can hand
 * each one the version it was saved with.
 */
using UnityEngine;
using System;
using System.Text;
using System.IO;
using Onyx;
using Game.GameData;

namespace Game
{
    /// <summary>
    /// Contains the timestamps to be serialized for a Quest.
    /// </summary>
    [System.Serializable]
    public class QuestTimestamps : IPersistentData, IPersistentDataJson
    {
        [NonSerialized]
        int m_loadVersion;

        [HideInInspector]
        PersistentData m_persistentQuestTimestamps = new PersistentData();

        [Serializable]
        class PersistentData
        {
            [NonSerialized]
            public GameDateTime startTime = new GameDateTime();
            /// <summary>
            /// The default arrays hold one slot each; the Quest constructor replaces them with
            /// arrays sized to the quest.
            /// </summary>
            [NonSerialized]
            public GameDateTime[] objectiveTimestamps = new GameDateTime[1];
            [NonSerialized]
            public GameDateTime[] addendumTimestamps = new GameDateTime[1];
        }

        public QuestTimestamps()
        {

        }

        /// <summary>
        /// Sizing to the highest ID plus one lets every ID from 0 up to the highest be used as an
        /// index. For example, a highest node ID of 4 gives five slots, 0 through 4. startTime
        /// keeps its default value.
        /// </summary>
        public QuestTimestamps(Quest q)
        {
            objectiveTimestamps = new GameDateTime[q.GetHighestNodeID() + 1];
            addendumTimestamps = new GameDateTime[q.GetHighestAddendumID() + 1];
        }

        /// <summary>
        /// Identifies this type to the save system; GetTypeID returns it.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("3536c83a-0314-4bf8-91ec-103e5e7564c2");

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public const int SaveVersion = 1;

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public GameDateTime startTime
        {
            get { return m_persistentQuestTimestamps.startTime; }
            set { m_persistentQuestTimestamps.startTime = value; }
        }
        public GameDateTime[] objectiveTimestamps
        {
            get { return m_persistentQuestTimestamps.objectiveTimestamps; }
            set { m_persistentQuestTimestamps.objectiveTimestamps = value; }
        }

        public GameDateTime[] addendumTimestamps
        {
            get { return m_persistentQuestTimestamps.addendumTimestamps; }
            set { m_persistentQuestTimestamps.addendumTimestamps = value; }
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
        /// Binary layout: startTime's version and data, then for each array its length followed,
        /// per slot, by a flag, the slot's version and its data. A null array writes a length of 0
        /// and nothing more. PreSave is called on each GameDateTime just before it is written.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentQuestTimestamps.startTime.GetSaveVersion());
            m_persistentQuestTimestamps.startTime.PreSave();
            m_persistentQuestTimestamps.startTime.Save(writer);

            if (m_persistentQuestTimestamps.objectiveTimestamps == null)
            {
                PersistentUtils.WriteInt(writer, 0);
            }
            else
            {
                PersistentUtils.WriteInt(writer, m_persistentQuestTimestamps.objectiveTimestamps.Length);
                for (int i = 0; i < m_persistentQuestTimestamps.objectiveTimestamps.Length; ++i)
                {
                    // The flag written here is always true. LoadVersion1 reads it and loads
                    // version and data only when it is set, which keeps both sides reading the
                    // same number of values.
                    PersistentUtils.WriteBool(writer, true);
                    PersistentUtils.WriteInt(writer, m_persistentQuestTimestamps.objectiveTimestamps[i].GetSaveVersion());
                    m_persistentQuestTimestamps.objectiveTimestamps[i].PreSave();
                    m_persistentQuestTimestamps.objectiveTimestamps[i].Save(writer);
                }
            }

            if (m_persistentQuestTimestamps.addendumTimestamps == null)
            {
            PersistentUtils.WriteInt(writer, 0);
            }
            else
            {
                PersistentUtils.WriteInt(writer, m_persistentQuestTimestamps.addendumTimestamps.Length);
                for (int i = 0; i < m_persistentQuestTimestamps.addendumTimestamps.Length; ++i)
                {
                    PersistentUtils.WriteBool(writer, true);
                    PersistentUtils.WriteInt(writer, m_persistentQuestTimestamps.addendumTimestamps[i].GetSaveVersion());
                    m_persistentQuestTimestamps.addendumTimestamps[i].PreSave();
                    m_persistentQuestTimestamps.addendumTimestamps[i].Save(writer);
                }
            }
        }

        /// <summary>
        /// Writes startTime as an object and each array as a list of objects, each made of the
        /// GameDateTime's own JSON members wrapped in braces. A null array gives an empty list.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            writer.Append("\"startTime\":{");
            m_persistentQuestTimestamps.startTime.PreSave();
            m_persistentQuestTimestamps.startTime.SaveJson(writer);
            writer.Append('}');
            PersistentUtils.WriteJsonComma(writer);
            writer.Append("\"objectiveTimestamps\":[");
            if (m_persistentQuestTimestamps.objectiveTimestamps != null)
            {
                for (int i = 0; i < m_persistentQuestTimestamps.objectiveTimestamps.Length; ++i)
                {
                    // A comma goes only before the second and later objects.
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }

                    writer.Append('{');
                    m_persistentQuestTimestamps.objectiveTimestamps[i].PreSave();
                    m_persistentQuestTimestamps.objectiveTimestamps[i].SaveJson(writer);
                    writer.Append('}');
                }
            }
            
            writer.Append(']');
            PersistentUtils.WriteJsonComma(writer);
            writer.Append("\"addendumTimestamps\":[");
            if (m_persistentQuestTimestamps.addendumTimestamps != null)
            {
                for (int i = 0; i < m_persistentQuestTimestamps.addendumTimestamps.Length; ++i)
                {
                    if (i != 0)
                    {
                        PersistentUtils.WriteJsonComma(writer);
                    }

                    writer.Append('{');
                    m_persistentQuestTimestamps.addendumTimestamps[i].PreSave();
                    m_persistentQuestTimestamps.addendumTimestamps[i].SaveJson(writer);
                    writer.Append('}');
                }
            }
            writer.Append(']');
        }

        /// <summary>
        /// Registers with SaveLoadManager before reading, then dispatches on version; only version
        /// 1 is accepted and any other throws.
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
                    throw new System.Exception("Invalid version number " + version + " passed into QuestTimestamps.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// Reads in the order Save writes. Each array is created or resized to the stored count
        /// before its slots are loaded, so the saved count wins over whatever size the constructor
        /// gave. Array.Resize keeps existing slots up to the smaller of the two lengths.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            int startTimeVersion = PersistentUtils.ReadInt(reader);
            m_persistentQuestTimestamps.startTime.Load(reader, startTimeVersion);

            int numObjectiveTimestamps = PersistentUtils.ReadInt(reader);

            if (m_persistentQuestTimestamps.objectiveTimestamps == null)
            {
                m_persistentQuestTimestamps.objectiveTimestamps = new GameDateTime[numObjectiveTimestamps];
            }
            if (m_persistentQuestTimestamps.objectiveTimestamps.Length != numObjectiveTimestamps)
            {
                Array.Resize(ref m_persistentQuestTimestamps.objectiveTimestamps, numObjectiveTimestamps);
            }

            for (int i = 0; i < numObjectiveTimestamps; ++i)
            {
                // When the flag is set, the slot's data is loaded into the element already in the
                // array rather than into a new object.
                bool isSet = PersistentUtils.ReadBool(reader);
                if (isSet)
                {
                    int timestampVersion = PersistentUtils.ReadInt(reader);
                    m_persistentQuestTimestamps.objectiveTimestamps[i].Load(reader, timestampVersion);
                }
            }

            int numAddendumTimestamps = PersistentUtils.ReadInt(reader);

            if (m_persistentQuestTimestamps.addendumTimestamps == null)
            {
                m_persistentQuestTimestamps.addendumTimestamps = new GameDateTime[numAddendumTimestamps];
            }
            if (m_persistentQuestTimestamps.addendumTimestamps.Length != numAddendumTimestamps)
            {
                Array.Resize(ref m_persistentQuestTimestamps.addendumTimestamps, numAddendumTimestamps);
            }

            for (int i = 0; i < numAddendumTimestamps; ++i)
            {
                bool isSet = PersistentUtils.ReadBool(reader);
                if (isSet)
                {
                    int timestampVersion = PersistentUtils.ReadInt(reader);
                    m_persistentQuestTimestamps.addendumTimestamps[i].Load(reader, timestampVersion);
                }
            }
        }

        /// <summary>
        /// Stamps the current WorldTime into the slot for nodeid. IDs at or past the array length
        /// are ignored without error.
        /// </summary>
        public void SetObjective(int nodeid)
        {
            if (nodeid < this.objectiveTimestamps.Length)
            {
                objectiveTimestamps[nodeid] = new GameDateTime(WorldTime.Instance.CurrentTime);
            }
        }

        /// <summary>
        /// Same as SetObjective, for the addendum array.
        /// </summary>
        public void SetAddendum(int addendumid)
        {
            if (addendumid < this.addendumTimestamps.Length)
            {
                addendumTimestamps[addendumid] = new GameDateTime(WorldTime.Instance.CurrentTime);
            }
        }

        /// <summary>
        /// Returns GameDateTime.Empty when nodeid is at or past the array length.
        /// </summary>
        public GameDateTime GetObjective(int nodeid)
        {
            if (nodeid < this.objectiveTimestamps.Length)
            {
                return this.objectiveTimestamps[nodeid];
            }
            return GameDateTime.Empty;
        }

        /// <summary>
        /// Same as GetObjective, for the addendum array.
        /// </summary>
        public GameDateTime GetAddendum(int addendumid)
        {
            if (addendumid < this.addendumTimestamps.Length)
            {
                return this.addendumTimestamps[addendumid];
            }
            return GameDateTime.Empty;
        }

        /// <summary>
        /// Replaces startTime and every slot in both arrays with a new GameDateTime built from that
        /// value's TotalSeconds. Each value is thereby rebuilt through the seconds-based
        /// constructor while keeping its total second count.
        /// </summary>
        public void RecalculateTime()
        {
            startTime = new GameDateTime(startTime.TotalSeconds);

            for (int i = 0; i < this.addendumTimestamps.Length; ++i)
            {
                this.addendumTimestamps[i] = new GameDateTime(this.addendumTimestamps[i].TotalSeconds);
            }

            for (int i = 0; i < this.objectiveTimestamps.Length; ++i)
            {
                this.objectiveTimestamps[i] = new GameDateTime(this.objectiveTimestamps[i].TotalSeconds);
            }
        }
    }
}
