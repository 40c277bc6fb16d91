/*
 * Displays one proficiency ability as a button with its icon and tooltip, and locks the button
 * when the character already knows the ability or lacks its requirements. On selection it shows
 * the ability in the owner's description window. Where the ability maps to an item in the global
 * proficiency display table, a right-click on the button's collider opens that item in the
 * inspector.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI {
	public class UICharacterCreationWeaponProficiencySetter : UICharacterCreationAbilitySetter {
		[SerializeField]
		private UISprite m_sprite;

		private EquippableGameData m_equippable;

		private UIMultiSpriteImageButton m_msb;
		private UIEventListener m_listener;

		public override void ReloadAbility() {
			base.ReloadAbility();

			if (m_msb == null) {
				m_msb = GetComponent<UIMultiSpriteImageButton>();
			}
			// The right-click handler is attached only once; the cached listener stops later
			// reloads from adding it again.
			if (m_msb != null && m_listener == null) {
				m_listener = UIEventListener.Get(m_msb.Collider);
				m_listener.onRightClick+= OnColliderRightClick;
			}
			// right now we only use this data model for proficiencies
			m_equippable = EquippableGameData.Empty;
			GenericAbilityGameData gaga =  SelectedObject.AddAbility as GenericAbilityGameData; 
			if (m_sprite) {
				SpriteKey directSpriteKey = gaga.GetSpriteIcon();
				directSpriteKey.CopyDataToSprite(m_sprite);
				UIActionBarTooltipTrigger tooltipTrigger = m_sprite.GetComponent<UIActionBarTooltipTrigger>();
				if (tooltipTrigger) {
					// for proficiencies, we actually want the ability item tooltip but with the item pertaining to the proficiency
					m_equippable = GetEquippableFromAbility(gaga);
					if (!DataObject.IsNullOrEmpty(m_equippable)) {
						tooltipTrigger.SetText(gaga.GetDisplayName() + "\n" + GuiStringTable.RightClickForDetails());
					}
					else {
						tooltipTrigger.SetText(gaga.GetDisplayName());
					}
				}
			}
			if (m_msb) {
				// here, either if we know this already, or we don't have the requirements, we lock
				bool isLocked = m_character.CoreData.KnownUnlockables.Contains(SelectedObject.AddAbility) || !SelectedObject.RequirementsMet(m_character.CoreData);
				m_msb.SetEnabled(!isLocked);
			}
		}

		public override void Set() {
			base.Set();

			GenericAbilityGameData ga =  SelectedObject.AddAbility as GenericAbilityGameData; 
			Owner.DescriptionWindow.Set(ga);
		}

		private void OnColliderRightClick(GameObject go) {
			if (!DataObject.IsNullOrEmpty(m_equippable)) {				
				UIItemInspectManager.Examine(m_equippable);
			}
		}

		private EquippableGameData GetEquippableFromAbility(GenericAbilityGameData ability) {
			for (int i = 0; i < GlobalReferencesGameData.Instance.ProfiencyEquippableDisplays.Length; i++) {
				// The first table entry whose ability equals this one supplies the item; with no
				// match, null is returned.
				if (GlobalReferencesGameData.Instance.ProfiencyEquippableDisplays[i].ProfiencyAbility.Equals(ability)) {
					EquippableGameData ed = GlobalReferencesGameData.Instance.ProfiencyEquippableDisplays[i].ItemReference;
					return ed;
				}
			}
			return null;
		}
	}
}
