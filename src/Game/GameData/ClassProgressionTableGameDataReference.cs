/*
 * Serializable GUID handle that lazily resolves to a ClassProgressionTableGameData and forwards
 * its category and ability point arrays. An implicit conversion lets it stand where the data
 * object is expected.
 */
using System;
using UnityEngine;

namespace Game.GameData
{
    [System.Serializable]
    public class ClassProgressionTableGameDataReference : Onyx.GameDataReference
    {
        /// <summary>
        /// Same GUID as ClassProgressionTableGameData.DataTypeID, returned as the only accepted
        /// data type.
        /// </summary>
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid("42f11248-4c19-4bb9-a7a9-2ee3ab57f09e") };
        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        private ClassProgressionTableGameData m_data;
        protected override Onyx.GameDataObject GetGameDataObject() { return Data; }

        public ClassProgressionTableGameData Data
        {
            get
            {
                if (m_data != null) { return m_data; }
                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reads Data, so converting triggers resolution; converting a null reference throws
        /// NullReferenceException.
        /// </summary>
        public static implicit operator ClassProgressionTableGameData(ClassProgressionTableGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// Falls back to the shared Empty table when the ID does not resolve to this type, clearing
        /// the ID only while the application is playing.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as ClassProgressionTableGameData;

            if (m_data == null)
            {
                m_data = ClassProgressionTableGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
        public ClassProgressionTableComponent ClassProgressionTableComponent { get { if (m_data != null) { return m_data.ClassProgressionTableComponent; } AssignReference(); return m_data.ClassProgressionTableComponent; } }
        /// <summary>
        /// Exposes the component held by the base progression table class, resolving on first use
        /// like the other component property.
        /// </summary>
        public BaseProgressionTableComponent BaseProgressionTableComponent { get { if (m_data != null) { return m_data.BaseProgressionTableComponent; } AssignReference(); return m_data.BaseProgressionTableComponent; } }

        public ProgressionCategory[] CategoryNames { get { return ClassProgressionTableComponent.CategoryNames; } }
        public ProgressionPointUnlock[] AbilityPointUnlocks { get { return ClassProgressionTableComponent.AbilityPointUnlocks; } }
    }
}
