/*
 * Keeps the HUD's engagement indicators (the lines between a character and the enemies it has
 * engaged): every frame the AI reports its engagements through Verify; an indicator that was not
 * verified during a frame is removed at the end of it.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class HudEngagementManager : SingletonBehavior<HudEngagementManager>
	{
		private readonly HashSet<KeyValuePair<GameObject, GameObject>> m_engagements = new HashSet<KeyValuePair<GameObject, GameObject>>();
		private readonly HashSet<KeyValuePair<GameObject, GameObject>> m_verified = new HashSet<KeyValuePair<GameObject, GameObject>>();

		public void Verify(GameObject engager, GameObject engaged)
		{
			if (engager == null || engaged == null)
				return;
			KeyValuePair<GameObject, GameObject> pair = new KeyValuePair<GameObject, GameObject>(engager, engaged);
			m_engagements.Add(pair);
			m_verified.Add(pair);
		}

		protected override void OnyxLateUpdate()
		{
			base.OnyxLateUpdate();
			m_engagements.IntersectWith(m_verified);
			m_verified.Clear();
		}
	}
}
