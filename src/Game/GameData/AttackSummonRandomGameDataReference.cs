/*
 * Keeps a serializable GUID link to random-summon attack data and resolves it on first use. Data
 * and the three component properties call AssignReference when the cache is empty. AssignReference
 * looks the ID up in ResourceManager and caches the result. If the lookup yields nothing of the
 * random-summon type, it falls back to AttackSummonRandomGameData.Empty. MaxSummons reads through
 * AttackSummonRandomComponent, so it can trigger that resolution too.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackSummonRandomGameDataReference : GameDataReference
    {
        /// <summary>
        /// Written only by AssignReference, which always leaves the found data or Empty here, so a
        /// non-null value means the lookup has already run.
        /// </summary>
        AttackSummonRandomGameData m_data = null;

        // Mirrors like this are used because all these type of reference objects use the C# reference inheritance
        static Guid[] s_dataTypeIDs =
        {
            new Guid("e0fa32c0-c4a9-4a27-91f5-111c3a88319f")  // SummonRandom
        };

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDataTypes
        //-----------------------------------------------------------------------------
        public override Guid[] GetDataTypes()
        {
            // Only the random-summon type ID is accepted here; the plain summon reference accepts
            // this ID as well as its own.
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
        // AttackSummonRandomGameData - Auto Property
        //-----------------------------------------------------------------------------
        public AttackSummonRandomGameData Data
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
                // Never null after AssignReference, which substitutes Empty when the lookup fails.
                return m_data;
            }
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackSummonRandomGameData - Implicit Statement
        //-----------------------------------------------------------------------------
        public static implicit operator AttackSummonRandomGameData(AttackSummonRandomGameDataReference reference)
        {
            // A null reference throws NullReferenceException here instead of converting to null.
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
            m_data = ResourceManager.GetGameDataObject(ID) as AttackSummonRandomGameData;

            // Sanity
            if (m_data == null)
            {
                // An unknown ID, or an object that is only a plain summon, fails the as cast; the
                // shared Empty stands in.
                m_data = AttackSummonRandomGameData.Empty;
                // During play the ID is also reset to Guid.Empty; outside play mode it is kept.
                if (Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }
        }

        #region Values
        /// <summary>
        /// Each component getter resolves first when nothing is cached, then reads from the data
        /// object; the base and summon components are inherited by AttackSummonRandomGameData.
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
        public AttackSummonComponent AttackSummonComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackSummonComponent;
                }
                AssignReference();
                return m_data.AttackSummonComponent;
            }
        }
        public AttackSummonRandomComponent AttackSummonRandomComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackSummonRandomComponent;
                }
                AssignReference();
                return m_data.AttackSummonRandomComponent;
            }
        }
        /// <summary>
        /// On an unresolvable ID this reports the value held by the Empty data's component.
        /// </summary>
        public int MaxSummons
        {
            get { return AttackSummonRandomComponent.MaxSummons; } // just add as needed
        }
        #endregion
    }
}
