/*
 * The character sheet window of one party member (SelectedObject). TryToSelectCharacter moves the
 * selection through the active party, forwards or backwards, wrapping around.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterSheetManager : UISingletonHudWindow<UICharacterSheetManager>, ISelectAnObjectMutable<CharacterStats>
	{
		public UICharacterSheetManager()
		{
			WindowType = Game.GameData.WindowType.CharacterSheet;
		}

		private CharacterStats m_selected;
		private readonly OnyxEvent m_onSelectedObjectChanged = new OnyxEvent();

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedObjectChanged; } }

		public CharacterStats SelectedObject
		{
			get { return m_selected; }
			set
			{
				if (m_selected == value)
					return;
				m_selected = value;
				m_onSelectedObjectChanged.Trigger();
			}
		}

		/// Selects the party member at index, or (with index below zero) the next or previous one
		/// from the current selection. Returns false when the party is empty.
		public bool TryToSelectCharacter(int index, bool previous, bool next)
		{
			if (PartyManager.Instance == null)
				return false;
			List<PartyMember> party = PartyManager.Instance.GetActivePrimaryPartyMembers();
			if (party.Count == 0)
				return false;
			if (index < 0)
			{
				int current = party.FindIndex(m => m != null && m.GetComponent<CharacterStats>() == m_selected);
				index = current < 0 ? 0 : current + (next ? 1 : previous ? -1 : 0);
			}
			index = ((index % party.Count) + party.Count) % party.Count;
			SelectedObject = party[index].GetComponent<CharacterStats>();
			return true;
		}

		protected override void Show()
		{
			base.Show();
			if (m_selected == null)
				TryToSelectCharacter(0, false, false);
		}
	}
}
