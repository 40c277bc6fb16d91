/*
 * Keeps one Reputation per faction in a dictionary, builds a rank grid from per-axis threshold
 * data, and saves and restores both along with the player's Disposition. The dictionary cannot be
 * written directly, so PreSave copies it into two parallel lists: faction ids and reputations,
 * matched by index. Save or SaveJson then writes those lists. Load fills the lists again, and
 * PostLoad matches each id back to its faction data and rebuilds the dictionary before emptying
 * the lists. InitializeDefaultValues must run before GetRankInfo or GetAxisIndex, because it is
 * what fills ThresholdData and ReputationRanks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game.GameData;
using Newtonsoft.Json;
using Onyx;
using UnityEngine;

namespace Game
{
    [Serializable]
    public class ReputationManager : SingletonBehavior<ReputationManager>, IPersistentData, IPersistentDataJson
    {
        [NonSerialized]
        private int m_loadVersion;
        [HideInInspector]
        private PersistentData m_persistentReputationManager = new PersistentData();

        /// <summary>
        /// Live per-faction reputations keyed by faction data; entries are created in
        /// InitializeDefaultValues and replaced in PostLoad.
        /// </summary>
        private Dictionary<FactionGameData, Reputation> m_reptuationDictionary = new Dictionary<FactionGameData, Reputation>();

        public static readonly Guid TypeID = new Guid("c37e3d6b-74d1-4afb-bb48-aa99e49a52bf");
        public const int SaveVersion = 1;

        [Serializable]
        private class PersistentData
        {
            [NonSerialized]
            public List<Guid> FactionGuids = new List<Guid>();

            [NonSerialized]
            public List<Reputation> ReputationList = new List<Reputation>();

            [NonSerialized]
            public Disposition PlayerDisposition = new Disposition();
        }

        public Guid GetTypeID()
        {
            return TypeID;
        }

        public int GetSaveVersion()
        {
            return SaveVersion;
        }

        public List<Guid> FactionGuids
        {
            get { return m_persistentReputationManager.FactionGuids; }
            set { m_persistentReputationManager.FactionGuids = value; }
        }
        private List<Reputation> ReputationList
        {
            get { return m_persistentReputationManager.ReputationList; }
            set { m_persistentReputationManager.ReputationList = value; }
        }
        public Disposition PlayerDisposition
        {
            get { return m_persistentReputationManager.PlayerDisposition; }
            set { m_persistentReputationManager.PlayerDisposition = value; }
        }

        public bool ShouldSave()
        { return true; }

        /// <summary>
        /// Binary layout is: faction count and ids; reputation count, then for each a save version,
        /// type id and its own data; then the disposition's version, type id and data. LoadVersion1
        /// reads the same fields in the same order. The lists are written as they stand, so they
        /// match the dictionary only after PreSave has run.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            PersistentUtils.WriteInt(writer, m_persistentReputationManager.FactionGuids.Count);
            for (int i = 0; i < m_persistentReputationManager.FactionGuids.Count; ++i)
            {
                PersistentUtils.WriteGuid(writer, m_persistentReputationManager.FactionGuids[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentReputationManager.ReputationList.Count);
            for (int i = 0; i < m_persistentReputationManager.ReputationList.Count; ++i)
            {
                PersistentUtils.WriteInt(writer, m_persistentReputationManager.ReputationList[i].GetSaveVersion());
                PersistentUtils.WriteGuid(writer, m_persistentReputationManager.ReputationList[i].GetTypeID());
                m_persistentReputationManager.ReputationList[i].PreSave();
                m_persistentReputationManager.ReputationList[i].Save(writer);
            }

            PersistentUtils.WriteInt(writer, m_persistentReputationManager.PlayerDisposition.GetSaveVersion());
            PersistentUtils.WriteGuid(writer, m_persistentReputationManager.PlayerDisposition.GetTypeID());
            m_persistentReputationManager.PlayerDisposition.PreSave();
            m_persistentReputationManager.PlayerDisposition.Save(writer);
        }

        /// <summary>
        /// Writes a fragment with no enclosing braces. It holds a FactionGuids array of id strings,
        /// then a ReputationList array with each entry wrapped in its own object. The disposition's
        /// fields are not wrapped: they follow a "Type" field at the same level.
        /// </summary>
        public void SaveJson(StringBuilder writer)
        {
            PersistentUtils.WriteJsonArrayBegin(writer, "FactionGuids");
            for (int i = 0; i < m_persistentReputationManager.FactionGuids.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonArrayValue(writer, String.Format("{0}", m_persistentReputationManager.FactionGuids[i]));
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonArrayBegin(writer, "ReputationList");
            for (int i = 0; i < m_persistentReputationManager.ReputationList.Count; ++i)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }
                PersistentUtils.WriteJsonObjectBegin(writer);
                m_persistentReputationManager.ReputationList[i].PreSave();
                m_persistentReputationManager.ReputationList[i].SaveJson(writer);
                PersistentUtils.WriteJsonObjectEnd(writer);
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            PersistentUtils.WriteJsonGuid(writer, "Type", m_persistentReputationManager.PlayerDisposition.GetTypeID());
            m_persistentReputationManager.PlayerDisposition.PreSave();
            m_persistentReputationManager.PlayerDisposition.SaveJson(writer);
        }

        /// <summary>
        /// Registration happens before the version check, so even a save with an unknown version is
        /// registered before the exception is thrown. Only version 1 is accepted.
        /// </summary>
        public void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);

            switch (m_loadVersion)
            {
                case SaveVersion:
                    LoadVersion1(reader);
                    break;
                default:
                    throw new Exception("Invalid version number " + version + " passed into ReputationManager.");
            }
        }

        public void LoadJson(JsonTextReader jsonReader)
        {
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }
        
        private void LoadVersion1(BinaryReader reader)
        {
            // The lists are cleared first, so a second load does not append to entries left by an
            // earlier one.
            FactionGuids.Clear();
            int arraySize = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < arraySize; ++i)
            {
                m_persistentReputationManager.FactionGuids.Add(PersistentUtils.ReadGuid(reader));
            }

            ReputationList.Clear();
            arraySize = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < arraySize; ++i)
            {
                int reputationSaveVersion = PersistentUtils.ReadInt(reader);
                Guid reputationTypeGuid = PersistentUtils.ReadGuid(reader);
                // The type id stored with each entry chooses the concrete class to create, and
                // that class must derive from Reputation. Each instance then reads its own data
                // using the version stored with it.
                Type reputationType = SaveLoadManager.GetObjectTypeForIPersistentGuid(reputationTypeGuid);
                Reputation tempRep = Activator.CreateInstance(reputationType) as Reputation;
                tempRep.Load(reader, reputationSaveVersion);
                m_persistentReputationManager.ReputationList.Add(tempRep);
            }

            int playerDispositionSaveVersion = PersistentUtils.ReadInt(reader);
            Guid playerDispositionTypeGuid = PersistentUtils.ReadGuid(reader);
            Type playerDispositionType = SaveLoadManager.GetObjectTypeForIPersistentGuid(playerDispositionTypeGuid);
            // The disposition is created anew from its stored type id and replaces the existing
            // one, rather than being loaded into it.
            m_persistentReputationManager.PlayerDisposition = Activator.CreateInstance(playerDispositionType) as Disposition;
            m_persistentReputationManager.PlayerDisposition.Load(reader, playerDispositionSaveVersion);     
        }
        
        public Dictionary<FactionGameData, Reputation> Reputations
        {
            get { return m_reptuationDictionary; }
        }
        #region Unsorted
        public float[][] ThresholdData;
        public ReputationRankGameData[][] ReputationRanks;
        #endregion

        #region SingletonBehavior
        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Subscribes so that a game reset restores every faction's starting values;
            // OnyxDestroy removes the same handler.
            GameState.OnReset.Subscribe(OnGameStateReset);
        }

        protected override void OnyxDestroy()
        {
            GameState.OnReset.UnsubscribeSafe(OnGameStateReset);

            base.OnyxDestroy();
        }
        #endregion

        #region IGameInitializer interface
        protected override void InitializeDefaultValues()
        {
            base.InitializeDefaultValues();

            // Initially populate our list of reputations for each faction
            var factionList = new List<FactionGameData>();
            // Each faction gets a fresh Reputation. Dictionary.Add throws if the same faction data
            // object appears twice.
            ResourceManager.GetGameDataObjects(factionList);

            for (int i = 0; i < factionList.Count; i++)
            {
                var factionData = factionList[i];
                var rep = new Reputation(factionData);
                m_reptuationDictionary.Add(factionData, rep);
            }

            // Setup our thresholds
            ThresholdData = new float[Enum.GetNames( typeof(Axis) ).Length][];
            var threshList = new List<ReputationThresholdGameData>();
            ResourceManager.GetGameDataObjects(threshList);

            for (int i = 0; i < threshList.Count; i++)
            {
                var threshData = threshList[i];
                int type = (int)threshData.Axis;
                ThresholdData[type] = threshData.Thresholds.ToArray();
            }

            // Populate our ranks
            int posRanks = ThresholdData[(int)Axis.Positive].Length;
            int badRanks = ThresholdData[(int)Axis.Negative].Length;

            ReputationRanks = new ReputationRankGameData[posRanks][];
            for (int i = 0; i < ReputationRanks.Length; i++)
            {
                if (ReputationRanks[i] == null)
                {
                    ReputationRanks[i] = new ReputationRankGameData[badRanks];
                }
            }

            var rankList = new List<ReputationRankGameData>();
            ResourceManager.GetGameDataObjects(rankList);

            for (int i = 0; i < rankList.Count; i++)
            {
                var rankData = rankList[i];

                // Rank data whose indices fall outside the grid is ignored. Grid cells that no
                // rank data fills stay null, so GetRankInfo can return null.
                if (rankData.PositiveValue < posRanks && rankData.NegativeValue < badRanks)
                {
                    ReputationRanks[rankData.PositiveValue][rankData.NegativeValue] = rankData;
                }
            }

            // Called after the ranks are built, at the end of default initialization.
            PlayerDisposition.Init();
        }
        #endregion

        /// <summary>
        /// Resets each reputation's Positive and Negative values to its faction's configured ones.
        /// The player disposition and the dictionary's entries are left untouched.
        /// </summary>
        private void OnGameStateReset(GameState.ResetStyle resetStyle)
        {
            foreach (var repPair in m_reptuationDictionary)
            {
                var rep = repPair.Value;
                var faction = rep.Faction;
                rep.Positive = faction.Positive;
                rep.Negative = faction.Negative;
            }
        }

        #region API
        /// <summary>
        /// Returns a reputation with the given faction
        /// </summary>
        public Reputation GetReputation(FactionGameData faction)
        {
            if (faction == null)
                return null;

            Reputation rep = null;

            if (m_reptuationDictionary.TryGetValue(faction, out rep))
                return rep;
            else
                return null;
        }

        /// <summary>
        /// Apply a reputation gain to the modded reputation of target's faction
        /// </summary>
        public bool AddReputation(GameObject target, Axis axis, ChangeStrengthGameData strength)
        {
            // A target with no Faction component changes nothing and returns false.
            Faction faction = target.GetComponent<Faction>();

            if (faction != null)
                return AddReputation(faction.Reputation, axis, strength);

            return false;
        }

        /// <summary>
        /// Apply a faction reputation gain
        /// </summary>
        public bool AddReputation(FactionGameData id, Axis axis, ChangeStrengthGameData strength)
        {
            return AddReputation(GetReputation(id), axis, strength);
        }

        /// <summary>
        /// Apply a faction reputation gain
        /// </summary>
        public bool AddReputation(Reputation rep, Axis axis, ChangeStrengthGameData strength)
        {
            if (rep == null)
                return false;

            rep.AddReputation(axis, strength);
            return true;
        }

        /// <summary>
        /// Get the rank info for the given positive and negative axis percentages
        /// </summary>
        public ReputationRankGameData GetRankInfo(float goodPct, float badPct)
        {
            // Each percentage is turned into a threshold index, and the pair selects a grid cell.
            // For example, good 0.6 and bad 0.1 with thresholds [0, 0.5] on both axes give cell
            // [1][0].
            int posRank = GetAxisIndex(Axis.Positive, goodPct);
            int negRank = GetAxisIndex(Axis.Negative, badPct);

            return ReputationRanks[posRank][negRank];
        }

        /// <summary>
        /// Get the index of this axis percentage in the ThresholdData container
        /// </summary>
        public int GetAxisIndex(Axis axis, float percentage)
        {
            // Scans from the highest threshold down and returns the first index whose threshold
            // the percentage reaches. With thresholds [0, 0.25, 0.5, 0.75] and 0.6, index 3 fails
            // and index 2 is returned. A value below every threshold, or an empty array, returns
            // 0.
            int result = 0;
            int count = ThresholdData[(int)axis].Length;

            for (int i = count - 1; i >= 0; --i)
            {
                if (percentage >= ThresholdData[(int)axis][i])
                {
                    result = i;
                    break;
                }
            }

            return result;
        }
        #endregion

        // instead of saving the dictionaries, we need to save
        // the included data and handle loading farther on below
        public void PreSave()
        {
            // Clears the lists first, so repeated saves do not duplicate entries. Both lists are
            // then filled from the same enumeration of the dictionary, which keeps ids and
            // reputations aligned by index.
            FactionGuids.Clear();
            ReputationList.Clear();

            foreach (var entry in m_reptuationDictionary)
            {
                FactionGuids.Add(entry.Key.ID);
                ReputationList.Add(entry.Value);
            }
        }

        public void PostLoad()
        {
            int factionGuidCount = FactionGuids.Count;

            // The lists are matched by position, so when their counts differ nothing is rebuilt.
            // The lists are also left uncleared in that case.
            if (factionGuidCount != ReputationList.Count)
            {
                Debug.LogError("Count mismatch between faction guids and reputations");
                return;
            }

            for (int i = 0; i < factionGuidCount; ++i)
            {
                FactionGameData faction = ResourceManager.GetGameDataObject<FactionGameData>(FactionGuids[i]);
                // The faction is assigned before the missing check, so a reputation whose faction
                // no longer exists still gets the lookup result and is then skipped.
                ReputationList[i].Faction = faction;

                if (DataObject.IsNullOrEmpty(faction))
                {
                    Debug.LogError("The save file references faction '" + FactionGuids[i] + "', which is missing.");
                    continue;
                }

                // The indexer overwrites the default Reputation created during initialization.
                // Factions missing from the save keep their default entries.
                m_reptuationDictionary[faction] = ReputationList[i];
            }

            // Clearing the lists afterwards leaves the dictionary as the only live copy until the
            // next PreSave.
            FactionGuids.Clear();
            ReputationList.Clear();
        }
    }
}
