/*
 * Adds a minor-blights component, which exposes a WeaponPrefabs list, to the generic ability data.
 * It also provides a serializable reference that resolves that data by ID. AssignComponentLinks
 * fills the component after the base links and falls back to the component's Empty, so the
 * forwarding properties always read through a non-null value. The reference resolves lazily on the
 * first Data read and afterwards returns the cached object.
 */
using System;
using System.Collections.Generic;
using Onyx;
using Game;

namespace Game.GameData
{
    public class MinorBlightsAbilityGameData : GenericAbilityGameData
    {
        public const string DataTypeID = "9d386fc7-2af6-410b-bac8-9cab1a9761cb";
        public const string BundleName = "abilities";

        private static MinorBlightsAbilityGameData s_empty;

        /// <summary>
        /// Built on first read and then shared by every failed lookup of this type, so any change
        /// made to it is seen by all of them.
        /// </summary>
        public static MinorBlightsAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new MinorBlightsAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public MinorBlightsAbilityComponent MinorBlightsAbilityComponent { get; private set; }

        public List<EquippableGameData> WeaponPrefabs => MinorBlightsAbilityComponent.WeaponPrefabs;

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            MinorBlightsAbilityComponent = GetComponent(typeof(MinorBlightsAbilityComponent)) as MinorBlightsAbilityComponent;
            if (MinorBlightsAbilityComponent == null)
                MinorBlightsAbilityComponent = MinorBlightsAbilityComponent.Empty;
        }
    }

    [System.Serializable]
    public class MinorBlightsAbilityGameDataReference : GameDataReference
    {
        private static Guid[] s_dataTypeIDs = new Guid[] { new Guid(MinorBlightsAbilityGameData.DataTypeID) };

        private MinorBlightsAbilityGameData m_data;

        public override Guid[] GetDataTypes() { return s_dataTypeIDs; }

        protected override GameDataObject GetGameDataObject() { return Data; }

        public MinorBlightsAbilityGameData Data
        {
            get
            {
                // Once set, even to Empty, the cached object is returned without a new lookup
                // until AssignReference is called again.
                if (m_data != null)
                    return m_data;

                AssignReference();
                return m_data;
            }
        }

        public static implicit operator MinorBlightsAbilityGameData(MinorBlightsAbilityGameDataReference reference)
        {
            return reference.Data;
        }

        public override void AssignReference()
        {
            base.AssignReference();
            // The as cast yields null both for an unknown ID and for an object of another data
            // type, and both cases take the Empty path.
            m_data = ResourceManager.GetGameDataObject(ID) as MinorBlightsAbilityGameData;
            if (m_data == null)
            {
                m_data = MinorBlightsAbilityGameData.Empty;
                // The ID is cleared only while playing, so in the editor the stored ID survives a
                // failed lookup.
                if (UnityEngine.Application.isPlaying)
                    ID = Guid.Empty;
            }
        }

        public GenericAbilityComponent GenericAbilityComponent => Data.GenericAbilityComponent;
        public MinorBlightsAbilityComponent MinorBlightsAbilityComponent => Data.MinorBlightsAbilityComponent;
        public ProgressionUnlockableComponent ProgressionUnlockableComponent => Data.ProgressionUnlockableComponent;

        public List<EquippableGameData> WeaponPrefabs => MinorBlightsAbilityComponent.WeaponPrefabs;
    }
}
