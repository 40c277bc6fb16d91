/*
 * Shared part of the Onyx behaviour managers: the debug switches the console toggles, and the
 * registry of enabled OnyxBehaviors that the managers update each frame, kept in the script
 * execution order (ties keep the order in which the behaviours were enabled).
 */
using System.Collections.Generic;
using UnityEngine;

using Game;

namespace Onyx
{
	public abstract class OnyxBehaviorManagerBase : MonoBehaviour
	{
		/// <summary>
		/// Times each behaviour type's OnyxUpdate; OnyxBehaviorManager shows the totals with the
		/// frame time.
		/// </summary>
		public static bool PseudoDeepProfile;

		/// <summary>
		/// Draws the debug GUI of the behaviours that ask for it (UsesOnyxGUI).
		/// </summary>
		public static bool DebugOnyxGUI;

		private static readonly List<OnyxBehavior> s_behaviors = new List<OnyxBehavior>();
		private static readonly Dictionary<OnyxBehavior, int> s_registrationOrder = new Dictionary<OnyxBehavior, int>();
		private static int s_nextRegistration;
		private static bool s_needsSort;

		internal static readonly Dictionary<System.Type, double> s_profileMilliseconds = new Dictionary<System.Type, double>();

		internal static void AddBehavior(OnyxBehavior behavior)
		{
			if (s_registrationOrder.ContainsKey(behavior))
			{
				return;
			}
			s_registrationOrder.Add(behavior, s_nextRegistration++);
			s_behaviors.Add(behavior);
			s_needsSort = true;
		}

		internal static void RemoveBehavior(OnyxBehavior behavior)
		{
			if (s_registrationOrder.Remove(behavior))
			{
				s_behaviors.Remove(behavior);
			}
		}

		/// <summary>
		/// A copy of the registered behaviours in execution order, so behaviours may be enabled
		/// or disabled while the managers walk it.
		/// </summary>
		protected static OnyxBehavior[] GetBehaviorsInOrder()
		{
			if (s_needsSort)
			{
				s_behaviors.Sort(CompareBehaviors);
				s_needsSort = false;
			}
			return s_behaviors.ToArray();
		}

		private static int CompareBehaviors(OnyxBehavior x, OnyxBehavior y)
		{
			int result = ScriptExecutionOrder.Instance.Compare(x.GetType(), y.GetType());
			if (result == 0)
			{
				result = s_registrationOrder[x].CompareTo(s_registrationOrder[y]);
			}
			return result;
		}

		protected static bool ShouldUpdate(OnyxBehavior behavior)
		{
			return behavior != null && behavior.IsStarted && behavior.enabled && s_registrationOrder.ContainsKey(behavior);
		}
	}
}
