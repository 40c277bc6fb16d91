    /*
     * Keeps per-visual-state audio entries as an audio-bundle data asset that extends the general
     * audio event list data type, plus a serializable reference type. OVSAudioEventListGameData
     * runs the base linking, then attaches its own OVSAudioEventListComponent and forwards States
     * from it. OVSAudioEventListGameDataReference resolves its ID through ResourceManager on first
     * use, caches the object, and exposes both this class's component and the
     * AudioEventListComponent from the base type. A missing asset or component is replaced by the
     * matching Empty object.
     */
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Audio Event List Data</title>
        /// <description>An Audio Event List Data can be used with a Visual State Data to play multiple audio events on transitions to their respective visuals.</description>
        /// <category>GameData</category>
        public class OVSAudioEventListGameData : AudioEventListGameData
        {

            public const string DataTypeID = "6800553f-b116-40e5-9590-bc8d13193937";
            public const string BundleName = "audio";

            private static OVSAudioEventListGameData s_empty;
            public OVSAudioEventListGameData() {}
            /// <summary>
            /// Built once on first access and reused for every unresolved reference.
            /// </summary>
            public static OVSAudioEventListGameData Empty { get { if (s_empty == null) { s_empty = new OVSAudioEventListGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OVSAudioEventListComponent OVSAudioEventListComponent { get; private set; }
            #endregion

            /// <summary>
            /// Per-state audio entries, returned as the component's array.
            /// </summary>
            public VisualStateAudio[] States { get { return OVSAudioEventListComponent.States; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                OVSAudioEventListComponent = GetComponent(typeof(OVSAudioEventListComponent)) as OVSAudioEventListComponent;
                // Missing component is replaced by OVSAudioEventListComponent.Empty, so States
                // reads from that fallback.
                if(OVSAudioEventListComponent == null) OVSAudioEventListComponent = OVSAudioEventListComponent.Empty;
            }
        }
        [System.Serializable]
        public class OVSAudioEventListGameDataReference : GameDataReference
        {
            public OVSAudioEventListGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OVSAudioEventListGameData m_data;
            /// <summary>
            /// Resolution runs on the first read only, since AssignReference leaves m_data
            /// non-null.
            /// </summary>
            public OVSAudioEventListGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OVSAudioEventListGameData;
                if (m_data == null)
                {
                    m_data = OVSAudioEventListGameData.Empty;
                    // Resets the ID only while the game is playing.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            public OVSAudioEventListComponent OVSAudioEventListComponent { get { if (m_data != null) { return m_data.OVSAudioEventListComponent; }AssignReference(); return m_data.OVSAudioEventListComponent; }  }

            /// <summary>
            /// AssignReference runs first if needed, then AssignReference's result supplies a
            /// member inherited from AudioEventListGameData.
            /// </summary>
            public AudioEventListComponent AudioEventListComponent { get { if (m_data != null) { return m_data.AudioEventListComponent; }AssignReference(); return m_data.AudioEventListComponent; }  }

            #endregion

            public VisualStateAudio[] States { get { return OVSAudioEventListComponent.States; }  }

            /// <summary>
            /// Same Guid as DataTypeID, returned by GetDataTypes.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("6800553f-b116-40e5-9590-bc8d13193937") };
        }
    }
