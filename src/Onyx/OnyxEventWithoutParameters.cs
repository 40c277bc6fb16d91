/*
 * OnyxEvent without parameters: calls each subscribed listener in turn when triggered; an
 * exception in one listener is reported and the others still run.
 */
using System;

using Game;

namespace Onyx
{
	public class OnyxEvent : BaseOnyxEvent<Action>
	{
		public OnyxEvent()
		{
		}

		public static OnyxEvent operator +(OnyxEvent evt, Action action)
		{
			evt.Subscribe(action);
			return evt;
		}

		public static OnyxEvent operator -(OnyxEvent evt, Action action)
		{
			if (evt != null)
			{
				evt.Unsubscribe(action);
			}
			return evt;
		}

		public void Trigger()
		{
			PrepareTrigger();

			if (m_triggerDelegates != null)
			{
				var triggerDelegates = m_triggerDelegates;
				for (int index = 0; index < triggerDelegates.Count; ++index)
				{
					// Skip a listener that an earlier one unsubscribed.
					if (m_delegates.Contains(triggerDelegates[index]))
					{
						try
						{
							triggerDelegates[index]();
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
