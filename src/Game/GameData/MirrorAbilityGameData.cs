/*
 * Extends the generic ability data with a MirrorAbilityComponent whose NumberOfCopies is
 * forwarded, plus a serializable reference that resolves the object by ID. Component linking falls
 * back to the component's Empty when the object has no such component. The reference falls back to
 * MirrorAbilityGameData.Empty when the ID lookup fails. Together the two fallbacks keep the
 * forwarding getters from reading through null.
 */
using System;
using Onyx;
using Game;

namespace Game.GameData
{
    public class MirrorAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "8c7ee6d7-1f27-4fd8-b6a0-2ecd00dc87c0";
        public const string BundleName = "abilities";

        private static MirrorAbilityGameData s_empty;

        public static MirrorAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MirrorAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public MirrorAbilityComponent MirrorAbilityComponent { get; private set; }

        /// <summary>
        /// An int read straight from the component on every access; no range is enforced here, so
        /// any bound on the count lies with the component or its callers.
        /// </summary>
        public int NumberOfCopies => MirrorAbilityComponent.NumberOfCopies;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            MirrorAbilityComponent = GetComponent(typeof(MirrorAbilityComponent)) as MirrorAbilityComponent;
            if (MirrorAbilityComponent == null)
                MirrorAbilityComponent = MirrorAbilityComponent.Empty;
        }
    }

    [System.Serializable]
    public class MirrorAbilityGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(MirrorAbilityGameData.DataTypeID) };

        private MirrorAbilityGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public MirrorAbilityGameData Data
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
        /// Converts by reading Data, so the conversion itself can trigger the ID lookup, and the
        /// reference passed in must be non-null.
        /// </summary>
        public static implicit operator MirrorAbilityGameData(MirrorAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            m_data = ResourceManager.GetGameDataObject(ID) as MirrorAbilityGameData;
            if (m_data == null)
            {
                m_data = MirrorAbilityGameData.Empty;
                // Clearing ID at runtime means later code sees Guid.Empty rather than the
                // unresolved ID, while the cached m_data stays the Empty object.
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public GenericAbilityComponent GenericAbilityComponent => Data.GenericAbilityComponent;
        public ProgressionUnlockableComponent ProgressionUnlockableComponent => Data.ProgressionUnlockableComponent;
        public MirrorAbilityComponent MirrorAbilityComponent => Data.MirrorAbilityComponent;

        public int NumberOfCopies => MirrorAbilityComponent.NumberOfCopies;
    }
}
