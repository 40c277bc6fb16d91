/*
 * Rebuilds a list of level-1 ability category entries whenever the class or subclass selection
 * changes. It picks the class for the current creation stage and looks up that class's progression
 * table. For each ability point unlock at level 1, it activates an Unlock-style category clone,
 * preceded by an AutoGrant clone when m_includeAutoGrants is set.
 */
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIPopulator))]
	public class UICharacterCreationFirstLevelAbilityCategoryPopulator : UICharacterCreationElement
	{
		private UIPopulator m_populator;
		[SerializeField]
		private bool m_includeAutoGrants = true;
		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			base.SignalValueChanged(type);
			// Bitwise flag test: a signal carrying neither flag leaves existing clones untouched.
			if ((type & (CharacterCreationValueType.Class | CharacterCreationValueType.Subclass)) == 0)
				return;
			if (m_populator == null)
			{
				m_populator = GetComponent<UIPopulator>();
			}
			// Clears before rebuilding, so entries never pile up; if no class resolves, the list
			// stays empty.
			m_populator.ClearClones();
			CharacterClassGameData activeClass;
			// On a multiclass character's ability stages, the first or second class is used. The
			// Length check guards the second index, and any other case falls back to the last
			// class selected.
			if (m_character.IsMulticlassCharacter && m_characterCreationStage == UICharacterCreationController.ControllerType.Cre_AbilitiesClass1 && !m_character.ClassSelections[0].IsNullOrEmpty())
				activeClass = m_character.ClassSelections[0];
			else if (m_character.IsMulticlassCharacter && m_characterCreationStage == UICharacterCreationController.ControllerType.Cre_AbilitiesClass2 && m_character.ClassSelections.Length>1 && !m_character.ClassSelections[1].IsNullOrEmpty())
				activeClass = m_character.ClassSelections[1];
			else
				activeClass = m_character.LastClassSelection;
			if (activeClass != null)
			{
				var progression = ProgressionTableManagerGameData.Instance.GetClassProgressionTable(activeClass);
				if (!progression.IsNullOrEmpty() && progression.AbilityPointUnlocks != null)
				{
					for (int i = 0; i < progression.AbilityPointUnlocks.Length; i++)
					{
						var pointUnlock = progression.AbilityPointUnlocks[i];
						// Other levels are skipped, so several level-1 entries each add their own
						// clones.
						if (pointUnlock.Level == 1)
						{
							if (m_includeAutoGrants)
							{
								var autogrant = m_populator.ActivateClone<UICharacterCreationUnlockCategoryPopulator>();
                                autogrant.Load(progression, pointUnlock.Categories, ProgressionUnlockStyle.AutoGrant, 1);
							}
							var unlock = m_populator.ActivateClone<UICharacterCreationUnlockCategoryPopulator>();
                            unlock.Load(progression, pointUnlock.Categories, ProgressionUnlockStyle.Unlock, 1);
						}
					}
				}
			}
		}
	}
}
