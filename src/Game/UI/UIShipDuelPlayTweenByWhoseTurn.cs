/*
 * Plays every UITweener on this object forward while it is ForwardForTurn's turn in a started
 * round (round number above zero), and in reverse otherwise. The direction is recomputed on enable
 * and on every turn start. The tweeners are collected once in OnyxAwake. The turn subscription
 * lasts from awake until destroy, so it also runs while the object is disabled.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
    [ClassTooltip("Plays attached tweens based on whose turn it is in the ship duel.")]
    public class UIShipDuelPlayTweenByWhoseTurn : OnyxBehavior {
        #region Inspector

        [Tooltip("The participant on whose turn the tween will play forward.")]
        public ShipDuelParticipant ForwardForTurn = ShipDuelParticipant.Player;

        #endregion // Inspector

        #region Members

        UITweener[] m_tweeners;

        #endregion // Members

        protected override void OnyxAwake()
        {
            base.OnyxAwake();

            m_tweeners = GetComponents<UITweener>();

            SingletonBehavior<ShipDuelManager>.Instance.OnTurnStart.Subscribe(
                OnTurnStart);
        }

        protected override void OnyxDestroy()
        {
            base.OnyxDestroy();

            if (SingletonBehavior<ShipDuelManager>.Instance)
            {
                SingletonBehavior<ShipDuelManager>.Instance.OnTurnStart.Unsubscribe(
                    OnTurnStart);
            }
        }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            UpdateTweenDirection();
        }

        private void OnTurnStart(ShipDuelParticipant participant, ShipDuelTurnKey turnKey)
        {
            UpdateTweenDirection();
        }

        private void UpdateTweenDirection()
        {
            foreach (var tweener in m_tweeners)
            {
                tweener.Play(
                    SingletonBehavior<ShipDuelManager>.Instance.CurrentState.RoundNumber > 0 &&
                    SingletonBehavior<ShipDuelManager>.Instance.CurrentState.WhoseTurn == ForwardForTurn);
            }
        }
    }
}
