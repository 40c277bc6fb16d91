using UnityEngine;
using System;

using Game;

namespace Onyx
{
    /// <summary>
    /// OnyxEvent of single type parameter
    /// </summary>
    /// <typeparam name="T">The type of object or value that this game event provides.</typeparam>
    public class OnyxEvent<T> : BaseOnyxEvent<Action<T>>
    {
		public OnyxEvent()
		{
		}

		public static OnyxEvent<T> operator +(OnyxEvent<T> evt, Action<T> action)
		{
			evt.Subscribe(action);
			return evt;
		}

		public static OnyxEvent<T> operator -(OnyxEvent<T> evt, Action<T> action)
		{
			if (evt != null)
			{
				evt.Unsubscribe(action);
			}
			return evt;
		}

        public void Trigger(T arg1)
        {
            PrepareTrigger();

            // Trigger all of the delegates.
            if (m_triggerDelegates != null)
            {
                // Double-check to make sure this delegate has not been unsubscribed.
                for (int index = 0; index < m_triggerDelegates.Count; ++index)
                {
                    if (m_delegates.Contains(m_triggerDelegates[index]))
                    {
                        try 
                        {
                            m_triggerDelegates[index](arg1);
                        }
                        catch (Exception e)
                        {
                            UIDebug.LogOnScreenWarning("Uncaught Exception in OnyxEvent " + 
                                "subscriber. See the following exception.", 
                                UIDebug.Department.Programming, 10.0f);
                            UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// OnyxEvent of double type parameters
    /// </summary>
    /// <typeparam name="T">The type of object or value that this game event provides.</typeparam>
    /// <typeparam name="U">The type of object or value that this game event provides.</typeparam>
    public class OnyxEvent<T, U> : BaseOnyxEvent<Action<T, U>>
    {
        public OnyxEvent()
		{
		}

        public static OnyxEvent<T, U> operator +(OnyxEvent<T, U> evt, Action<T, U> action)
        {
            evt.Subscribe(action);
            return evt;
        }

        public static OnyxEvent<T, U> operator -(OnyxEvent<T, U> evt, Action<T, U> action)
        {
            if (evt != null)
            {
                evt.Unsubscribe(action);
            }
            return evt;
        }
        
        public void Trigger(T arg1, U arg2)
        {
            PrepareTrigger();

            // Trigger all of the delegates.
            if (m_triggerDelegates != null)
            {
                for (int index = 0; index < m_triggerDelegates.Count; ++index)
                {
                    if (m_delegates.Contains(m_triggerDelegates[index]))
                    {
                        try 
                        {
                            m_triggerDelegates[index](arg1, arg2);
                        }
                        catch (Exception e)
                        {
                            UIDebug.LogOnScreenWarning("Uncaught Exception in OnyxEvent " +
                                "subscriber. See the following exception.",
                                UIDebug.Department.Programming, 10.0f);
                            UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// OnyxEvent of triple type parameters
    /// </summary>
    /// <typeparam name="T">The type of object or value that this game event provides.</typeparam>
    /// <typeparam name="U">The type of object or value that this game event provides.</typeparam>
    /// <typeparam name="V">The type of object or value that this game event provides.</typeparam>
    public class OnyxEvent<T, U, V> : BaseOnyxEvent<Action<T, U, V>>
    {
        public OnyxEvent()
		{
		}

        public static OnyxEvent<T, U, V> operator +(OnyxEvent<T, U, V> evt, Action<T, U, V> action)
        {
            evt.Subscribe(action);
            return evt;
        }

        public static OnyxEvent<T, U, V> operator -(OnyxEvent<T, U, V> evt, Action<T, U, V> action)
        {
            if (evt != null)
            {
                evt.Unsubscribe(action);
            }
            return evt;
        }

        public void Trigger(T arg1, U arg2, V arg3)
        {
            PrepareTrigger();

            // Trigger all of the delegates.
            if (m_triggerDelegates != null)
            {
                for (int index = 0; index < m_triggerDelegates.Count; ++index)
                {
                    if (m_delegates.Contains(m_triggerDelegates[index]))
                    {
                        try 
                        {
                            m_triggerDelegates[index](arg1, arg2, arg3);
                        }
                        catch (Exception e)
                        {
                            UIDebug.LogOnScreenWarning("Uncaught Exception in OnyxEvent " +
                                "subscriber. See the following exception.",
                                UIDebug.Department.Programming, 10.0f);
                            UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                        }
                    }
                }
            }
        }
    }
}
