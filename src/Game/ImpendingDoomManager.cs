/*
 * Ends the game through a conversation when the current timed quest passes its deadline. This
 * happens only while an enabled god challenge turns on the doomsday timer.
 * CacheQuestCompletionDates fills and sorts the list of dated quests. After that, quest updates,
 * elapsed days and level loads each pick CurrentQuest again, and every frame that is not loading
 * checks whether it is overdue.
 */
using UnityEngine;
using System;
using Onyx;
using System.Collections.Generic;
using OEIFormats.FlowCharts.Quests;
using System.ComponentModel;
using Game.GameData;
using Game.UI;

namespace Game
{
    public class ImpendingDoomManager : SingletonBehavior<ImpendingDoomManager>
    {
        List<Quest> questsWithCompletionDates = new List<Quest>();

        public Quest CurrentQuest { get; private set; }// Source of truth.

        public ConversationReference Conversation;

        /// <summary>
        /// Recomputed by the static constructor's handler whenever the list of enabled god
        /// challenges changes; false until that first happens.
        /// </summary>
        public static bool GodChallengeEnableDoom;

        static ImpendingDoomManager()
        {
            GameState.Option.EnabledGodChallenges.ListChanged += OnGodChallengesChanged;
        }

        /// <summary>
        /// Set false once the end conversation starts, so it starts only once. Every
        /// RefreshCurrentQuest sets it back to true.
        /// </summary>
        bool m_active = true;

        protected override void OnyxStart()
        {
            base.OnyxStart();

            if (QuestManager.Instance != null)
            {
                QuestManager.Instance.OnQuestUpdated += OnQuestUpdated;
            }

            if (WorldTime.Instance)
            {
                WorldTime.Instance.OnDayElapsed += OnDayElapsed;
            }

            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (QuestManager.Instance != null)
            {
                QuestManager.Instance.OnQuestUpdated -= OnQuestUpdated;
            }

            if (WorldTime.Instance)
            {
                WorldTime.Instance.OnDayElapsed -= OnDayElapsed;
            }

            GameState.OnLevelLoaded.UnsubscribeSafe(OnLevelLoaded);
        }
     
        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if(GameState.IsLoading)
            {
                return;
            }

            CheckToEndGame();
        }

        /// <summary>
        /// Must run before a refresh can pick anything, because refreshes only walk this cached
        /// list.
        /// </summary>
        public void CacheQuestCompletionDates()
        {
            if (QuestManager.Instance != null)
            {
                QuestManager.Instance.GetQuestsWithCompletionDates(questsWithCompletionDates);
                questsWithCompletionDates.Sort(Quest.CompareCompletionDatesDesc);
                RefreshCurrentQuest();
            }
        }

        static void OnGodChallengesChanged(object sender, ListChangedEventArgs e)
        {
            GodChallengeEnableDoom = GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData.EnableDoomsDayTimerPredicate);
        }

        void OnQuestUpdated(Quest quest, ObjectiveNode node)
        {
            RefreshCurrentQuest();
        }

        void OnDayElapsed()
        {
            RefreshCurrentQuest();
        }

        void OnLevelLoaded(string obj)
        {
            RefreshCurrentQuest();
        }

        void RefreshCurrentQuest()
        {
            if(!GodChallengeEnableDoom)
            {
                return;
            }

            m_active = true;
            // Walks the sorted list until the first completed quest. Each started quest before
            // that point overwrites CurrentQuest, so the last started one wins. For example, with
            // A started, B started and C complete, CurrentQuest becomes B. If no quest is started,
            // CurrentQuest keeps its previous value.
            foreach(Quest quest in questsWithCompletionDates)
            {
                if(quest.IsComplete())
                {
                    break;
                }

                if(quest.IsStarted())
                {
                    CurrentQuest = quest;
                }
            }
        }

        void CheckToEndGame()
        {
            // Also waits while the window manager reports that the scripted interaction window
            // cannot show.
            if(!GodChallengeEnableDoom || !m_active || !SingletonBehavior<UIWindowManager>.Instance.WindowCanShow(UISingletonHudWindow<UIScriptedInteractionManager>.Instance))
            {
                return;
            }

            if(CurrentQuest != null && CurrentQuest.IsOverdue())
            {
                m_active = false;

                if (ConversationManager.Instance != null && GameState.PlayerCharacter != null)
                {
                    // Uses the Conversation field when it is set, otherwise a fixed conversation
                    // ID.
                    if(Conversation != null)
                    {
                        ConversationManager.Instance.StartConversation(Conversation.ID, GameState.PlayerCharacter.gameObject, false);
                    }
                    else
                    {
                        ConversationManager.Instance.StartConversation(new Guid("1cd62d7a-a130-458f-ab05-d65a89aedb6f"), GameState.PlayerCharacter.gameObject, false);
                    }
                }
            }
        }
    }
}
