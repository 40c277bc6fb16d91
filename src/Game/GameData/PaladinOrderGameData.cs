    /*
     * Stores a Paladin order's display name and its positive and negative disposition lists as a
     * data asset in the factions bundle. Every value is forwarded from the PaladinOrderComponent
     * attached in AssignComponentLinks, with PaladinOrderComponent.Empty standing in when the
     * asset has none. The class also implements IDisplayName by routing GetName through
     * GetDisplayName.
     */
    using Onyx;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;

    namespace Game.GameData
    {
        /// <title>Paladin Order Data</title>
        /// <description>The Paladin Order Data holds the positive and negative Disposition Data of a Paladin order.</description>
        /// <category>GameData</category>
        public class PaladinOrderGameData : GameDataObject, IDisplayName
        {

            public const string DataTypeID = "f72d034d-2e70-408f-99dd-d1091dbf9cb4";
            public const string BundleName = "factions";

            private static PaladinOrderGameData s_empty;
            public PaladinOrderGameData() {}
            /// <summary>
            /// Created and initialised once on first read, then returned on each later read.
            /// </summary>
            public static PaladinOrderGameData Empty { get { if (s_empty == null) { s_empty = new PaladinOrderGameData(); s_empty.InitEmptyGameDataObject(); } return s_empty; } }
            #region Components

            [UnityEngine.HideInInspector, UnityEngine.SerializeField]
            public PaladinOrderComponent PaladinOrderComponent { get; private set; }
            #endregion

            public int DisplayName { get { return PaladinOrderComponent.DisplayName; }  }
            public string GetDisplayName() { return PaladinOrderComponent.GetDisplayName(); }
            public string GetDisplayName(Gender gender) { return PaladinOrderComponent.GetDisplayName(gender); }

            /// <summary>
            /// Both lists come straight from the component and are read separately.
            /// </summary>
            public List<DispositionGameData> PositiveDispositions { get { return PaladinOrderComponent.PositiveDispositions; }  }

            public List<DispositionGameData> NegativeDispositions { get { return PaladinOrderComponent.NegativeDispositions; }  }

            public override void AssignComponentLinks()
            {
                base.AssignComponentLinks();
                PaladinOrderComponent = GetComponent(typeof(PaladinOrderComponent)) as PaladinOrderComponent;
                // After this fallback the forwarding getters read from PaladinOrderComponent.Empty
                // rather than from null.
                if(PaladinOrderComponent == null) PaladinOrderComponent = PaladinOrderComponent.Empty;
            }
            #region IDisplayName
             /// <summary>
             /// Satisfies IDisplayName: GetName(gender) goes to GetDisplayName(gender), which asks
             /// the component, so both calls give the same text for a given gender.
             /// </summary>
             public string GetName(Gender gender) { return GetDisplayName(gender); }
            #endregion

        }
    }
