/*
 * Owns the object that carries the early and late managers (created with the first enabled
 * OnyxBehavior and kept across scenes), registers behaviours for them, and shows the frame time
 * when asked.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Onyx
{
	public class OnyxBehaviorManager : OnyxBehaviorManagerBase
	{
		private static OnyxBehaviorManager s_instance;

		public static OnyxBehaviorManager Instance
		{
			get
			{
				if (s_instance == null)
				{
					GameObject managerObject = new GameObject("OnyxBehaviorManager");
					Object.DontDestroyOnLoad(managerObject);
					s_instance = managerObject.AddComponent<OnyxBehaviorManager>();
					managerObject.AddComponent<OnyxBehaviorEarlyManager>();
					managerObject.AddComponent<OnyxBehaviorLateManager>();
				}
				return s_instance;
			}
		}

		/// <summary>
		/// Shows the last frame's duration (and, with PseudoDeepProfile, the slowest behaviour
		/// types) on screen.
		/// </summary>
		public bool ShowFrameTime { get; set; }

		public static void Register(OnyxBehavior behavior)
		{
			if (Instance != null)
			{
				AddBehavior(behavior);
			}
		}

		public static void Unregister(OnyxBehavior behavior)
		{
			RemoveBehavior(behavior);
		}

		private void OnGUI()
		{
			if (!ShowFrameTime)
			{
				return;
			}

			string text = (Time.unscaledDeltaTime * 1000.0f).ToString("F1") + " ms";
			if (PseudoDeepProfile)
			{
				foreach (KeyValuePair<System.Type, double> pair in s_profileMilliseconds.OrderByDescending(p => p.Value).Take(10))
				{
					text += "\n" + pair.Key.Name + ": " + pair.Value.ToString("F2") + " ms";
				}
			}
			GUI.Label(new Rect(10.0f, 10.0f, 400.0f, 200.0f), text);
		}
	}
}
