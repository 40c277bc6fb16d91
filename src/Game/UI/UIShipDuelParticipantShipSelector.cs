/*
 * Exposes one duel participant's ship configuration as a selectable object. The value is read from
 * the duel manager on every access and is null when no manager instance exists. Enabling fires the
 * change event so listeners read the current ship again.
 */
using Onyx;

namespace Game.UI
{
    /// <summary>
    /// Selector for a <see cref="ShipConfiguration"/> given a <see cref="ShipDuelParticipant"/>
    /// </summary>
    [ClassTooltip("Selects the ShipConfiguration for the specified party in the current ship duel.")]
    public class UIShipDuelParticipantShipSelector : OnyxBehavior, ISelectAnObject<ShipConfiguration>
    {
        #region Properties

        [UnityEngine.SerializeField]
        private ShipDuelParticipant m_participant;

        #endregion // Properties

        #region ISelectAnObject Implementation

        public ShipConfiguration SelectedObject { get { return !SingletonBehavior<ShipDuelManager>.Instance ? null : SingletonBehavior<ShipDuelManager>.Instance.GetShipConfiguration(m_participant); } }

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            OnSelectedObjectChanged.Trigger();
        }

        #endregion // ISelectAnObject Implementation
    } // UIShipDuelParticipantShipSelector
}
