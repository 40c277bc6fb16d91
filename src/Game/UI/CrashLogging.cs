/*
 * Hands commands to the crash and bug reporter: report a bug at the player's place, or export the
 * global variables with the next report. No reporter runs here, so the commands are logged.
 */
using UnityEngine;

namespace Game.UI
{
	public static class CrashLogging
	{
		public static void QueueBugCommand(string arguments)
		{
			Debug.Log("Bug report requested " + arguments);
		}

		public static void QueueExportGlobalsCommand()
		{
			Debug.Log("Export of the global variables requested for the next bug report.");
		}
	}
}
