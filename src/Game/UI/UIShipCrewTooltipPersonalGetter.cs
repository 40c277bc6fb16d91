/*
 * Fills the label with a crew member's origin and personality, one entry per line. The subrace or
 * race comes first with its icon, then the culture with its icon, then each personality trait name
 * in list order.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(TMPro.TextMeshPro))]
	public class UIShipCrewTooltipPersonalGetter : UIParentSelectorListener<ShipCrewMember>
	{
		private TMPro.TextMeshPro m_Label;

		/// <inheritdoc/>
		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_Label = GetComponent<TMPro.TextMeshPro>();
		}
		/// <inheritdoc/>
		protected override void NotifySelectionChanged(ShipCrewMember selection)
		{
			string labelValue = string.Empty;
			// With no selection the label is cleared and the method returns early.
			if (selection == null)
			{
				m_Label.text = labelValue;
				return;
			}
			var race = selection.CrewMemberData.CharacterStats.Race;
			var subrace = selection.CrewMemberData.CharacterStats.Subrace;
			var culture = selection.CrewMemberData.CharacterStats.Culture;

			// Subrace takes priority over race, so at most one of them appears.
			if (!subrace.IsNullOrEmpty())
			{
				// Each origin entry is a sprite tag, a space, and then the display name.
				labelValue = "\n".Join(labelValue,
				" ".Join(TextTagging.CreateSpriteTag(subrace.GetSpriteIcon()), subrace.GetDisplayName()));
			}
			else if (!race.IsNullOrEmpty())
			{
				labelValue = "\n".Join(labelValue,
				" ".Join(TextTagging.CreateSpriteTag(race.GetSpriteIcon()), race.GetDisplayName()));
			}

			if (!culture.IsNullOrEmpty())
			{
				labelValue = "\n".Join(labelValue,
				" ".Join(TextTagging.CreateSpriteTag(culture.GetSpriteIcon()), culture.GetDisplayName()));
			}

			// Personality entries carry no icon.
			for (int i = 0; i < selection.CrewMemberData.Personality.Count; i++)
			{
				var temp = selection.CrewMemberData.Personality[i];
				labelValue = "\n".Join(labelValue, temp.GetDisplayName());
			}
			m_Label.text = labelValue;
		}
	}
}
