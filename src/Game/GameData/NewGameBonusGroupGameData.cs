    /*
     * Wraps a grouping of new game bonuses as a data asset in the global bundle and gives it a
     * serializable reference type. NewGameBonusGroupGameData finds its NewGameBonusGroupComponent
     * in AssignComponentLinks and forwards every data property to it, so that method must run
     * before any getter is read. NewGameBonusGroupGameDataReference stores an ID, resolves it
     * through ResourceManager on first use, caches the result and forwards the same properties
     * through it. Both classes fall back to shared Empty objects instead of null, so the
     * forwarding getters read from a fallback object rather than a null one.
     */
    using Onyx;
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>New Game Bonus Group Data</title>
        /// <description>The New Game Bonus Group Data asset is a grouping of New Game Bonuses that can be tied to a single setting or an Achievement.</description>
        /// <category>GameData</category>
        public class NewGameBonusGroupGameData : GameDataObject
        {

            /// <summary>
            /// Holds the same text as the Guid parsed into s_dataTypeIDs at the bottom of the
            /// reference class, so changing one without the other makes the two disagree.
            /// </summary>
            public const string DataTypeID = "22b8d7d0-c3b6-4f0e-b254-d058616755af";
            public const string BundleName = "global";

            private static NewGameBonusGroupGameData s_empty;
            public NewGameBonusGroupGameData() {}
            /// <summary>
            /// Created on the first read and reused afterwards, with InitEmptyGameDataObject run
            /// once on it before it is returned; AssignReference hands out this one instance for
            /// every ID that fails to resolve.
            /// </summary>
            public static NewGameBonusGroupGameData Empty { get { if (s_empty == null) { s_empty = new NewGameBonusGroupGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            /// <summary>
            /// Set only by AssignComponentLinks and null until then, so that method must have run
            /// before any getter below is read.
            /// </summary>
            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public NewGameBonusGroupComponent NewGameBonusGroupComponent { get; private set; }
            #endregion

            /// <summary>
            /// The int property and both string getters read from the component; the Gender
            /// overload passes the gender through so the component can pick gendered text.
            /// </summary>
            public int DisplayString { get { return NewGameBonusGroupComponent.DisplayString; }  }
            public string GetDisplayString() { return NewGameBonusGroupComponent.GetDisplayString(); }
            public string GetDisplayString(Gender gender) { return NewGameBonusGroupComponent.GetDisplayString(gender); }

            public int DescriptionString { get { return NewGameBonusGroupComponent.DescriptionString; }  }
            public string GetDescriptionString() { return NewGameBonusGroupComponent.GetDescriptionString(); }
            public string GetDescriptionString(Gender gender) { return NewGameBonusGroupComponent.GetDescriptionString(gender); }

            public List<ChallengeGameData> DisabledAchievementsAndChallenges { get { return NewGameBonusGroupComponent.DisabledAchievementsAndChallenges; }  }

            public NewGameBonusActivationMethod WhenToRunScripts { get { return NewGameBonusGroupComponent.WhenToRunScripts; }  }

            public NewGameBonus[] Bonuses { get { return NewGameBonusGroupComponent.Bonuses; }  }

            /// <summary>
            /// Forwarded unchanged from the component, as is each other property in this class.
            /// </summary>
            public bool IsChallenge { get { return NewGameBonusGroupComponent.IsChallenge; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                // Looks the component up by runtime type and casts with as, so a missing component
                // gives null, which the next line replaces with the component type's Empty.
                NewGameBonusGroupComponent = GetComponent(typeof(NewGameBonusGroupComponent)) as NewGameBonusGroupComponent;
                if(NewGameBonusGroupComponent == null) NewGameBonusGroupComponent = NewGameBonusGroupComponent.Empty;
            }
        }
        [System.Serializable]
        public class NewGameBonusGroupGameDataReference : GameDataReference
        {
            public NewGameBonusGroupGameDataReference() {}
            /// <summary>
            /// Returns the shared static array, so each call hands back the same one-element
            /// instance.
            /// </summary>
            public override Guid[] GetDataTypes()
            {
                return s_dataTypeIDs;
            }
            /// <summary>
            /// Goes through Data rather than m_data, so the base class gets a resolved object and
            /// triggers resolution if it has not happened yet.
            /// </summary>
            protected override GameDataObject GetGameDataObject()
            {
                return Data;
            }
            private NewGameBonusGroupGameData m_data;
            /// <summary>
            /// The first read runs AssignReference, which leaves m_data set to either the found
            /// object or Empty, so later reads return the cached value without another lookup.
            /// </summary>
            public NewGameBonusGroupGameData Data { get { if (m_data != null) return m_data; AssignReference(); return m_data; } }
            /// <summary>
            /// Lets a reference be used where NewGameBonusGroupGameData is expected; the conversion
            /// reads Data and can therefore trigger resolution.
            /// </summary>
            public static implicit operator NewGameBonusGroupGameData(NewGameBonusGroupGameDataReference reference) { return reference.Data; }

            public override void AssignReference()
            {
                base.AssignReference();
                // The as cast turns an object of another data type into null, which sends it down
                // the same fallback path as a lookup that returns null.
                m_data = ResourceManager.GetGameDataObject(ID) as NewGameBonusGroupGameData;
                if (m_data == null)
                {
                    m_data = NewGameBonusGroupGameData.Empty;
                    // Only in play mode is the stored ID cleared to Guid.Empty after a failed
                    // lookup; outside play mode the authored ID is kept.
                    if(UnityEngine.Application.isPlaying) ID = Guid.Empty;
                }
            }
            #region Component References

            /// <summary>
            /// Resolves on demand in the same way as Data, then reads the component from the
            /// resolved object.
            /// </summary>
            public NewGameBonusGroupComponent NewGameBonusGroupComponent { get { if (m_data != null) { return m_data.NewGameBonusGroupComponent; }AssignReference(); return m_data.NewGameBonusGroupComponent; }  }
            #endregion

            public int DisplayString { get { return NewGameBonusGroupComponent.DisplayString; }  }
            public string GetDisplayString() { return NewGameBonusGroupComponent.GetDisplayString(); }
            public string GetDisplayString(Gender gender) { return NewGameBonusGroupComponent.GetDisplayString(gender); }

            public int DescriptionString { get { return NewGameBonusGroupComponent.DescriptionString; }  }
            public string GetDescriptionString() { return NewGameBonusGroupComponent.GetDescriptionString(); }
            public string GetDescriptionString(Gender gender) { return NewGameBonusGroupComponent.GetDescriptionString(gender); }

            public List<ChallengeGameData> DisabledAchievementsAndChallenges { get { return NewGameBonusGroupComponent.DisabledAchievementsAndChallenges; }  }

            public NewGameBonusActivationMethod WhenToRunScripts { get { return NewGameBonusGroupComponent.WhenToRunScripts; }  }

            public NewGameBonus[] Bonuses { get { return NewGameBonusGroupComponent.Bonuses; }  }

            public bool IsChallenge { get { return NewGameBonusGroupComponent.IsChallenge; }  }

            private static Guid[] s_dataTypeIDs = { new Guid("22b8d7d0-c3b6-4f0e-b254-d058616755af") };
        }
    }
