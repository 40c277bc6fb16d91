/*
 * Wraps the quest experience table: an array of rows of quest data plus an array of region string
 * sets, both held by a QuestExperienceTableComponent. Besides the usual Empty placeholder, the
 * data class offers Instance, which caches the first table of this type that ResourceManager
 * returns. The serializable reference resolves its ID lazily to the table, can be converted
 * implicitly to the table itself and forwards the same two arrays. The component must be bound
 * through AssignComponentLinks before QuestData or Strings are read on the data object.
 */
using System;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Onyx;
using UnityEngine;

namespace Game.GameData
{
    public class QuestExperienceTableGameData : GameDataObject
    {
        public const string DataTypeID = "ba8500aa-3154-45b4-94bf-20b9501fc2b1";
        public const string BundleName = "global";

        public QuestExperienceTableGameData()
        {
        }

        /// <summary>
        /// Placeholder created on the first Empty read. References fall back to it when their ID
        /// cannot be resolved.
        /// </summary>
        static QuestExperienceTableGameData s_empty = null;
        public static QuestExperienceTableGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new QuestExperienceTableGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        /// <summary>
        /// Cached result of GetFirstGameDataObject. A null result is not cached as such, so each
        /// later read of Instance retries the lookup until an object is found.
        /// </summary>
        static QuestExperienceTableGameData s_instance;
        public static QuestExperienceTableGameData Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = ResourceManager.GetFirstGameDataObject<QuestExperienceTableGameData>();
                }
                return s_instance;
            }
        }

        public QuestExperienceTableComponent QuestExperienceTableComponent { get; private set; }

        /// <summary>
        /// Both arrays are returned as the component holds them, so changes a caller makes to their
        /// elements are seen by every other reader of the same table.
        /// </summary>
        public QuestExperienceTableRow[] QuestData { get { return QuestExperienceTableComponent.QuestData; } }

        public QuestExperienceTableRegionStringSetStructure[] Strings { get { return QuestExperienceTableComponent.Strings; } }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Falls back to the shared Empty component when none of this type is attached, so
            // QuestData and Strings have a component to read.
            QuestExperienceTableComponent = GetComponent(typeof(QuestExperienceTableComponent)) as QuestExperienceTableComponent;
            if (QuestExperienceTableComponent == null)
            {
                QuestExperienceTableComponent = Game.GameData.QuestExperienceTableComponent.Empty;
            }
        }
    }

    [Serializable]
    public class QuestExperienceTableGameDataReference : GameDataReference
    {
        /// <summary>
        /// Accepted type list for this reference: only the table's DataTypeID, parsed once and
        /// shared.
        /// </summary>
        static private Guid[] s_dataTypeIDs = new[] { new Guid(QuestExperienceTableGameData.DataTypeID) };

        QuestExperienceTableGameData m_data;

        public QuestExperienceTableGameDataReference()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        /// <summary>
        /// Lazy getter: AssignReference runs on the first read only, and every result, including
        /// Empty, is cached in m_data.
        /// </summary>
        public QuestExperienceTableGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Allows a reference to be passed where a table is expected. The conversion goes through
        /// Data, so it resolves the ID if needed and yields Empty rather than null for a missing
        /// table; a null reference itself throws.
        /// </summary>
        public static implicit operator QuestExperienceTableGameData(QuestExperienceTableGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // Null from the cast means no table of this type under ID. The Empty table is stored,
            // and while playing the ID is cleared so the reference afterwards reports Guid.Empty.
            m_data = ResourceManager.GetGameDataObject(ID) as QuestExperienceTableGameData;
            if (m_data == null)
            {
                m_data = QuestExperienceTableGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }

        /// <summary>
        /// Same lazy resolution as Data, returning the resolved table's component.
        /// </summary>
        public QuestExperienceTableComponent QuestExperienceTableComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.QuestExperienceTableComponent;
                }

                AssignReference();
                return m_data.QuestExperienceTableComponent;
            }
        }

        /// <summary>
        /// Each read passes through the component property above and resolves the reference if it
        /// has not been resolved yet.
        /// </summary>
        public QuestExperienceTableRow[] QuestData { get { return QuestExperienceTableComponent.QuestData; } }

        public QuestExperienceTableRegionStringSetStructure[] Strings { get { return QuestExperienceTableComponent.Strings; } }

    }
}
