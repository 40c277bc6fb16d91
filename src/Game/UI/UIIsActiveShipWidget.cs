/*
 * Sets the attached widget's alpha to 1 when the parent selector's ship is the ShipManager's
 * active ship and to 0 otherwise. It refreshes on enable, on selection change and on active-ship
 * changes.
 */
using System;
using Game.GameData;
using Onyx;

namespace Game.UI
{
	[ClassTooltip("Shows the attached widget of the selected ship is the active ship.")]
	public class UIIsActiveShipWidget : UIParentSelectorListener<ShipConfiguration>
	{
		private IUIWidget m_widget;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			UpdateAlpha();
			// The handler is removed only in OnyxDestroy, so it is removed here before being added
			// again; otherwise repeated enables would register it more than once.
			ShipManager.OnActiveShipChanged.Unsubscribe(OnActiveShipChanged);
			ShipManager.OnActiveShipChanged.Subscribe(OnActiveShipChanged);
		}

		protected override void OnyxDestroy()
		{
			base.OnyxDestroy();
			ShipManager.OnActiveShipChanged.Unsubscribe(OnActiveShipChanged);
		}

		private void OnActiveShipChanged(ShipGameData ship)
		{
			UpdateAlpha();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			UpdateAlpha();
		}

		private void UpdateAlpha()
		{
			if (m_widget == null)
			{
				// Fetched on first use and cached for later calls.
				m_widget = GetComponent<IUIWidget>();
			}

			m_widget.alpha = ParentSelector.SelectedObject != null && SingletonBehavior<ShipManager>.Instance.IsShipActive(ParentSelector.SelectedObject.ShipData) ? 1.0f : 0.0f;
		}
	}
}
