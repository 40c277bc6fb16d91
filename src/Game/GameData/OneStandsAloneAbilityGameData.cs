    /*
     * Extends the generic ability data with a minimum enemy count for a bonus, stores it in the
     * abilities bundle and gives it a reference type that resolves by ID.
     * OneStandsAloneAbilityGameData links its own component after the base ability linking runs
     * and overrides GetAdditionalEffects while delegating to the base. The reference class
     * resolves lazily, offers an implicit conversion to the data class, and exposes this class's
     * component along with GenericAbilityComponent and ProgressionUnlockableComponent from the
     * resolved object.
     */
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;
    using System.Text;
    using UnityEngine;

    namespace Game.GameData
    {
        /// <title>One Stands Alone Ability Data</title>
        /// <description>The One Stands Alone Ability Data is a Generic Ability that grants a bonus once a minimum number of enemies is reached.</description>
        /// <category>GameData</category>
        public class OneStandsAloneAbilityGameData : GenericAbilityGameData
        {

            public const string DataTypeID = "c189cbb8-2512-4ea3-92e9-21942f2dd7f5";
            public const string BundleName = "abilities";

            private static OneStandsAloneAbilityGameData s_empty;
            public OneStandsAloneAbilityGameData() {}
            /// <summary>
            /// Shared placeholder created on first read; unresolved references receive this
            /// instance.
            /// </summary>
            public static OneStandsAloneAbilityGameData Empty { get { if (s_empty == null) { s_empty = new OneStandsAloneAbilityGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OneStandsAloneAbilityComponent OneStandsAloneAbilityComponent { get; private set; }
            #endregion

            /// <summary>
            /// Forwarded unchanged; comparing it with an enemy count is left to the code that reads
            /// it.
            /// </summary>
            public int MinEnemiesForBonus { get { return OneStandsAloneAbilityComponent.MinEnemiesForBonus; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                OneStandsAloneAbilityComponent = GetComponent(typeof(OneStandsAloneAbilityComponent)) as OneStandsAloneAbilityComponent;
                // Uses OneStandsAloneAbilityComponent.Empty when the asset lacks this component,
                // after the base class has linked its own.
                if(OneStandsAloneAbilityComponent == null) OneStandsAloneAbilityComponent = OneStandsAloneAbilityComponent.Empty;
            }
            /// <summary>
            /// Calls the base with the same arguments and appends nothing after it, so the text in
            /// stringBuilder is what GenericAbilityGameData writes for these arguments.
            /// </summary>
            public override void GetAdditionalEffects(StringBuilder stringBuilder, GenericAbility instance, GameObject owner, StringEffects stringEffects, StatusEffectFormatMode mode)
            {
                base.GetAdditionalEffects(stringBuilder, instance, owner, stringEffects, mode);

            }
        }
        [System.Serializable]
        public class OneStandsAloneAbilityGameDataReference : GameDataReference
        {
            public OneStandsAloneAbilityGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OneStandsAloneAbilityGameData m_data;
            /// <summary>
            /// The first read resolves and caches the object; later reads return m_data directly.
            /// </summary>
            public OneStandsAloneAbilityGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            /// <summary>
            /// Allows the reference to stand in for the data class; the conversion reads Data and
            /// can trigger resolution.
            /// </summary>
            public static implicit operator OneStandsAloneAbilityGameData(OneStandsAloneAbilityGameDataReference reference) { return reference.Data; }

            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OneStandsAloneAbilityGameData;
                if (m_data == null)
                {
                    m_data = OneStandsAloneAbilityGameData.Empty;
                    // In play mode the failed ID becomes Guid.Empty; otherwise it is kept.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Reads members the resolved object inherits from its base types, after resolving if
            /// m_data is still null.
            /// </summary>
            public GenericAbilityComponent GenericAbilityComponent { get { if (m_data != null) { return m_data.GenericAbilityComponent; }AssignReference(); return m_data.GenericAbilityComponent; }  }

            public OneStandsAloneAbilityComponent OneStandsAloneAbilityComponent { get { if (m_data != null) { return m_data.OneStandsAloneAbilityComponent; }AssignReference(); return m_data.OneStandsAloneAbilityComponent; }  }

            public ProgressionUnlockableComponent ProgressionUnlockableComponent { get { if (m_data != null) { return m_data.ProgressionUnlockableComponent; }AssignReference(); return m_data.ProgressionUnlockableComponent; }  }

            #endregion

            public int MinEnemiesForBonus { get { return OneStandsAloneAbilityComponent.MinEnemiesForBonus; }  }

            /// <summary>
            /// Parsed from the same text as DataTypeID and returned by GetDataTypes.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("c189cbb8-2512-4ea3-92e9-21942f2dd7f5") };
        }
    }
