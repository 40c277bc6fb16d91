/*
 * Shows whether one side of a ship duel is still deciding. Each frame it spins while that side is
 * awaited and plays its tweeners forward or in reverse. Without tweeners it switches its UI widget
 * on and off instead.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Plays the attached UITweeners or enables and spins this widget while the ship AI is thinking.")]
    public class UIShipThinkingWidget : OnyxBehavior
    {
        /// <summary>
        /// Opponent follows ShipDuelManager.IsWaitingForAI, and Player follows IsWaitingForPlayer.
        /// </summary>
        public ShipDuelParticipant Participant = ShipDuelParticipant.Opponent;
        /// <summary>
        /// Rotation speed in degrees per second.
        /// </summary>
        public float SpeedDegrees = 30.0f;

        private IUIWidget m_widget;
        private UITweener[] m_tweeners;

        protected override void OnyxAwake()
        {
            base.OnyxAwake();
            m_widget = this.GetComponent<IUIWidget>();
            m_tweeners = GetComponents<UITweener>();
        }

        /// <summary>
        /// Each enable resets every tweener to factor 1 before Update decides which way to play.
        /// </summary>
        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            foreach (var tweener in m_tweeners)
            {
                tweener.ResetTo(1);
            }
        }

        protected override void OnyxUpdate()
        {
            base.OnyxUpdate();

            if ((Participant == ShipDuelParticipant.Opponent && ShipDuelManager.IsWaitingForAI) ||
                (Participant == ShipDuelParticipant.Player && ShipDuelManager.IsWaitingForPlayer))
            {
                // Uses unscaled time, so the spin continues when the time scale is zero. At 30
                // degrees per second, a 0.5 second frame turns the widget 15 degrees.
                transform.localRotation *= Quaternion.AngleAxis(SpeedDegrees * Time.unscaledDeltaTime, Vector3.forward);
                if (m_tweeners != null && m_tweeners.Length > 0)
                {
                    foreach (var tweener in m_tweeners)
                    {
                        tweener.Play();
                    }
                }
                else
                {
                    // The widget is toggled only when there are no tweeners. The spin above runs
                    // in both cases.
                    m_widget.enabled = true;
                }
            }
            else
            {
                if (m_tweeners != null && m_tweeners.Length > 0)
                {
                    foreach (var tweener in m_tweeners)
                    {
                        tweener.Play(false);
                    }
                }
                else
                {
                    m_widget.enabled = false;
                }
            }
        }
    }
}
