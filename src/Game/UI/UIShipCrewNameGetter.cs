/*
 * Writes a crew member's name into a TextMeshPro label. It prefers the parent's selected crew
 * instance, then the parent's selected crew data, and finally falls back to the player character's
 * name.
 */
using UnityEngine;
using Onyx;
using TMPro;
using Game.GameData;

namespace Game.UI
{
	[RequireComponent(typeof(TextMeshPro))]
	public class UIShipCrewNameGetter : UIParentShipCrewMemberSelectorListener
	{
		TextMeshPro m_label;

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_label = GetComponent<TextMeshPro>();
		}

		protected override void ReloadCharacter()
		{
			// Checks each source in turn; if none is available the previous text is kept.
			if (ParentInstanceSelector != null && ParentInstanceSelector.SelectedObject != null)
			{
				m_label.text = ParentInstanceSelector.SelectedObject.GetName();
			}
			else if (ParentDataSelector != null && ParentDataSelector.SelectedObject != null)
			{
				// Crew data has no name of its own here, so the name comes from its character
				// stats.
				m_label.text = ParentDataSelector.SelectedObject.CharacterStats.GetDisplayName();
			}
			else if (GameState.PlayerCharacter != null)
			{
				m_label.text = GameState.PlayerCharacter.gameObject.Name();
			}
		}
	}
}
