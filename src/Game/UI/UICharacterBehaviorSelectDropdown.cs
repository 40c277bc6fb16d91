/*
 * Fills a dropdown with the AI behaviors that are valid for the party member chosen by the parent
 * selector, and marks the behavior already assigned to that member's decision-tree slot. Awake and
 * Enable both rebuild the options from the current selection, so the list is current whenever the
 * widget turns on. The player's pick is stored in m_selectedData and read back through
 * SelectedBehavior. Hovering the dropdown while the AI customizer window is visible shows the
 * picked behavior's description as a tooltip.
 */
using Game;
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	[RequireComponent(typeof(UIDropdownMenu))]
	public class UICharacterBehaviorSelectDropdown : UIParentSelectorListener<CharacterStats>
	{
		private PartyMember m_selectedPartyMember;

		private UIDropdownMenu m_Dropdown;

		private object m_selectedData;

		/// <summary>
		/// Index into the party member's AutoAttackSettings.DecisionTrees array that this dropdown
		/// reflects.
		/// </summary>
		public int AIIndex;

		public CustomAIBehavior SelectedBehavior
		{
			get
			{
				if (m_selectedData == null)
				{
					return null;
				}
				return ((UICharacterBehaviorSelectDropdownData)m_selectedData).Setting;
			}
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			m_Dropdown = GetComponent<UIDropdownMenu>();
			m_Dropdown.OnDropdownOptionChanged += OnDropdownOptionChanged;
			m_Dropdown.OnHovered += OnHovered;
			NotifySelectionChanged(ParentSelector.SelectedObject);
		}

		protected override void OnyxEnable()
		{
			base.OnyxEnable();
			NotifySelectionChanged(ParentSelector.SelectedObject);
		}

		protected override void NotifySelectionChanged(CharacterStats selection)
		{
			if (!selection)
			{
				m_selectedPartyMember = null;
				m_Dropdown.Options = null;
				m_Dropdown.SelectedItem = null;
				m_selectedData = null;
				return;
			}
			m_selectedPartyMember = selection.GetComponent<PartyMember>();
			if ((bool)m_selectedPartyMember)
			{
				SetupOptions(CustomAIBehaviorManager.GetValidBehaviorsForCharacter(selection));
				// A null array or an index at or past its end means this slot has no behavior, so
				// the selection is cleared.
				if (m_selectedPartyMember.AutoAttackSettings.DecisionTrees != null && m_selectedPartyMember.AutoAttackSettings.DecisionTrees.Length > AIIndex)
				{
					CustomAIBehavior behavior = CustomAIBehaviorManager.GetBehavior(m_selectedPartyMember.AutoAttackSettings.DecisionTrees[AIIndex].ID);
					m_selectedData = null;
					for (int i = 0; i < m_Dropdown.Options.Length; i++)
					{
						UICharacterBehaviorSelectDropdownData uICharacterBehaviorSelectDropdownData = (UICharacterBehaviorSelectDropdownData)m_Dropdown.Options[i];
						// This is a reference comparison: an option matches only when it wraps the
						// same behavior object that the manager returns for the stored tree ID.
						if (uICharacterBehaviorSelectDropdownData.Setting == behavior)
						{
							m_selectedData = uICharacterBehaviorSelectDropdownData;
							break;
						}
					}
				}
				else
				{
					m_selectedData = null;
				}
				// The dropdown is told the selection only after the options are rebuilt, so the
				// item it receives is one of the new options or null.
				m_Dropdown.SelectedItem = m_selectedData;
				return;
			}
			m_Dropdown.Options = null;
			m_Dropdown.SelectedItem = null;
			m_selectedData = null;
		}

		private void OnDropdownOptionChanged(object selection)
		{
			m_selectedData = selection;
		}

		private void OnHovered(GameObject go, bool hover)
		{
			if (hover && UISingletonHudWindow<UIAiCustomizerManager>.Instance.IsVisible && m_selectedData != null)
			{
				UISingletonHudWindow<UIAiCustomizerManager>.Instance.SetScriptTooltip(((UICharacterBehaviorSelectDropdownData)m_selectedData).Setting.Description);
			}
		}

		/// <summary>
		/// Each behavior is wrapped with its name and description, and the dropdown displays the
		/// wrapper by its name.
		/// </summary>
		private void SetupOptions(CustomAIBehavior[] behaviors)
		{
			object[] array = new object[behaviors.Length];
			for (int i = 0; i < behaviors.Length; i++)
			{
				array[i] = new UICharacterBehaviorSelectDropdownData(behaviors[i], behaviors[i].Name, behaviors[i].Description);
			}
			m_Dropdown.Options = array;
		}
	}
}
