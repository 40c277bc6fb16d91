/*
 * Lists the AIActionSets of one conditional action set as UIBehaviorActionSetGridItem rows.
 * m_actionSets is the list object passed to SetActions, so add, remove and move edit the caller's
 * list in place. Each of those then calls SetActions again to redraw every row from that list.
 */
using Game.GameData;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class UIBehaviorActionSetItemGrid : UIPopulator
	{
		/// <summary>
		/// Supplies the parent behavior, cooldown and movement setting that new action sets copy.
		/// </summary>
		private AIConditionalActionSet m_conditionalActionSetParent;
		private List<AIActionSet> m_actionSets;

		public UIMultiSpriteImageButton AddButton;

		protected override void OnyxStart()
		{
			base.OnyxStart();
			AddButton.onClick += OnAddButtonClicked;
		}

		/// <summary>
		/// Rows are rebuilt after Populate(0), one per set, in list order. When editing is allowed,
		/// move and delete are enabled only if more than one set exists, and the add button shows
		/// only for editable behaviors.
		/// </summary>
		public void SetActions(AIConditionalActionSet conditionalActionSet, List<AIActionSet> actionSets)
		{
			m_conditionalActionSetParent = conditionalActionSet;
			m_actionSets = actionSets;
			Populate(0);
			for (int i = 0; i < actionSets.Count; i++)
			{
				UIBehaviorActionSetGridItem uIBehaviorActionSetGridItem = ActivateClone<UIBehaviorActionSetGridItem>();
				uIBehaviorActionSetGridItem.SetActionSet(this, actionSets[i]);
				uIBehaviorActionSetGridItem.SetIndex(i);
				if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit)
				{
					uIBehaviorActionSetGridItem.SetNonDuplicateEditButtonsEnabled(actionSets.Count > 1);
				}
			}
			AddButton.gameObject.SetActive(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit);
		}

		/// <summary>
		/// A new set defaults to the reference character's first valid ability, or to Attack when
		/// there is none. It inherits the parent's cooldown and movement setting. After the rebuild
		/// the ability picker opens for the row created here, with true as its second argument,
		/// where the row's own button passes false.
		/// </summary>
		public void OnAddButtonClicked(GameObject go)
		{
			AIActionSet aIActionSet = new AIActionSet();
			aIActionSet.SetParentBehavior(m_conditionalActionSetParent.ParentBehavior);
			if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter.Count > 0)
			{
				aIActionSet.SetAbility(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter[0]);
			}
			else
			{
				aIActionSet.SetActionType(CustomAIActionType.Attack);
			}
			aIActionSet.Cooldown = m_conditionalActionSetParent.Cooldown;
			aIActionSet.AllowedMovementToTarget = m_conditionalActionSetParent.AllowedMovementToTarget;
			m_actionSets.Add(aIActionSet);
			UIBehaviorActionSetGridItem uIBehaviorActionSetGridItem = ActivateClone<UIBehaviorActionSetGridItem>();
			uIBehaviorActionSetGridItem.SetActionSet(this, aIActionSet);
			uIBehaviorActionSetGridItem.SetIndex(m_actionSets.IndexOf(aIActionSet));
			SetActions(m_conditionalActionSetParent, m_actionSets);
			UISingletonHudWindow<UIAIBehaviorEditor>.Instance.AbilityListPickerWindow.Show(uIBehaviorActionSetGridItem, true);
		}

		/// <summary>
		/// Never removes the last set; a single remaining set is only redrawn.
		/// </summary>
		public void RemoveActionSet(AIActionSet actionSet)
		{
			if (m_actionSets.Count > 1)
			{
				m_actionSets.Remove(actionSet);
			}
			SetActions(m_conditionalActionSetParent, m_actionSets);
		}

		/// <summary>
		/// Clamped at the top: index 0 is reinserted at 0, and index 2 moves to 1. A set not in the
		/// list has IndexOf -1 and is inserted at 0.
		/// </summary>
		public void MoveActionSetUp(AIActionSet actionSet)
		{
			int currentIndex = m_actionSets.IndexOf(actionSet);
			m_actionSets.Remove(actionSet);
			m_actionSets.Insert(Mathf.Max(0, currentIndex - 1), actionSet);
			SetActions(m_conditionalActionSetParent, m_actionSets);
		}

		/// <summary>
		/// The clamp uses the count after removal. In a list of three, index 2 is reinserted at
		/// Min(2, 3) = 2 and stays last, while index 0 moves to 1.
		/// </summary>
		public void MoveActionSetDown(AIActionSet actionSet)
		{
			int currentIndex = m_actionSets.IndexOf(actionSet);
			m_actionSets.Remove(actionSet);
			m_actionSets.Insert(Mathf.Min(m_actionSets.Count, currentIndex + 1), actionSet);
			SetActions(m_conditionalActionSetParent, m_actionSets);
		}
	}
}
