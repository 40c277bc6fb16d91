/*
 * Fills the attached text with a localized line built from the selected ship's active crew count
 * and its minimum crew size, and clears it when nothing is selected. On each selection change the
 * crew-change handler moves from the old ship's crew layout to the new one, so the text also
 * updates when crew changes.
 */
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TMP_Text))]
	public class UIPlayerShipUnderMannedWarning : UIParentSelectorListener<ShipConfiguration>
	{
		private TMP_Text m_label;
		private ShipCrewLayout m_subscribed;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TMP_Text>();
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);

			// Detach from the previous layout so that ship's crew changes no longer rewrite this
			// label.
			if (m_subscribed != null)
			{
				m_subscribed.OnCrewChanged -= OnCrewChanged;
			}

			m_subscribed = selection == null ? null : selection.CrewLayout;
			if (m_subscribed != null)
			{
				m_subscribed.OnCrewChanged += OnCrewChanged;
			}
			
			UpdateText();
		}

		private void OnCrewChanged(ShipCrewLayout sender)
		{
			UpdateText();
		}

		private void UpdateText()
		{
			if (ParentSelector.SelectedObject != null)
			{
				m_label.text = GuiStringTable.Format(2586,
					GuiStringTable.GetText(4394),
					GuiStringTable.Format(451,
					ParentSelector.SelectedObject.GetActiveCrewCount(null).ToStringObfuscate(),
					ParentSelector.SelectedObject.ShipData.MinimumCrewSize.ToStringObfuscate()));
			}
			else
			{
				m_label.text = string.Empty;
			}
		}
	}
}
