/*
 * Describes the Safeguard ability from the abilities bundle. It extends GenericAbilityGameData
 * with a duration, a stamina trigger percent and an AOE prone attack, which is available both as
 * data and as its ID. All of these are read from a SafeguardAbilityComponent that
 * AssignComponentLinks attaches, or from that component's Empty instance when none exists. The
 * serializable reference resolves the ability by ID on first use and caches it. It falls back to
 * the shared Empty ability, and it converts implicitly to the data object.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class SafeguardAbilityGameData : GenericAbilityGameData
    {
        new public const string DataTypeID = "70c29224-ea77-464b-a99a-8b5c59b93963";
        new public const string BundleName = "abilities";

        /// <summary>
        /// Lazily built placeholder handed out by Empty and by every reference of this type that
        /// fails to resolve.
        /// </summary>
        static SafeguardAbilityGameData s_empty;

        // Accessors
        public SafeguardAbilityComponent SafeguardAbilityComponent { get; private set; }

        // Properties
        public float SafeguardDuration { get { return SafeguardAbilityComponent.SafeguardDuration; } }
        /// <summary>
        /// Every forwarder here goes through the component property, which stays null until
        /// AssignComponentLinks runs.
        /// </summary>
        public float StaminaTriggerPercent { get { return SafeguardAbilityComponent.StaminaTriggerPercent; } }
        public AttackAOEGameData AoeProneAttack { get { return SafeguardAbilityComponent.AoeProneAttack; } }
        /// <summary>
        /// Exposes the prone attack's ID next to the resolved attack, both taken from the
        /// component.
        /// </summary>
        public System.Guid AoeProneAttackID { get { return SafeguardAbilityComponent.AoeProneAttackID; } }

        static public SafeguardAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new SafeguardAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public SafeguardAbilityGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // The base links come first; the as-cast turns a wrong or missing component into null.
            SafeguardAbilityComponent = GetComponent(typeof(SafeguardAbilityComponent)) as SafeguardAbilityComponent;
            if (SafeguardAbilityComponent == null)
            {
                // The placeholder keeps the duration, trigger percent and prone attack readable
                // when the record has no safeguard component.
                SafeguardAbilityComponent = SafeguardAbilityComponent.Empty;
            }
        }
    }

    [Serializable]
    public class SafeguardAbilityGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(SafeguardAbilityGameData.DataTypeID)};

        private SafeguardAbilityGameData m_data;

        /// <summary>
        /// Looks up the ID only while nothing is cached; after that, the same object is returned
        /// even if ID changes.
        /// </summary>
        public SafeguardAbilityGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public SafeguardAbilityGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        /// <summary>
        /// Routed through Data, so base-class code that asks for the object triggers the lazy
        /// lookup.
        /// </summary>
        override protected Onyx.GameDataObject GetGameDataObject()
        {
            return Data;
        }

		/// <summary>
		/// Converting reads Data, so it resolves the reference and never yields the cached null
		/// field directly.
		/// </summary>
		public static implicit operator SafeguardAbilityGameData(SafeguardAbilityGameDataReference reference)
		{
			return reference.Data;
		}

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast gives null both for an unknown ID and for an object of another type.
            m_data = ResourceManager.GetGameDataObject(ID) as SafeguardAbilityGameData;
            if (m_data == null)
            {
                m_data = SafeguardAbilityGameData.Empty;
                // In play mode the ID is cleared to Guid.Empty, and m_data holds Empty, so no
                // further lookups happen.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessors
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; } AssignReference(); return m_data.GenericAbilityComponent; } }
        /// <summary>
        /// Resolves if needed, then reads the safeguard component from the cached object, the same
        /// way the two inherited-component accessors around it do.
        /// </summary>
        public SafeguardAbilityComponent SafeguardAbilityComponent { get { if (m_data != null) { return m_data.SafeguardAbilityComponent; } AssignReference(); return m_data.SafeguardAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; } AssignReference(); return m_data.ProgressionUnlockableComponent; } }

        // Properties
        public float SafeguardDuration { get { return SafeguardAbilityComponent.SafeguardDuration; } }
        public float StaminaTriggerPercent { get { return SafeguardAbilityComponent.StaminaTriggerPercent; } }
        public AttackAOEGameData AoeProneAttack { get { return SafeguardAbilityComponent.AoeProneAttack; } }
        public System.Guid AoeProneAttackID { get { return SafeguardAbilityComponent.AoeProneAttackID; } }
    }
}
