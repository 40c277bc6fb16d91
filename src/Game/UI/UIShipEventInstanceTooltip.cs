/*
 * Tooltip for a ship duel event instance, reached through a static Instance. The selected event is
 * also exposed as the ship configuration of its parent state through ISelectAnObject, and any
 * change of selection fires OnSelectedObjectChanged.
 */
using UnityEngine;

namespace Game.UI
{
	public class UIShipEventInstanceTooltip : UIBaseTooltip, ISelectAnObjectMutable<ShipDuelEventInstance>, ISelectAnObject<ShipConfiguration>
	{
		public static UIShipEventInstanceTooltip Instance { get; private set; }

		private ShipDuelEventInstance m_selectedObject;

		public ShipDuelEventInstance SelectedObject
		{
		    get
		    {
		        return this.m_selectedObject;
		    }
		    set
		    {
		        // Setting the same event again doesn't fire the change event.
		        if (this.m_selectedObject != value)
		        {
		            this.m_selectedObject = value;
		            this.m_onSelectedObjectChanged.Trigger();
		        }
		    }
		}

		private Onyx.OnyxEvent m_onSelectedObjectChanged = new Onyx.OnyxEvent();
		public Onyx.OnyxEvent OnSelectedObjectChanged { get { return this.m_onSelectedObjectChanged; } }

		ShipConfiguration ISelectAnObject<ShipConfiguration>.SelectedObject
		{
		    get
		    {
		        return this.SelectedShipConfiguration;
		    }
		}

		public ShipConfiguration SelectedShipConfiguration
		{
		    get
		    {
		        // Null when nothing is selected; otherwise read each time from the event's
		        // ParentState, not cached.
		        return this.m_selectedObject == null ? null : this.m_selectedObject.ParentState.Configuration;
		    }
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();

			Instance = this;
		}

		protected override void OnyxDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}

			base.OnyxDestroy();
		}

		public static void GlobalShow(IUIWidget widget, ShipDuelEventInstance content)
		{
			if (Instance)
			{
				// The selection is set before Show, so listeners update the content before it
				// appears.
				Instance.SelectedObject = content;
				Instance.Show(widget);
			}
		}
	}
}
