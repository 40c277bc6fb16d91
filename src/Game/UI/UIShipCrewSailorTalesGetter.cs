/*
 * Shows a crew member's sailor tales count in a label. The count comes from the parent's selected
 * crew instance, or is derived from the selected crew data. It shows 0 when nothing is selected.
 */
using UnityEngine;
using Onyx;
using TMPro;
using Game.GameData;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewSailorTalesGetter : UIParentShipCrewMemberSelectorListener
	{
		TextMeshPro m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}

		protected override void ReloadCharacter()
		{
			base.ReloadCharacter();
			int sailorTales = 0;
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				sailorTales = ParentInstanceSelector.SelectedObject.SailorTales;
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				// A non-zero override on the data wins over the computed value.
				if (ParentDataSelector.SelectedObject.OverrideSailorTales != 0)
				{
					sailorTales = ParentDataSelector.SelectedObject.OverrideSailorTales;
				}
				else
				{
					// Without an override, the count comes from the global ship settings table for
					// the crew's total trait level.
					sailorTales = GlobalShipSettingsGameData.Instance.GetSailorTalesForTraitLevel(ParentDataSelector.SelectedObject.GetTotalTraitLevel());
				}
			}
			// The count fills a shared two-part label format next to a fixed caption.
			m_label.text = GuiStringTable.Format(2586, GuiStringTable.GetText(4089), IntUtils.ToStringObfuscate(sailorTales));
		}
	}
}
