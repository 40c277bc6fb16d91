/*
 * Drives one editable row for an AIConditionalActionSet: a numbered name, its conditionals grid,
 * its action set grid, a cooldown field and a break-engagement toggle. The parent
 * UIBehaviorConditionalActionSetItemGrid calls SetConditionalActionSet, which fills both child
 * grids and applies the current behavior's editability. Field, toggle and rename handlers write
 * straight into the conditional action set. Move, duplicate and delete go to the parent, which
 * rebuilds all rows.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
	public class UIBehaviorConditionalActionSetGridItem : MonoBehaviour
	{
		private AIConditionalActionSet m_conditionalActionSet;
		private UIBehaviorConditionalActionSetItemGrid m_parent;
		/// <summary>
		/// Zero-based position in the parent list, used only for the label number.
		/// </summary>
		private int m_index;

		public UIBehaviorConditionalSetItemGrid ConditionalSetItemGrid;
		public UIBehaviorActionSetItemGrid ActionSetItemGrid;
		public TMPro.TextMeshPro NameLabel;
		public UIMultiSpriteImageButton RenameButton;
		public List<UIEditButton> EditButtons;
		public UIMultiSpriteImageButton CanBreakEngagementToggle;
		public TMPro.TMP_InputField CooldownField;

		/// <summary>
		/// Cooldown is applied both on end-edit and on submit, so one entry may apply the same
		/// parsed value twice.
		/// </summary>
		private void Start()
		{
			for (int i = 0; i < EditButtons.Count; i++)
			{
				EditButtons[i].OnEditButtonClicked += OnEditButtonClicked;
			}
			RenameButton.onClick += OnRenameClicked;
			CanBreakEngagementToggle.onClick += OnBreakEngagementToggle;
			CooldownField.onEndEdit.AddListener(OnCooldownAccept);
			CooldownField.onSubmit.AddListener(OnCooldownAccept);
		}

		/// <summary>
		/// A toggled-on state maps to BreakEngagement and toggled-off to MoveWithinRange, matching
		/// how SetConditionalActionSet sets the toggle.
		/// </summary>
		private void OnBreakEngagementToggle(GameObject sender)
		{
			m_conditionalActionSet.SetAllowedMovementToTarget((!CanBreakEngagementToggle.ToggleState) ? AllowedMovementToTargetType.MoveWithinRange : AllowedMovementToTargetType.BreakEngagement);
		}

		/// <summary>
		/// Parses with the current culture. Text that is not an integer, such as "abc", leaves the
		/// cooldown unchanged, while "12" sets 12.
		/// </summary>
		private void OnCooldownAccept(string value)
		{
			int cooldown;
			if (int.TryParse(value, NumberStyles.Integer, TextUtils.CurrentCulture, out cooldown))
			{
				m_conditionalActionSet.SetCooldown(cooldown);
			}
		}

		/// <summary>
		/// The action grid receives this conditional action set so that actions added there copy
		/// its cooldown and movement setting. Edit buttons, the rename button, the cooldown field
		/// and the toggle follow the current behavior's CanEdit.
		/// </summary>
		public void SetConditionalActionSet(UIBehaviorConditionalActionSetItemGrid parent, AIConditionalActionSet conditionalActionSet, int index)
		{
			m_index = index;
			m_parent = parent;
			m_conditionalActionSet = conditionalActionSet;
			UpdateNameLabel();
			ConditionalSetItemGrid.SetConditionals(conditionalActionSet.ConditionalSets);
			ActionSetItemGrid.SetActions(m_conditionalActionSet, conditionalActionSet.ActionSets);
			CooldownField.text = m_conditionalActionSet.Cooldown.ToString();
			CanBreakEngagementToggle.SetToggleState(m_conditionalActionSet.AllowedMovementToTarget == AllowedMovementToTargetType.BreakEngagement);
			for (int i = 0; i < EditButtons.Count; i++)
			{
				EditButtons[i].gameObject.SetActive(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit);
			}
			CooldownField.enabled = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit;
			CanBreakEngagementToggle.enabled = UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit;
			RenameButton.gameObject.SetActive(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit);
		}

		/// <summary>
		/// Duplicate stays enabled so a lone conditional action set can still be copied; the other
		/// edit buttons follow the flag.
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
		/// Subscribes before showing the shared rename window; OnRenameAccepted removes the
		/// subscription again.
		/// </summary>
		private void OnRenameClicked(GameObject sender)
		{
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RenameWindow.OnRenameAccepted += OnRenameAccepted;
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RenameWindow.Show(m_conditionalActionSet.Name);
		}

		private void OnRenameAccepted(string newName)
		{
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.RenameWindow.OnRenameAccepted -= OnRenameAccepted;
			m_conditionalActionSet.Name = newName;
			UpdateNameLabel();
		}

		/// <summary>
		/// Index 0 with name "Heal" gives "1. Heal".
		/// </summary>
		private void UpdateNameLabel()
		{
			NameLabel.text = IntUtils.ToStringLocal(m_index + 1) + ". " + m_conditionalActionSet.Name;
		}

		/// <summary>
		/// All four edit types are handled here, including Duplicate, which action rows ignore.
		/// </summary>
		private void OnEditButtonClicked(UIEditButton.EditButtonType buttonType)
		{
			switch (buttonType)
			{
				case UIEditButton.EditButtonType.MoveUp:
					m_parent.MoveConditionalActionSetUp(m_conditionalActionSet);
					break;
				case UIEditButton.EditButtonType.MoveDown:
					m_parent.MoveConditionalActionSetDown(m_conditionalActionSet);
					break;
				case UIEditButton.EditButtonType.Duplicate:
					m_parent.DuplicateConditionalActionSetDown(m_conditionalActionSet);
					break;
				case UIEditButton.EditButtonType.Delete:
					m_parent.RemoveConditionalActionSet(m_conditionalActionSet);
					break;
			}
		}
	}
}
