/*
 * A trigger zone that acts when a party member enters it: at most MaxTriggerCount times (0 for no
 * limit), and only for party members unless any character may trigger it. Trigger saves its count.
 */
using UnityEngine;

namespace Game
{
	public abstract class TriggerLink : Trigger
	{
		public int MaxTriggerCount = 1;
		public bool PartyMembersOnly = true;

		protected bool CanTrigger(GameObject obj)
		{
			if (obj == null || (MaxTriggerCount > 0 && m_triggeredCount >= MaxTriggerCount)) return false;
			return !PartyMembersOnly || (PartyManager.Instance != null && PartyManager.Instance.IsActivePartyMember(obj));
		}

		public virtual void OnTriggerEnter(Collider other) { }
	}
}
