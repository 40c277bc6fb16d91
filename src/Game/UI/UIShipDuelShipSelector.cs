/*
 * Exposes one duel participant's ship configuration as a selectable object, read from the duel
 * manager's instance on every access. Enabling fires the change event so listeners read it again.
 */
using Onyx;

namespace Game.UI
{
    public class UIShipDuelShipSelector : OnyxBehavior, ISelectAnObject<ShipConfiguration>
    {
        #region Properties

        [UnityEngine.Tooltip("The ship to select from the duel.")]
        [UnityEngine.SerializeField]
        private ShipDuelParticipant m_participant;

        #endregion // Properties

        #region ISelectAnObject Implementation

        public ShipConfiguration SelectedObject { get { return SingletonBehavior<ShipDuelManager>.Instance.GetShipConfiguration(m_participant); } }

        private OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();
        public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

        protected override void OnyxEnable()
        {
            base.OnyxEnable();

            OnSelectedObjectChanged.Trigger();
        }

        #endregion // ISelectAnObject Implementation
    } // UIShipDuelShipSelector
}
