/*
 * Marks whether the character being created comes from an import, then advances character creation
 * to its next controller.
 */
using Game;
using Game.UI;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationImportModeButton : Onyx.OnyxBehavior
	{
		public enum ImportMode
		{
			Import,
			FromScratch
		}
		public ImportMode Mode;
		void OnClick()
		{
			UICharacterCreationManager.Instance.SelectedObject.IsFromImportedCharacter = Mode == ImportMode.Import;
			UICharacterCreationManager.Instance.NextController();
		}
	}
}
