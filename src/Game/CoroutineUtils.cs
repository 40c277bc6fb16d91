/*
 * Runs a coroutine to its end at once, in the same call: nested enumerators run in place and any
 * other yielded value (a wait) is passed over.
 */
using System.Collections;

namespace Game
{
	public static class CoroutineUtils
	{
		public static void ExecuteAll(IEnumerator routine)
		{
			if (routine == null) return;
			while (routine.MoveNext())
			{
				IEnumerator nested = routine.Current as IEnumerator;
				if (nested != null) ExecuteAll(nested);
			}
		}
	}
}
