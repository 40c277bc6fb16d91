/*
 * Serializable references that resolve a stored ID to ability or aura attack data on first use.
 * Each getter returns the cached m_data, or if it is unset calls AssignReference. AssignReference
 * looks the ID up through ResourceManager and falls back to the type's Empty object when the
 * lookup fails or yields another type, clearing the ID in play mode. The aura reference also
 * forwards aura settings through its aura component.
 */
using Onyx;
using System;
using UnityEngine;

namespace Game.GameData
{
    [Serializable]
    public class AttackAbilityGameDataReference : GameDataReference
    {
        private AttackAbilityGameData m_data;
        /// <summary>
        /// Data type IDs this reference accepts, returned as-is by GetDataTypes; the first is the
        /// ability type's own ID and the other six are fixed literals, all in one static array
        /// shared by every instance.
        /// </summary>
        private static System.Guid[] s_dataTypeIDs = new Guid[] { new Guid(AttackAbilityGameData.DataTypeID), new Guid("d6326a25-b739-41a5-89a5-61d86b726818"), new Guid("84332dc5-cf4d-4e44-8641-4837c5795043"), new Guid("464913a1-dea9-4cd1-b431-044d9c53e772"), new Guid("1d7bfda0-6a63-4659-b117-a3bdd2ee656a"), new Guid("4bf636a3-9ee8-44f6-b1ae-5fc664419bef"), new Guid("50f126b7-2fd5-41a9-a357-2bef574dada5") };

        public AttackBaseComponent AttackBaseComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackBaseComponent;
                }
                // AssignReference always leaves m_data set, to the looked-up data or to Empty, so
                // the read below sees an object and later reads skip the lookup.
                AssignReference();
                return m_data.AttackBaseComponent;
            }
        }

        public AttackAbilityGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }
        /// <summary>
        /// Lets a reference be used where the data object is expected; converting a null reference
        /// throws, because Data is read on it.
        /// </summary>
        public static implicit operator AttackAbilityGameData(AttackAbilityGameDataReference reference)
        {
            return reference.Data;
        }
        /// <summary>
        /// Calls the base first, then resolves ID; the as cast turns an object of another type into
        /// null, which takes the same path as a missing entry.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackAbilityGameData;
            if (m_data == null)
            {
                m_data = AttackAbilityGameData.Empty;
                // In play mode the ID is cleared to Guid.Empty, so the reference then points at
                // nothing; outside play mode the stored ID is kept while the Empty data is used.
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
    }
}
namespace Game.GameData
{
    [Serializable]
    public class AttackAuraGameDataReference : GameDataReference
    {
        private AttackAuraGameData m_data;
        /// <summary>
        /// Unlike the ability reference, only the aura type's own ID is accepted.
        /// </summary>
        private static System.Guid[] s_dataTypeIDs = new Guid[] { new Guid(AttackAuraGameData.DataTypeID) };

        /// <summary>
        /// The base, AOE and ranged components come from members AttackAuraGameData inherits; each
        /// getter resolves on first use like Data.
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
        public AttackAuraComponent AttackAuraComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackAuraComponent;
                }
                AssignReference();
                return m_data.AttackAuraComponent;
            }
        }
        public AttackAOEComponent AttackAOEComponent
        {
            get
            {
                if (m_data != null)
                {
                    return m_data.AttackAOEComponent;
                }
                AssignReference();
                return m_data.AttackAOEComponent;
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
        /// These forwarders read through AttackAuraComponent, so reading any of them also triggers
        /// resolution when nothing is cached.
        /// </summary>
        public float Duration
        {
            get
            {
                return this.AttackAuraComponent.Duration;
            }
        }
        public string VisualEffect
        {
            get
            {
                return this.AttackAuraComponent.VisualEffect;
            }
        }
        public EffectAttachMode EffectAttachMode
        {
            get
            {
                return this.AttackAuraComponent.EffectAttachMode;
            }
        }
        public EffectAttachType EffectAttachPoint
        {
            get
            {
                return this.AttackAuraComponent.EffectAttachPoint;
            }
        }
        public bool Scale
        {
            get
            {
                return this.AttackAuraComponent.Scale;
            }
        }

        public AttackAuraGameData Data
        {
            get
            {
                if (m_data != null)
                {
                    return m_data;
                }
                AssignReference();
                return m_data;
            }
        }
        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        protected override GameDataObject GetGameDataObject()
        {
            return this.Data;
        }
        public static implicit operator AttackAuraGameData(AttackAuraGameDataReference reference)
        {
            return reference.Data;
        }
        /// <summary>
        /// Same resolution as the ability reference: lookup, Empty fallback on a miss or wrong
        /// type, and the ID cleared only in play mode.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as AttackAuraGameData;
            if (m_data == null)
            {
                m_data = AttackAuraGameData.Empty;
                if (Application.isPlaying)
                {
                    ID = Guid.Empty;
                }
            }
        }
    }
}
