/*
 * Keeps a serializable GUID link to attack variation data and resolves it on first use. Data and
 * AttackVariationComponent call AssignReference when nothing is cached. AssignReference looks the
 * ID up in ResourceManager and caches the result. If the lookup yields nothing of the variation
 * type, it falls back to AttackVariationGameData.Empty. Index and PerControllerInformation read
 * through the component property, so they can trigger resolution too.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackVariationGameDataReference : GameDataReference
    {
        /// <summary>
        /// Written only by AssignReference, which always leaves the found data or Empty here.
        /// </summary>
        AttackVariationGameData m_data = null;

        // Mirrors like this are used because all these type of reference objects use the C# reference inheritance
        static Guid[] s_dataTypeIDs =
        {
            new Guid("de020420-ff0d-4952-bffb-ed6804c8a046")  // AttackVariation
        };

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDataTypes
        //-----------------------------------------------------------------------------
        public override Guid[] GetDataTypes()
        {
            // Only the attack variation type ID is accepted.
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
        // AttackVariationGameData - Auto Property
        //-----------------------------------------------------------------------------
        public AttackVariationGameData Data
        {
            get
            {
                // If we are using the new version
                if (m_data != null )
                {
                    return m_data;
                }

                // Otherwise assign the reference first
                AssignReference();
                // Non-null after AssignReference, which substitutes Empty when the lookup fails.
                return m_data;
            }
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AssignReference
        //-----------------------------------------------------------------------------
        public override void AssignReference()
        {
            base.AssignReference();

            // Assign the new reference
            m_data = ResourceManager.GetGameDataObject(ID) as AttackVariationGameData;

            // Sanity
            if (m_data == null)
            {
                // An unknown ID, or an object of another type, fails the as cast; the shared Empty
                // stands in.
                m_data = AttackVariationGameData.Empty;
                // During play the ID is also reset to Guid.Empty; outside play mode it is kept.
                if (Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }
        }

        #region Values
        /// <summary>
        /// Resolves first when nothing is cached, then reads the component from the data object.
        /// </summary>
        public AttackVariationComponent AttackVariationComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackVariationComponent;
                }
                AssignReference();
                return m_data.AttackVariationComponent;
            }
        }
        public int Index
        {
            get { return AttackVariationComponent.Index; } // just add as needed
        }
        /// <summary>
        /// On an unresolvable ID this reports the Empty data's array; AttackVariationGameData's
        /// lookups answer a null array with their defaults.
        /// </summary>
        public AttackVariationHitTimeEntry[] PerControllerInformation
        {
            get { return AttackVariationComponent.PerControllerInformation; } // just add as needed
        }
        #endregion
    }
}
