/*
 * Works as a difficulty slider with one option tag per GameDifficulty. In game, each option is
 * enabled only if UIOptionsManager allows changing to that difficulty; outside a game, all are
 * enabled. The check reruns on every enable and after each level load.
 */
using Game;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
    public class UIDifficultySlider : UILinearPuckSlider
    {
        // Set in prefab
        public UIOptionsTag[] Settings;

        // Overridden to block input from changing the setting if it's disabled.
        public override int Setting
        {
            set
            {
                if (!enabled)
                    return;

                base.Setting = value;
            }
        }

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            GameState.OnLevelLoaded += OnLevelLoaded;
        }

        protected override void OnyxDestroy()
        {
            GameState.OnLevelLoaded -= OnLevelLoaded;
            base.OnyxDestroy();
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            enabled = true;

            // Index i is cast to GameDifficulty, so the tags in Settings must follow the enum's
            // order.
            for (int i = 0; i < Settings.Length; ++i)
            {
                if (UIOptionsManager.Instance.InGame)
                    Settings[i].Enable(UIOptionsManager.Instance.GetCanChangeDifficulty((GameDifficulty)i));
                else
                    Settings[i].Enable();
            }
        }

        private void OnLevelLoaded(string sceneName)
        {
            // Reruns the enable logic so the options allowed are checked again for the new level.
            OnEnable();
        }
    }
}
