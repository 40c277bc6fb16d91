    /*
     * Holds background-to-background mapping entries as a global data asset, with a static
     * Instance accessor and a serializable reference type. Mappings is forwarded from the
     * OldBackgroundMappingsComponent that AssignComponentLinks attaches. Instance asks
     * ResourceManager for the first loaded object of this type and caches it, while the reference
     * class resolves one specific ID and falls back to Empty when that fails.
     */
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Old Background Mappings Data</title>
        /// <description>The Old Background Mappings Data is used if a Background Data (for the Character Creation Screen) is deleted (or edited - requiring a revamp of what was a sensical mapping) and existing players need to be updated to use missing or new Background Data instead.</description>
        /// <category>GameData</category>
        public class OldBackgroundMappingsGameData : GameDataObject
        {

            public const string DataTypeID = "f73c94d6-5699-46bf-a8d9-8261115b301c";
            public const string BundleName = "global";

            private static OldBackgroundMappingsGameData s_empty;
            public OldBackgroundMappingsGameData() {}
            /// <summary>
            /// Unlike Instance, which comes from loaded data, this is a placeholder made here and
            /// initialised once on first read.
            /// </summary>
            public static OldBackgroundMappingsGameData Empty { get { if (s_empty == null) { s_empty = new OldBackgroundMappingsGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OldBackgroundMappingsComponent OldBackgroundMappingsComponent { get; private set; }
            #endregion

            /// <summary>
            /// The component's array of mapping entries; this class adds no lookup over it, so
            /// callers search it themselves.
            /// </summary>
            public BackgroundToBackgroundGameData[] Mappings { get { return OldBackgroundMappingsComponent.Mappings; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                OldBackgroundMappingsComponent = GetComponent(typeof(OldBackgroundMappingsComponent)) as OldBackgroundMappingsComponent;
                // Falls back to OldBackgroundMappingsComponent.Empty when the asset has no such
                // component.
                if(OldBackgroundMappingsComponent == null) OldBackgroundMappingsComponent = OldBackgroundMappingsComponent.Empty;
            }
            /// <summary>
            /// Static cache for Instance, shared process-wide and not reset by anything in this
            /// class.
            /// </summary>
            private static OldBackgroundMappingsGameData s_instance;
            public static OldBackgroundMappingsGameData Instance
            {
                get
                {
                    // A null result is stored as null, so when no object of this type is found the
                    // next read asks ResourceManager again; once found, it is returned without
                    // another lookup.
                    if (s_instance == null)
                    {
                        s_instance = ResourceManager.GetFirstGameDataObject<OldBackgroundMappingsGameData>();
                    }
                    return s_instance;
                }
            }
        }
        [System.Serializable]
        public class OldBackgroundMappingsGameDataReference : GameDataReference
        {
            public OldBackgroundMappingsGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OldBackgroundMappingsGameData m_data;
            /// <summary>
            /// The first read resolves and caches; m_data is then never null.
            /// </summary>
            public OldBackgroundMappingsGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OldBackgroundMappingsGameData;
                if (m_data == null)
                {
                    m_data = OldBackgroundMappingsGameData.Empty;
                    // Clears the ID to Guid.Empty only in play mode after a failed lookup.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Resolves on demand, then reads the component from the resolved object.
            /// </summary>
            public OldBackgroundMappingsComponent OldBackgroundMappingsComponent { get { if (m_data != null) { return m_data.OldBackgroundMappingsComponent; }AssignReference(); return m_data.OldBackgroundMappingsComponent; }  }
            #endregion

            public BackgroundToBackgroundGameData[] Mappings { get { return OldBackgroundMappingsComponent.Mappings; }  }

            /// <summary>
            /// Matches DataTypeID; GetDataTypes returns this array.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("f73c94d6-5699-46bf-a8d9-8261115b301c") };
        }
    }
