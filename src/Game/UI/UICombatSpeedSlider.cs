/*
 * Keeps a puck slider and the saved combat speed option in step in both directions. A slider
 * change is mapped piecewise onto the TimeController's slow-to-fast range and saved to prefs. The
 * slider is refreshed from prefs on start, when a TimeController appears, and on enable during a
 * game session. The speed-up and speed-down controls nudge the slider by one notch, which then
 * runs the same change path. A circular slider counts as inverted, so its notch order runs
 * opposite to speed.
 */
namespace Game.UI
{
    using Onyx;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using UnityEngine;

    [ClassTooltip("Syncs the attached UIPuckSlider with the combat speed setting."), RequireComponent(typeof(UIPuckSlider))]
    public class UICombatSpeedSlider : OnyxBehavior
    {
        private UIPuckSlider m_slider;
        private bool m_inverted = true;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            this.m_slider = GetComponent<UIPuckSlider>();
            // Only the circular subclass is inverted; this overwrites the field's initial true.
            this.m_inverted = this.m_slider != null && this.m_slider is UICircularPuckSlider;
            
            this.m_slider.OnChanged += new UIPuckSlider.OnSettingChanged(this.OnSliderChanged);

            SingletonBehavior<GameInput>.Instance.OnHandleInput += new GameInput.HandleInput(this.OnHandleInput);
        }

        protected override void OnyxStart()
        {
            base.OnyxStart();

            SetFromPrefs();

            // Covers a TimeController created after Start, since SetFromPrefs returns early until
            // one exists.
            SingletonBehavior<TimeController>.OnInstanceFound.Subscribe(this.OnTimeControllerCreated);
        }
 
        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (GameState.Instance)
            {
                SingletonBehavior<GameInput>.Instance.OnHandleInput -= OnHandleInput;
            }

            SingletonBehavior<TimeController>.OnInstanceFound.Unsubscribe(this.OnTimeControllerCreated);
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            if (SingletonBehavior<TimeController>.Instance != null && GameState.IsInGameSession)
            {
                SetFromPrefs();
            }
        }

        private void OnTimeControllerCreated(TimeController instance)
        {
            SetFromPrefs();
        }

        private void OnSliderChanged(UIPuckSlider slider, int setting)
        {
            // Without a TimeController the slow and fast bounds are unknown, so the option is left
            // unchanged.
            if (SingletonBehavior<TimeController>.Instance == null) 
            {
                return;
            }

            float fastTime = SingletonBehavior<TimeController>.Instance.FastTime;
            float slowTime = SingletonBehavior<TimeController>.Instance.SlowTime;
            
            float value = slider.SettingRatio;
            if (this.m_inverted)
            {
                value = 1f - slider.SettingRatio;
            }

            // The lower half maps linearly from SlowTime to 1, the upper half from 1 to FastTime.
            // With SlowTime 0.5 and FastTime 2, a ratio of 0.25 gives 0.75 and a ratio of 0.75
            // gives 1.5.
            if (value <= 0.5f)
            {
                GameState.Option.CombatSpeed = (slowTime + (value * 2f * (1f - slowTime)));
            }
            else
            {
                GameState.Option.CombatSpeed = (1f + ((value - 0.5f) * 2f * (fastTime - 1f)));
            }

			GameState.Option.SaveToPrefs();
        }

        private void SetFromPrefs()
        {
            if (SingletonBehavior<TimeController>.Instance == null) 
            {
                return;
            }

            float fastTime = SingletonBehavior<TimeController>.Instance.FastTime;
            float slowTime = SingletonBehavior<TimeController>.Instance.SlowTime;

            float combatSpeed = GameState.Option.CombatSpeed;
            float sliderValue;
            // Inverts the mapping in OnSliderChanged; speed 0.75 with SlowTime 0.5 gives 0.5 *
            // 0.25 / 0.5 = 0.25.
            if (combatSpeed <= 1f)
            {
                sliderValue = (0.5f * (combatSpeed - slowTime) / (1f - slowTime));
            }
            else
            {
                sliderValue = 0.5f + 0.5f * (combatSpeed - 1f) / (fastTime - 1f);
            }

            if (this.m_inverted)
            {
                sliderValue = 1f - sliderValue;
            }

            // Rounds to the nearest notch, so 0.25 on a 5-notch slider gives setting 1. If that
            // differs from the current setting, OnChanged writes the rounded speed back to the
            // option.
            this.m_slider.Setting = Mathf.RoundToInt(sliderValue * (m_slider.Range - 1));
        }

        private void OnHandleInput()
        {
            // The step is clamped by the slider's setter, and an actual change runs
            // OnSliderChanged, which saves the new speed.
            if (GameInput.GetControlUp(MappedControl.COMBAT_SPEED_UP, true))
            {
                if (this.m_inverted)
                {
                    this.m_slider.Setting -= 1;
                }
                else
                {
                    this.m_slider.Setting += 1;
                }
            }

            if (GameInput.GetControlUp(MappedControl.COMBAT_SPEED_DOWN, true))
            {
                if (this.m_inverted)
                {
                    this.m_slider.Setting += 1;
                }
                else
                {
                    this.m_slider.Setting -= 1;
                }
            }
        }
    }
}
