using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackSummonGameDataReference : GameDataReference
    {
        AttackSummonGameData m_data = null;

        // Mirrors like this are used because all these type of reference objects use the C# reference inheritance
        static Guid[] s_dataTypeIDs =
        {
            new Guid("1f464e63-6f1a-4c61-9690-1bb097a59c73"), // AttackSummon
            new Guid("e0fa32c0-c4a9-4a27-91f5-111c3a88319f") // AttackSummonRandom
        };

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetDataTypes
        //-----------------------------------------------------------------------------
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // GetGameDataObject
        //-----------------------------------------------------------------------------
        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackSummonGameData - Auto Property
        //-----------------------------------------------------------------------------
        public AttackSummonGameData Data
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
                return m_data;
            }
        }

        //-----------------------------------------------------------------------------
        // [ Function ]
        // AttackSummonGameData - Implicit Statement
        //-----------------------------------------------------------------------------
        public static implicit operator AttackSummonGameData(AttackSummonGameDataReference reference)
        {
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
            m_data = ResourceManager.GetGameDataObject(ID) as AttackSummonGameData;

            // Sanity
            if (m_data == null)
            {
                m_data = AttackSummonGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = System.Guid.Empty;
                }
            }
        }

        #region Values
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
        public AISummonType SummonType
        {
            get { return AttackSummonComponent.SummonType; } // just add as needed
        }
        public SummonPath[] SummonFileList
        {
            get { return AttackSummonComponent.SummonFileList; } // just add as needed
        }
        public CharacterDatabaseString[] SummonDisplayStrings
        {
            get { return AttackSummonComponent.SummonDisplayStrings; } // just add as needed
        }
        public string OnSummonVisualEffect
        {
            get { return AttackSummonComponent.OnSummonVisualEffect; } // just add as needed
        }
        public string OnDesummonVisualEffect
        {
            get { return AttackSummonComponent.OnDesummonVisualEffect; } // just add as needed
        }
        public SummonTeam TeamType
        {
            get { return AttackSummonComponent.TeamType; } // just add as needed
        }
        public TeamGameData OverrideTeam
        {
            get { return AttackSummonComponent.OverrideTeam; } // just add as needed
        }
        public Guid OverrideTeamID
        {
            get { return AttackSummonComponent.OverrideTeamID; } // just add as needed
        }
        public bool SummonCopyOfSelf
        {
            get { return AttackSummonComponent.SummonCopyOfSelf; } // just add as needed
        }
        public bool CopyOwnerAbilities
        {
            get { return AttackSummonComponent.CopyOwnerAbilities; } // just add as needed
        }
        public bool CopyWeapons
        {
            get { return AttackSummonComponent.CopyWeapons; } // just add as needed
        }
        public float Duration
        {
            get { return AttackSummonComponent.Duration; } // just add as needed
        }
        public bool HasLoot
        {
            get { return AttackSummonComponent.HasLoot; } // just add as needed
        }
        #endregion
    }
}
