/*
 * Shows how much of one daily resource the active player ship uses per day through string 3277.
 * The text is set on enable and refreshed on any crew job change, on supply rate changes for the
 * same resource, and on repair priority changes when the resource is Repair.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
    [RequireComponent(typeof(TextMeshPro))]
    public class UIShipDailyResourceUseGetter : OnyxBehavior
    {
        TextMeshPro m_Label;

        [Tooltip("The resource to display the daily usage of")]
        public DailyResourceType SupplyType;

        #region OnyxBehavior

        protected override void OnyxEnable()
        {
            base.OnyxEnable();
            // Renders once before subscribing, so the label is current even if no event fires
            // while shown.
            UpdateText();
            ShipCrewManager.OnCrewMemberJobChanged.Subscribe(OnCrewMemberJobChanged);
            ShipCrewManager.OnSupplyRateChanged.Subscribe(OnSupplyRateChanged);
            ShipManager.OnRepairPriorityChanged.Subscribe(OnRepairPriorityChanged);
        }

        protected override void OnyxDisable()
        {
            base.OnyxDisable();
            ShipCrewManager.OnCrewMemberJobChanged.UnsubscribeSafe(OnCrewMemberJobChanged);
            ShipCrewManager.OnSupplyRateChanged.UnsubscribeSafe(OnSupplyRateChanged);
            ShipManager.OnRepairPriorityChanged.UnsubscribeSafe(OnRepairPriorityChanged);
        }

        #endregion

        void UpdateText()
        {
            // Fetched on first use; RequireComponent keeps a TextMeshPro on the object.
            if (m_Label == null)
            {
                m_Label = GetComponent<TextMeshPro>();
            }

            int usage = 0;
            // Usage stays 0 when no ShipCrewManager singleton exists, even though the figure
            // itself is read from the active ship through ShipManager.
            if ( SingletonBehavior<ShipCrewManager>.Instance )
            {
                usage = ShipManager.Instance.GetActivePlayerShip().GetDailyUsage(SupplyType);
            }
            
            m_Label.text = GuiStringTable.Format(3277, usage );
        }

        private void OnCrewMemberJobChanged( ShipCrewMember crewMember, ShipCrewJobType newJob, ShipCrewJobType oldJob)
        {
            UpdateText();
        }

        private void OnSupplyRateChanged(DailyResourceType resource, ShipSupplyRate rate)
        {
            if( this.SupplyType == resource )
            {
                UpdateText();
            }
        }

        private void OnRepairPriorityChanged( ShipRepairPriorityType priority )
        {
            // Repair priority only affects the Repair figure, so other resources skip the refresh.
            if( this.SupplyType == DailyResourceType.Repair )
            {
                UpdateText();
            }            
        }
    }
}
