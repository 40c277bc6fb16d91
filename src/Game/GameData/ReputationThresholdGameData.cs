/*
 * Holds one reputation threshold record from the factions bundle, which is an Axis plus a list of
 * float thresholds, together with a serializable reference that resolves to it by ID.
 * AssignComponentLinks attaches the ReputationThresholdComponent, or its Empty instance if none is
 * found. The two properties then forward to that component. The reference resolves lazily, caches
 * the result, and substitutes the shared Empty record for an unresolved ID.
 */
using System.Collections.Generic;
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class ReputationThresholdGameData : Onyx.GameDataObject
    {
        new public const string DataTypeID = "51e5d33f-35fe-456f-b3cc-01f8ad4bee91";
        new public const string BundleName = "factions";

        /// <summary>
        /// Shared placeholder, created on the first read of Empty and returned to all later
        /// callers.
        /// </summary>
        static ReputationThresholdGameData s_empty;

        // Accessors
        public ReputationThresholdComponent ReputationThresholdComponent { get; private set; }

        // Properties
        public Axis Axis { get { return ReputationThresholdComponent.Axis; } }
        /// <summary>
        /// Like Axis, this reads through a component that is only set by AssignComponentLinks, so
        /// that call must come first.
        /// </summary>
        public List<float> Thresholds { get { return ReputationThresholdComponent.Thresholds; } }

        static public ReputationThresholdGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new ReputationThresholdGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ReputationThresholdGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Runs after the base links, so base component setup is in place before the threshold
            // component is looked up.
            ReputationThresholdComponent = GetComponent(typeof(ReputationThresholdComponent)) as ReputationThresholdComponent;
            if (ReputationThresholdComponent == null)
            {
                // Fallback that lets Axis and Thresholds read from a placeholder when the record
                // has no threshold component.
                ReputationThresholdComponent = ReputationThresholdComponent.Empty;
            }
        }
    }

    [Serializable]
    public class ReputationThresholdGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(ReputationThresholdGameData.DataTypeID)};

        private ReputationThresholdGameData m_data;

        /// <summary>
        /// AssignReference runs on the first read; after it, m_data is set to the found object or
        /// to Empty, so the lookup is not repeated.
        /// </summary>
        public ReputationThresholdGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public ReputationThresholdGameDataReference() : base()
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
            // Returns null when the ID is unknown or names an object of another type.
            m_data = ResourceManager.GetGameDataObject(ID) as ReputationThresholdGameData;
            if (m_data == null)
            {
                m_data = ReputationThresholdGameData.Empty;
                // Clearing the ID only happens while the application is playing.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessor
        public ReputationThresholdComponent ReputationThresholdComponent { get { if (m_data != null) { return m_data.ReputationThresholdComponent; } AssignReference(); return m_data.ReputationThresholdComponent; } }

        // Properties
        public Axis Axis { get { return ReputationThresholdComponent.Axis; } }
        public List<float> Thresholds { get { return ReputationThresholdComponent.Thresholds; } }
    }
}
