    /*
     * Adds open, close, locked and unlocked audio event names to the usable audio event list data
     * type, which this class extends, and stores them in the audio bundle.
     * OCLAudioEventListGameData links its own OCLAudioEventListComponent after the base class's
     * linking runs, then forwards the four event strings. The reference class resolves by ID on
     * first use and exposes the OCL component together with the UsableAudioEventListComponent and
     * AudioEventListComponent that the resolved object inherits, so callers reach each layer's
     * data through one reference.
     */
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>OCL Audio Event List Data</title>
        /// <description>The OCL Audio Event List Data contains audio events for opening, closing, locking and unlocking objects.</description>
        /// <category>GameData</category>
        public class OCLAudioEventListGameData : UsableAudioEventListGameData
        {

            public const string DataTypeID = "84a2b513-358b-45f0-a4e8-dc82af57e396";
            public const string BundleName = "audio";

            private static OCLAudioEventListGameData s_empty;
            public OCLAudioEventListGameData() {}
            /// <summary>
            /// One shared placeholder, created and initialised on its first read and returned by
            /// AssignReference when the ID does not resolve.
            /// </summary>
            public static OCLAudioEventListGameData Empty { get { if (s_empty == null) { s_empty = new OCLAudioEventListGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public OCLAudioEventListComponent OCLAudioEventListComponent { get; private set; }
            #endregion

            /// <summary>
            /// Each event property returns the component's string unchanged; when the Empty
            /// component stands in, the values come from that fallback.
            /// </summary>
            public string OpenAudioEvent { get { return OCLAudioEventListComponent.OpenAudioEvent; }  }

            public string CloseAudioEvent { get { return OCLAudioEventListComponent.CloseAudioEvent; }  }

            public string LockedAudioEvent { get { return OCLAudioEventListComponent.LockedAudioEvent; }  }

            public string UnlockedAudioEvent { get { return OCLAudioEventListComponent.UnlockedAudioEvent; }  }

            public override void AssignComponentLinks()
            {
                // Calls the base first so the base class's own linking runs before this class adds
                // its component.
                base.AssignComponentLinks();
                OCLAudioEventListComponent = GetComponent(typeof(OCLAudioEventListComponent)) as OCLAudioEventListComponent;
                if(OCLAudioEventListComponent == null) OCLAudioEventListComponent = OCLAudioEventListComponent.Empty;
            }
        }
        [System.Serializable]
        public class OCLAudioEventListGameDataReference : GameDataReference
        {
            public OCLAudioEventListGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private OCLAudioEventListGameData m_data;
            /// <summary>
            /// The first read resolves and caches the object; later reads return m_data directly.
            /// </summary>
            public OCLAudioEventListGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as OCLAudioEventListGameData;
                if (m_data == null)
                {
                    m_data = OCLAudioEventListGameData.Empty;
                    // In play mode the ID of a reference that failed to resolve is reset to
                    // Guid.Empty; outside play mode it keeps the authored value.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// If nothing is cached yet, AssignReference runs first; it leaves m_data non-null, so
            /// the member read that follows has an object.
            /// </summary>
            public OCLAudioEventListComponent OCLAudioEventListComponent { get { if (m_data != null) { return m_data.OCLAudioEventListComponent; }AssignReference(); return m_data.OCLAudioEventListComponent; }  }

            /// <summary>
            /// Reads a member the resolved object inherits from UsableAudioEventListGameData, after
            /// the same resolve-on-null step as the other component getters.
            /// </summary>
            public UsableAudioEventListComponent UsableAudioEventListComponent { get { if (m_data != null) { return m_data.UsableAudioEventListComponent; }AssignReference(); return m_data.UsableAudioEventListComponent; }  }

            /// <summary>
            /// Reaches the base audio event list component through the same path.
            /// </summary>
            public AudioEventListComponent AudioEventListComponent { get { if (m_data != null) { return m_data.AudioEventListComponent; }AssignReference(); return m_data.AudioEventListComponent; }  }

            #endregion

            public string OpenAudioEvent { get { return OCLAudioEventListComponent.OpenAudioEvent; }  }

            public string CloseAudioEvent { get { return OCLAudioEventListComponent.CloseAudioEvent; }  }

            public string LockedAudioEvent { get { return OCLAudioEventListComponent.LockedAudioEvent; }  }

            public string UnlockedAudioEvent { get { return OCLAudioEventListComponent.UnlockedAudioEvent; }  }

            /// <summary>
            /// Holds the same Guid as DataTypeID; GetDataTypes returns this shared array.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("84a2b513-358b-45f0-a4e8-dc82af57e396") };
        }
    }
