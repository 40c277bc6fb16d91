    /*
     * Describes visual states and the audio event list that goes with them as a data asset in the
     * characters bundle, with a serializable reference type that resolves it by ID. OVSGameData
     * forwards States, AudioEventList and AudioEventListID to the OVSComponent linked in
     * AssignComponentLinks. OVSGameDataReference resolves once on first use, caches the result and
     * forwards the same three values, using OVSGameData.Empty when the ID does not resolve.
     */
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Visual State Data</title>
        /// <description>The Visual State Data contains possible visual states along with audio event lists for what each state should play if set on an OVSAnimatorLink component.</description>
        /// <category>GameData</category>
        public class OVSGameData : GameDataObject
        {

            public const string DataTypeID = "3a942516-0d1a-435b-ac49-7921dd53ac35";
            public const string BundleName = "characters";

            private static OVSGameData s_empty;
            public OVSGameData() {}
            /// <summary>
            /// Created lazily and shared; it is the object a failed ID lookup resolves to.
            /// </summary>
            public static OVSGameData Empty { get { if (s_empty == null) { s_empty = new OVSGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OVSComponent OVSComponent { get; private set; }
            #endregion

            public VisualState[] States { get { return OVSComponent.States; }  }

            /// <summary>
            /// The list object and its ID are read independently from the component.
            /// </summary>
            public OVSAudioEventListGameData AudioEventList { get { return OVSComponent.AudioEventList; }  }

            public Guid AudioEventListID { get { return OVSComponent.AudioEventListID; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                OVSComponent = GetComponent(typeof(OVSComponent)) as OVSComponent;
                // Falls back to OVSComponent.Empty when the asset carries no OVSComponent, so the
                // three getters have an object to read.
                if(OVSComponent == null) OVSComponent = OVSComponent.Empty;
            }
        }
        [System.Serializable]
        public class OVSGameDataReference : GameDataReference
        {
            public OVSGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OVSGameData m_data;
            /// <summary>
            /// The first read resolves and caches; m_data is then either the found object or Empty.
            /// </summary>
            public OVSGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OVSGameData;
                if (m_data == null)
                {
                    m_data = OVSGameData.Empty;
                    // Play mode only: the unresolved ID is reset to Guid.Empty.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Resolves if needed before reading the component from m_data.
            /// </summary>
            public OVSComponent OVSComponent { get { if (m_data != null) { return m_data.OVSComponent; }AssignReference(); return m_data.OVSComponent; }  }
            #endregion

            public VisualState[] States { get { return OVSComponent.States; }  }

            public OVSAudioEventListGameData AudioEventList { get { return OVSComponent.AudioEventList; }  }

            public Guid AudioEventListID { get { return OVSComponent.AudioEventListID; }  }

            /// <summary>
            /// Parsed from the same text as DataTypeID.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("3a942516-0d1a-435b-ac49-7921dd53ac35") };
        }
    }
