/*
 * Tints the attached widget with the selected ship's PickerType color, or white when nothing is
 * selected. A click opens the color picker for the ship unless ReadOnly is set. The widget stays
 * in sync through the ship's color-change event; that subscription follows the selection and is
 * dropped on destroy.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[ClassTooltip("Colors the attached Widget using the specified color from the selected ship. Clicking it opens a picker.")]
	[RequireComponent(typeof(UIWidget))]
	public class UIShipColorGetter : UIParentSelectorListener<ShipConfiguration>
	{
		public ShipColorType PickerType;
		public bool ReadOnly;

		private UIWidget m_widget;
		private ShipConfiguration m_subscribedShip;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_widget = GetComponent<UIWidget>();
		}

		private void OnClick()
		{
			if (!ReadOnly)
			{
				UISingletonHudWindow<UIShipColorPickerManager>.Instance.ShowWindow(ParentSelector.SelectedObject);
			}
		}
		/// <summary>
		/// Runs for any color change on the ship, whatever its pickerType, and simply re-reads this
		/// widget's own PickerType color.
		/// </summary>
		private void OnColorChanged(ShipColorType pickerType, Color color)
		{
			UpdateColor();
		}

		protected override void OnyxDestroy()
		{
			if (m_subscribedShip != null)
			{
				m_subscribedShip.OnColorChanged.Unsubscribe(OnColorChanged);
				m_subscribedShip = null;
			}
			base.OnyxDestroy();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			// Detach from the previous ship so its color changes stop repainting this widget.
			if (m_subscribedShip != null)
			{
				m_subscribedShip.OnColorChanged.Unsubscribe(OnColorChanged);
			}

			if (selection != null)
			{
				selection.OnColorChanged.Subscribe(OnColorChanged);
				m_subscribedShip = selection;
			}

			UpdateColor();
		}

		private void UpdateColor()
		{
			m_widget.color = ParentSelector.SelectedObject == null ? UnityEngine.Color.white : ParentSelector.SelectedObject.GetColor(PickerType);
		}
	}
}
