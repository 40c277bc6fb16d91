/*
 * Drives one editable row of the AI behavior editor, showing a single AIActionSet: its action (an
 * ability package, an ability, a consumable or a bare action type), its targeting filter and its
 * targeting preference. The owning UIBehaviorActionSetItemGrid calls SetActionSet and then
 * SetIndex. SetActionSet picks one of the Set* methods, and each of those writes the choice into
 * the action set before it redraws the button label, icon, tooltips and both dropdowns from the
 * set's current targeting data. Dropdown handlers write the chosen value back and call
 * ValidateTargetingData. Move and delete buttons hand the request to the parent grid, which
 * changes its list and rebuilds all rows.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class UIBehaviorActionSetGridItem : MonoBehaviour
	{
		public TMPro.TextMeshPro NumberLabel;
		public UIMultiSpriteImageButton ActionButton;
		public UISprite ActionIcon;
		public UIMultiSpriteImageButton TargetFilterButton;
		public UIMultiSpriteImageButton TargetPreferenceButton;
		public UIDropdownMenu TargetingFilterDropdown;
		public UIDropdownMenu PreferenceDropdown;
		public List<UIEditButton> EditButtons;

		/// <summary>
		/// The action set this row edits; the Set* methods and dropdown handlers write straight
		/// into it.
		/// </summary>
		private AIActionSet m_actionSet;
		/// <summary>
		/// Grid that owns this row; edit buttons forward reorder and delete requests here.
		/// </summary>
		private UIBehaviorActionSetItemGrid m_parent;

		/// <summary>
		/// Subscribes every control once per instance. The handlers all read or write m_actionSet,
		/// so they need SetActionSet to have run before any control is used.
		/// </summary>
		private void Awake()
		{
			ActionButton.onClick += OnAbilityButtonPressed;
			TargetFilterButton.onClick += OnTargetFilterButtonPressed;
			TargetPreferenceButton.onClick += OnTargetPreferenceButtonPressed;
			PreferenceDropdown.OnDropdownOptionChanged += OnPreferenceChanged;
			TargetingFilterDropdown.OnDropdownOptionChanged += OnTargetingFilterChanged;
			for (int i = 0; i < EditButtons.Count; i++)
			{
				EditButtons[i].OnEditButtonClicked += OnEditButtonClicked;
			}
		}

		/// <summary>
		/// An ability package takes priority: when one is set, its base ability is returned,
		/// otherwise the plain ability reference.
		/// </summary>
		public GenericAbilityGameData GetAbility()
		{
			return (DataObject.IsNullOrEmpty(m_actionSet.AbilityPackageReference) ? m_actionSet.AbilityReference : m_actionSet.AbilityPackageReference.BaseAbilityReference);
		}

		public ConsumableGameData GetConsumable()
		{
			return m_actionSet.ConsumableReference;
		}

		public CustomAIActionType GetActionType()
		{
			return m_actionSet.ActionType;
		}

		public CustomAITargetingFilterGameData GetPreference()
		{
			return m_actionSet.TargetingFilter;
		}

		/// <summary>
		/// The editor's current behavior decides editability, so a read-only behavior gets disabled
		/// buttons and dropdowns and hidden edit buttons. The display branch follows a fixed
		/// precedence of package, ability, consumable, then bare action type. For example, a set
		/// holding both a package and an ability shows the package. Each Set* call also stores its
		/// value back into the set.
		/// </summary>
		public void SetActionSet(UIBehaviorActionSetItemGrid parent, AIActionSet actionSet)
		{
			m_parent = parent;
			m_actionSet = actionSet;
			bool canEdit = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit;
			ActionButton.SetEnabled(canEdit);
			TargetingFilterDropdown.Enabled = canEdit;
			PreferenceDropdown.Enabled = canEdit;
			TargetFilterButton.SetEnabled(canEdit);
			TargetPreferenceButton.SetEnabled(canEdit);
			for (int i = 0; i < EditButtons.Count; i++)
			{
				EditButtons[i].gameObject.SetActive(canEdit);
			}
			if (!DataObject.IsNullOrEmpty(actionSet.AbilityPackageReference))
			{
				SetAbilityPackage(actionSet.AbilityPackageReference);
			}
			else if (!DataObject.IsNullOrEmpty(actionSet.AbilityReference))
			{
				SetAbility(actionSet.AbilityReference);
			}
			else if (!DataObject.IsNullOrEmpty(actionSet.ConsumableReference))
			{
				SetConsumable(actionSet.ConsumableReference);
			}
			else
			{
				SetAction(actionSet.ActionType);
			}
		}

		/// <summary>
		/// Shows the zero-based index one-based, so index 0 becomes "1.".
		/// </summary>
		public void SetIndex(int index)
		{
			NumberLabel.text = (index + 1) + ".";
		}

		/// <summary>
		/// Duplicate buttons are skipped and keep their state. The parent passes false when it
		/// holds only one set, so a lone row can't be moved or deleted.
		/// </summary>
		public void SetNonDuplicateEditButtonsEnabled(bool enabled)
		{
			for (int i = 0; i < EditButtons.Count; i++)
			{
				if (EditButtons[i].Type != UIEditButton.EditButtonType.Duplicate)
				{
					EditButtons[i].SetEnabled(enabled);
				}
			}
		}

		/// <summary>
		/// Hands this row to the editor's ability picker window.
		/// </summary>
		public void OnAbilityButtonPressed(object obj)
		{
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.AbilityListPickerWindow.Show(this, false);
		}

		/// <summary>
		/// Hands this row to the editor's target filter picker window.
		/// </summary>
		public void OnTargetFilterButtonPressed(object obj)
		{
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.TargetFilterPickerWindow.Show(this);
		}

		/// <summary>
		/// Hands this row to the editor's target preference picker window.
		/// </summary>
		public void OnTargetPreferenceButtonPressed(object obj)
		{
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.TargetPreferencePickerWindow.Show(this);
		}

		/// <summary>
		/// Unsubscribes first so one subscription serves one selection. Only the first selected
		/// ability is used. A cancel or an empty list leaves the set unchanged. The `as` cast
		/// passes null to SetAbility when AddAbility is not a GenericAbilityGameData.
		/// </summary>
		private void OnAbilitySelectionClosed(List<UnlockableAbility> selectedAbilities, UIAbilitySelectionManager.AbilitySelectionResult selectionResult)
		{
			UISingletonHudWindow<UIAbilitySelectionManager>.Instance.OnAbilitySelectionsComplete -= OnAbilitySelectionClosed;
			if (selectionResult != UIAbilitySelectionManager.AbilitySelectionResult.Canceled && selectedAbilities.Count > 0)
			{
				SetAbility(selectedAbilities[0].AddAbility as GenericAbilityGameData);
			}
		}

		/// <summary>
		/// Stores the action type, then builds the label from string table entries. Weapon swaps
		/// format entry 305 with the set number 1 to 4 and share one icon, and Attack uses entry
		/// 306. Any other action type keeps the previous label text and copies a default SpriteKey
		/// to the icon.
		/// </summary>
		public void SetAction(CustomAIActionType actionType)
		{
			m_actionSet.SetActionType(actionType);
			SpriteKey spriteKey = default(SpriteKey);
			switch (actionType)
			{
				case CustomAIActionType.SwapToWeaponSetOne:
					ActionButton.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 1);
					spriteKey = Onyx.SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
					break;
				case CustomAIActionType.SwapToWeaponSetTwo:
					ActionButton.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 2);
					spriteKey = Onyx.SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
					break;
				case CustomAIActionType.SwapToWeaponSetThree:
					ActionButton.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 3);
					spriteKey = Onyx.SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
					break;
				case CustomAIActionType.SwapToWeaponSetFour:
					ActionButton.TextLabel.text = string.Format(StringTableManager.GetText(StringTableType.CustomAI, 305), 4);
					spriteKey = Onyx.SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_swap_weapons");
					break;
				case CustomAIActionType.Attack:
					ActionButton.TextLabel.text = StringTableManager.GetText(StringTableType.CustomAI, 306);
					spriteKey = Onyx.SingletonBehavior<UIAtlasManager>.Instance.GetKeyForDynamicSprite(DynamicAtlasType.SpellAbilityIcons, "ai_action_attack");
					break;
			}
			// The action tooltip is cleared with null, since a bare action type has no data object
			// to describe.
			spriteKey.CopyDataToSprite(ActionIcon);
			UITooltipContentTrigger actionTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(ActionButton.gameObject);
			actionTooltip.SetTooltipContent(null);
			// Filter options depend on the action type. The preference options are then derived
			// from the set's current filter, so the filter must be shown first.
			TargetingFilterDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetFiltersForAction(actionType).ToArray();
			TargetingFilterDropdown.SelectedItem = m_actionSet.TargetingFilter;
			TargetFilterButton.TextLabel.text = m_actionSet.TargetingFilter.GetDisplayString();
			UITooltipContentTrigger filterTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetFilterButton.gameObject);
			filterTooltip.SetTooltipContent(m_actionSet.TargetingFilter);
			PreferenceDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_actionSet.TargetingFilter).ToArray();
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
			TargetPreferenceButton.TextLabel.text = m_actionSet.TargetingPreference.GetDisplayString();
			UITooltipContentTrigger preferenceTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetPreferenceButton.gameObject);
			preferenceTooltip.SetTooltipContent(m_actionSet.TargetingPreference);
		}

		/// <summary>
		/// Stores the consumable, then shows it. A null consumable gives an empty label and
		/// SpriteKey.Empty. Filter options come from the consumable, and preference options from
		/// the resulting filter.
		/// </summary>
		public void SetConsumable(ConsumableGameData consumableGameData)
		{
			m_actionSet.SetConsumable(consumableGameData);
			ActionButton.TextLabel.text = ((consumableGameData != null) ? consumableGameData.GetDisplayName() : string.Empty);
			SpriteKey spriteKey = ((consumableGameData != null) ? consumableGameData.GetSpriteIcon() : SpriteKey.Empty);
			spriteKey.CopyDataToSprite(ActionIcon);
			UITooltipContentTrigger actionTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(ActionButton.gameObject);
			actionTooltip.SetTooltipContent(consumableGameData);
			TargetingFilterDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingFiltersForConsumable(consumableGameData).ToArray();
			TargetingFilterDropdown.SelectedItem = m_actionSet.TargetingFilter;
			TargetFilterButton.TextLabel.text = m_actionSet.TargetingFilter.GetDisplayString();
			UITooltipContentTrigger filterTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetFilterButton.gameObject);
			filterTooltip.SetTooltipContent(m_actionSet.TargetingFilter);
			PreferenceDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_actionSet.TargetingFilter).ToArray();
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
			TargetPreferenceButton.TextLabel.text = m_actionSet.TargetingPreference.GetDisplayString();
			UITooltipContentTrigger preferenceTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetPreferenceButton.gameObject);
			preferenceTooltip.SetTooltipContent(m_actionSet.TargetingPreference);
		}

		/// <summary>
		/// An ability that belongs to a package is routed to SetAbilityPackage, so the set stores
		/// the package rather than the bare ability. GetAbility then returns the package's base
		/// ability. A null ability gives an empty label and icon.
		/// </summary>
		public void SetAbility(GenericAbilityGameData genericAbilityGameData)
		{
			CustomAIAbilityPackageGameData abilityPackage = CustomAIBehaviorManager.GetAbilityPackage(genericAbilityGameData);
			if (abilityPackage != null)
			{
				SetAbilityPackage(abilityPackage);
				return;
			}
			m_actionSet.SetAbility(genericAbilityGameData);
			ActionButton.TextLabel.text = ((genericAbilityGameData != null) ? genericAbilityGameData.GetDisplayName() : string.Empty);
			SpriteKey spriteKey = ((genericAbilityGameData != null) ? genericAbilityGameData.GetSpriteIcon() : SpriteKey.Empty);
			spriteKey.CopyDataToSprite(ActionIcon);
			UITooltipContentTrigger actionTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(ActionButton.gameObject);
			actionTooltip.SetTooltipContent(genericAbilityGameData);
			TargetingFilterDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingFiltersForAbility(genericAbilityGameData).ToArray();
			TargetingFilterDropdown.SelectedItem = m_actionSet.TargetingFilter;
			TargetFilterButton.TextLabel.text = m_actionSet.TargetingFilter.GetDisplayString();
			UITooltipContentTrigger filterTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetFilterButton.gameObject);
			filterTooltip.SetTooltipContent(m_actionSet.TargetingFilter);
			PreferenceDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_actionSet.TargetingFilter).ToArray();
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
			TargetPreferenceButton.TextLabel.text = m_actionSet.TargetingPreference.GetDisplayString();
			UITooltipContentTrigger preferenceTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetPreferenceButton.gameObject);
			preferenceTooltip.SetTooltipContent(m_actionSet.TargetingPreference);
		}

		/// <summary>
		/// Stores the package but displays its base ability: label, icon, tooltip and filter
		/// options all come from BaseAbilityReference.
		/// </summary>
		public void SetAbilityPackage(CustomAIAbilityPackageGameData abilityPackageGameData)
		{
			m_actionSet.SetAbilityPackage(abilityPackageGameData);
			ActionButton.TextLabel.text = ((abilityPackageGameData != null) ? abilityPackageGameData.BaseAbilityReference.GetDisplayName() : string.Empty);
			SpriteKey spriteKey = ((abilityPackageGameData != null) ? abilityPackageGameData.BaseAbilityReference.GetSpriteIcon() : SpriteKey.Empty);
			spriteKey.CopyDataToSprite(ActionIcon);
			UITooltipContentTrigger actionTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(ActionButton.gameObject);
			actionTooltip.SetTooltipContent(abilityPackageGameData.BaseAbilityReference);
			TargetingFilterDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingFiltersForAbility(abilityPackageGameData.BaseAbilityReference).ToArray();
			TargetingFilterDropdown.SelectedItem = m_actionSet.TargetingFilter;
			TargetFilterButton.TextLabel.text = m_actionSet.TargetingFilter.GetDisplayString();
			UITooltipContentTrigger filterTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetFilterButton.gameObject);
			filterTooltip.SetTooltipContent(m_actionSet.TargetingFilter);
			PreferenceDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_actionSet.TargetingFilter).ToArray();
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
			TargetPreferenceButton.TextLabel.text = m_actionSet.TargetingPreference.GetDisplayString();
			UITooltipContentTrigger preferenceTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetPreferenceButton.gameObject);
			preferenceTooltip.SetTooltipContent(m_actionSet.TargetingPreference);
		}

		/// <summary>
		/// The boxed dropdown value is cast to AITargetingPreferenceGameData and stored. The row is
		/// redrawn before ValidateTargetingData runs.
		/// </summary>
		public void OnPreferenceChanged(object preference)
		{
			m_actionSet.TargetingPreference = (AITargetingPreferenceGameData)preference;
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
			TargetPreferenceButton.TextLabel.text = m_actionSet.TargetingPreference.GetDisplayString();
			UITooltipContentTrigger preferenceTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetPreferenceButton.gameObject);
			preferenceTooltip.SetTooltipContent(m_actionSet.TargetingPreference);
			m_actionSet.ValidateTargetingData();
		}

		/// <summary>
		/// The new filter is stored and shown. ValidateTargetingData then runs before the
		/// preference options are rebuilt, so the preference dropdown selects whatever preference
		/// the set holds after validation.
		/// </summary>
		public void OnTargetingFilterChanged(object newTargetingFilter)
		{
			m_actionSet.TargetingFilter = (CustomAITargetingFilterGameData)newTargetingFilter;
			TargetingFilterDropdown.SelectedItem = m_actionSet.TargetingFilter;
			TargetFilterButton.TextLabel.text = m_actionSet.TargetingFilter.GetDisplayString();
			UITooltipContentTrigger filterTooltip = ResourceManager.GetOrAddComponent<UITooltipContentTrigger>(TargetFilterButton.gameObject);
			filterTooltip.SetTooltipContent(m_actionSet.TargetingFilter);
			m_actionSet.ValidateTargetingData();
			PreferenceDropdown.Options = CustomAIBehaviorManager.GetSupportedTargetingPreferencesForTargetingType(m_actionSet.TargetingFilter).ToArray();
			PreferenceDropdown.SelectedItem = m_actionSet.TargetingPreference;
		}

		/// <summary>
		/// Duplicate has no case here, so for action rows it does nothing.
		/// </summary>
		private void OnEditButtonClicked(UIEditButton.EditButtonType buttonType)
		{
			switch (buttonType)
			{
				case UIEditButton.EditButtonType.MoveUp:
					m_parent.MoveActionSetUp(m_actionSet);
					break;
				case UIEditButton.EditButtonType.MoveDown:
					m_parent.MoveActionSetDown(m_actionSet);
					break;
				case UIEditButton.EditButtonType.Delete:
					Delete();
					break;
			}
		}

		/// <summary>
		/// The parent keeps at least one action set. With a single set this only rebuilds the grid.
		/// </summary>
		public void Delete()
		{
			m_parent.RemoveActionSet(m_actionSet);
		}
	}
}
