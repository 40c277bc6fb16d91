/*
 * Shows how many ability points remain unspent in one selection state, computed as its points
 * minus the abilities already selected. It uses the first selection state whose category contains
 * the active flag. For multiclass characters, that state's class must also equal the first or
 * second class selection. If nothing matches, the label is cleared. The counter updates on enable
 * and on every Ability signal, including the one sent when AbilityCategory is assigned.
 */
using System;
using Game.GameData;
using TMPro;
using UnityEngine;

namespace Game.UI
{
	public class UICharacterCreationAbilitySelectionCounter : UICharacterCreationElement
	{
		[SerializeField]
		public UICharacterCreationAbilityPopulatorManager.ClassOption m_classOption;

		private TextMeshPro m_label;

		/// <summary>
		/// ForcedAbilityCategory is used until AbilityCategory has been assigned once; after that
		/// the assigned value always wins.
		/// </summary>
		public ProgressionCategoryFlag ForcedAbilityCategory = ProgressionCategoryFlag.General;
		private ProgressionCategoryFlag m_abilityCategory = ProgressionCategoryFlag.General;
		private bool m_abilityCategorySet = false;

		public ProgressionCategoryFlag AbilityCategory
		{
			get
			{
				return m_abilityCategory;
			}
			set
			{
				m_abilityCategory = value;
				m_abilityCategorySet = true;

				SignalValueChanged(CharacterCreationValueType.Ability);
			}
		}

		public override void SignalValueChanged(CharacterCreationValueType type)
		{
			base.SignalValueChanged(type);

			if ((type & CharacterCreationValueType.Ability) != 0)
			{
				UpdateCounter();
			}
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			UpdateCounter();
		}

		void UpdateCounter()
		{
			foreach (var selectionState in m_character.AbilitySelectionStates)
			{
				ProgressionCategoryFlag flagToUse = m_abilityCategorySet ? AbilityCategory : ForcedAbilityCategory;
				if (selectionState.Category.Has(flagToUse))
				{
					// Parse multiclass
					if (m_character.IsMulticlassCharacter)
					{
						// Single-class characters skip this switch, so the class option only
						// matters for multiclass characters.
						switch (m_classOption)
						{
							case UICharacterCreationAbilityPopulatorManager.ClassOption.FirstClass:
							{
								if (m_character.ClassSelections.Length > 0 && m_character.ClassSelections[0] == selectionState.CharacterClass)
								{
									this.PopulateLabel(selectionState);
								}
								else
								{
									// Not our character class, keep looking for another selection state
									continue;
								}
								break;
							}
							case UICharacterCreationAbilityPopulatorManager.ClassOption.SecondClass:
							{
								if (m_character.ClassSelections.Length > 1 && m_character.ClassSelections[1] == selectionState.CharacterClass)
								{
									this.PopulateLabel(selectionState);
								}
								else
								{
									// Not our character class, keep looking for another selection state
									continue;
								}
								break;
							}
							default:
							{
								this.PopulateLabel(selectionState);
								break;
							}
						}
					}
					else
					{
						this.PopulateLabel(selectionState);
					}
					// The first matching state ends the search, so later states with the same
					// category are never shown.
					return;
				}
			}

			if (m_label == null)
			{
				m_label = GetComponent<TextMeshPro>();
			}
			m_label.text = string.Empty;
		}

		void PopulateLabel(UICharacterCreationManager.AbilitySelectionState selectionState)
		{
			if (m_label == null)
			{
				m_label = GetComponent<TextMeshPro>();
			}

			// For example, a state with 3 points and 1 selected ability shows "2".
			m_label.text = (selectionState.Points - selectionState.SelectedAbilities.Count).ToString();
		}
	}
}
