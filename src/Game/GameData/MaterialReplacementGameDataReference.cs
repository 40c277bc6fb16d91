/*
 * Serializable GUID reference to a MaterialReplacementGameData, resolved on first use and cached.
 * It falls back to MaterialReplacementGameData.Empty when the ID does not resolve to that type.
 * Its properties forward the replacement settings through MaterialReplacementComponent, which
 * triggers resolution if it has not happened yet. An implicit conversion yields the resolved data
 * object.
 */
using System;
using UnityEngine;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class MaterialReplacementGameDataReference : GameDataReference
    {
        static Guid[] s_dataTypeIDs = { new Guid(MaterialReplacementGameData.DataTypeID) };

        private MaterialReplacementGameData m_data;
        /// <summary>
        /// The conversion goes through Data, so it resolves the reference if needed.
        /// </summary>
        public static implicit operator MaterialReplacementGameData(MaterialReplacementGameDataReference reference)
        {
            return reference.Data;
        }

        public MaterialReplacementGameDataReference() { }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }

        public MaterialReplacementGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // Unknown IDs and IDs of other data types both fall back to Empty below.
            m_data = ResourceManager.GetGameDataObject(ID) as MaterialReplacementGameData;
            if (m_data == null)
            {
                m_data = MaterialReplacementGameData.Empty;

                if (Application.isPlaying)
                {
                    // In play mode only, the unresolved ID is reset to Guid.Empty.
                    ID = Guid.Empty;
                }
            }
        }

        public MaterialReplacementComponent MaterialReplacementComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.MaterialReplacementComponent;
                }
                AssignReference();
                return m_data.MaterialReplacementComponent;
            }
        }

        /// <summary>
        /// These read from the component directly; LoadedMaterial, Replace and Restore exist only
        /// on the data object, reached through Data.
        /// </summary>
        public string Material { get { return this.MaterialReplacementComponent.Material; } }
        public bool ReplaceColor { get { return this.MaterialReplacementComponent.ReplaceColor; } }
        public bool ReplaceNormal { get { return this.MaterialReplacementComponent.ReplaceNormal; } }
        public bool ReplaceEmissive { get { return this.MaterialReplacementComponent.ReplaceEmissive; } }
        public bool ReplaceTint { get { return this.MaterialReplacementComponent.ReplaceTint; } }
        public bool SearchSkeleton { get { return this.MaterialReplacementComponent.SearchSkeleton; } }
    }
}
