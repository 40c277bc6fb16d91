/*
 * The script one cutscene shot runs. Subclasses play their steps in RunScript and end with the
 * base, which gives the player the cursor back. KillCoroutine stops the shot scripts that check
 * it between their steps.
 */
using System.Collections;
using UnityEngine;

namespace Game
{
	public class CutsceneShotScript : MonoBehaviour
	{
		public static bool KillCoroutine;

		public virtual IEnumerator RunScript()
		{
			KillCoroutine = false;
			yield break;
		}
	}
}
