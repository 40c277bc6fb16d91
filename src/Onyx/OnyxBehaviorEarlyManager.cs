/*
 * Runs first each frame (script execution order -1000): calls OnyxUpdate on every enabled,
 * started OnyxBehavior, in the script execution order.
 */
using System.Diagnostics;

namespace Onyx
{
	public class OnyxBehaviorEarlyManager : OnyxBehaviorManagerBase
	{
		/// <summary>
		/// Reused for each timed call; Restart zeroes it before every behaviour, so Elapsed covers
		/// only that call.
		/// </summary>
		private readonly Stopwatch m_stopwatch = new Stopwatch();

		private void Update()
		{
			// Totals cover a single frame, so earlier frames don't pile up in what
			// OnyxBehaviorManager shows.
			s_profileMilliseconds.Clear();

			OnyxBehavior[] behaviors = GetBehaviorsInOrder();
			for (int i = 0; i < behaviors.Length; ++i)
			{
				OnyxBehavior behavior = behaviors[i];
				if (!ShouldUpdate(behavior))
				{
					continue;
				}

				if (PseudoDeepProfile)
				{
					m_stopwatch.Restart();
				}
				try
				{
					// An exception is logged against the behaviour and the loop continues with the
					// next one.
					behavior.ManagerUpdate();
				}
				catch (System.Exception e)
				{
					UnityEngine.Debug.LogException(e, behavior);
				}
				if (PseudoDeepProfile)
				{
					double milliseconds;
					// A missing type reads as 0, so instances of one type add into one total.
					s_profileMilliseconds.TryGetValue(behavior.GetType(), out milliseconds);
					s_profileMilliseconds[behavior.GetType()] = milliseconds + m_stopwatch.Elapsed.TotalMilliseconds;
				}
			}
		}
	}
}
