/*
 * A character's behaviours as a stack: the bottom one is its default behaviour, the top one runs.
 * Pushing suspends the running behaviour (it resumes, where it was, when the ones above it are
 * popped, and a state that pushed then follows its links); a popped behaviour is left and handed to OnBehaviorRemoved to be freed. Queued
 * behaviours wait: the first one is pushed when the running behaviour is popped, or as soon as
 * only the default behaviour is left.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

using Game;

namespace Onyx
{
	public class AIBehaviorStack
	{
		/// <summary>
		/// Raised for every behaviour that leaves the stack or the queue.
		/// </summary>
		public static event Action<AIBehavior> OnBehaviorRemoved;

		private readonly List<AIBehavior> m_behaviors = new List<AIBehavior>();
		private readonly List<AIBehavior> m_queuedBehaviors = new List<AIBehavior>();
		private GameObject m_owner;
		private AIController m_ownerAI;

		/// <summary>
		/// The character the behaviours run on; setting it also passes the character's elapsed
		/// effect time on to the running state.
		/// </summary>
		public GameObject Owner
		{
			get { return m_owner; }
			set
			{
				if (m_ownerAI != null)
				{
					m_ownerAI.OnTimeElapsed.Unsubscribe(HandleTimeElapsed);
				}
				m_owner = value;
				m_ownerAI = value != null ? value.GetComponent<AIController>() : null;
				if (m_ownerAI != null)
				{
					m_ownerAI.OnTimeElapsed.Subscribe(HandleTimeElapsed);
				}
			}
		}

		public int BehaviorCount
		{
			get { return m_behaviors.Count; }
		}

		public AIBehavior CurrentBehavior
		{
			get { return m_behaviors.Count > 0 ? m_behaviors[m_behaviors.Count - 1] : null; }
		}

		public AIBehavior QueuedBehavior
		{
			get { return m_queuedBehaviors.Count > 0 ? m_queuedBehaviors[0] : null; }
		}

		/// <summary>
		/// The behaviour at that depth: 0 is the default behaviour, BehaviorCount - 1 the running
		/// one.
		/// </summary>
		public AIBehavior GetBehavior(int index)
		{
			return m_behaviors[index];
		}

		public bool IsExecutingDefaultBehavior()
		{
			return m_behaviors.Count == 1;
		}

		/// <summary>
		/// Starts the behaviour on top of the running one; unless forced, one of lower priority
		/// than the running behaviour is queued instead. True when it started now.
		/// </summary>
		public bool PushBehavior(AIBehavior behavior, bool forcePush = false)
		{
			if (behavior == null)
			{
				return false;
			}
			AIBehavior current = CurrentBehavior;
			if (!forcePush && current != null && behavior.Priority < current.Priority)
			{
				QueueBehavior(behavior);
				return false;
			}
			Push(behavior);
			return true;
		}

		/// <summary>
		/// Starts the behaviour whatever runs now; false while the stack has no owner yet.
		/// </summary>
		public bool PushForcedBehavior(AIBehavior behavior)
		{
			if (behavior == null || m_owner == null)
			{
				return false;
			}
			Push(behavior);
			return true;
		}

		public void QueueBehavior(AIBehavior behavior)
		{
			if (behavior == null)
			{
				return;
			}
			if (m_behaviors.Count == 0)
			{
				Push(behavior);
				return;
			}
			m_queuedBehaviors.Add(behavior);
		}

		/// <summary>
		/// Puts the behaviour first in the queue, so it is the next to start.
		/// </summary>
		public void QueueBehaviorAtTop(AIBehavior behavior)
		{
			if (behavior != null)
			{
				m_queuedBehaviors.Insert(0, behavior);
			}
		}

		/// <summary>
		/// Drops the queued behaviours; unless forced, those the player may not cancel stay.
		/// </summary>
		public void ClearQueuedBehaviors(bool force = false)
		{
			for (int i = m_queuedBehaviors.Count - 1; i >= 0; --i)
			{
				AIBehavior behavior = m_queuedBehaviors[i];
				if (force || behavior.AIBehaviorData == null || behavior.AIBehaviorData.CanBeCancelledByUser)
				{
					m_queuedBehaviors.RemoveAt(i);
					Removed(behavior);
				}
			}
		}

		/// <summary>
		/// Ends the running behaviour (never the default one); the first queued behaviour starts
		/// in its place, or else the one below resumes.
		/// </summary>
		public void PopCurrentBehavior()
		{
			if (m_behaviors.Count <= 1)
			{
				return;
			}
			PopTop();
			StartQueuedBehavior();
		}

		/// <summary>
		/// Ends the given behaviour, wherever it is in the stack or the queue.
		/// </summary>
		public void PopBehavior(AIBehavior behavior)
		{
			if (behavior == null)
			{
				return;
			}
			if (behavior == CurrentBehavior)
			{
				PopCurrentBehavior();
				return;
			}
			int index = m_behaviors.IndexOf(behavior);
			if (index > 0)
			{
				m_behaviors.RemoveAt(index);
				behavior.OnExit();
				Removed(behavior);
			}
			else if (m_queuedBehaviors.Remove(behavior))
			{
				Removed(behavior);
			}
		}

		/// <summary>
		/// Ends every behaviour above the default one.
		/// </summary>
		public void PopAllBehaviors()
		{
			while (m_behaviors.Count > 1)
			{
				PopTop();
			}
		}

		public void PopAllBehaviorsBelowPriority(int priority)
		{
			while (m_behaviors.Count > 1 && CurrentBehavior.Priority < priority)
			{
				PopTop();
			}
		}

		public void ClearAllBehaviorsIncludingDefaultBehavior()
		{
			ClearQueuedBehaviors(true);
			while (m_behaviors.Count > 0)
			{
				PopTop();
			}
		}

		/// <summary>
		/// Puts the behaviour at the bottom of the stack in place of the current default one.
		/// </summary>
		public void SetDefaultBehavior(AIBehavior behavior)
		{
			if (behavior == null)
			{
				return;
			}
			if (m_behaviors.Count == 0)
			{
				Push(behavior);
				return;
			}

			AIBehavior previous = m_behaviors[0];
			bool isRunning = m_behaviors.Count == 1;
			if (isRunning && previous.HasBeenExecuted)
			{
				previous.OnExit();
			}
			m_behaviors[0] = behavior;
			Removed(previous);

			behavior.Init(m_owner);
			if (isRunning)
			{
				behavior.OnEnter();
			}
		}

		/// <summary>
		/// Starts the running behaviour again from its start.
		/// </summary>
		public void ReenterCurrentBehavior()
		{
			AIBehavior current = CurrentBehavior;
			if (current != null)
			{
				current.OnExit();
				current.OnEnter();
			}
		}

		public void Update()
		{
			if (m_behaviors.Count <= 1)
			{
				StartQueuedBehavior();
			}
			AIBehavior current = CurrentBehavior;
			if (current != null)
			{
				current.Update(false);
			}
		}

		public void UpdateWhenPaused()
		{
			AIBehavior current = CurrentBehavior;
			if (current != null)
			{
				current.Update(true);
			}
		}

		public void OnTurnStart()
		{
			AIBehavior current = CurrentBehavior;
			if (current != null)
			{
				current.OnTurnStart();
			}
		}

		/// <summary>
		/// Ends and frees every behaviour, when the character goes away.
		/// </summary>
		public void Destroy()
		{
			ClearAllBehaviorsIncludingDefaultBehavior();
			Owner = null;
		}

		public string GetDebugText()
		{
			StringBuilder text = new StringBuilder();
			for (int i = m_behaviors.Count - 1; i >= 0; --i)
			{
				text.Append(i == m_behaviors.Count - 1 ? m_behaviors[i].GetDebugText() : m_behaviors[i].ToString());
				text.Append("\n");
			}
			for (int i = 0; i < m_queuedBehaviors.Count; ++i)
			{
				text.Append("Queued: ").Append(m_queuedBehaviors[i].ToString()).Append("\n");
			}
			return text.ToString();
		}

		private void Push(AIBehavior behavior)
		{
			m_behaviors.Add(behavior);
			behavior.Init(m_owner);
			behavior.OnEnter();
		}

		private void PopTop()
		{
			AIBehavior top = m_behaviors[m_behaviors.Count - 1];
			m_behaviors.RemoveAt(m_behaviors.Count - 1);
			top.OnExit();
			Removed(top);

			// A behaviour that was placed below others without running starts now; one that ran
			// resumes.
			AIBehavior current = CurrentBehavior;
			if (current != null && !current.HasBeenExecuted)
			{
				current.OnEnter();
			}
			else if (current != null)
			{
				current.OnResume();
			}
		}

		private void StartQueuedBehavior()
		{
			if (m_queuedBehaviors.Count > 0)
			{
				AIBehavior next = m_queuedBehaviors[0];
				m_queuedBehaviors.RemoveAt(0);
				Push(next);
			}
		}

		private void Removed(AIBehavior behavior)
		{
			if (OnBehaviorRemoved != null)
			{
				OnBehaviorRemoved(behavior);
			}
		}

		private void HandleTimeElapsed(TimeType timeType, float deltaTime)
		{
			AIBehavior current = CurrentBehavior;
			if (timeType == TimeType.EffectTime && current != null)
			{
				current.OnTimeElapsed(deltaTime);
			}
		}
	}
}
