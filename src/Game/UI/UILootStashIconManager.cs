/*
 * The icons that fly to the stash button when loot goes straight into the stash; finished icons
 * come back to it for reuse.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
	public class UILootStashIconManager : OnyxBehavior
	{
		private readonly List<UILootStashIcon> m_free = new List<UILootStashIcon>();

		public void RecycleIcon(UILootStashIcon icon)
		{
			icon.gameObject.SetActive(false);
			if (!m_free.Contains(icon))
				m_free.Add(icon);
		}
	}
}
