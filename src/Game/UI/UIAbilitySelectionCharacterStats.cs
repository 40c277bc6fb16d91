/*
 * Exposes the CharacterStats component of UICharacterCreationManager's target character, fetched
 * anew on each read; nothing in this class triggers the change event.
 */
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	public class UIAbilitySelectionCharacterStats : OnyxBehavior, ISelectAnObject<CharacterStats>
	{
		private OnyxEvent m_onSelectedCharacterStatsChanged = new OnyxEvent();

		public CharacterStats SelectedObject
		{
			get { return UICharacterCreationManager.Instance.TargetCharacter.GetComponent<CharacterStats>(); }
		}

		public OnyxEvent OnSelectedObjectChanged { get { return m_onSelectedCharacterStatsChanged; } }
	}
}
