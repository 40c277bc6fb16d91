using UnityEngine;
using System;
using System.Collections.Generic;
using System.Collections;

using Game;

namespace Onyx
{
    public class OnyxEventRoutine : BaseOnyxEvent<Func<IEnumerator>>
    {
		public OnyxEventRoutine()
		{
		}

		public void Trigger()
		{
            // Just trigger it non-enumerable pair of TriggerRoutine.
            CoroutineUtils.ExecuteAll(TriggerRoutine());
		}

        public IEnumerator TriggerRoutine()
        {
            PrepareTrigger();
            // Trigger all of the delegates.
            if (m_triggerDelegates != null)
            {
                // Make a separate list because we want to be able to safely unsubscribe within the 
                //	delegates.
                List<Func<IEnumerator>> triggerDelegates =
                    new List<Func<IEnumerator>>(m_triggerDelegates);

                // Similarly, use the original just in case, but double-check to make sure this
                //	delegate has not been unsubscribed.
                for (int index = 0; index < triggerDelegates.Count; ++index)
                {
                    if (m_delegates.Contains(triggerDelegates[index]))
                    {
                        IEnumerator effectRoutine = triggerDelegates[index]();                        
                        bool proceed = true;
                        while (proceed)
                        {
                            try
                            {
                                proceed = effectRoutine.MoveNext();
                            }
                            catch (Exception e)
                            {
                                UIDebug.LogOnScreenWarning("Uncaught Exception in OnyxEvent " + 
                                    "subscriber. See the following exception.", 
                                    UIDebug.Department.Programming, 10.0f);
                                UIDebug.LogOnScreenException(e, UIDebug.Department.Programming, 10.0f);
                                proceed = false;
                            }
                            if (proceed)
                            {
                                yield return effectRoutine.Current;
                            }
                        }                        
                    }
                }
            }
        }
    }
}
