/*
 * Shows one achievement pop-up at a time and queues the rest in arrival order. A show coroutine
 * fills the title, icon and bonus labels, then plays the tweens forward. When the tweens finish, a
 * direction flag decides the next step: either hold and play them backward, or end the cycle and
 * show the next queued achievement after a delay. Both coroutines and the tween callback share
 * these flags.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    public class UIAchievementNotification : SingletonBehavior<UIAchievementNotification>
    {
        public UITweenerAggregator TweenAggregator;
        public float HoldAchievementTime = 3f;
        public float QueuedAchievementDelay = 1.5f;

        public TextMeshPro AchievementTitle;
        public UISprite AchievementIcon;
        public TextMeshPro BonusPointsAddedLabel;
        public TextMeshPro TotalBonusPointsAddedLabel;

        /// <summary>
        /// Set from the start of a show until the backward tween finishes; while it is set, new
        /// achievements are queued.
        /// </summary>
        bool m_currentlyNotifying = false;
        /// <summary>
        /// Tells OnTweenersFinished which direction just ended.
        /// </summary>
        bool m_playingForward = false;
        List<AchievementGameData> m_notificationQueue = new List<AchievementGameData>();

        protected override void OnyxStart()
        {
            base.OnyxStart();
            // Without this subscription, a pop-up would never hide and the queue would never
            // drain.
            TweenAggregator.OnAllFinished += OnTweenersFinished;
        }

        public void NotifyAchievement(AchievementGameData achievement)
        {
            // The coroutine sets the flag before its first yield, so a second call in the same
            // frame is queued.
            if(m_currentlyNotifying){
                m_notificationQueue.Add(achievement);
            }
            else{
                StartCoroutine(ShowAchievementNotificationRoutine(achievement, 0f));
            }
        }

        IEnumerator ShowAchievementNotificationRoutine(AchievementGameData achievement, float delay)
        {
            m_currentlyNotifying = true;
            m_playingForward = true;

            while(GameState.IsLoading) yield return false;
            // Waits frame by frame while loading. Realtime waits ignore Time.timeScale, so the
            // delay still runs while the game is paused.
            yield return new WaitForSecondsRealtime(delay);

            if (UIAudioManager.Instance != null) {
                UIAudioManager.Instance.Play(UIAudioEventType.AchievementUnlocked);
            }

            AchievementTitle.text = achievement.GetDisplayName();
            // Only the file name without its extension becomes the sprite name, for example
            // icons/a.png gives a.
            AchievementIcon.spriteName = Path.GetFileNameWithoutExtension(achievement.Icon);
            // The format string ID depends on the count: 1 or fewer uses one entry, higher counts
            // use the other, and the count fills the placeholder.
            BonusPointsAddedLabel.text = string.Format(StringTableManager.GetText(StringTableType.Gui, achievement.NewGameBonusPoints <= 1 ? 4400 : 4397), achievement.NewGameBonusPoints);
            TotalBonusPointsAddedLabel.text = NewGameBonusManager.Instance.GetTotalNewGameBonusPointsUnlocked().ToString();

            TweenAggregator.Play(true);
        }

        void OnTweenersFinished(UITweenerAggregator tweener)
        {
            if(m_playingForward)
            {
                StartCoroutine(HoldAndHideRoutine());
            }
            else
            {
                m_currentlyNotifying = false;

                if(m_notificationQueue.Count > 0)
                {
                    // Takes the oldest entry and adds QueuedAchievementDelay so that pop-ups are
                    // not shown back to back.
                    AchievementGameData newNotification = m_notificationQueue[0];
                    m_notificationQueue.RemoveAt(0);
                    StartCoroutine(ShowAchievementNotificationRoutine(newNotification, QueuedAchievementDelay));
                }
            }
        }

        IEnumerator HoldAndHideRoutine()
        {
            yield return new WaitForSecondsRealtime(HoldAchievementTime);

            if (UIAudioManager.Instance != null) {
                UIAudioManager.Instance.Play(UIAudioEventType.AchievementNotificationHidden);
            }

            // Cleared before playing backward, so the next finish event ends the cycle instead of
            // holding again.
            m_playingForward = false;
            TweenAggregator.Play(false);
        }
    }
}
