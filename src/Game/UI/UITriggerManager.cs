/*
 * Hands out the icons shown over usable objects, reusing hidden ones. SafetyIcon is the one icon
 * kept visible for the player's safety (the nearest trap, say) even when nothing else shows.
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UITriggerManager : SingletonBehavior<UITriggerManager>
	{
		public UITriggerIcon IconPrefab;

		public UITriggerIcon SafetyIcon { get; set; }

		private readonly List<UITriggerIcon> m_free = new List<UITriggerIcon>();

		public UITriggerIcon Show(Vector3 worldPosition, string sprite, string displayName, Usable owner, bool showName)
		{
			UITriggerIcon icon = null;
			while (icon == null && m_free.Count > 0)
			{
				icon = m_free[m_free.Count - 1];
				m_free.RemoveAt(m_free.Count - 1);
			}
			if (icon == null)
			{
				icon = IconPrefab ? Instantiate(IconPrefab, transform) : new GameObject("TriggerIcon").AddComponent<UITriggerIcon>();
				icon.transform.SetParent(transform, false);
			}
			icon.Set(worldPosition, sprite, displayName, owner, showName);
			return icon;
		}

		public void Hide(UITriggerIcon icon)
		{
			if (icon == null)
				return;
			icon.Hide();
			if (SafetyIcon == icon)
				SafetyIcon = null;
			m_free.Add(icon);
		}
	}
}
