/*
 * Base of the Onyx events: keeps the subscribed delegates, and before each trigger copies them
 * into a second list, so a listener may subscribe or unsubscribe while the event is running.
 */
using System;
using System.Collections.Generic;

namespace Onyx
{
	public abstract class BaseOnyxEvent<T> where T : class
	{
		/// <summary>
		/// The delegates currently subscribed, in the order they subscribed.
		/// </summary>
		protected List<T> m_delegates;

		/// <summary>
		/// The delegates being triggered: a copy of m_delegates taken by PrepareTrigger.
		/// </summary>
		protected List<T> m_triggerDelegates;

		public void Subscribe(T action)
		{
			if (action == null)
			{
				return;
			}
			if (m_delegates == null)
			{
				m_delegates = new List<T>();
			}
			m_delegates.Add(action);
		}

		public void Unsubscribe(T action)
		{
			if (m_delegates != null)
			{
				m_delegates.Remove(action);
			}
		}

		/// <summary>
		/// Unsubscribes the listener if it is subscribed.
		/// </summary>
		public void UnsubscribeSafe(T action)
		{
			Unsubscribe(action);
		}

		/// <summary>
		/// True while anyone is subscribed, so a caller can skip preparing the event's arguments.
		/// </summary>
		public bool IsUsed
		{
			get { return m_delegates != null && m_delegates.Count > 0; }
		}

		public void Clear()
		{
			if (m_delegates != null)
			{
				m_delegates.Clear();
			}
		}

		/// <summary>
		/// Copies the subscribed delegates into m_triggerDelegates, which the subclass's Trigger
		/// then walks; m_triggerDelegates stays null while nobody is subscribed.
		/// </summary>
		protected void PrepareTrigger()
		{
			if (m_delegates == null || m_delegates.Count == 0)
			{
				m_triggerDelegates = null;
				return;
			}
			// A fresh list per trigger, so a nested trigger of the same event doesn't disturb
			// the outer one.
			m_triggerDelegates = new List<T>(m_delegates);
		}
	}
}
