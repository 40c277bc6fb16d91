/*
 * A scripted scene: its shots play in order, each for its own time, and a shot may run a script.
 * While any cutscene plays, CutsceneActive is true (the player's input, pausing and the camera
 * wait on it). Ending all cutscenes stops them at once.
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

		public void StartCutscene()
		{
			if (s_active.Contains(this)) return;
			s_active.Add(this);
			m_routine = StartCoroutine(Play());
		}

		public void EndCutscene()
		{
			if (m_routine != null) StopCoroutine(m_routine);
			m_routine = null;
			ActiveShotIndex = -1;
			s_active.Remove(this);
		}

		IEnumerator Play()
		{
			for (int i = 0; i < ShotDurations.Count; ++i)
			{
				ActiveShotIndex = i;
				CutsceneShotScript script = i < ShotScripts.Count ? ShotScripts[i] : null;
				if (script != null) yield return StartCoroutine(script.RunScript());
				yield return new WaitForSeconds(ShotDurations[i]);
			}
			m_routine = null;
			EndCutscene();
		}

		void OnDisable() { EndCutscene(); }
	}
}
