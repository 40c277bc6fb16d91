/*
 * Keeps a serializable GUID link to a ranged attack's game data and resolves it only when it is
 * first needed. Reading Data, AttackBaseComponent or AttackRangedComponent calls AssignReference
 * when nothing is cached. AssignReference asks ResourceManager for the object with this ID and
 * caches it in m_data. If the lookup yields nothing of a ranged type, it puts the shared
 * AttackRangedGameData.Empty there instead. The value properties at the end read through
 * AttackRangedComponent, so any of them can trigger that first resolution, and GetDataTypes
 * answers the base class with the type IDs this reference accepts.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackRangedGameDataReference : GameDataReference
    {
        /// <summary>
        /// Cache of the resolved data. Only AssignReference writes it, and it always leaves a
        /// non-null object here, either the looked-up data or Empty, so later reads skip the
        /// lookup.
        /// </summary>
        AttackRangedGameData m_data = null;

        // Mirrors like this are used because all these type of reference objects use the C# reference inheritance
        static Guid[] s_dataTypeIDs =
        {
            new Guid("0dc6d0c3-fd70-41f0-a556-d2e45ea2e06c"),
            new Guid("e09ac534-b618-40e6-9cf1-9f3d145e2927"),
            new Guid("264e4564-e23c-468c-982c-d0a0962dbf2b"),
            new Guid("3a5027b5-a8e7-40b6-8366-de4c97c9ba14"),
            new Guid("582b0240-3cb5-4b48-9a12-9dbb81bcf1f2"),
            new Guid("8d62b7eb-ecbe-4289-ae66-a271e6db496d"),
            new Guid("d503a3c1-1848-4305-9315-6be18aa6caf4")  // AttackRangedHorizontal
        };

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDataTypes
        //-----------------------------------------------------------------------------
        public override Guid[] GetDataTypes()
        {
            // The same static array comes back on every call. It lists seven type IDs, including
            // the horizontal one, because AttackRangedHorizontalGameData derives from
            // AttackRangedGameData and so also passes the cast in AssignReference.
            return s_dataTypeIDs;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetGameDataObject
        //-----------------------------------------------------------------------------
        protected override GameDataObject GetGameDataObject()
        {
            // Going through Data rather than m_data makes this resolve the reference on first use
            // too.
            return Data;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackRangedGameData - Auto Property
        //-----------------------------------------------------------------------------
        public AttackRangedGameData Data
        {
            get
            {
                // If we are using the new version
                if (m_data != null )
                {
                    // Already resolved, so no second lookup is made.
                    return m_data;
                }

                // Otherwise assign the reference first
                AssignReference();
                // AssignReference leaves m_data set to the found object or to Empty, so this
                // getter does not return null.
                return m_data;
            }
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackRangedGameData - Implicit Statement
        //-----------------------------------------------------------------------------
        public static implicit operator AttackRangedGameData(AttackRangedGameDataReference reference)
        {
            // A null reference throws NullReferenceException here rather than converting to null;
            // a non-null one converts to its resolved data or to Empty.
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
            m_data = ResourceManager.GetGameDataObject(ID) as AttackRangedGameData;

            // Sanity
            if (m_data == null)
            {
                // An unknown ID, or one whose object is not a ranged attack type, makes the as
                // cast give null; the shared Empty object stands in so callers need no null
                // checks.
                m_data = AttackRangedGameData.Empty;
                // While the game is playing the ID is also reset to Guid.Empty; outside play mode
                // the stored ID is left untouched.
                if (Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }
        }

        #region Values
        /// <summary>
        /// Each component property repeats the Data pattern: return from the cache if it is set,
        /// otherwise resolve first and then read.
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
        /// These pass-through values all read AttackRangedComponent, so on an unresolvable ID they
        /// report the values held by the Empty data's component.
        /// </summary>
        public bool LaunchAttackOnCollision
        {
            get { return AttackRangedComponent.LaunchAttackOnCollision; } // just add as needed
        }
        public int ProjectileCount
        {
            get { return AttackRangedComponent.ProjectileCount; } // just add as needed
        }
        public bool IgnoreMagicDefense
        {
            get { return AttackRangedComponent.IgnoreMagicDefense; } // just add as needed
        }
        public float ProjectileConeAngle
        {
            get { return AttackRangedComponent.ProjectileConeAngle; } // just add as needed
        }
        public string ProjectilePrefab
        {
            get { return AttackRangedComponent.ProjectilePrefab; } // just add as needed
        }
        public bool IsMultiHit
        {
            get { return AttackRangedComponent.IsMultiHit; } // just add as needed
        }
        public float MultiHitTravelDist
        {
            get { return AttackRangedComponent.MultiHitTravelDist; } // just add as needed
        }
        public int MultiHitMaxHits
        {
            get { return AttackRangedComponent.MultiHitMaxHits; } // just add as needed
        }
        public EffectAttachObject LaunchSource
        {
            get { return AttackRangedComponent.LaunchSource; } // just add as needed
        }
        public Vector3 LaunchOffset
        {
            get { return AttackRangedComponent.LaunchOffset; } // just add as needed
        }
        public Vector3 LaunchOffsetRandom
        {
            get { return AttackRangedComponent.LaunchOffsetRandom; } // just add as needed
        }
        #endregion
    }
}
