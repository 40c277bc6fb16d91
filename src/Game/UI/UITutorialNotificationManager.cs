/*
 * Runs the tutorial notification popup. Each new tutorial waits a realtime delay, then joins the
 * queue and slides the panel in. The panel hides when its timer runs out, when the close button is
 * pressed, when the tutorial box opens, or when game over, loading, save/load or options screens
 * appear. The queue is kept while hidden, and the panel shows again when the tutorial box closes.
 * Every change to the queue goes through Refresh, which rebuilds the grid and marks the layout
 * dirty.
 */
using Game.GameData;
using Onyx;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
    public class UITutorialNotificationManager : SingletonBehavior<UITutorialNotificationManager>
    {
        /// <summary>
        /// IsNew is set when queued and cleared for all entries on every Hide, so only entries
        /// added since the last hide carry the marker.
        /// </summary>
        public class TutorialNotification
        {
            public TutorialGameData TutorialData;
            public bool IsNew;
        }

        public UITweenerAggregator TweenAggregator;
        public UITutorialNotificationItemGrid TutorialGrid;
        public UIMultiSpriteImageButton CloseButton;

        private bool m_shown = false;
        private List<TutorialNotification> m_queuedTutorials = new List<TutorialNotification>();
        /// <summary>
        /// Countdown in unscaled seconds. It is reset by Show and by a dismiss that leaves entries,
        /// and zeroed by Hide.
        /// </summary>
        private float m_timeUntilAutoHide;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            CloseButton.onClick += OnCloseClicked;

            GameState.OnReset.Subscribe(OnGameStateReset);

            // If the tutorial box already exists, hook it now; otherwise wait for OnInstanceFound,
            // hook once, then unsubscribe.
            if ( UITutorialBox.Instance )
            {
                UITutorialBox.Instance.OnWindowShown += OnTutorialWindowShown;
                UITutorialBox.Instance.OnWindowHidden += OnTutorialWindowHidden;
            }
            else
            {
                UITutorialBox.OnInstanceFound.Subscribe(OnTutorialBoxInstanceFound);
            }
        }

        private void OnTutorialBoxInstanceFound(UIHudWindow window)
        {
            UITutorialBox.Instance.OnWindowShown += OnTutorialWindowShown;
            UITutorialBox.Instance.OnWindowHidden += OnTutorialWindowHidden;

            UITutorialBox.OnInstanceFound.Unsubscribe(OnTutorialBoxInstanceFound);
        }

        protected override void OnyxDestroy()
        {
            GameState.OnReset.Unsubscribe(OnGameStateReset);

            base.OnyxDestroy();
        }

        private void OnTutorialWindowShown()
        {
            // Opening the tutorial box hides the panel but keeps the queue, so
            // OnTutorialWindowHidden can bring it back.
            if(m_shown)
            {
                Hide();
            }
        }

        private void OnTutorialWindowHidden(UIHudWindow sender)
        {
            if ( m_queuedTutorials.Count > 0 )
            {
                Show();
            }
        }

        private void OnGameStateReset(GameState.ResetStyle style)
        {
            // The queue is emptied and the grid redrawn; the panel's shown state and timer are
            // left as they are.
            m_queuedTutorials.Clear();
            SetTutorials(m_queuedTutorials);
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            // The countdown runs only while the tutorial box is closed, so time spent reading a
            // tutorial does not use it up.
            if (m_shown && UITutorialBox.Instance.IsVisible == false)
            {
                m_timeUntilAutoHide -= TimeController.UnscaledDeltaTime;
                if (m_timeUntilAutoHide <= 0.0f)
                {
                    Hide();
                }
                else if (GameState.GameOver 
                    || GameState.IsLoading 
                    || UISaveLoadManager.Instance.IsVisible
                    || UIOptionsManager.Instance.IsVisible)
                {
                    // Game over, loading, or the save/load or options screen forces an early hide
                    // even with time left.
                    Hide();
                }
            }
        }

        public void AddTutorialNotification(TutorialGameData tutorial)
        {
            // Each call starts its own coroutine, so several tutorials added together each wait
            // and queue separately.
            StartCoroutine(AddTutorialNotifcationAfterDelay(tutorial));            
        }

        private IEnumerator AddTutorialNotifcationAfterDelay(TutorialGameData tutorial)
        {
            yield return new WaitForSecondsRealtime(GlobalGameSettingsGameData.Instance.TutorialNotificationDisplayDelay);

            // If the panel is hidden, queue and show. If it is shown, hide it and retry after
            // another full delay. With delay D, a tutorial arriving while shown is queued at about
            // 2D, once the panel is no longer shown.
            if (!m_shown)
            {
                CreateAndQueueTutorial(tutorial);

                Show();
            }
            else
            {
                Hide();

                StartCoroutine(AddTutorialNotifcationAfterDelay(tutorial));
            }
        }

        private void CreateAndQueueTutorial(TutorialGameData tutorial)
        {
            TutorialNotification notification = new TutorialNotification();
            notification.TutorialData = tutorial;
            notification.IsNew = true;

            m_queuedTutorials.Add(notification);

            Refresh();
        }

        public void DisplayTutorialForNotification( TutorialNotification notification)
        {
            TutorialManager.ShowTutorialOnScreen(notification.TutorialData);

            // Viewing a tutorial also removes its notification, which can hide the panel if it was
            // the last.
            DismissTutorial(notification);
        }

        public void DismissTutorial(TutorialNotification notification)
        {
            m_queuedTutorials.Remove(notification);
            Refresh();

            // An empty queue closes the panel; otherwise the timer restarts so the remaining
            // entries get a full display time.
            if (m_queuedTutorials.Count == 0)
            {
                Hide();
            }
            else
            {
                m_timeUntilAutoHide = GlobalGameSettingsGameData.Instance.TimeUntilAutoHideTutorialNotification;
            }
        }

        private void SetTutorials(List<TutorialNotification> tutorials)
        {
            TutorialGrid.SetTutorials(tutorials);

        }

        private void Refresh()
        {
            SetTutorials(m_queuedTutorials);
            
            // The anchor is marked dirty so the layout follows the new row count.
            IUILayoutExtender.SetDirty(GetComponent<UIAnchor>());
        }

        private void OnCloseClicked(GameObject go)
        {
            Hide();
        }

        private void Show()
        {
            m_timeUntilAutoHide = GlobalGameSettingsGameData.Instance.TimeUntilAutoHideTutorialNotification;

            if (UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.Play(Game.GameData.UIAudioEventType.TutorialNotificationShown);
            }
            TweenAggregator.Play(true);
            m_shown = true;
        }

        private void Hide()
        {
            // New markers are cleared before the redraw, so the next show marks only entries
            // queued after this hide.
            for(int i = 0; i < m_queuedTutorials.Count; ++i)
            {
                m_queuedTutorials[i].IsNew = false;
            }
            Refresh();

            if (UIAudioManager.Instance != null)
            {
                UIAudioManager.Instance.Play(Game.GameData.UIAudioEventType.TutorialNotificationHidden);
            }
            TweenAggregator.Play(false);
            m_shown = false;

            m_timeUntilAutoHide = 0.0f;
        }
    }
}
