/*
 * Fills the level-up summary labels for the current character: a headline with name and level, a
 * skills line, an optional power level line, a class abilities line and an optional weapon
 * proficiency points line. Each label is skipped when unassigned, and nothing happens without a
 * character.
 */
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game.UI {
	public class UILevelUpNotification : UICharacterCreationElement {
		[SerializeField]
		private TMPro.TextMeshPro m_characterLevelUpLabel;

		[SerializeField]
		private TMPro.TextMeshPro m_skillsLabel;

		[SerializeField]
		private TMPro.TextMeshPro m_powerLevelLabel;

		[SerializeField]
		private TMPro.TextMeshPro m_abilitiesLabel;

		[SerializeField]
		private TMPro.TextMeshPro m_proficiencyLabel;

		public void UpdateLabels() {
			if( m_character == null ) {
				return;
			}

			if (m_characterLevelUpLabel != null) {
				m_characterLevelUpLabel.text = GuiStringTable.Format(4281,
					new object[] {IDisplayNameUtilities.GetName(m_character), m_character.GetCharacterLevel()}
				);
			}

			if (m_skillsLabel != null) {
				m_skillsLabel.text = " • " + GuiStringTable.GetText(4285);
			}

			// Computed once because it drives both the power level line's visibility and the
			// choice of abilities string.
			bool characterLeveledPowerLevel = m_character.DoesPowerLevelIncreasesAtCurrentLevel();
			if (m_powerLevelLabel != null) {
				if (characterLeveledPowerLevel) {
					m_powerLevelLabel.gameObject.SetActive(true);
					m_powerLevelLabel.text = " • " + GuiStringTable.GetText(3979);
				}
				else {
					m_powerLevelLabel.gameObject.SetActive(false);
				}
			}

			if (m_abilitiesLabel != null) {
				string primary = string.Empty;
				string secondary = string.Empty;

				CharacterClassGameData primaryCharacterClass = CharacterClassGameData.Empty;
				CharacterClassGameData secondaryCharacterClass = CharacterClassGameData.Empty;
				m_character.GetPrimarySecondaryClasses(out primaryCharacterClass, out secondaryCharacterClass);

				primary = primaryCharacterClass.GetDisplayName();

				// There are four string choices. Multiclass characters get a two-class format and
				// single-class ones a one-class format, each with a variant for levels that also
				// raise power level.
				if (m_character.IsMulticlassCharacter) {
					secondary = secondaryCharacterClass.GetDisplayName();
					if (characterLeveledPowerLevel) {
						m_abilitiesLabel.text = " • " + GuiStringTable.Format(4284, new object[] { primary, secondary });
					} else {
						m_abilitiesLabel.text = " • " + GuiStringTable.Format(4283, new object[] { primary, secondary });
					}
				} else {
					if (characterLeveledPowerLevel) {
						m_abilitiesLabel.text = " • " + GuiStringTable.Format(4514, new object[] { primary });
					} else {
						m_abilitiesLabel.text = " • " + GuiStringTable.Format(4282, new object[] { primary });
					}
				}
			}

			if (m_proficiencyLabel != null) {
				int pointsToGrant = CharacterProgressionGameData.Instance.GetWeaponProficiencyPoints(m_character);

				// The proficiency line appears only when at least one point is granted. The count
				// is inserted into the looked-up text using the current culture's formatting.
				if (pointsToGrant > 0) {
					m_proficiencyLabel.gameObject.SetActive(true);
					m_proficiencyLabel.text = string.Format(TextUtils.CurrentCulture, " • " + GuiStringTable.GetText(4286), pointsToGrant);
				}
				else {
					m_proficiencyLabel.gameObject.SetActive(false);
				}
			}
		}
	}
}
