    /*
     * Holds a noise level's name and radius as a data asset in the abilities bundle, plus a
     * serializable reference type that resolves it by ID. NoiseLevelGameData takes its
     * NoiseLevelComponent in AssignComponentLinks and forwards Name, the GetName overloads and
     * Radius to it. NoiseLevelGameDataReference looks the asset up through ResourceManager on
     * first access, caches it in m_data and forwards the same values, falling back to
     * NoiseLevelGameData.Empty when the ID does not resolve.
     */
    using Onyx;
    using System;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Noise Level Data</title>
        /// <description>The Noise Level Data determines the Name and the Radius within which enemies can hear a noise.</description>
        /// <category>GameData</category>
        public class NoiseLevelGameData : GameDataObject
        {

            public const string DataTypeID = "951f27c2-5d04-4b7e-bcd3-df61fcd8adb3";
            public const string BundleName = "abilities";

            private static NoiseLevelGameData s_empty;
            public NoiseLevelGameData() {}
            /// <summary>
            /// Built and initialised once on the first read; the reference class returns this
            /// instance for IDs that do not resolve.
            /// </summary>
            public static NoiseLevelGameData Empty { get { if (s_empty == null) { s_empty = new NoiseLevelGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public NoiseLevelComponent NoiseLevelComponent { get; private set; }
            #endregion

            public int Name { get { return NoiseLevelComponent.Name; }  }
            public string GetName() { return NoiseLevelComponent.GetName(); }
            public string GetName(Gender gender) { return NoiseLevelComponent.GetName(gender); }

            /// <summary>
            /// Read straight from the component; no clamping or unit conversion happens here.
            /// </summary>
            public float Radius { get { return NoiseLevelComponent.Radius; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                NoiseLevelComponent = GetComponent(typeof(NoiseLevelComponent)) as NoiseLevelComponent;
                // Swapping in NoiseLevelComponent.Empty means Name and Radius read from that
                // fallback when the asset has no such component.
                if(NoiseLevelComponent == null) NoiseLevelComponent = NoiseLevelComponent.Empty;
            }
        }
        [System.Serializable]
        public class NoiseLevelGameDataReference : GameDataReference
        {
            public NoiseLevelGameDataReference() {}
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private NoiseLevelGameData m_data;
            /// <summary>
            /// The first read runs AssignReference, which always leaves m_data non-null, so later
            /// reads return the cached object without a lookup.
            /// </summary>
            public NoiseLevelGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            public override void AssignReference()
            {
                base.AssignReference();
                m_data = ResourceManager.GetGameDataObject(ID) as NoiseLevelGameData;
                if (m_data == null)
                {
                    m_data = NoiseLevelGameData.Empty;
                    // Clearing the ID only when Application.isPlaying is true leaves the authored
                    // ID untouched outside play mode.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Resolves first if m_data is still null, so it can be read before Data.
            /// </summary>
            public NoiseLevelComponent NoiseLevelComponent { get { if (m_data != null) { return m_data.NoiseLevelComponent; }AssignReference(); return m_data.NoiseLevelComponent; }  }
            #endregion

            public int Name { get { return NoiseLevelComponent.Name; }  }
            public string GetName() { return NoiseLevelComponent.GetName(); }
            public string GetName(Gender gender) { return NoiseLevelComponent.GetName(gender); }

            public float Radius { get { return NoiseLevelComponent.Radius; }  }

            /// <summary>
            /// Parsed from the same text as DataTypeID; GetDataTypes returns this array.
            /// </summary>
            private static Guid[] s_dataTypeIDs = { new Guid("951f27c2-5d04-4b7e-bcd3-df61fcd8adb3") };
        }
    }
