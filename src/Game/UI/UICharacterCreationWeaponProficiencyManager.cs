/*
 * Rebuilds the proficiency list on every enable by clearing earlier clones and creating one
 * category populator per weapon meta type found in the game data, handing each its meta type.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;

namespace Game.UI {
	// Used only in the character creator, contains the populator used to populate the weapon proficiencies
	public class UICharacterCreationWeaponProficiencyManager : UIPopulator {
		private List<WeaponMetaTypeGameData> m_weaponMetaTypes = new List<WeaponMetaTypeGameData>();

		protected override void OnyxEnable() {
			base.OnyxEnable();
			Repopulate();
		}

		private void Repopulate() {
			ClearClones();
			// Cleared so that entries from an earlier enable don't carry over into this pass.
			m_weaponMetaTypes.Clear();

			ResourceManager.GetGameDataObjects( m_weaponMetaTypes );

			for( int i=0; i < m_weaponMetaTypes.Count; i++ ) {
				UICharacterCreationWeaponProficiencyPopulator populator = ActivateClone<UICharacterCreationWeaponProficiencyPopulator>();		
				populator.WeaponMetaType = m_weaponMetaTypes[i];
			}
		}
	}
}
