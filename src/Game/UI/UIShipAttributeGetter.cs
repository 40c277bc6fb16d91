/*
 * Writes one attribute of the parent selector's ship into the attached TextMeshPro on each
 * selection change, showing 0 when nothing is selected. HullHealth is wrapped in a string-table
 * format and every other attribute shows the bare number using the "#0" format.
 */
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipAttributeGetter : UIParentSelectorListener<ShipConfiguration>
	{
		private TextMeshPro m_Label;

		[Tooltip("The ship attribute to get and display")]
		public ShipAttributeType ShipAttribute;

		private void UpdateText()
		{
			if (m_Label == null)
			{
				// Fetched on first use and cached.
				m_Label = GetComponent<TextMeshPro>();
			}

			int attributeAmount = ParentSelector.SelectedObject == null ? 0 : ParentSelector.SelectedObject.GetAttribute(ShipAttribute, null);

			switch (ShipAttribute)
			{
				case ShipAttributeType.HullHealth:
					//maxhealth strings are plural.
					m_Label.text = GuiStringTable.Format(3702, IntUtils.ToStringObfuscate(attributeAmount, "#0"));
					break;
				default:
					m_Label.text = IntUtils.ToStringObfuscate(attributeAmount, "#0");
					break;
			} 
		}

		protected override void NotifySelectionChanged(ShipConfiguration selection)
		{
			base.NotifySelectionChanged(selection);
			UpdateText();
		}
	}
}
