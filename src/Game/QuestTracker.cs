/*
 * Tracks one quest's progress: which events and addendums have fired, which states were visited or
 * failed, the state it ended in, and whether it failed. At runtime the flags live in four BitArray
 * properties; for saving they are copied into four List<bool> fields in the nested PersistentData
 * object. PreSave copies the BitArrays into the lists, Save and SaveJson write the lists, Load
 * fills the lists, and PostLoad rebuilds the BitArrays from them and empties the lists. So PreSave
 * must run before Save, and PostLoad must run after Load, or the BitArrays and the saved data will
 * not match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using Onyx;

namespace Game
{
    /// <summary>
    /// Used to keep track of a quest's state and a character's progress.
    /// </summary>
    [System.Serializable]
    public class QuestTracker : IPersistentData, IPersistentDataJson
    {
        [NonSerialized]
        int m_loadVersion;

        [HideInInspector]
        PersistentData m_persistentQuestTracker = new PersistentData();

        /// <summary>
        /// These lists are the only part that is written or read. They hold a copy of the BitArrays
        /// between PreSave and Save, and the loaded bits between Load and PostLoad.
        /// </summary>
        [Serializable]
        class PersistentData
        {
            [NonSerialized]
            public bool Failed = false;
            [NonSerialized]
            public List<bool> m_triggeredEvents = new List<bool>();
            [NonSerialized]
            public List<bool> m_visitedStates = new List<bool>();
            [NonSerialized]
            public List<bool> m_failedStates = new List<bool>();
            [NonSerialized]
            public List<bool> m_triggeredAddendums = new List<bool>();
            /// <summary>
            /// -1 is the starting value, before any end state is recorded.
            /// </summary>
            [NonSerialized]
            public int EndState = -1;
        }

        public QuestTracker()
        {

        }

        /// <summary>
        /// VisitedStates and FailedStates both get stateBits slots, so each state has one visited
        /// flag and one failed flag at the same index. EndState starts at -1.
        /// </summary>
        public QuestTracker(int eventBits, int stateBits, int addendumBits)
        {
            TriggeredEvents = new BitArray(eventBits);
            VisitedStates = new BitArray(stateBits);
            FailedStates = new BitArray(stateBits);
            TriggeredAddendums = new BitArray(addendumBits);
            EndState = -1;
        }

        /// <summary>
        /// Identifies this type to the save system; GetTypeID returns it.
        /// </summary>
        public static readonly System.Guid TypeID = new System.Guid("13a62c6b-86a0-412d-a975-f808cc1d7c8c");

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public const int SaveVersion = 1;

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        /// <summary>
        /// These private properties forward to the list fields; LoadVersion1, PreSave and PostLoad
        /// use them.
        /// </summary>
        private List<bool> m_triggeredEvents
        {
            get { return m_persistentQuestTracker.m_triggeredEvents; }
            set { m_persistentQuestTracker.m_triggeredEvents = value; }
        }
        private List<bool> m_visitedStates
        {
            get { return m_persistentQuestTracker.m_visitedStates; }
            set { m_persistentQuestTracker.m_visitedStates = value; }
        }
        private List<bool> m_failedStates
        {
            get { return m_persistentQuestTracker.m_failedStates; }
            set { m_persistentQuestTracker.m_failedStates = value; }
        }
        private List<bool> m_triggeredAddendums
        {
            get { return m_persistentQuestTracker.m_triggeredAddendums; }
            set { m_persistentQuestTracker.m_triggeredAddendums = value; }
        }

        public int EndState
        {
            get
            {
                return m_persistentQuestTracker.EndState;
            }
            set
            {
                m_persistentQuestTracker.EndState = value;
            }
        }

        public bool Failed
        {
            get
            {
                return m_persistentQuestTracker.Failed;
            }
            set
            {
                m_persistentQuestTracker.Failed = value;
            }
        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        /// <summary>
        /// Binary layout: four blocks in the order events, visited states, failed states,
        /// addendums, each a count followed by that many bools; then EndState as an int and Failed
        /// as a bool. LoadVersion1 reads in the same order. The lists are written, not the
        /// BitArrays, so the output reflects the last PreSave.
        /// </summary>
        public virtual void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentQuestTracker.m_triggeredEvents.Count);
            for (int i = 0; i < m_persistentQuestTracker.m_triggeredEvents.Count; ++i)
            {
                PersistentUtils.WriteBool(writer, m_persistentQuestTracker.m_triggeredEvents[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentQuestTracker.m_visitedStates.Count);
            for (int i = 0; i < m_persistentQuestTracker.m_visitedStates.Count; ++i)
            {
                PersistentUtils.WriteBool(writer, m_persistentQuestTracker.m_visitedStates[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentQuestTracker.m_failedStates.Count);
            for (int i = 0; i < m_persistentQuestTracker.m_failedStates.Count; ++i)
            {
                PersistentUtils.WriteBool(writer, m_persistentQuestTracker.m_failedStates[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentQuestTracker.m_triggeredAddendums.Count);
            for (int i = 0; i < m_persistentQuestTracker.m_triggeredAddendums.Count; ++i)
            {
                PersistentUtils.WriteBool(writer, m_persistentQuestTracker.m_triggeredAddendums[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentQuestTracker.EndState);

            PersistentUtils.WriteBool(writer, m_persistentQuestTracker.Failed);
        }

        /// <summary>
        /// Writes the same six members as JSON. Each list becomes an array of each bool's ToString
        /// text, with commas between items and between members and none after the last member.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "m_triggeredEvents");
            for (int i = 0; i < m_persistentQuestTracker.m_triggeredEvents.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentQuestTracker.m_triggeredEvents[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "m_visitedStates");
            for (int i = 0; i < m_persistentQuestTracker.m_visitedStates.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentQuestTracker.m_visitedStates[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "m_failedStates");
            for (int i = 0; i < m_persistentQuestTracker.m_failedStates.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentQuestTracker.m_failedStates[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "m_triggeredAddendums");
            for (int i = 0; i < m_persistentQuestTracker.m_triggeredAddendums.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentQuestTracker.m_triggeredAddendums[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonInt(writer, "EndState", m_persistentQuestTracker.EndState);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonBool(writer, "Failed", m_persistentQuestTracker.Failed);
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
                    throw new System.Exception("Invalid version number " + version + " passed into QuestTracker.");
            }
        }

        public virtual void LoadJson(Newtonsoft.Json.JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, SaveVersion);
        }

        /// <summary>
        /// Each list is cleared and refilled from its stored count, so loading replaces rather than
        /// appends. The BitArrays are left untouched until PostLoad.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            m_triggeredEvents.Clear();
            int m_triggeredEventsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < m_triggeredEventsCount; ++i)
            {
                m_persistentQuestTracker.m_triggeredEvents.Add(PersistentUtils.ReadBool(reader));
            }

            m_visitedStates.Clear();
            int m_visitedStatesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < m_visitedStatesCount; ++i)
            {
                m_persistentQuestTracker.m_visitedStates.Add(PersistentUtils.ReadBool(reader));
            }

            m_failedStates.Clear();
            int m_failedStatesCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < m_failedStatesCount; ++i)
            {
                m_persistentQuestTracker.m_failedStates.Add(PersistentUtils.ReadBool(reader));
            }

            m_triggeredAddendums.Clear();
            int m_triggeredAddendumsCount = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < m_triggeredAddendumsCount; ++i)
            {
                m_persistentQuestTracker.m_triggeredAddendums.Add(PersistentUtils.ReadBool(reader));
            }

            // EndState and Failed are read last, matching their position in Save.
            m_persistentQuestTracker.EndState = PersistentUtils.ReadInt(reader);

            m_persistentQuestTracker.Failed = PersistentUtils.ReadBool(reader);
        }

        /// <summary>
        /// Runtime flag sets indexed by event, state or addendum number. On an object made with the
        /// default constructor they stay null until ValidateBitArrays or PostLoad assigns them.
        /// </summary>
        public BitArray TriggeredEvents { get; set; }
        public BitArray VisitedStates { get; set; }
        public BitArray FailedStates { get; set; }
        public BitArray TriggeredAddendums { get; set; }

        /// <summary>
        /// Creates any missing BitArray, then grows each one whose Count is not above the given
        /// number, so that number itself becomes a valid index. For example, eventBits 5 with Count
        /// 5 sets Length to 6, which makes index 5 usable, while a Count of 8 is left alone.
        /// Growing keeps the existing bits and sets the new ones to false; arrays are never shrunk.
        /// </summary>
        public void EnsureSizesAreLargeEnough(int eventBits, int stateBits, int addendumBits)
        {
            ValidateBitArrays(eventBits, stateBits, addendumBits);

            if (TriggeredEvents.Count <= eventBits)
            {
                TriggeredEvents.Length = eventBits + 1;
            }
            if (VisitedStates.Count <= stateBits)
            {
                VisitedStates.Length = stateBits + 1;
            }
            if (FailedStates.Count <= stateBits)
            {
                FailedStates.Length = stateBits + 1;
            }
            if (TriggeredAddendums.Count <= addendumBits)
            {
                TriggeredAddendums.Length = addendumBits + 1;
            }
        }

        /// <summary>
        /// Fills only the arrays that are null, using the given sizes; existing arrays keep their
        /// size and their bits.
        /// </summary>
        private void ValidateBitArrays(int eventBits, int stateBits, int addendumBits)
        {
            if (TriggeredEvents == null)
            {
                TriggeredEvents = new BitArray(eventBits);
            }
            if (VisitedStates == null)
            {
                VisitedStates = new BitArray(stateBits);
            }
            if (FailedStates == null)
            {
                FailedStates = new BitArray(stateBits);
            }
            if (TriggeredAddendums == null)
            {
                TriggeredAddendums = new BitArray(addendumBits);
            }
        }

        /// <summary>
        /// Clears the four lists and refills them from the BitArrays, so each list matches its
        /// BitArray's current bit count exactly. All four BitArrays must be non-null here.
        /// </summary>
        public void PreSave()
        {
            m_triggeredEvents.Clear();
            m_visitedStates.Clear();
            m_failedStates.Clear();
            m_triggeredAddendums.Clear();
            for (int i = 0; i < this.TriggeredEvents.Count; ++i)
            {
                m_triggeredEvents.Add(this.TriggeredEvents[i]);
            }

            for (int i = 0; i < this.VisitedStates.Count; ++i)
            {
                m_visitedStates.Add(this.VisitedStates[i]);
            }

            for (int i = 0; i < this.FailedStates.Count; ++i)
            {
                m_failedStates.Add(this.FailedStates[i]);
            }

            for (int i = 0; i < this.TriggeredAddendums.Count; ++i)
            {
                m_triggeredAddendums.Add(this.TriggeredAddendums[i]);
            }
        }

        /// <summary>
        /// Creates each BitArray at its list's size and copies the bits across, so an empty list
        /// gives an empty BitArray. The lists are then cleared, so they hold no stale copy until
        /// the next PreSave.
        /// </summary>
        public void PostLoad()
        {
            this.TriggeredEvents = new BitArray(m_triggeredEvents.Count);
            for (int i = 0; i < m_triggeredEvents.Count; ++i)
            {
                this.TriggeredEvents.Set(i, m_triggeredEvents[i]);
            }

            this.VisitedStates = new BitArray(m_visitedStates.Count);
            for (int i = 0; i < m_visitedStates.Count; ++i)
            {
                this.VisitedStates.Set(i, m_visitedStates[i]);
            }

            this.FailedStates = new BitArray(m_failedStates.Count);
            for (int i = 0; i < m_failedStates.Count; ++i)
            {
                this.FailedStates.Set(i, m_failedStates[i]);
            }

            this.TriggeredAddendums = new BitArray(m_triggeredAddendums.Count);
            for (int i = 0; i < m_triggeredAddendums.Count; ++i)
            {
                this.TriggeredAddendums.Set(i, m_triggeredAddendums[i]);
            }

            m_triggeredEvents.Clear();
            m_visitedStates.Clear();
            m_failedStates.Clear();
            m_triggeredAddendums.Clear();
        }
    }
}
