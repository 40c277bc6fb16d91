/*
 * Wraps one reputation rank record from the factions bundle, together with a serializable
 * reference that points to it by ID. The data object finds its ReputationRankComponent in
 * AssignComponentLinks, then forwards each rank value and title call to it. If no such component
 * is attached, it uses the component type's Empty instance instead. The reference looks up its ID
 * through ResourceManager on first use and caches the result. When the ID does not give a
 * ReputationRankGameData, it falls back to the shared Empty rank, and it exposes the same
 * forwarding members. GetName lets the gendered title serve as the display name.
 */
using System;
using Game.GameData;
using UnityEngine;

namespace Game.GameData
{
    public class ReputationRankGameData : Onyx.GameDataObject, IDisplayName
    {
        /// <summary>
        /// Hides the base constant so this type has its own ID; the reference class parses it into
        /// the single type it accepts.
        /// </summary>
        new public const string DataTypeID = "322adf84-fc6e-496f-842a-509434b92252";
        new public const string BundleName = "factions";

        /// <summary>
        /// One lazily built placeholder, handed to every caller of Empty and to every reference of
        /// this type that fails to resolve.
        /// </summary>
        static ReputationRankGameData s_empty;

        // Accessors
        public ReputationRankComponent ReputationRankComponent { get; private set; }

        // Properties
        public int Title { get { return ReputationRankComponent.Title; } }
        /// <summary>
        /// All forwarders read through ReputationRankComponent, which is null until
        /// AssignComponentLinks runs, so reading them earlier throws.
        /// </summary>
        public string GetTitle() { return ReputationRankComponent.GetTitle(); }
        public string GetTitle(Gender gender) { return ReputationRankComponent.GetTitle(gender); }
        public int Rank { get { return ReputationRankComponent.Rank; } }
        public RankType RankType { get { return ReputationRankComponent.RankType; } }
        public int PositiveValue { get { return ReputationRankComponent.PositiveValue; } }
        public int NegativeValue { get { return ReputationRankComponent.NegativeValue; } }
        public bool ForceRelationChange { get { return ReputationRankComponent.ForceRelationChange; } }
        public bool CallFactionScripts { get { return ReputationRankComponent.CallFactionScripts; } }
        public VendorRatesGameData VendorRates { get { return ReputationRankComponent.VendorRates; } }
        public System.Guid VendorRatesID { get { return ReputationRankComponent.VendorRatesID; } }

        static public ReputationRankGameData Empty
        {
            get
            {
                // Built on the first read only; InitEmptyGameDataObject runs once, and later reads
                // get the same instance.
                if (s_empty == null)
                {
                    s_empty = new ReputationRankGameData();
                    s_empty.InitEmptyGameDataObject();
                }
                return s_empty;
            }
        }

        public ReputationRankGameData()
        {
        }

        public override void AssignComponentLinks()
        {
            base.AssignComponentLinks();
            // Base links are assigned first; the as-cast turns a missing component into null, and
            // null is caught below.
            ReputationRankComponent = GetComponent(typeof(ReputationRankComponent)) as ReputationRankComponent;
            if (ReputationRankComponent == null)
            {
                // Keeps the forwarders pointing at a placeholder rather than null when the record
                // carries no rank component.
                ReputationRankComponent = ReputationRankComponent.Empty;
            }
        }

        /// <summary>
        /// Meets IDisplayName by returning GetTitle(gender), so a rank's display name is its
        /// gendered title.
        /// </summary>
        public string GetName(Gender gender)
        {
            return GetTitle(gender);
        }
    }

    [Serializable]
    public class ReputationRankGameDataReference : Onyx.GameDataReference
    {
        static Guid[] s_dataTypeIDs = new Guid[1]{Guid.Parse(ReputationRankGameData.DataTypeID)};

        private ReputationRankGameData m_data;

        /// <summary>
        /// Resolves only while m_data is null; once cached, a later change to ID is not seen unless
        /// AssignReference is called again.
        /// </summary>
        public ReputationRankGameData Data { get { if (m_data != null) { return m_data; } AssignReference(); return m_data; } }

        public ReputationRankGameDataReference() : base()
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

        public override void AssignReference()
        {
            base.AssignReference();
            // The as-cast gives null both when no object has this ID and when the object is of
            // another type; both take the fallback.
            m_data = ResourceManager.GetGameDataObject(ID) as ReputationRankGameData;
            if (m_data == null)
            {
                m_data = ReputationRankGameData.Empty;
                // In play mode the unresolved ID is cleared to Guid.Empty, so the reference then
                // points nowhere; in the editor the ID is kept.
                if (Application.isPlaying) ID = Guid.Empty;
            }
        }

        // Accessor
        public ReputationRankComponent ReputationRankComponent { get { if (m_data != null) { return m_data.ReputationRankComponent; } AssignReference(); return m_data.ReputationRankComponent; } }

        // Properties
        public int Title { get { return ReputationRankComponent.Title; } }
        public string GetTitle() { return ReputationRankComponent.GetTitle(); }
        public string GetTitle(Gender gender) { return ReputationRankComponent.GetTitle(gender); }
        public int Rank { get { return ReputationRankComponent.Rank; } }
        public RankType RankType { get { return ReputationRankComponent.RankType; } }
        public int PositiveValue { get { return ReputationRankComponent.PositiveValue; } }
        public int NegativeValue { get { return ReputationRankComponent.NegativeValue; } }
        public bool ForceRelationChange { get { return ReputationRankComponent.ForceRelationChange; } }
        public bool CallFactionScripts { get { return ReputationRankComponent.CallFactionScripts; } }
        public VendorRatesGameData VendorRates { get { return ReputationRankComponent.VendorRates; } }
        public System.Guid VendorRatesID { get { return ReputationRankComponent.VendorRatesID; } }
    }
}
