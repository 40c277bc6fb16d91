/*
 * Keeps the experience and stronghold-turn totals a quest has given out, keyed by a Guid, and
 * writes them to and reads them from the save system in binary or text form. Every public property
 * reads and writes one nested PersistentData instance, so Save, SaveJson and the load routines all
 * act on the same fields. Load records the incoming version and registers the object with
 * SaveLoadManager. It then hands the reader to the routine that matches that version's field
 * layout, while Save only ever writes the current version-2 layout.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class QuestExperienceData : IPersistentData, IPersistentDataJson
    {
        /// <summary>
        /// Returned by GetTypeID for every instance of this class.
        /// </summary>
        public static readonly Guid TypeID = new Guid("a748fd23-4ded-4673-899a-56f5fc513180");
        /// <summary>
        /// Current binary layout number, returned by GetSaveVersion. Load treats a matching version
        /// as the five-field layout that Save writes, so raising it needs a matching case in Load.
        /// </summary>
        public const int SaveVersion = 2;

        /// <summary>
        /// Version passed to the most recent Load call; neither save path writes it.
        /// </summary>
        [NonSerialized]
        private int m_loadVersion;

        #region Persistence Data

        /// <summary>
        /// Single store for all persisted values. The properties below are thin wrappers, so
        /// setting a property changes exactly what Save writes.
        /// </summary>
        [HideInInspector]
        private PersistentData m_persistentQuestExperienceData = new PersistentData();
        [Serializable]
        private class PersistentData
        {
            [NonSerialized] public Guid ID = new Guid("00000000-0000-0000-0000-000000000000");
            [NonSerialized] public int BaseExperienceGiven;
            [NonSerialized] public int TotalPartyExperienceGiven;
            [NonSerialized] public float StrongholdTurnsGiven;
            [NonSerialized] public int SumCompletedObjectiveWeight;
        }

        #endregion Persistence Data

        #region Initialization

        public QuestExperienceData() { }
        /// <summary>
        /// Parameter names differ from the properties: totalExperienceGranted fills
        /// TotalPartyExperienceGiven and completedQuestObjectiveWeights fills
        /// SumCompletedObjectiveWeight. The int stronghold turn count is widened to the float
        /// field, so 3 becomes 3.0f.
        /// </summary>
        public QuestExperienceData(Guid id, int baseExperienceGiven, int totalExperienceGranted, int completedQuestObjectiveWeights, int strongholdTurnsGiven)
        {
            this.BaseExperienceGiven = baseExperienceGiven;
            this.TotalPartyExperienceGiven = totalExperienceGranted;
            this.SumCompletedObjectiveWeight = completedQuestObjectiveWeights;
            this.StrongholdTurnsGiven = strongholdTurnsGiven;
            this.ID = id;
        }

        #endregion Initialization

        #region Accessors

        public virtual Guid GetTypeID() { return QuestExperienceData.TypeID; }
        public virtual int GetSaveVersion() { return QuestExperienceData.SaveVersion; }

        public Guid ID
        {
            get { return m_persistentQuestExperienceData.ID; }
            set { m_persistentQuestExperienceData.ID = value; }
        }
        public int BaseExperienceGiven
        {
            get { return m_persistentQuestExperienceData.BaseExperienceGiven; }
            set { m_persistentQuestExperienceData.BaseExperienceGiven = value; }
        }
        public int TotalPartyExperienceGiven
        {
            get { return m_persistentQuestExperienceData.TotalPartyExperienceGiven; }
            set { m_persistentQuestExperienceData.TotalPartyExperienceGiven = value; }
        }
        public float StrongholdTurnsGiven
        {
            get { return m_persistentQuestExperienceData.StrongholdTurnsGiven; }
            set { m_persistentQuestExperienceData.StrongholdTurnsGiven = value; }
        }
        public int SumCompletedObjectiveWeight
        {
            get { return m_persistentQuestExperienceData.SumCompletedObjectiveWeight; }
            set { m_persistentQuestExperienceData.SumCompletedObjectiveWeight = value; }
        }

        #endregion Accessors

        #region Persistence

        public virtual void PreSave() { }
        public virtual void PostLoad() { }
        /// <summary>
        /// Returns true unconditionally, so this object never asks to be skipped when saving.
        /// </summary>
        public virtual bool ShouldSave() { return true; }

        /// <summary>
        /// Saves the data to the stream using the provided BinaryWriter.
        /// </summary>
        /// <param name="writer">The BinaryWriter to use for saving.</param>
        public virtual void Save(BinaryWriter writer)
        {
            // This field order is the version-2 layout. LoadVersion2 reads the same five values in
            // the same order, so reordering or adding a field here means changing that reader and
            // SaveVersion together.
            PersistentUtils.WriteGuid(writer, m_persistentQuestExperienceData.ID);
            PersistentUtils.WriteInt(writer, m_persistentQuestExperienceData.BaseExperienceGiven);
            PersistentUtils.WriteInt(writer, m_persistentQuestExperienceData.TotalPartyExperienceGiven);
            PersistentUtils.WriteFloat(writer, m_persistentQuestExperienceData.StrongholdTurnsGiven);
            PersistentUtils.WriteInt(writer, m_persistentQuestExperienceData.SumCompletedObjectiveWeight);
        }
        public virtual void SaveJson(StringBuilder writer)
        {
            // Writes name/value pairs separated by commas, with no comma after the last pair.
            PersistentUtils.WriteJsonGuid(writer, "ID", m_persistentQuestExperienceData.ID);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "BaseExperienceGiven", m_persistentQuestExperienceData.BaseExperienceGiven);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "TotalPartyExperienceGiven", m_persistentQuestExperienceData.TotalPartyExperienceGiven);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonFloat(writer, "StrongholdTurnsGiven", m_persistentQuestExperienceData.StrongholdTurnsGiven);
            PersistentUtils.WriteJsonComma(writer);
            PersistentUtils.WriteJsonInt(writer, "SumCompletedObjectiveWeight", m_persistentQuestExperienceData.SumCompletedObjectiveWeight);
        }

        /// <summary>
        /// Loads the data from the stream using the provided BinaryReader.
        /// </summary>
        /// <param name="reader">The BinaryReader to use for loading.</param>
        public virtual void Load(BinaryReader reader, int version)
        {
            // Stored before the switch so the branch taken matches the version passed in.
            m_loadVersion = version;
            // Registration happens before the version check, so it still takes place when the
            // default branch throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case QuestExperienceData.SaveVersion:
                    LoadVersion2(reader);
                    break;
                case 1:
                    LoadVersion1(reader);
                    break;
                // Any version other than 1 or 2, for example 0 or 3, stops the load with an
                // exception before anything is read from the stream.
                default:
                    throw new Exception("Invalid version number " + version + " passed into QuestExperienceData.");
            }
        }
        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        /// <summary>
        /// Loads the data from the stream using the provided BinaryReader.
        /// </summary>
        /// <param name="reader">The BinaryReader to use for loading.</param>
        private void LoadVersion2(BinaryReader reader)
        {
            // Reads mirror Save exactly: Guid, int, int, float, int.
            m_persistentQuestExperienceData.ID = PersistentUtils.ReadGuid(reader);
            m_persistentQuestExperienceData.BaseExperienceGiven = PersistentUtils.ReadInt(reader);
            m_persistentQuestExperienceData.TotalPartyExperienceGiven = PersistentUtils.ReadInt(reader);
            m_persistentQuestExperienceData.StrongholdTurnsGiven = PersistentUtils.ReadFloat(reader);
            m_persistentQuestExperienceData.SumCompletedObjectiveWeight = PersistentUtils.ReadInt(reader);
        }
        /// <summary>
        /// Loads the data from the stream using the provided BinaryReader.
        /// </summary>
        /// <param name="reader">The BinaryReader to use for loading.</param>
        private void LoadVersion1(BinaryReader reader)
        {
            // Version-1 data holds only a Guid, an int and a float. TotalPartyExperienceGiven and
            // SumCompletedObjectiveWeight are not read, so they keep whatever value the object
            // already had, which is 0 on an instance built with the parameterless constructor.
            m_persistentQuestExperienceData.ID = PersistentUtils.ReadGuid(reader);
            m_persistentQuestExperienceData.BaseExperienceGiven = PersistentUtils.ReadInt(reader);
            m_persistentQuestExperienceData.StrongholdTurnsGiven = PersistentUtils.ReadFloat(reader);
        }

        #endregion Persistence
    }
}
