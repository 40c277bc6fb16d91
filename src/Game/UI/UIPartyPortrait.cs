/*
 * One party member's portrait on the HUD's portrait bar; the pointer sprite marks where an ability
 * bar row opened from it points. Its level-up button opens the level-up of its member when the
 * member's experience allows it.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIPartyPortrait : OnyxBehavior
	{
		public UISprite PointerSprite;
		public UIMultiSpriteImageButton LevelUpButton;

		/// The party member the portrait shows (set by the bar).
		public PartyMember PartyMember { get; set; }

		protected override void OnyxStart()
		{
			base.OnyxStart();
			LevelUpButton.onClick += OnLevelUpClick;
		}

		private void OnLevelUpClick(GameObject sender)
		{
			CharacterStats stats = PartyMember.GetComponent<CharacterStats>();
			if (stats.LevelUpAvailable())
				UICharacterCreationManager.Instance.OpenCharacterCreation(UICharacterCreationManager.CharacterCreationType.LevelUp, PartyMember.gameObject, 0, stats.Level + 1, stats.Experience, false);
		}
	}
}
