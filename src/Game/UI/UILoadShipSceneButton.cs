/*
 * Fades to black and then loads the player's ship scene. The button is enabled only while sailing
 * on the world map, or when there is no world map player, and only while no ship pursuit window is
 * open. Each frame it pushes that state to the sibling button, and it plays the tween forward or
 * backward only when the state flips.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Button that loads into the player's ship scene when clicked.")]
    public class UILoadShipSceneButton : OnyxBehavior
    {
        private UITweener m_tweener;
        private UIIsButton m_button;
        private bool m_previousPlayingForward = false;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_tweener = GetComponent<UITweener>();
            m_button = GetComponent<UIIsButton>();
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            bool nowActive = (WorldMapPlayer.Instance == null || WorldMapPlayer.Instance.CurrentTransitMode == WorldMapTransitMode.Sailing) && !UIShipPursuitManager.Instance.WindowActive();

            if (m_button != null)
            {               
                m_button.SetEnabled(nowActive);
            }

            // Comparing with the last state keeps the tween from restarting every frame; for
            // example, switching from sailing to another transit mode plays it once in reverse.
            if (m_tweener != null && nowActive != m_previousPlayingForward)
            {               
                m_tweener.Play(nowActive);
                m_previousPlayingForward = nowActive;
            }
        }

        void OnClick()
        {
            FadeManager.Instance.FadeToBlackForTransition();
            FadeManager.Instance.OnFadeEnded += OnFadeEnded;
        }

        void OnFadeEnded()
        {
            // The handler removes itself, so each click loads the scene only once.
            FadeManager.Instance.OnFadeEnded -= OnFadeEnded;
            LoadShipScene();
        }

        public static void LoadShipScene()
        {
            if (!ShipManager.Instance.PlayerShipScene.IsNullOrEmpty())
            {
                Player player = GameState.PlayerCharacter;
                if (player != null)
                {
                    player.SetStartPoint(StartPoint.PointLocation.RandomEncounter);
                }

                Game.GameState.ChangeLevel(ShipManager.Instance.PlayerShipScene.Data);
            }
        }
    }
}
