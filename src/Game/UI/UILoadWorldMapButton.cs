/*
 * Fades to black on click and, once the fade ends, shows the free world map. Every frame, the
 * sibling button is enabled only while the player is out of combat.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Button that loads into the world map when clicked.")]
    public class UILoadWorldMapButton : OnyxBehavior
    {
        private UIIsButton m_button;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_button = GetComponent<UIIsButton>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            m_button.SetEnabled(!GameState.InCombat);
        }

        void OnClick()
        {
            FadeManager.Instance.FadeToBlackForTransition();
            FadeManager.Instance.OnFadeEnded += OnFadeEnded;
        }

        void OnFadeEnded()
        {
            // The handler removes itself so that a later fade doesn't reopen the map.
            FadeManager.Instance.OnFadeEnded -= OnFadeEnded;
            WorldMap.Instance.ShowFreeWorldMap(true);
        }
    }
}
