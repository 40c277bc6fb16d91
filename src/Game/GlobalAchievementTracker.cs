/*
 * Keeps achievement and challenge progress in one GlobalAchievementData record, stored in its own
 * file under the save path so that it lasts across playthroughs. LoadAllGlobalAchievementData must
 * run first. It reads the file or starts a blank record, and it hooks saving to every completed
 * game save. The completion setters add each entry once and write the file as soon as something
 * new is added. Tracked stats change only in memory until the next save. Several methods read the
 * record directly, so they rely on it being loaded already.
 */
using System;
using System.IO;
using Onyx;
using System.Collections.Generic;
using Game.GameData;
using Game.UI;

namespace Game
{
    public static class GlobalAchievementTracker
    {
        /// <summary>
        /// Folder under the save-game path; the file name below is searched for anywhere beneath
        /// it.
        /// </summary>
        public static string GlobalAchievementsSaveFolder = FileUtility.CombinePath(SaveLoadUtils.SaveGamePath, "Achievements");
        public static string GlobalAchievementsFileName = "global.achievements";
        /// <summary>
        /// Shared record for every method here; null until loading or one of the list getters
        /// creates it.
        /// </summary>
        public static GlobalAchievementData m_globalAchievementData = null;

        public static void LoadAllGlobalAchievementData()
        {
            SaveLoadManager.OnSaveComplete.Subscribe(SaveGlobalAchievementData);

            if (Directory.Exists(GlobalAchievementsSaveFolder))
            {
                // The search includes subfolders and takes the first match, so only one record is
                // loaded even if several copies exist.
                string[] files = Directory.GetFiles(GlobalAchievementsSaveFolder, GlobalAchievementsFileName, SearchOption.AllDirectories);
                if (files.Length > 0)
                {
                    m_globalAchievementData = LoadGlobalAchievementData(files[0]);
                }
            }

            // Covers a missing folder, a missing file, and a file that failed to load or was not a
            // GlobalAchievementData.
            if (m_globalAchievementData == null)
            {
                m_globalAchievementData = new GlobalAchievementData();
            }
        }

        private static GlobalAchievementData LoadGlobalAchievementData(string fileName)
        {
            // Any read or format error yields null, and the caller replaces null with a fresh
            // record.
            try
            {
                return SaveLoadManager.LoadPersistentStructureFromFile(fileName) as GlobalAchievementData;
            }
            catch
            {
                return null;
            }
        }

        public static void SaveGlobalAchievementData()
        {
            if (!Directory.Exists(GlobalAchievementsSaveFolder))
            {
                Directory.CreateDirectory(GlobalAchievementsSaveFolder);
            }

            // The old file is deleted before writing so the new data replaces it completely.
            string globalFile = FileUtility.CombinePath(GlobalAchievementsSaveFolder, GlobalAchievementsFileName);
            if (File.Exists(globalFile))
            {
                File.Delete(globalFile);
            }

            SaveLoadManager.SaveAllPersistentDataForStructure(m_globalAchievementData, globalFile);
        }

        /// <summary>
        /// Creates the record and list on demand so that adding never meets null. The read-only
        /// queries below return false or 0 instead.
        /// </summary>
        private static List<GodChallengeGameData> GetCompletedGodChallengesList()
        {
            if (m_globalAchievementData == null)
            {
                m_globalAchievementData = new GlobalAchievementData();
            }
            if (m_globalAchievementData.CompletedGodChallenges == null)
            {
                m_globalAchievementData.CompletedGodChallenges = new List<GodChallengeGameData>();
            }
            return m_globalAchievementData.CompletedGodChallenges;
        }

        public static bool IsGodChallengeCompleted(GodChallengeGameData challenge)
        {
            if (m_globalAchievementData == null || m_globalAchievementData.CompletedGodChallenges == null)
            {
                return false;
            }
            return m_globalAchievementData.CompletedGodChallenges.Contains(challenge);
        }

        public static int GetCompletedGodChallengeCount(GodChallengeType type)
        {
            if (m_globalAchievementData == null || m_globalAchievementData.CompletedGodChallenges == null)
            {
                return 0;
            }
            int count = 0;
            foreach (GodChallengeGameData challenge in m_globalAchievementData.CompletedGodChallenges)
            {
                if (challenge.Type == type)
                {
                    ++count;
                }
            }
            return count;
        }

        public static void SetGodChallengeCompleted(GodChallengeGameData challenge)
        {
            // Nothing is recorded while achievements are disabled. The file is written only when
            // the challenge is new, so repeated completions cause no disk writes.
            if (SingletonBehavior<AchievementTracker>.Instance.DisableAchievements)
            {
                return;
            }

            List<GodChallengeGameData> challenges = GetCompletedGodChallengesList();
            if (!challenges.Contains(challenge))
            {
                challenges.Add(challenge);
                SaveGlobalAchievementData();
            }
        }

        /// <summary>
        /// Pads the list with zeros up to TrackedAchievementStat.MAX so that every enum value
        /// indexes a slot. For example, a record saved with 5 stats when MAX is 8 gets three zero
        /// entries appended.
        /// </summary>
        private static List<int> GetTrackedAchievementStatList()
        {
            if (m_globalAchievementData == null)
            {
                m_globalAchievementData = new GlobalAchievementData();
            }
            if (m_globalAchievementData.TrackedAchievementStats == null)
            {
                m_globalAchievementData.TrackedAchievementStats = new List<int>();
            }
            // For Purchasing Challenges, the old challenge data may not have those stats defined.
            while (m_globalAchievementData.TrackedAchievementStats.Count < (int)TrackedAchievementStat.Count)
            {
                m_globalAchievementData.TrackedAchievementStats.Add(0);
            }
            return m_globalAchievementData.TrackedAchievementStats;
        }

        /// <summary>
        /// Checks membership in the shared record, so LoadAllGlobalAchievementData must have run.
        /// </summary>
        public static bool IsChallengeUnlocked(ChallengeGameData challenge)
        {
            return m_globalAchievementData.CompletedAchievements.Contains(challenge);
        }

        /// <summary>
        /// Only the first unlock adds, notifies and saves. The pop-up appears only for
        /// AchievementGameData; other ChallengeGameData types are recorded without one.
        /// </summary>
        public static void SignalAchievementUnlocked(ChallengeGameData challenge)
        {
            if (!m_globalAchievementData.CompletedAchievements.Contains(challenge))
            {
                m_globalAchievementData.CompletedAchievements.Add(challenge);

                if (challenge is AchievementGameData)
                {
                    SingletonBehavior<UIAchievementNotification>.Instance.NotifyAchievement(challenge as AchievementGameData);
                }

                SaveGlobalAchievementData();
            }
        }

        /// <summary>
        /// Changes stay in memory until SaveGlobalAchievementData runs, for instance after the next
        /// game save completes.
        /// </summary>
        public static void IncrementTrackedStat(TrackedAchievementStat achievementStat)
        {
            List<int> stats = GetTrackedAchievementStatList();
            stats[(int)achievementStat] = stats[(int)achievementStat] + 1;
        }

        public static void DecrementTrackedStat(TrackedAchievementStat achievementStat)
        {
            List<int> stats = GetTrackedAchievementStatList();
            stats[(int)achievementStat] = stats[(int)achievementStat] - 1;
        }

        public static int GetTrackedAchievementStat(TrackedAchievementStat achievementStat)
        {
            return GetTrackedAchievementStatList()[(int)achievementStat];
        }

        /// <summary>
        /// Reads the stat through the padded list, so a stat missing from old data compares as 0.
        /// </summary>
        public static bool EqualityCompare(TrackedAchievementStat stat, Operator compareOperator, int value)
        {
            return Conditionals.CompareInt(GetTrackedAchievementStatList()[(int)stat], value, compareOperator);
        }

        /// <summary>
        /// Sums NewGameBonusPoints over every completed challenge; the result is 0 when there are
        /// none.
        /// </summary>
        public static int GetTotalNewGameBonusPoints()
        {
            int totalPoints = 0;
            for (int i = 0; i < m_globalAchievementData.CompletedAchievements.Count; ++i)
            {
                totalPoints += m_globalAchievementData.CompletedAchievements[i].NewGameBonusPoints;
            }
            return totalPoints;
        }

        /// <summary>
        /// Lists every stat by its enum name, one per line, padding the list first if needed.
        /// </summary>
        public static string GetAchievementDebugStatValues()
        {
            string ret = "Global Achievement Stat Values:\n";
            for (int i = 0; i < (int)TrackedAchievementStat.Count; ++i)
            {
                ret += ((TrackedAchievementStat)i).ToString() + ": " + GetTrackedAchievementStatList()[i] + "\n";
            }
            return ret;
        }

        public static string GetAchievementDebugUnlockedAchievements()
        {
            string ret = "Global Unlocked Achievements:\n";
            foreach(ChallengeGameData challenge in m_globalAchievementData.CompletedAchievements)
            {
                ret += challenge.DebugName + "\n";
            }
            return ret;
        }
    }
}
