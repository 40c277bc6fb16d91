/*
 * Resolves a hazard attack record by its ID on first use, then exposes its attack base component,
 * its hazard attack component and the trap prefab name. Every property reads through the cached
 * m_data. While m_data is still null, AssignReference looks the ID up in ResourceManager. If
 * nothing of this type is found, it substitutes the shared empty record and clears the ID while
 * the game is playing.
 */
using UnityEngine;
using System;
using Onyx;

namespace Game.GameData
{
    [Serializable()]
    public class HazardAttackGameDataReference : GameDataReference
    {
        /// <summary>
        /// Null until the first lookup. After AssignReference it always holds either the resolved
        /// record or the shared empty one, so later reads skip the lookup.
        /// </summary>
        private HazardAttackGameData m_data;

        public HazardAttackGameDataReference() : base()
        {
        }

        public override System.Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }
        

        public HazardAttackGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                else
                {
                    AssignReference();
                    return m_data;
                }
            }
        }
        public static implicit operator HazardAttackGameData(HazardAttackGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast yields null both when nothing is stored under ID and when the stored
            // object is of another type, so both cases take the fallback below.
            m_data = ResourceManager.GetGameDataObject(ID) as HazardAttackGameData;
            
            //reset to default value if this is null
            if (m_data == null)
            {
                m_data = HazardAttackGameData.Empty;

                //in game this is considered an error
                if (UnityEngine.Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }

        }

        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackBaseComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.AttackBaseComponent;
                }
            }
        }

        public HazardAttackComponent HazardAttackComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.HazardAttackComponent;
                }
                else
                {
                    AssignReference();
                    return m_data.HazardAttackComponent;
                }
            }
        }

        public string TrapPrefab
        {
            get
            {
                // Reads through the HazardAttackComponent property, so reading the trap prefab
                // also triggers the lazy lookup.
                return HazardAttackComponent.TrapPrefab;
            }
        }
        /// <summary>
        /// Unlike the other references in these files, this one returns two type IDs from
        /// GetDataTypes.
        /// </summary>
        private static System.Guid[] s_dataTypeIDs = { new System.Guid("84332dc5-cf4d-4e44-8641-4837c5795043"), new System.Guid("464913a1-dea9-4cd1-b431-044d9c53e772") };
    }
}
