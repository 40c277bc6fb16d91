/*
 * Builds the row of history slots for one duel participant, with one slot per turn that
 * participant's captain gets in a round, or the smaller count of both captains. The row is rebuilt
 * only in OnyxEnable, which also places it vertically by advantage, updates the carry-over arrow
 * and subscribes to round starts. Each round start then only repositions the row and refreshes the
 * arrow, because the slots move themselves to the new round. OnyxDisable removes the subscription.
 */
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Populates action history displays when a ship duel has started, and clears it
    /// when the duel has completed.
    /// </summary>
    [ClassTooltip("Populates the child for each action the specified participant can take, per round.")]
    public class UIShipDuelActionHistoryPopulator : UIPopulator
    {
        #region Properties

        /// <summary>
        /// Read by each slot to decide whose turn counts as active and whether previews apply.
        /// </summary>
        public ShipDuelParticipant Participant { get { return m_participant; } }

        /// <summary>
        /// Participant for whom we're displaying an action history.
        /// </summary>
        [UnityEngine.SerializeField]
        private ShipDuelParticipant m_participant;

        [UnityEngine.Tooltip("If set, will populate to the minimum number of turns between both participants.")]
        [UnityEngine.SerializeField]
        private bool m_useMinimumOfBoth = false;

        /// <summary>
        /// Y offset to apply if this participant has the advantage.
        /// </summary>
        [UnityEngine.Tooltip("Amount to move this object vertically by if the participant has the advantage.")]
        [UnityEngine.SerializeField]
        private float m_advantageOffsetY = 0f;

        /// <summary>
        /// Y offset to apply if this participant has the disadvantage.
        /// </summary>
        [UnityEngine.Tooltip("Amount to move this object vertically by if the participant has the disadvantage.")]
        [UnityEngine.SerializeField]
        private float m_disadvantageOffsetY = 0f;

        [UnityEngine.SerializeField]
        private UISprite m_previousOngoingArrow = null;

        /// <summary>
        /// Cached in OnyxEnable before UpdatePosition first uses it.
        /// </summary>
        private UnityEngine.Transform m_transform = null;
        #endregion // Properties

        #region Unity

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            m_transform = GetComponent<UnityEngine.Transform>();
            Repopulate();
            UpdatePosition();

            UpdatePreviousOngoingArrow();

            SingletonBehavior<ShipDuelManager>.Instance.OnRoundStart.Subscribe(OnRoundStart);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();

            if (SingletonBehavior<ShipDuelManager>.Instance)
            {
                SingletonBehavior<ShipDuelManager>.Instance.OnRoundStart.Unsubscribe(OnRoundStart);
            }
        }

        private void OnRoundStart(int roundNumber)
        {
            UpdatePosition();
            UpdatePreviousOngoingArrow();
        }

        private void UpdatePreviousOngoingArrow()
        {
            // Shows the arrow while the participant's current action still has turns left from an
            // earlier round.
            m_previousOngoingArrow.enabled = (SingletonBehavior<ShipDuelManager>.Instance.GetShipState(m_participant).CurrentActionRemainingDuration > 0);
        }

        private void UpdatePosition()
        {
            var localPosition = m_transform.localPosition;
            // Only y changes; x and z keep their values. A participant without the advantage gets
            // the disadvantage offset.
            localPosition.y = SingletonBehavior<ShipDuelManager>.Instance.CurrentState.Advantage != m_participant ? m_disadvantageOffsetY : m_advantageOffsetY;
            m_transform.localPosition = localPosition;
        }

        private void Repopulate()
        {
            // Starts from zero clones so re-enabling rebuilds the row instead of adding to it.
            Populate(0);

            int count = ShipDuelManager.GetTurnsByRank(SingletonBehavior<ShipDuelManager>.Instance.GetCaptainTrait(m_participant));

            if (m_useMinimumOfBoth)
            {
                // The other participant is found as 1 minus this one's value, which relies on the
                // two participants being 0 and 1. Example: counts of 3 and 2 give a row of 2
                // slots.
                count = UnityEngine.Mathf.Min(count, ShipDuelManager.GetTurnsByRank(SingletonBehavior<ShipDuelManager>.Instance.GetCaptainTrait((ShipDuelParticipant)(1 - (int)m_participant))));
            }

            for (int i = 0; i < count; ++i)
            {
                UIShipDuelActionHistoryItem clone = ActivateClone<UIShipDuelActionHistoryItem>();
                if (m_useMinimumOfBoth)
                {
                    // Slot keys use the current round and turn indices 0 to count - 1.
                    clone.SetBoth(new ShipDuelTurnKey(m_participant, SingletonBehavior<ShipDuelManager>.Instance.CurrentState.RoundNumber, i));
                }
                else
                {
                    clone.Set(new ShipDuelTurnKey(m_participant, SingletonBehavior<ShipDuelManager>.Instance.CurrentState.RoundNumber, i));
                }
            }
        }

        #endregion // Unity
    } // UIShipDuelActionHistoryPopulator
}
