/*
 * Shows a bark string over the speaker of each chatter the chatter manager plays in the world, and
 * removes it when its chatter ends. Conversations hide the barks by switching this object off, so
 * the instance stays known while the object is off (a SingletonBehavior forgets it when disabled).
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIBarkstringManager : OnyxBehavior
	{
		public static UIBarkstringManager Instance { get; private set; }

		public UIBarkString BarkPrefab;

		private readonly List<UIBarkString> m_active = new List<UIBarkString>();

		public bool IsAnyBarkStringActive { get { return m_active.Count > 0; } }

		public IList<UIBarkString> GetActiveBarks()
		{
			return m_active;
		}

		public void Remove(UIBarkString bark)
		{
			m_active.Remove(bark);
		}

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			Instance = this;
		}

		protected override void OnyxDestroy()
		{
			if (Instance == this)
				Instance = null;
			base.OnyxDestroy();
		}

		protected override void OnyxUpdate()
		{
			base.OnyxUpdate();
			List<ChatterPlayer> playing = ChatterManager.Instance ? ChatterManager.Instance.GetActiveBarkstringChatterForHUD() : null;
			for (int i = m_active.Count - 1; i >= 0; --i)
			{
				UIBarkString bark = m_active[i];
				if (bark == null || playing == null || bark.Chatter == null || !playing.Contains(bark.Chatter))
				{
					if (bark != null)
						bark.Kill(true);
					else
						m_active.RemoveAt(i);
				}
			}
			if (playing == null)
				return;
			foreach (ChatterPlayer chatter in playing)
			{
				if (m_active.Exists(b => b.Chatter == chatter))
					continue;
				UIBarkString bark = BarkPrefab ? Instantiate(BarkPrefab, transform) : new GameObject("BarkString").AddComponent<UIBarkString>();
				bark.transform.SetParent(transform, false);
				bark.Set(chatter);
				m_active.Add(bark);
			}
		}
	}
}
