/*
 * Lists a behavior's AIConditionalActionSets as UIBehaviorConditionalActionSetGridItem rows. It
 * keeps the list object it was given, and add, remove, move and duplicate change that list in
 * place. Each one then calls Refresh, which rebuilds every row from the stored behavior and list.
 */
using Game.GameData;
using Onyx;
using System.Collections.Generic;
using UnityEngine;

namespace Game.UI
{
	public class UIBehaviorConditionalActionSetItemGrid : UIPopulator
	{
		private CustomAIBehavior m_parentBehavior;
		private List<AIConditionalActionSet> m_conditionalActionSets;

		public UIMultiSpriteImageButton AddButton;

		protected override void OnyxStart()
		{
			base.OnyxStart();
			AddButton.onClick += OnAddButtonClicked;
		}

		/// <summary>
		/// Redraws from the stored fields, so SetConditionalActionSets must have run once before
		/// it.
		/// </summary>
		private void Refresh()
		{
			SetConditionalActionSets(m_parentBehavior, m_conditionalActionSets);
		}

		/// <summary>
		/// A null list yields no rows. When editing is allowed, move and delete are enabled only
		/// when more than one conditional action set exists.
		/// </summary>
		public void SetConditionalActionSets(CustomAIBehavior parentBehavior, List<AIConditionalActionSet> conditionalActionSets)
		{
			m_parentBehavior = parentBehavior;
			m_conditionalActionSets = conditionalActionSets;
			Populate(0);
			for (int i = 0; conditionalActionSets != null && i < conditionalActionSets.Count; i++)
			{
				UIBehaviorConditionalActionSetGridItem uIBehaviorConditionalActionSetGridItem = ActivateClone<UIBehaviorConditionalActionSetGridItem>();
				uIBehaviorConditionalActionSetGridItem.SetConditionalActionSet(this, conditionalActionSets[i], i);
				if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit)
				{
					uIBehaviorConditionalActionSetGridItem.SetNonDuplicateEditButtonsEnabled(conditionalActionSets.Count > 1);
				}
			}
			AddButton.gameObject.SetActive(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.GetCurrentBehavior().CanEdit);
		}

		/// <summary>
		/// Indexes ActionSets[0] right after Init, so it relies on Init leaving at least one action
		/// set. That set defaults to the reference character's first valid ability, or to Attack
		/// when there is none. The new entry is appended at the end.
		/// </summary>
		public void OnAddButtonClicked(GameObject go)
		{
			AIConditionalActionSet aIConditionalActionSet = new AIConditionalActionSet();
			aIConditionalActionSet.Init(m_parentBehavior);
			if (UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter.Count > 0)
			{
				aIConditionalActionSet.ActionSets[0].SetAbility(UISingletonHudWindow<UIAIBehaviorEditor>.Instance.ValidAbilitiesToSelectFromReferenceCharacter[0]);
			}
			else
			{
				aIConditionalActionSet.ActionSets[0].SetActionType(CustomAIActionType.Attack);
			}
			m_conditionalActionSets.Add(aIConditionalActionSet);
			UIBehaviorConditionalActionSetGridItem uIBehaviorConditionalActionSetGridItem = ActivateClone<UIBehaviorConditionalActionSetGridItem>();
			uIBehaviorConditionalActionSetGridItem.SetConditionalActionSet(this, aIConditionalActionSet, m_conditionalActionSets.Count - 1);
			Refresh();
		}

		/// <summary>
		/// Keeps at least one entry; with one left it only redraws.
		/// </summary>
		public void RemoveConditionalActionSet(AIConditionalActionSet conditionalActionSet)
		{
			if (m_conditionalActionSets.Count > 1)
			{
				m_conditionalActionSets.Remove(conditionalActionSet);
			}
			Refresh();
		}

		/// <summary>
		/// Clamped at 0, so the first entry stays first; index 3 moves to 2.
		/// </summary>
		public void MoveConditionalActionSetUp(AIConditionalActionSet conditionalActionSet)
		{
			int currentIndex = m_conditionalActionSets.IndexOf(conditionalActionSet);
			m_conditionalActionSets.Remove(conditionalActionSet);
			m_conditionalActionSets.Insert(Mathf.Max(0, currentIndex - 1), conditionalActionSet);
			Refresh();
		}

		/// <summary>
		/// Clamped to the count after removal, so the last entry stays last; index 0 moves to 1.
		/// </summary>
		public void MoveConditionalActionSetDown(AIConditionalActionSet conditionalActionSet)
		{
			int currentIndex = m_conditionalActionSets.IndexOf(conditionalActionSet);
			m_conditionalActionSets.Remove(conditionalActionSet);
			m_conditionalActionSets.Insert(Mathf.Min(m_conditionalActionSets.Count, currentIndex + 1), conditionalActionSet);
			Refresh();
		}

		/// <summary>
		/// The copy is made against the stored behavior and appended at the end of the list, not
		/// placed next to the source.
		/// </summary>
		public void DuplicateConditionalActionSetDown(AIConditionalActionSet conditionalActionSet)
		{
			AIConditionalActionSet duplicate = conditionalActionSet.Duplicate(m_parentBehavior);
			m_conditionalActionSets.Add(duplicate);
			UIBehaviorConditionalActionSetGridItem uIBehaviorConditionalActionSetGridItem = ActivateClone<UIBehaviorConditionalActionSetGridItem>();
			uIBehaviorConditionalActionSetGridItem.SetConditionalActionSet(this, duplicate, m_conditionalActionSets.Count - 1);
			Refresh();
		}
	}
}
