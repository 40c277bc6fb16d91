/*
 * A scripted scene: its shots, each with its own time and maybe a script. While any cutscene is
 * active, CutsceneActive is true (the player's input, pausing and the camera wait on it). Ending all
 * cutscenes stops them at once. No code starts a cutscene yet.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class Cutscene : MonoBehaviour
	{
		static readonly List<Cutscene> s_active = new List<Cutscene>();

		/// <summary>How long each shot lasts, in seconds.</summary>
		public List<float> ShotDurations = new List<float>();
		/// <summary>The script of each shot, if any, by shot index.</summary>
		public List<CutsceneShotScript> ShotScripts = new List<CutsceneShotScript>();

		Coroutine m_routine;

		public static bool CutsceneActive { get { return s_active.Count > 0; } }

		/// <summary>The shot playing now, or -1.</summary>
		public int ActiveShotIndex { get; private set; } = -1;

		public static void ForceEndAllCutscenes(bool immediate)
		{
			for (int i = s_active.Count - 1; i >= 0; --i)
				s_active[i].EndCutscene();
		}

		public void EndCutscene()
		{
			if (m_routine != null) StopCoroutine(m_routine);
			m_routine = null;
			ActiveShotIndex = -1;
			s_active.Remove(this);
		}

		void OnDisable() { EndCutscene(); }
	}
}
