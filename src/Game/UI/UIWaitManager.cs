using System.Collections.Generic;
using Game.GameData;
using OEIFormats.FlowCharts;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIWaitManager : UISingletonHudWindow<UIWaitManager>
    {
        [TooltipAttribute("How fast the wait time proceeds, in world hours per real second.")]
        [SerializeField]
        private float m_waitSpeed = 4.0f;

        [SerializeField]
        private UIWaitTimeSlider m_waitTimeSlider;

        [SerializeField]
        private GameObject m_noRestParent;

        [SerializeField]
        private TMPro.TMP_Text m_noRestLabel;

        [SerializeField]
        private UIIsButton m_waitButton;

        [SerializeField]
        private UIIsButton m_restButton;

        [SerializeField]
        private AnimationCurve m_waitCurve = new AnimationCurve(new Keyframe(0.0f, 0.0f, 0.0f, 1.0f), new Keyframe(1.0f, 1.0f,
            1.0f, 0.0f));

        [SerializeField]
        private UITweenerAggregator m_dialEnterTween;

        private float m_totalWaitTime;
        private List<WaitInterruptionData> m_possibleInterruptions = new List<WaitInterruptionData>();

        private float m_waitTimer;
        private float m_lastProgressSeconds = 0.0f;
        private bool m_isPlayingWait = false;

        private int m_nextInterrupt = 0;

        private float WaitDurationRealSeconds
        {
            get { return m_totalWaitTime / (m_waitSpeed * 3600.0f); }
        }

        private bool m_healParty;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            UIEventListener.Get(m_waitButton).onClick += OnWaitButtonClicked;
            UIEventListener.Get(m_restButton).onClick += OnRestButtonClicked;
            m_dialEnterTween.OnAllFinished += OnDialEnterTweenFinished;
        }

        protected override void OnyxUpdate()
        {
            if (m_isPlayingWait)
            {
                m_waitTimer = Mathf.Clamp(m_waitTimer + Time.unscaledDeltaTime, 0, WaitDurationRealSeconds);

                // Wait progress should follow a curve that's natural for the transform animation
                var normalizedWaitTimer = m_waitTimer / WaitDurationRealSeconds;
                var curvedWaitTimer = m_waitCurve.Evaluate(normalizedWaitTimer) * m_totalWaitTime;
                
                // p = Wait progress, seconds
                // T = Total wait time, seconds
                // Wait progresses from (0, T) -> (1, 0), following a curve, so p = f(x) * T

                // We're also keeping track of the wait progress in lastProgressSeconds
                // A given frame, we will move ahead from lastProgressSeconds to the next wait time
                // After a lot of floating point error, (~14), I decided to just store the wait progress
                // externally, since frame time can vary.

                // This whole thing seems really convoluted but at the end of the day it's because we want the
                // wait cutscene to have a specified duration so waiting isn't too tedious,
                // and we should just animate the clock based on that one.


                while (m_nextInterrupt < m_possibleInterruptions.Count)
                {
                    var now = WorldTime.Instance.CurrentTime;
                    var nextInterruptTime = now.GetTimeOfNextHour(m_possibleInterruptions[m_nextInterrupt].InterruptAtHour);
                    var plannedNewTime = now + GameTimeInterval.FromSeconds(Mathf.CeilToInt(curvedWaitTimer - m_lastProgressSeconds));
                    if (plannedNewTime >= nextInterruptTime)
                    {
                        if (ScriptManager.EvaluateExpression(m_possibleInterruptions[m_nextInterrupt].Prerequisites))
                        {
                            InterruptWait(m_possibleInterruptions[m_nextInterrupt]);

                            // Since we interrupt at an arbitrary time within a second,
                            // jump back the progress timer to match
                            curvedWaitTimer = (nextInterruptTime - now).TotalSeconds + m_lastProgressSeconds;
                            break;
                        }

                        m_nextInterrupt++;
                    }
                    else
                    {
                        break;
                    }
                }

                WorldTime.Instance.AdvanceTimeBySeconds(curvedWaitTimer - m_lastProgressSeconds);
                
                m_lastProgressSeconds = curvedWaitTimer;

                if (m_healParty)
                {
                    if (!GodChallengeGameData.AnyEnabledChallenge(GodChallengeGameData
                        .RestrictHealthRegenerationPredicate))
                    {
                        PartyManager.Instance.HealParty();
                    }

                    m_healParty = false;
                }

                // End wait
                if (normalizedWaitTimer >= 1.0f)
                {
                    HideWindow(false);
                }
            }

            base.OnyxUpdate();
        }

        public void InterruptWait(WaitInterruptionData interruption)
        {
            StopWait();

            var messageBox = UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok,
                GuiStringTable.GetText(2879),
                GuiStringTable.GetText(2883));

            messageBox.UserData = interruption;

            messageBox.OnDialogEnd += OnInterruptDialogEnd;
        }

        private void StopWait()
        {
            m_healParty = false;

            if (m_isPlayingWait)
            {
                m_isPlayingWait = false;

                WorldTime.Instance.EndIncrementalTimeJump(WorldTimeJumpType.Wait);

                UIAudioManager.Instance.Play(UIAudioEventType.WaitEnd);
            }
        }

        private void OnInterruptDialogEnd(UIMessageBox.Result result, UIMessageBox sender)
        {
            HideWindow(false);
            var interruption = (WaitInterruptionData) sender.UserData;
            ScriptManager.ExecuteScripts(interruption.Script);
        }

        public void DoWait(GameTimeInterval duration)
        {
            m_waitButton.gameObject.SetActive(false);
            m_restButton.gameObject.SetActive(false);

            m_totalWaitTime = duration.TotalSeconds;
            m_waitTimer = 0.0f;
            m_lastProgressSeconds = 0.0f;

            m_waitTimeSlider.NotifyWillStartWait(duration);
            m_dialEnterTween.Play(forward: true);

            UIAudioManager.Instance.Play(UIAudioEventType.WaitStart);
            
            UIWindowManager.Instance.StartBlackoutBackground();

            // grab interrupt sources
            m_possibleInterruptions.Clear();
            var interruptionSources = ResourceManager.FindObjectsOfType<WaitInterruptor>();
            for (int i = 0; i < interruptionSources.Length; i++)
            {
                if (interruptionSources[i].IsValid)
                {
                    for (int j = 0; j < interruptionSources[i].Interruptions.Length; j++)
                    {
                        m_possibleInterruptions.Add(interruptionSources[i].Interruptions[j].Data);
                    }
                }
            }

            m_possibleInterruptions.StableSort(InterruptionSequenceComparison);

            m_nextInterrupt = 0;

            m_healParty = true;
        }

        private int InterruptionSequenceComparison(WaitInterruptionData a, WaitInterruptionData b)
        {
            // Offset the hours by upcoming midnight
            var nowTime = (WorldTime.Instance.TotalSecondsToday / 3600.0f);
            var aTime = ((a.InterruptAtHour));
            var bTime = ((b.InterruptAtHour));

            // If it's already past the time in the day, jump it up to the next day
            if (aTime <= nowTime)
            {
                aTime += 27.0f;
            }
            if (bTime <= nowTime)
            {
                bTime += 27.0f;
            }

            return System.Math.Sign(aTime - bTime);
        }

        public override void HandleInput()
        {
            base.HandleInput();

            if (GameInput.GetControlDown(MappedControl.REST_OR_WAIT, true))
            {
                HideWindow(false);

                // Need to double-check to see if resting is available since this could be called from
                // the game world outside the normal conditions for being allowed to rest
                if (Resting.CanRest())
                {
                    UIRestManager.Instance.ShowWindow();
                }
            }
        }

        protected override void Show()
        {
            var cannotWaitReason = Resting.WhyCannotWait();
            if (cannotWaitReason != CannotCampReason.None)
            {
                UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok,
                    GuiStringTable.GetText(2879),
                    Resting.GetCannotCampReasonString(cannotWaitReason));
                HideWindow(false);
                return;
            }

            base.Show();

            var canWait = true;
            if (GameState.Instance.CurrentMap != null)
            {
                // Waiting should be handled just like resting in terms of what areas we can wait in.
                canWait = GameState.Instance.CurrentMap.CanCamp || WorldMap.Instance.GetOverriddenCanCamp(
                    GameState.Instance.CurrentMap);
            }
            
            m_noRestParent.SetActive(!canWait);
            m_noRestLabel.text = Resting.GetCannotCampReasonString();

            m_waitButton.gameObject.SetActive(true);
            m_restButton.gameObject.SetActive(canWait);

            m_dialEnterTween.ResetTo(0.0f);
            m_waitTimeSlider.ResetAll();
        }

        protected override bool Hide(bool forced)
        {
            StopWait();
            
            UIWindowManager.Instance.StopBlackoutBackground();

            return base.Hide(forced);
        }

        private void OnWaitButtonClicked(GameObject sender)
        {
            DoWait(Resting.WaitDuration);
        }

        private void OnRestButtonClicked(GameObject sender)
        {
            UIRestManager.Instance.ShowWindow();
        }

        private void OnDialEnterTweenFinished(UITweenerAggregator sender)
        {
            m_isPlayingWait = true;
            WorldTime.Instance.BeginIncrementalTimeJump();
            
            Projectile.DestroyAllProjectiles();
            GameUtilities.ClearFadingEffects();
        }
    }
}
