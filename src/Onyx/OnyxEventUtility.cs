/*
 * Unsubscribes a listener from an event that may already be gone (its owner destroyed, or the
 * event never created), as OnyxDisable and OnyxDestroy handlers do.
 */
namespace Onyx
{
	public static class OnyxEventUtility
	{
		public static void UnsubscribeSafe<T>(BaseOnyxEvent<T> onyxEvent, T action) where T : class
		{
			if (onyxEvent != null)
			{
				onyxEvent.Unsubscribe(action);
			}
		}
	}
}
