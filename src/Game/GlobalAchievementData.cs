/*
 * Keeps the player's global record of completed achievements, tracked stat ints and completed god
 * challenges, and saves it in binary or JSON form. The three lists live in one private
 * PersistentData instance, and the public properties read and replace those lists directly. Binary
 * save writes each list as a count followed by its entries: game data objects as GUID IDs, stats
 * as ints. Loading turns IDs back into game data objects, using Empty placeholders for any ID that
 * cannot be resolved. Version 2 reads all three lists, and version 1 reads only the first two.
 */
using Newtonsoft.Json;
using Onyx;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Stores the achievements the user has completed globally.
    /// </summary>
    [System.Serializable]
    public class GlobalAchievementData : IPersistentData, IPersistentDataJson
    {
        public static readonly System.Guid TypeID = new System.Guid("cc1f6634-6d22-4976-a37b-343a7b5461aa");

        /// <summary>
        /// Save always writes the three-list layout that LoadVersion2 reads.
        /// </summary>
        public const int SaveVersion = 2;
        [System.NonSerialized]
        private int m_loadVersion = 0;


        /// <summary>
        /// The lists are NonSerialized, so Unity's serializer skips them and they persist only
        /// through Save and Load.
        /// </summary>
        [System.Serializable]
        private class PersistentData
        {
            /// <summary>
            /// List of all the achievements the user has completed
            /// </summary>
            [NonSerialized]
            public List<GameData.ChallengeGameData> CompletedAchievements = new List<GameData.ChallengeGameData>();

            /// <summary>
            /// List of all the stats the user has selected to track.
            /// </summary>
            [NonSerialized]
            public List<int> TrackedAchievementStats = new List<int>();

            /// <summary>
            /// List of all the god challenges the user has completed
            /// </summary>
            [NonSerialized]
            public List<GameData.GodChallengeGameData> CompletedGodChallenges = new List<GameData.GodChallengeGameData>();
        }

        [HideInInspector]
        private PersistentData m_persistentGlobalAchievementData = new PersistentData();



        /// <remarks>
        /// PersistentData only
        /// </remarks>
        public List<GameData.ChallengeGameData> CompletedAchievements
        {
            get { return m_persistentGlobalAchievementData.CompletedAchievements; }
            set { m_persistentGlobalAchievementData.CompletedAchievements = value; }
        }

        /// <remarks>
        /// PersistentData only
        /// </remarks>
        public List<int> TrackedAchievementStats
        {
            get { return m_persistentGlobalAchievementData.TrackedAchievementStats; }
            set { m_persistentGlobalAchievementData.TrackedAchievementStats = value; }
        }

        /// <remarks>
        /// PersistentData only
        /// </remarks>
        public List<GameData.GodChallengeGameData> CompletedGodChallenges
        {
            get { return m_persistentGlobalAchievementData.CompletedGodChallenges; }
            set { m_persistentGlobalAchievementData.CompletedGodChallenges = value; }
        }

        public GlobalAchievementData()
        {
        }

        public virtual System.Guid GetTypeID()
        {
            return TypeID;
        }

        public virtual int GetSaveVersion()
        {
            return SaveVersion;
        }

        public virtual void PreSave()
        {

        }

        public virtual void PostLoad()
        {

        }

        public virtual bool ShouldSave()
        {
            return true;
        }

        public virtual void Save(BinaryWriter writer)
        {
            // e.g. two achievements, one tracked stat 7 and no god challenges are written as int
            // 2, GUID, GUID, int 1, int 7, int 0.
            PersistentUtils.WriteInt(writer, m_persistentGlobalAchievementData.CompletedAchievements.Count);
            for (int i = 0; i < m_persistentGlobalAchievementData.CompletedAchievements.Count; i++)
            {
                PersistentUtils.WriteGuid(writer, m_persistentGlobalAchievementData.CompletedAchievements[i].ID);
            }

            PersistentUtils.WriteInt(writer, m_persistentGlobalAchievementData.TrackedAchievementStats.Count);
            for (int i = 0; i < m_persistentGlobalAchievementData.TrackedAchievementStats.Count; i++)
            {
                PersistentUtils.WriteInt(writer, m_persistentGlobalAchievementData.TrackedAchievementStats[i]);
            }

            PersistentUtils.WriteInt(writer, m_persistentGlobalAchievementData.CompletedGodChallenges.Count);
            for (int i = 0; i < m_persistentGlobalAchievementData.CompletedGodChallenges.Count; i++)
            {
                PersistentUtils.WriteGuid(writer, m_persistentGlobalAchievementData.CompletedGodChallenges[i].ID);
            }
        }

        /// <summary>
        /// Writes three named arrays separated by commas; inside each loop, a comma goes only
        /// before elements after the first, and no comma follows the last array.
        /// </summary>
        public virtual void SaveJson(StringBuilder writer)
        {
            //Save Achievements
            PersistentUtils.WriteJsonArrayBegin(writer, "CompletedAchievements");
            for (int i = 0; i < m_persistentGlobalAchievementData.CompletedAchievements.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                PersistentUtils.WriteJsonArrayValue(writer, m_persistentGlobalAchievementData.CompletedAchievements[i].ID.ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            //Save Tracked Achievements
            PersistentUtils.WriteJsonArrayBegin(writer, "TrackedAchievementStats");
            for (int i = 0; i < m_persistentGlobalAchievementData.TrackedAchievementStats.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                // Stats are written as the ToString form of each int, while the other arrays hold
                // ID strings.
                PersistentUtils.WriteJsonArrayValue(writer, m_persistentGlobalAchievementData.TrackedAchievementStats[i].ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
            PersistentUtils.WriteJsonComma(writer);

            //Save God Challenges
            PersistentUtils.WriteJsonArrayBegin(writer, "CompletedGodChallenges");
            for (int i = 0; i < m_persistentGlobalAchievementData.CompletedGodChallenges.Count; i++)
            {
                if (i != 0)
                {
                    PersistentUtils.WriteJsonComma(writer);
                }

                PersistentUtils.WriteJsonArrayValue(writer, m_persistentGlobalAchievementData.CompletedGodChallenges[i].ID.ToString());
            }
            PersistentUtils.WriteJsonArrayEnd(writer);
        }

        public virtual void Load(BinaryReader reader, int version)
        {
            m_loadVersion = version;
            // Registration happens before the version check, so an unsupported version is still
            // registered and then throws.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, version);
            switch (m_loadVersion)
            {
                case 2: LoadVersion2(reader); break;
                case 1: LoadVersion1(reader); break;
                default:
                    throw new System.Exception("Invalid version number " + version + " passed into GlobalAchievementData.");
            }
        }

        public virtual void LoadJson(JsonTextReader jsonReader)
        {
            // Reads nothing from jsonReader and registers as version 1, so the lists keep whatever
            // they already held.
            SaveLoadManager.RegisterIPersistentDataObjectLoaded(this, 1);
        }

        private void LoadVersion2(BinaryReader reader)
        {
            // Clearing first makes index i refer to the entry just added, which the null check
            // below depends on, and makes a reused object's data be replaced rather than appended.
            CompletedAchievements.Clear();
            int numCompletedAchievements = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numCompletedAchievements; i++)
            {
                m_persistentGlobalAchievementData.CompletedAchievements.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GameData.ChallengeGameData);
                // An ID that cannot be resolved, or that resolves to another type through the as
                // cast, becomes ChallengeGameData.Empty, so the list length still equals the
                // stored count.
                if (m_persistentGlobalAchievementData.CompletedAchievements[i] == null)
                {
                    m_persistentGlobalAchievementData.CompletedAchievements[i] = GameData.ChallengeGameData.Empty;
                }
            }

            TrackedAchievementStats.Clear();
            int numTrackedAchievementStats = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numTrackedAchievementStats; i++)
            {
                m_persistentGlobalAchievementData.TrackedAchievementStats.Add(PersistentUtils.ReadInt(reader));
            }

            CompletedGodChallenges.Clear();
            int numCompletedGodChallenges = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numCompletedGodChallenges; i++)
            {
                m_persistentGlobalAchievementData.CompletedGodChallenges.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GameData.GodChallengeGameData);

                // Unresolved god challenge IDs are replaced in the same way with
                // GodChallengeGameData.Empty.
                if (m_persistentGlobalAchievementData.CompletedGodChallenges[i] == null)
                {
                    m_persistentGlobalAchievementData.CompletedGodChallenges[i] = GameData.GodChallengeGameData.Empty;
                }
            }
        }

        /// <summary>
        /// Version 1 data has no god challenge block, and CompletedGodChallenges is neither read
        /// nor cleared here, so it keeps its previous contents.
        /// </summary>
        private void LoadVersion1(BinaryReader reader)
        {
            CompletedAchievements.Clear();
            int numCompletedAchievements = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numCompletedAchievements; i++)
            {
                m_persistentGlobalAchievementData.CompletedAchievements.Add(ResourceManager.GetGameDataObject(PersistentUtils.ReadGuid(reader)) as GameData.ChallengeGameData);
                if (m_persistentGlobalAchievementData.CompletedAchievements[i] == null)
                {
                    m_persistentGlobalAchievementData.CompletedAchievements[i] = GameData.ChallengeGameData.Empty;
                }
            }

            TrackedAchievementStats.Clear();
            int numTrackedAchievementStats = PersistentUtils.ReadInt(reader);
            for (int i = 0; i < numTrackedAchievementStats; i++)
            {
                m_persistentGlobalAchievementData.TrackedAchievementStats.Add(PersistentUtils.ReadInt(reader));
            }
        }
    }
}
