/*
 * Button that makes the parent selector's ship the active ship. UpdateSelected runs on enable, on
 * selection change, on active-ship change and after a click. With access it enables the button
 * only for a ship that is not already active; without access the button stays disabled and the
 * no-access tooltip is enabled for non-active ships.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Sets the selected Ship as the active ship when the attached button is pressed.")]
	public class UISetAsActiveShipButton : UIParentSelectorListener<ShipConfiguration>
	{
		private UIIsButton m_button;
		public AccessLevelKey AccessLevel;

		[SerializeField]
		private UIObjectTooltipTrigger m_noAccessWarning;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			ShipManager.OnActiveShipChanged.Subscribe(OnActiveShipChanged);
			UpdateSelected();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			ShipManager.OnActiveShipChanged.UnsubscribeSafe(OnActiveShipChanged);
		}

		public override void CacheComponents()
		{
			base.CacheComponents();
			m_button = GetComponent<UIIsButton>();
		}

		private void OnActiveShipChanged(ShipGameData ship)
		{
			UpdateSelected();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			UpdateSelected();
		}

		private void OnClick()
		{
			SingletonBehavior<ShipManager>.Instance.ActivateShip(ParentSelector.SelectedObject.ShipData);
			// Refreshes right away instead of waiting for the active-ship event.
			UpdateSelected();
		}

		private void UpdateSelected()
		{
			// m_button comes from CacheComponents; without a UIIsButton nothing is updated,
			// including the tooltip.
			if (m_button)
			{
				// This is a reference comparison: with no selection and no active ship, both sides
				// are null, so isActiveShip is true and the button is disabled.
				var isActiveShip = ParentSelector.SelectedObject == SingletonBehavior<ShipManager>.Instance.GetActivePlayerShip(); 

				if (AccessLevel.CanAccess)
				{
					m_button.SetEnabled(!isActiveShip);

					if (m_noAccessWarning != null)
					{
						m_noAccessWarning.enabled = false;
					}
				}
				else
				{
					m_button.SetEnabled(false);

					if (m_noAccessWarning != null)
					{
						m_noAccessWarning.enabled = !isActiveShip;
					}
				}
			}
		}
	}
}
