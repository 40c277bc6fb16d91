/*
 * Tracks the new-game bonus groups the player has chosen and applies their effects. AddBonus and
 * RemoveBonus keep the selection free of duplicates. ActivateBonuses runs the scripts of groups
 * whose trigger matches the requested moment. When the first level loads, every achievement or
 * challenge listed by a selected group is disabled. GetTotalPointsSpent adds up the costs of the
 * selection, and GetTotalNewGameBonusPointsUnlocked reports the points available to spend.
 */
using System;
using System.Collections.Generic;

using Game.GameData;

using Onyx;

namespace Game
{
    public class NewGameBonusManager : SingletonBehavior<NewGameBonusManager>
    {
        /// <summary>
        /// Holds each chosen group at most once, in selection order.
        /// </summary>
        private List<NewGameBonusGroupGameData> m_selectedBonuses = new List<NewGameBonusGroupGameData>();

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            // Subscribes once, on awake, so achievement disabling runs when the first level has
            // finished loading.
            GameState.OnFirstLevelLoaded += HandleAchievementDisabling;
        }

        private void HandleAchievementDisabling(string sceneName)
        {
            // If no achievement tracker exists, nothing is disabled.
            if (SingletonBehavior<AchievementTracker>.Instance)
            {
                foreach (NewGameBonusGroupGameData enabledBonusGroup in m_selectedBonuses)
                {
                    for (int i = 0; i < enabledBonusGroup.DisabledAchievementsAndChallenges.Count; i++)
                    {
                        SingletonBehavior<AchievementTracker>.Instance.DisableAchievement(enabledBonusGroup.DisabledAchievementsAndChallenges[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Only groups whose WhenToRunScripts equals the argument run. Their bonuses' scripts run
        /// in list order, with script errors caught by ScriptManager.
        /// </summary>
        public void ActivateBonuses(NewGameBonusActivationMethod WhenToActivate)
        {
            foreach (NewGameBonusGroupGameData enabledBonusGroup in m_selectedBonuses)
            {
                if (enabledBonusGroup.WhenToRunScripts == WhenToActivate)
                {
                    for (int i = 0; i < enabledBonusGroup.Bonuses.Length; i++)
                    {
                        for (int j = 0; j < enabledBonusGroup.Bonuses[i].ScriptsToRun.Count; j++)
                        {
                            ScriptManager.ExecuteScript(enabledBonusGroup.Bonuses[i].ScriptsToRun[j], ExceptionMode.Catch);
                        }
                    }
                }
            }
        }

        public void ClearBonuses()
        {
            m_selectedBonuses.Clear();
        }

        public void AddBonus(NewGameBonusGroupGameData bonusGroup)
        {
            // The check makes repeated adds harmless, so the cost total counts each group once.
            if( !m_selectedBonuses.Contains(bonusGroup) )
                m_selectedBonuses.Add(bonusGroup);
        }

        public void RemoveBonus(NewGameBonusGroupGameData bonusGroup)
        {
            if (m_selectedBonuses.Contains(bonusGroup))
                m_selectedBonuses.Remove(bonusGroup);
        }

        /// <summary>
        /// True if any selected group lists this achievement among those it disables.
        /// </summary>
        public bool IsAchievementDisabled(ChallengeGameData achievement)
        {
            foreach (NewGameBonusGroupGameData enabledBonusGroup in m_selectedBonuses)
            {
                for (int i = 0; i < enabledBonusGroup.DisabledAchievementsAndChallenges.Count; i++)
                {
                    if (enabledBonusGroup.DisabledAchievementsAndChallenges[i] == achievement)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void ResetGameState()
        {
            m_selectedBonuses.Clear();
        }

        /// <summary>
        /// Adds the cost of every bonus in every selected group. For example, two groups with
        /// bonuses costing 2+3 and 1 give 6.
        /// </summary>
        public int GetTotalPointsSpent()
        {
            int totalPoints = 0;
            foreach (NewGameBonusGroupGameData bonusGroup in m_selectedBonuses)
            {
                for (int i = 0; i < bonusGroup.Bonuses.Length; i++)
                {
                    totalPoints += bonusGroup.Bonuses[i].Cost;
                }
            }

            return totalPoints;
        }

        public int GetTotalNewGameBonusPointsUnlocked()
        {
            return GlobalAchievementTracker.GetTotalNewGameBonusPoints();
        }

        public bool IsBonusSelected(NewGameBonusGroupGameData bonus)
        {
            return m_selectedBonuses.Contains(bonus);
        }
    }
}
