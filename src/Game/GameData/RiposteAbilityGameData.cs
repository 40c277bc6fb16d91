/*
 * Describes the Riposte ability from the abilities bundle. It extends GenericAbilityGameData with
 * two chances, one for a miss and one for a graze, which are read from a RiposteAbilityComponent.
 * AssignComponentLinks attaches that component, or its Empty instance if none is present. The
 * reference resolves by ID on first use and caches the result. It uses the shared Empty ability
 * when resolution fails, and it converts implicitly to the data object.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class RiposteAbilityGameData : GenericAbilityGameData
    {
        new public const string DataTypeID = "ad95ead5-3249-4515-b0b8-2dc36d29b689";
        new public const string BundleName = "abilities";

        /// <summary>
        /// Placeholder built once by the Empty getter and reused by unresolved references.
        /// </summary>
        static RiposteAbilityGameData s_empty;

        // Accessors
        public RiposteAbilityComponent RiposteAbilityComponent { get; private set; }

        // Properties
        public float RiposteOnMissChance { get { return RiposteAbilityComponent.RiposteOnMissChance; } }
        /// <summary>
        /// Both chance forwarders dereference the component, so AssignComponentLinks has to run
        /// before either is read.
        /// </summary>
        public float RiposteOnGrazeChance { get { return RiposteAbilityComponent.RiposteOnGrazeChance; } }

        static public RiposteAbilityGameData Empty
        {
            get
            {
                if (s_empty == null)
                {
                    s_empty = new RiposteAbilityGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public RiposteAbilityGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // The base links are assigned before this lookup; a component of the wrong type
            // becomes null through the as-cast.
            RiposteAbilityComponent = GetComponent(typeof(RiposteAbilityComponent)) as RiposteAbilityComponent;
            if (RiposteAbilityComponent == null)
            {
                // Replaces a missing component with a placeholder so the chance properties never
                // read through null.
                RiposteAbilityComponent = RiposteAbilityComponent.Empty;
            }
        }
    }

    [Serializable]
    public class RiposteAbilityGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(RiposteAbilityGameData.DataTypeID)};

        private RiposteAbilityGameData m_data;

        /// <summary>
        /// Once m_data is cached, changing ID does not re-resolve; only a direct AssignReference
        /// call looks the ID up again.
        /// </summary>
        public RiposteAbilityGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public RiposteAbilityGameDataReference() : base()
        {
        }

        public override Guid[] GetDataTypes()
        {
            return s_dataTypeIDs;
        }

        override protected Onyx.GameDataObject GetGameDataObject()
        {
            return Data;
        }

		/// <summary>
		/// Goes through Data, so converting an unresolved reference yields Empty rather than null.
		/// </summary>
		public static implicit operator RiposteAbilityGameData(RiposteAbilityGameDataReference reference)
		{
			return reference.Data;
		}

        public override void AssignReference()
        {
            base.AssignReference();
            // Gives null for an unknown ID or for an object that is not a RiposteAbilityGameData.
            m_data = ResourceManager.GetGameDataObject(ID) as RiposteAbilityGameData;
            if (m_data == null)
            {
                m_data = RiposteAbilityGameData.Empty;
                // Only in play mode is the failed ID reset to Guid.Empty; in the editor it stays
                // as authored.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessors
        public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; } AssignReference(); return m_data.GenericAbilityComponent; } }
        /// <summary>
        /// Resolves on first use, then reads from the cached object; the generic and progression
        /// accessors next to it read members the data object inherits.
        /// </summary>
        public RiposteAbilityComponent RiposteAbilityComponent { get { if (m_data != null) { return m_data.RiposteAbilityComponent; } AssignReference(); return m_data.RiposteAbilityComponent; } }
        public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; } AssignReference(); return m_data.ProgressionUnlockableComponent; } }

        // Properties
        public float RiposteOnMissChance { get { return RiposteAbilityComponent.RiposteOnMissChance; } }
        public float RiposteOnGrazeChance { get { return RiposteAbilityComponent.RiposteOnGrazeChance; } }
    }
}
