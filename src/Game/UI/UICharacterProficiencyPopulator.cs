/*
 * Fills a list with one proficiency line for each proficiency ability a creation character has
 * selected. The list is rebuilt on start and on every change of the parent selection. When
 * m_populateManually is set, neither happens and a caller must invoke Populate itself.
 */
using Game.GameData;
using Onyx;

namespace Game.UI
{
	public class UICharacterProficiencyPopulator : UIParentSelectorListenerPopulator<CharacterCreationCharacter>
	{
		[UnityEngine.SerializeField]
		private bool m_populateManually;

		protected override void OnyxStart()
		{
			base.OnyxStart();

			if (!m_populateManually)
			{
				Repopulate();
			}
		}

		protected override void NotifySelectionChanged(CharacterCreationCharacter selection)
		{
			base.NotifySelectionChanged(selection);

			if (!m_populateManually)
			{
				Repopulate();
			}
		}

		public void Populate(CharacterCreationCharacter character)
		{
			// Resets the clone list to zero entries before activating one clone per selected
			// ability.
			Populate(0);
			if (character == null)
			{
				return;
			}

			for (int i = 0; i < character.AbilitySelectionStates.Count; ++i)
			{
				var selectionState = character.AbilitySelectionStates[i];
				// Selection states of other categories are skipped entirely.
				if (selectionState.Category.Has(Game.GameData.ProgressionCategoryFlag.Proficiency))
				{
					for (int j = 0; j < selectionState.SelectedAbilities.Count; ++j)
					{
						var newProficiencyLine = ActivateClone<UICharacterProficiencyLine>();
						newProficiencyLine.SelectedObject = selectionState.SelectedAbilities[j];
						// Names each clone after its ability so lines can be told apart in the
						// scene hierarchy.
						newProficiencyLine.gameObject.name = "Proficiency_" + selectionState.SelectedAbilities[j].GetName();
					}
				}
			}
		}

		private void Repopulate()
		{
			Populate(ParentSelector.SelectedObject);
		}
	}
}
