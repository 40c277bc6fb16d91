/*
 * Lazily resolves a serialized GUID into a DeathblowsGameData and exposes three of its components:
 * the generic ability one, the deathblows one and the progression unlockable one. The first and
 * last are inherited from GenericAbilityGameData. The implicit conversion lets a reference stand
 * wherever a DeathblowsGameData is expected, and converting triggers resolution.
 */
using System;
using System.Collections.Generic;
using Onyx;

namespace Game.GameData
{
    [Serializable]
    public class DeathblowsGameDataReference : GameDataReference
    {
        private DeathblowsGameData m_data;

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        public new DeathblowsGameData Data
        {
            get
            {
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        /// <summary>
        /// Reads Data without a check, so converting a null reference throws
        /// NullReferenceException. A failed lookup converts to DeathblowsGameData.Empty.
        /// </summary>
        public static implicit operator DeathblowsGameData(DeathblowsGameDataReference reference)
        {
            return reference.Data;
        }

        /// <summary>
        /// Overwrites m_data on every call. A missing or wrong-typed object yields the shared Empty
        /// record, and during play the ID is also cleared to Guid.Empty.
        /// </summary>
        public override void AssignReference()
        {
            base.AssignReference();

            m_data = ResourceManager.GetGameDataObject(ID) as DeathblowsGameData;

            if (m_data == null)
            {
                m_data = DeathblowsGameData.Empty;

                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        protected override GameDataObject GetGameDataObject()
        {
            return Data;
        }

        public GenericAbilityComponent GenericAbilityComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.GenericAbilityComponent;

                AssignReference();
                return m_data.GenericAbilityComponent;
            }
        }
        public DeathblowsComponent DeathblowsComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.DeathblowsComponent;

                AssignReference();
                return m_data.DeathblowsComponent;
            }
        }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent
        {
            get
            {
                if (m_data != null)
                    return m_data.ProgressionUnlockableComponent;

                AssignReference();
                return m_data.ProgressionUnlockableComponent;
            }
        }
        /// <summary>
        /// Read through DeathblowsComponent, so it also triggers resolution on first use.
        /// </summary>
        public List<AfflictionTypeGameData> TriggeringStatusEffects
        {
            get { return DeathblowsComponent.TriggeringStatusEffects; }
        }
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(DeathblowsGameData.DataTypeID) };
    }
}
