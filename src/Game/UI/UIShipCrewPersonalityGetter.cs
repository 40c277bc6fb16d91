/*
 * Writes a crew member's personality traits into a TextMeshPro label, joined as display names
 * separated by " / ". It reads from the parent's selected crew instance first and its data second.
 * The none string appears when neither is selected or the list is empty.
 */
using Game.GameData;
using Onyx;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewPersonalityGetter : UIParentShipCrewMemberSelectorListener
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
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				if (ParentInstanceSelector.SelectedObject.CrewMemberData.Personality.Count == 0)
				{
					m_label.text = GuiStringTable.GetText(GuiStrings.GuiNone);
				}
				else
				{
					// For two personalities this produces "First / Second" from their display
					// names.
					m_label.text = TextUtils.FuncJoin<ShipCrewPersonalityGameData>(data => data.GetDisplayName(), ParentInstanceSelector.SelectedObject.CrewMemberData.Personality, " / ");
				}
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				if (ParentDataSelector.SelectedObject.Personality.Count == 0)
				{
					m_label.text = GuiStringTable.GetText(GuiStrings.GuiNone);
				}
				else
				{
					m_label.text = TextUtils.FuncJoin<ShipCrewPersonalityGameData>(data => data.GetDisplayName(), ParentDataSelector.SelectedObject.Personality, " / ");
				}
			}
			else
			{
				// With no selection at all the label shows the same none text as an empty list.
				m_label.text = GuiStringTable.GetText(GuiStrings.GuiNone);
			}
		}
	}
}
