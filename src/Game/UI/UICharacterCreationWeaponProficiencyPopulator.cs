/*
 * Shows the proficiency abilities for one weapon meta type, filtered by Style, and hides itself
 * when nothing qualifies. Assigning WeaponMetaType triggers a rebuild. For each weapon type of the
 * meta type, in order, every ability in the proficiencies progression table whose first status
 * effect names that weapon type is tested against the style. Each ability that passes becomes an
 * ability setter clone.
 */
using Game.GameData;
using Onyx;
using System.Linq;
using UnityEngine;

namespace Game.UI {
	public class UICharacterCreationWeaponProficiencyPopulator : UICharacterCreationElement {
		public UIPopulator Populator;
		public UICharacterCreationUnlockCategoryPopulator.Style Style;
		[SerializeField]
		private TMPro.TextMeshPro m_label;

		private WeaponMetaTypeGameData m_weaponMetaType;
		public WeaponMetaTypeGameData WeaponMetaType {
			get { return m_weaponMetaType; }
			set {
				m_weaponMetaType = value;

				// The field is assigned before Repopulate runs because Repopulate reads
				// WeaponMetaType.
				Repopulate();

				if( m_label ) {
					m_label.text = m_weaponMetaType.GetDisplayName();
				}
			}
		}
		
		public bool HideIfEmpty = true;

		private void Repopulate() {
			Populator.ClearClones();

			ClassProgressionTableGameData classTable = ProgressionTableManagerGameData.Instance.ProficienciesProgressionTable;

			for( int i=0; i < WeaponMetaType.WeaponTypes.Count; i++ ) {
				foreach( UnlockableAbility unlockableAbility in classTable.GetAbilities() ) {
					var weaponType = ExtractWeaponType(unlockableAbility);
					if (!DataObject.IsNullOrEmpty(weaponType) && weaponType.Equals(WeaponMetaType.WeaponTypes[i])) {
						// Available means not yet known with requirements met, AlreadyHas means
						// known, Unavailable means requirements not met, and All takes everything.
						// An ability that fails the test for the current style is skipped.
						if (Style == UICharacterCreationUnlockCategoryPopulator.Style.Available && !m_character.CoreData.KnownUnlockables.Contains(unlockableAbility.AddAbility) && unlockableAbility.RequirementsMet(m_character.CoreData)) {
							CreateClone(unlockableAbility);
						}
						else if (Style == UICharacterCreationUnlockCategoryPopulator.Style.AlreadyHas && m_character.CoreData.KnownUnlockables.Contains(unlockableAbility.AddAbility)) {
							CreateClone(unlockableAbility);
						}
						else if (Style == UICharacterCreationUnlockCategoryPopulator.Style.Unavailable && !unlockableAbility.RequirementsMet(m_character.CoreData)) {
							CreateClone(unlockableAbility);
						}
						else if (Style == UICharacterCreationUnlockCategoryPopulator.Style.All ) {
							CreateClone(unlockableAbility);
						}
					}
				}
			}
			if (HideIfEmpty) {
				// With HideIfEmpty set, the whole category disappears when no clones were made.
				this.gameObject.SetActive(Populator.ActiveChildCount > 0);
			}
		}

		private void CreateClone(UnlockableAbility ability) {
			UICharacterCreationWeaponProficiencySetter setter = Populator.ActivateClone<UICharacterCreationWeaponProficiencySetter>();
			setter.SelectedObject = ability;
		}

		// We want to extract the Weapon Type from an unlockable ability. We know that proficiencies will have a single status effect
		private static WeaponTypeGameData ExtractWeaponType(UnlockableAbility unlockableAbility) {
			var genericAbility = unlockableAbility.AddAbility as GenericAbilityGameData;
			if (DataObject.IsNullOrEmpty(genericAbility))
				return null;
			// Only the first status effect is used. An added ability that is not a
			// GenericAbilityGameData, or that has no status effects, yields null and never
			// matches.
			var statusEffect = genericAbility.StatusEffects.FirstOrDefault();
			if (DataObject.IsNullOrEmpty(statusEffect))
				return null;
			return CustomGameDataLookup.GetWeaponTypeGameDataObject(statusEffect.WeaponTypeValue);
		}
	}
}
