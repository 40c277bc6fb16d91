/*
 * Events that cost nothing until someone subscribes: a struct field holding an OnyxEvent that is
 * created on the first Subscribe. Triggering one nobody subscribed to does nothing.
 */
using System;

namespace Onyx
{
	/// <summary>
	/// The first Subscribe stores the new OnyxEvent only in the struct copy it runs on. Operators +
	/// and - change their argument copy and return it, so "evt += a" keeps the subscription only
	/// because the result is assigned back. Subscribing on an unsaved copy before any subscriber
	/// loses the event, while copies made afterwards share the one OnyxEvent.
	/// </summary>
	public struct LazyOnyxEvent
	{
		private OnyxEvent m_event;

		public void Subscribe(Action action)
		{
			if (m_event == null)
			{
				m_event = new OnyxEvent();
			}
			m_event.Subscribe(action);
		}

		public void Unsubscribe(Action action)
		{
			// Before any Subscribe there is nothing to remove, so this does nothing and creates no
			// event.
			if (m_event != null)
			{
				m_event.Unsubscribe(action);
			}
		}

		/// <summary>
		/// Checks for null instead of creating the event, so triggering stays free until the first
		/// Subscribe.
		/// </summary>
		public void Trigger()
		{
			if (m_event != null)
			{
				m_event.Trigger();
			}
		}

		public static LazyOnyxEvent operator +(LazyOnyxEvent evt, Action action)
		{
			evt.Subscribe(action);
			return evt;
		}

		public static LazyOnyxEvent operator -(LazyOnyxEvent evt, Action action)
		{
			evt.Unsubscribe(action);
			return evt;
		}
	}

	/// <summary>
	/// The same lazy pattern, passing one argument to each subscriber.
	/// </summary>
	public struct LazyOnyxEvent<T>
	{
		private OnyxEvent<T> m_event;

		public void Subscribe(Action<T> action)
		{
			if (m_event == null)
			{
				m_event = new OnyxEvent<T>();
			}
			m_event.Subscribe(action);
		}

		public void Unsubscribe(Action<T> action)
		{
			if (m_event != null)
			{
				m_event.Unsubscribe(action);
			}
		}

		public void Trigger(T arg1)
		{
			if (m_event != null)
			{
				m_event.Trigger(arg1);
			}
		}

		public static LazyOnyxEvent<T> operator +(LazyOnyxEvent<T> evt, Action<T> action)
		{
			evt.Subscribe(action);
			return evt;
		}

		public static LazyOnyxEvent<T> operator -(LazyOnyxEvent<T> evt, Action<T> action)
		{
			evt.Unsubscribe(action);
			return evt;
		}
	}

	/// <summary>
	/// The same lazy pattern again, for two arguments.
	/// </summary>
	public struct LazyOnyxEvent<T, U>
	{
		private OnyxEvent<T, U> m_event;

		public void Subscribe(Action<T, U> action)
		{
			if (m_event == null)
			{
				m_event = new OnyxEvent<T, U>();
			}
			m_event.Subscribe(action);
		}

		public void Unsubscribe(Action<T, U> action)
		{
			if (m_event != null)
			{
				m_event.Unsubscribe(action);
			}
		}

		public void Trigger(T arg1, U arg2)
		{
			if (m_event != null)
			{
				m_event.Trigger(arg1, arg2);
			}
		}

		public static LazyOnyxEvent<T, U> operator +(LazyOnyxEvent<T, U> evt, Action<T, U> action)
		{
			evt.Subscribe(action);
			return evt;
		}

		public static LazyOnyxEvent<T, U> operator -(LazyOnyxEvent<T, U> evt, Action<T, U> action)
		{
			evt.Unsubscribe(action);
			return evt;
		}
	}
}
