/*
 * Keeps a serializable GUID link to horizontal ranged attack data and resolves it on first use.
 * Data and the three component properties call AssignReference when the cache is empty.
 * AssignReference looks the ID up in ResourceManager and keeps the result in m_data. If the lookup
 * yields nothing of the horizontal type, it falls back to AttackRangedHorizontalGameData.Empty.
 * ProjectileHeight reads through AttackRangedHorizontalComponent, so it can trigger that
 * resolution as well.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackRangedHorizontalGameDataReference : GameDataReference
    {
        /// <summary>
        /// Written only by AssignReference, which always leaves either the found data or Empty
        /// here; a non-null value means the lookup has already run.
        /// </summary>
        AttackRangedHorizontalGameData m_data = null;

        // Mirrors like this are used because all these type of reference objects use the C# reference inheritance
        static Guid[] s_dataTypeIDs =
        {
            new Guid("d503a3c1-1848-4305-9315-6be18aa6caf4")  // AttackRangedHorizontal
        };

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDataTypes
        //-----------------------------------------------------------------------------
        public override Guid[] GetDataTypes()
        {
            // Only the horizontal type ID is accepted here, whereas the plain ranged reference
            // accepts this ID among its seven.
            return s_dataTypeIDs;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetGameDataObject
        //-----------------------------------------------------------------------------
        protected override GameDataObject GetGameDataObject()
        {
            // Reading through Data makes this resolve the reference on first use.
            return Data;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackRangedHorizontalGameData - Auto Property
        //-----------------------------------------------------------------------------
        public AttackRangedHorizontalGameData Data
        {
            get
            {
                // If we are using the new version
                if (m_data != null)
                {
                    return m_data;
                }

                // Otherwise assign the reference first
                AssignReference();
                // AssignReference never leaves m_data null, so neither does this getter.
                return m_data;
            }
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackRangedHorizontalGameData - Implicit Statement
        //-----------------------------------------------------------------------------
        public static implicit operator AttackRangedHorizontalGameData(AttackRangedHorizontalGameDataReference reference)
        {
            // Throws NullReferenceException for a null reference instead of yielding null.
            return reference.Data;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AssignReference
        //-----------------------------------------------------------------------------
        public override void AssignReference()
        {
            base.AssignReference();

            // Assign the new reference
            m_data = ResourceManager.GetGameDataObject(ID) as AttackRangedHorizontalGameData;

            // Sanity
            if (m_data == null)
            {
                // A missing ID, or an object of another type, makes the as cast give null; the
                // shared Empty stands in so later reads need no null checks.
                m_data = AttackRangedHorizontalGameData.Empty;
                // During play the ID is also reset to Guid.Empty; outside play mode it is kept.
                if (Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }
        }

        #region Values
        /// <summary>
        /// Each component getter resolves first when nothing is cached, then reads the component
        /// from the data object.
        /// </summary>
        public AttackRangedHorizontalComponent AttackRangedHorizontalComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackRangedHorizontalComponent;
                }
                AssignReference();
                return m_data.AttackRangedHorizontalComponent;
            }
        }
        /// <summary>
        /// The base and ranged components are inherited by AttackRangedHorizontalGameData, so this
        /// typed reference reaches them too.
        /// </summary>
        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackBaseComponent;
                }
                AssignReference();
                return m_data.AttackBaseComponent;
            }
        }
        public AttackRangedComponent AttackRangedComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackRangedComponent;
                }
                AssignReference();
                return m_data.AttackRangedComponent;
            }
        }
        /// <summary>
        /// On an unresolvable ID this returns the height held by the Empty data's component.
        /// </summary>
        public float ProjectileHeight
        {
            get { return AttackRangedHorizontalComponent.ProjectileHeight; } // just add as needed
        }
        #endregion
    }
}
