/*
 * Queues on/off requests for modal abilities as pooled CastAction entries and resolves them in
 * Update. Once an entry's action is ready, an active ability is deactivated unless its modal group
 * must stay active, and an inactive ability is activated on the action's target. Push cancels a
 * request already queued for the same ability and evicts queued entries that share its modal
 * group. Every removal goes through Pop, which returns the action to AIBehaviorManager. Owner must
 * be set before Push, because it is used as both caster and target of the allocated action.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.AI
{
	public class ModalStack
	{
		public ModalStack()
		{

		}

		public GameObject Owner
		{
			get
			{
				return m_owner;
			}
			set
			{
				m_owner = value;
			}
		}

		public void Update()
		{
			// Walks backwards so that Pop's RemoveAt does not shift entries that have not been
			// visited yet.
			for (int i = m_stack.Count - 1; i >= 0; --i)
			{
				CastAction action = m_stack[i];
				GenericAbility ability = action.Ability;

				// An ability whose owner is gone can never resolve, so its entry is dropped.
				if(ability.Owner == null)
				{
					Pop(i);
				}
				else if (action.IsReady())
				{
					if (ability.IsActive)
					{
						if (Onyx.DataObject.IsNullOrEmpty(ability.GenericAbilityData.ModalGroup) || !ability.GenericAbilityData.ModalGroup.MustBeActive)
						{
							ability.Deactivate(true);
						}
					}
					else
					{
						ability.Activate(action.GetTarget());
					}
					// Popped whether it activated or deactivated, so each request fires once.
					Pop(i);
				}
			}
		}

		public void Push(GenericAbility ability)
		{
			if (ability == null || !ability.GenericAbilityData.IsModal)
			{
				return;
			}

			for (int i = m_stack.Count - 1; i >= 0; --i)
			{
				if (m_stack[i].Ability == ability)
				{
					// Pushing an ability that is already queued acts as a cancel: the old request
					// is removed and no new one is added.
					Pop(i);
					return;
				}
				else if (!Onyx.DataObject.IsNullOrEmpty(ability.GenericAbilityData.ModalGroup) 
					&& ability.GenericAbilityData.ModalGroup.Equals(m_stack[i].Ability.GenericAbilityData.ModalGroup))
				{
					Pop(i);
				}
			}

			// By default it is not required for the ability to be during the modal cast so we use a float time
			// instead even though all modals should be instantaneous and require none.
			CastAction action = AIBehaviorManager.AllocateCastAction(m_owner, m_owner, ability, false, 1f);
			m_stack.Add(action);
		}

		private void Pop(int index)
		{
			CastAction casting = m_stack[index];
			// Removed from the list before being freed, so the stack never holds a returned
			// action.
			m_stack.RemoveAt(index);
			AIBehaviorManager.FreeAction(casting);
		}

		public bool IsAbilityQueued(GenericAbility ability)
		{
			for (int i = m_stack.Count - 1; i >= 0; --i)
			{
				if (m_stack[i].Ability == ability)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsAbilityQueued(GameData.ModalGroupGameData group)
		{
			for (int i = m_stack.Count - 1; i >= 0; --i)
			{
				if (m_stack[i].Ability.GenericAbilityData.ModalGroup.Equals(group))
				{
					return true;
				}
			}
			return false;
		}

		public void Clear()
		{
			for (int i = m_stack.Count - 1; i >= 0; --i)
			{
				Pop(i);
			}
		}

		private GameObject m_owner;
		private List<CastAction> m_stack = new List<CastAction>();
	}
}
