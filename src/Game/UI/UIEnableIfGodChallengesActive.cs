/*
 * Shows whether any challenge is enabled by activating a target object and swapping a sprite. It
 * rechecks on enable and after each level load while enabled.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    public class UIEnableIfGodChallengesActive : OnyxBehavior
    {
        [SerializeField]
        private GameObject m_target;
        [SerializeField]
        private UISprite m_targetSprite;
        [SerializeField]
        public string m_activeSprite = string.Empty;
        private string m_defaultSprite = string.Empty;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            if (m_targetSprite != null)
            {
                // Records the sprite name as set up before any swap, so it can be restored when no
                // challenge is enabled.
                m_defaultSprite = m_targetSprite.spriteName;
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            GameState.OnLevelLoaded.Subscribe(OnLevelLoaded);
            UpdateActive();
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            // Pairs with the subscription in OnyxEnable, so disabled instances stop receiving
            // level-load callbacks.
            OnyxEventUtility.UnsubscribeSafe<Action<string>>(GameState.OnLevelLoaded, OnLevelLoaded);
        }

        private void OnLevelLoaded(string loaded)
        {
            UpdateActive();
        }

        private void UpdateActive()
        {
            if(m_target != null)
            {
                m_target.SetActive(GameState.Option.EnabledGodChallenges.Count > 0);
            }

            if (m_targetSprite != null)
            {
                // A count of zero or less shows the recorded default sprite; any other count shows
                // m_activeSprite.
                m_targetSprite.spriteName = GameState.Option.EnabledGodChallenges.Count <= 0 ? m_defaultSprite : m_activeSprite;
            }
        }
    }
}
