/*
 * Decides when the stealth aids (the view cones and hearing circles of enemies) are drawn: while a
 * party member sneaks (or stealth debugging is on), for enemies that are alive and revealed.
 */
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIStealthManager : SingletonBehavior<UIStealthManager>
	{
		public static bool ShouldDrawStealthElements(AIController detector)
		{
			if (detector == null || !detector.isActiveAndEnabled)
				return false;
			if (!Stealth.DebuggingStealth && !Stealth.AnyPartyMemberInStealthMode())
				return false;
			Health health = detector.GetComponent<Health>();
			if (health != null && (health.IsDead || health.IsUnconscious))
				return false;
			return FogOfWar.IsFullyVisible(detector.transform.position);
		}
	}
}
