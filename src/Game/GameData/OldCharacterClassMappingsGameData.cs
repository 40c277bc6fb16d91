    /*
     * Holds character-class-to-character-class mapping entries as a global data asset, reachable
     * through a static Instance or through a serializable reference type.
     * OldCharacterClassMappingsGameData forwards Mappings from the
     * OldCharacterClassMappingsComponent set in AssignComponentLinks, using the component's Empty
     * when none is attached. Instance caches the first object of this type that ResourceManager
     * returns, while OldCharacterClassMappingsGameDataReference resolves a given ID on first use
     * and substitutes Empty when that lookup fails.
     */
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Old Character Class Mappings Data</title>
        /// <description>The Old Character Class Mappings Data is used if a Character Class Data (for the Character Creation Screen) is deleted (or edited - requiring a revamp of what was a sensical mapping) and existing players need to be updated to use missing or new Character Class Data instead.</description>
        /// <category>GameData</category>
        public class OldCharacterClassMappingsGameData : GameDataObject
        {

            public const string DataTypeID = "56be9c29-3dc2-43cd-96f3-575ac4590baf";
            public const string BundleName = "global";

            private static OldCharacterClassMappingsGameData s_empty;
            public OldCharacterClassMappingsGameData() {}
            /// <summary>
            /// Placeholder created and initialised on first read; it is separate from the loaded
            /// object that Instance returns.
            /// </summary>
            public static OldCharacterClassMappingsGameData Empty { get { if (s_empty == null) { s_empty = new OldCharacterClassMappingsGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OldCharacterClassMappingsComponent OldCharacterClassMappingsComponent { get; private set; }
            #endregion

            /// <summary>
            /// The component's array of mapping entries, returned unchanged.
            /// </summary>
            public CharacterClassToCharacterClassGameData[] Mappings { get { return OldCharacterClassMappingsComponent.Mappings; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                OldCharacterClassMappingsComponent = GetComponent(typeof(OldCharacterClassMappingsComponent)) as OldCharacterClassMappingsComponent;
                // With OldCharacterClassMappingsComponent.Empty in place, Mappings reads from that
                // fallback rather than from null.
                if(OldCharacterClassMappingsComponent == null) OldCharacterClassMappingsComponent = OldCharacterClassMappingsComponent.Empty;
            }
            /// <summary>
            /// Static cache behind Instance, set only by the Instance getter.
            /// </summary>
            private static OldCharacterClassMappingsGameData s_instance;
            public static OldCharacterClassMappingsGameData Instance
            {
                get
                {
                    // Only a non-null result ends the lookups: if ResourceManager finds no object
                    // of this type, s_instance stays null and the next read tries again.
                    if (s_instance == null)
                    {
                        s_instance = ResourceManager.GetFirstGameDataObject<OldCharacterClassMappingsGameData>();
                    }
                    return s_instance;
                }
            }
        }
        [System.Serializable]
        public class OldCharacterClassMappingsGameDataReference : GameDataReference
        {
            public OldCharacterClassMappingsGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OldCharacterClassMappingsGameData m_data;
            /// <summary>
            /// Lazy: AssignReference runs on the first read and leaves m_data set, so later reads
            /// skip the lookup.
            /// </summary>
            public OldCharacterClassMappingsGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OldCharacterClassMappingsGameData;
                if (m_data == null)
                {
                    m_data = OldCharacterClassMappingsGameData.Empty;
                    // While playing, a reference whose ID did not resolve has that ID cleared to
                    // Guid.Empty.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Runs AssignReference first when m_data is null, then returns the component of the
            /// resolved object.
            /// </summary>
            public OldCharacterClassMappingsComponent OldCharacterClassMappingsComponent { get { if (m_data != null) { return m_data.OldCharacterClassMappingsComponent; }AssignReference(); return m_data.OldCharacterClassMappingsComponent; }  }
            #endregion

            public CharacterClassToCharacterClassGameData[] Mappings { get { return OldCharacterClassMappingsComponent.Mappings; }  }

            /// <summary>
            /// Same Guid as the DataTypeID constant.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("56be9c29-3dc2-43cd-96f3-575ac4590baf") };
        }
    }
