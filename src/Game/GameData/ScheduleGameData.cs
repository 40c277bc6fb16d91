/*
 * Wraps one AI schedule record from the ai bundle, which is an array of TimeSliceStructure entries
 * read from a ScheduleComponent. AssignComponentLinks attaches that component, or its Empty
 * instance if the record lacks one. The serializable reference looks up the schedule by ID on
 * first use and caches it. It uses the shared Empty schedule when the ID does not resolve to a
 * ScheduleGameData.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class ScheduleGameData : Onyx.GameDataObject
    {
        new public const string DataTypeID = "d2ecd5f8-861c-4bf4-8a18-b48d86948459";
        new public const string BundleName = "ai";

        /// <summary>
        /// Shared placeholder, built once when Empty is first read.
        /// </summary>
        static ScheduleGameData s_empty;

        // Accessors
        public ScheduleComponent ScheduleComponent { get; private set; }

        // Properties
        public TimeSliceStructure[] TimeSlices { get { return ScheduleComponent.TimeSlices; } }

        static public ScheduleGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ScheduleGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ScheduleGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // The as-cast yields null for a missing component, which the fallback below catches.
            ScheduleComponent = GetComponent(typeof(ScheduleComponent)) as ScheduleComponent;
            if (ScheduleComponent == null)
            {
                // Lets TimeSlices read from a placeholder when the record has no schedule
                // component.
                ScheduleComponent = ScheduleComponent.Empty;
            }
        }
    }

    [Serializable]
    public class ScheduleGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(ScheduleGameData.DataTypeID)};

        private ScheduleGameData m_data;

        /// <summary>
        /// Only the first read, while m_data is null, calls AssignReference; later reads return the
        /// cached object.
        /// </summary>
        public ScheduleGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public ScheduleGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        override protected Onyx.GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // Gives null for an unknown ID or an object of another type.
            m_data = ResourceManager.GetGameDataObject(ID) as ScheduleGameData;
            if (m_data == null)
            {
                m_data = ScheduleGameData.Empty;
                // During play the unresolved ID is reset to Guid.Empty, while m_data keeps Empty
                // so no lookup is retried.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessor
        public ScheduleComponent ScheduleComponent { get { if (m_data != null) { return m_data.ScheduleComponent; } AssignReference(); return m_data.ScheduleComponent; } }

        // Properties
        public TimeSliceStructure[] TimeSlices { get { return ScheduleComponent.TimeSlices; } }
    }
}
