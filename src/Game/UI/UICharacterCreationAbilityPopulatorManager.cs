/*
 * Keeps a set of ability populators filled with rows for one character class during character
 * creation. The class comes from a forced reference or from the character's first or second class
 * selection. Setting it repopulates, passes the class to every populator and retitles the window.
 * Repopulate either lists what the player already picked, or lists every progression-table ability
 * that passes ValidateAbility and the populator's filters. Enabling the component runs Repopulate,
 * and class or subclass change signals re-resolve the class before repopulating.
 */
using System;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilityPopulatorManager : UICharacterCreationElement
	{
		/// <summary>
		/// Chooses which class selection RefreshClass reads. In selected-only mode, None also turns
		/// off the per-class filter, so every picked ability is listed.
		/// </summary>
		public enum ClassOption
		{
			None,
			FirstClass,
			SecondClass
		}

		[SerializeField]
		CharacterClassGameDataReference m_forcedCharacterClass = default(CharacterClassGameDataReference);

		[Header("Sub-populators")]
		[SerializeField]
		UICharacterCreationAbilityPopulator[] m_unlockPopulators = default(UICharacterCreationAbilityPopulator[]);

		[Header("Class Window Title")]
		[SerializeField]
		TMPro.TextMeshPro m_windowTitle = default(TMPro.TextMeshPro);

		[Header("Options")]
		[Tooltip("Displays abilities that the player has selected, rather than the ones they could potentially select.")]
		[SerializeField]
		bool m_selectedAbilitiesOnly = default(bool);
		[SerializeField]
		ClassOption m_classOption = default(ClassOption);
		[Tooltip("Ensures that only abilities that the player can actually select at this time are displayed.")]
		[SerializeField]
		bool m_validateAbilities = true;

		CharacterClassGameData m_characterClass = CharacterClassGameData.Empty;
		/// <summary>
		/// Reading an empty class calls RefreshClass, which may assign through the setter, so a get
		/// can repopulate as a side effect.
		/// </summary>
		public CharacterClassGameData CharacterClass
		{
			get
			{
				if (DataObject.IsNullOrEmpty(m_characterClass))
				{
					RefreshClass();
				}
				return m_characterClass;
			}
			set
			{
				if (value == null)
				{
					m_characterClass = CharacterClassGameData.Empty;
				}

				// Repopulating, updating the sub-populators and retitling happen only when the
				// class actually changes.
				if (!m_characterClass.Equals(value))
				{
					m_characterClass = value;
					Repopulate();

					for (int i = 0; i < m_unlockPopulators.Length; ++i)
					{
						m_unlockPopulators[i].CharacterClass = m_characterClass;
					}

					if (m_windowTitle && !DataObject.IsNullOrEmpty(m_characterClass))
					{
						SetWindowTitle(GuiStringTable.Format(2651, new object[] { m_characterClass.GetDisplayName((Gender) m_character.Gender) }));
					}
				}
			}
		}

		ClassProgressionTableGameData m_progressionTable
		{
			get
			{
				// Falls back to the Empty class's table when no class has been resolved.
				return ProgressionTableManagerGameData.Instance.GetClassProgressionTable(CharacterClass == null ? CharacterClassGameData.Empty : CharacterClass);
			}
		}
		
		void Repopulate()
		{
			// Resolve the class before clearing any populator, as resolving it may repopulate.
			ClassProgressionTableGameData progressionTable = m_selectedAbilitiesOnly ? null : m_progressionTable;
			for (int i = 0; i < m_unlockPopulators.Length; ++i)
			{
				UICharacterCreationAbilityPopulator populator = m_unlockPopulators[i];
				ProgressionCategoryFlag category = populator.ProgressionCategory;
				// Each populator is cleared before it is refilled, so repeated calls never
				// duplicate rows.
				populator.ClearClones();

				// Populate the active unlocks by searching for unlockables the player selected in a given category
				if (m_selectedAbilitiesOnly)
				{
					// The selected class. This value is ignored unless a specific class option has been specified.
					CharacterClassGameData characterClass = CharacterClassGameData.Empty;
					if (m_classOption != ClassOption.None)
					{
						characterClass = m_characterClass;
					}

					// Search for chosen class abilities
					if (populator.AutoGrantsOnly)
					{
						// Auto-granted abilities marked HideFromUI are skipped even when they
						// match the class.
						for (int j = 0; j < m_character.AutoGrantedAbilities.Count; ++j)
						{
							if (m_classOption == ClassOption.None || m_character.AutoGrantedAbilities[j].IsClassAbility(characterClass))
							{
								if (m_character.AutoGrantedAbilities[j].HideFromUI())
								{
									continue;
								}

								UICharacterCreationAbilityLine newLine = populator.ActivateClone<UICharacterCreationAbilityLine>();
								newLine.SelectedObject = m_character.AutoGrantedAbilities[j];
							}
						}
					}
					// Search for selected abilities in the specified ability category
					else
					{
						for (int j = 0; j < m_character.AbilitySelectionStates.Count; ++j)
						{
							var selectionState = m_character.AbilitySelectionStates[j];
							// A selection state fills this populator when the state's category
							// flags contain the populator's category.
							if (selectionState.Category.Has(category))
							{
								for (int k = 0; k < selectionState.SelectedAbilities.Count; ++k)
								{
									if (m_classOption == ClassOption.None || selectionState.SelectedAbilities[k].IsClassAbility(characterClass))
									{
										UICharacterCreationAbilityLine newLine = populator.ActivateClone<UICharacterCreationAbilityLine>();
										newLine.SelectedObject = selectionState.SelectedAbilities[k];
									}
								}
							}
						}
					}
				}
				// Populate all ability categories that pass validation
				else
				{
					// Every table ability is offered to every populator. Category match and
					// ValidateAbility decide where it appears, so one ability can produce rows in
					// several populators.
					foreach (var ability in progressionTable.GetAbilities())
					{
						if (ability.Category.Has(category) && ValidateAbility(ability, populator))
						{
							UICharacterCreationAbilityLine newLine = populator.ActivateClone<UICharacterCreationAbilityLine>();
							newLine.SelectedObject = ability;
						}
					}
				}

				// A populator that received no rows is hidden.
				populator.gameObject.SetActive(populator.ActiveChildCount > 0);
			}
		}

		void RefreshClass()
		{
			// A forced class overrides the class option entirely.
			if (!m_forcedCharacterClass.IsEmpty())
			{
				CharacterClass = m_forcedCharacterClass.Data;
			}
			else
			{
				// With ClassOption.None and no forced class, nothing is assigned and the previous
				// class stays.
				switch (m_classOption)
				{
					case ClassOption.FirstClass:
						// Players only have a class option if they're multiclass characters, but this is sometimes forced.
						if (m_character.ClassSelections.Length > 0 && m_character.ClassSelections[0] != null)
						{
							CharacterClass = m_character.ClassSelections[0];
						}
						else
						{
							CharacterClass = CharacterClassGameData.Empty;
						}
						break;
					case ClassOption.SecondClass:
						// Unlike the first-class branch, this one also requires the character to
						// be multiclass.
						if (m_character.IsMulticlassCharacter && m_character.ClassSelections.Length > 1 && m_character.ClassSelections[1] != null)
						{
							CharacterClass = m_character.ClassSelections[1];
						}
						else
						{
							CharacterClass = CharacterClassGameData.Empty;
						}
						break;
				}
			}
		}

		/// <summary>
		/// Checks run in order, and the first failure rejects the ability. The requirement and
		/// visibility checks apply only while m_validateAbilities is on. IgnoreVisibility lets a
		/// populator skip just the visibility check.
		/// </summary>
		private bool ValidateAbility(UnlockableAbility ability, UICharacterCreationAbilityPopulator populator)
		{
			if (m_validateAbilities && !ability.RequirementsMet(m_character.CoreData))
			{
				return false;
			}

			if (m_validateAbilities && !ScriptManager.EvaluateExpressionForProgressionTable(ability.Prerequisites.VisibilityConditional, Owner.SelectedObject.CoreData) && !populator.IgnoreVisibility)
			{
				return false;
			}

			if (populator.ExcludeAutoGrants && ability.UnlockStyle == ProgressionUnlockStyle.AutoGrant)
			{
				return false;
			}

			if (populator.AutoGrantsOnly && ability.UnlockStyle != ProgressionUnlockStyle.AutoGrant)
			{
				return false;
			}

			if (populator.ExcludeSubclassAbilities && ability.IsSubclassAbility)
			{
				return false;
			}

			if (populator.SubclassAbilitiesOnly && !ability.IsSubclassAbility)
			{
				return false;
			}

			// Only unlocks that are GenericAbilityGameData can be rejected as passive; other
			// unlock kinds pass this check.
			GenericAbilityGameData gad = ability.AddAbility as GenericAbilityGameData;
			if (populator.ExcludePassives && gad != null && gad.IsPassive)
			{
				return false;
			}

			return true;
		}

		private void SetWindowTitle(string text)
		{
			// Override the window's name, then update the value on the static window title.
			Owner.OverrideControllerTitle = text;
			m_windowTitle.text = text;
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			// Visibility is first restored from rows already present, then Repopulate rebuilds the
			// rows and sets it again.
			for (int i = 0; i < m_unlockPopulators.Length; ++i)
			{
				m_unlockPopulators[i].gameObject.SetActive(m_unlockPopulators[i].ActiveChildCount > 0);
			}

			Repopulate();
		}

		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			base.SignalValueChanged(type);

			// Only class or subclass changes rebuild the lists; ability selection signals alone do
			// not.
			var mask = CharacterCreationValueType.Class | CharacterCreationValueType.Subclass;
			if ((type & mask) != 0)
			{
				RefreshClass();
				Repopulate();
			}
		}
	}
}
