/*
 * Shows the selected ship's captain name in the attached TextMeshPro on each selection change,
 * looking the label up on first use and clearing it when nothing is selected.
 */
using UnityEngine;
using TMPro;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCaptainNameGetter : UIParentSelectorListener<ShipConfiguration>
	{
		private TextMeshPro m_label;

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);

			if (m_label == null)
			{
				m_label = GetComponent<TextMeshPro>();
			}

			if (selection != null)
			{
				m_label.text = selection.GetCaptainName();
			}
			else
			{
				m_label.text = string.Empty;
			}
		}
	}
}
