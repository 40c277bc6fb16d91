/*
 * Opens inspect windows: one window per examined object (an item, ability, talent, breakdown...),
 * with the character it belongs to. Examining an object already open brings that window back
 * instead of opening another; ReloadWindowsForObject refreshes the open windows of an object
 * (after a soulbound weapon unlocked a level, say).
 */
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public static class UIItemInspectManager
	{
		/// One open inspect window: what it shows and for whom.
		public class InspectWindow
		{
			public IInspectable Content;
			public GameObject Owner;
			public bool FromStore;
			public bool ShowSoulbindUnlock;
			public int ReloadCount;
		}

		private static readonly List<InspectWindow> s_windows = new List<InspectWindow>();

		public static InspectWindow Examine(IInspectable content, GameObject owner = null, bool fromStore = false)
		{
			if (content == null)
				return null;
			InspectWindow window = s_windows.Find(w => w.Content == content);
			if (window == null)
			{
				window = new InspectWindow { Content = content };
				s_windows.Add(window);
			}
			window.Owner = owner;
			window.FromStore = fromStore;
			return window;
		}

		/// Shows the soulbound item with its newly unlocked level.
		public static InspectWindow ExamineSoulbindUnlock(Equippable equippable, GameObject owner)
		{
			InspectWindow window = Examine(equippable, owner, false);
			if (window != null)
				window.ShowSoulbindUnlock = true;
			return window;
		}

		/// Refreshes the windows open on the object; false when none is open.
		public static bool ReloadWindowsForObject(object content, bool showSoulbindUnlock)
		{
			bool any = false;
			foreach (InspectWindow window in s_windows)
			{
				if (window.Content == content)
				{
					window.ReloadCount++;
					window.ShowSoulbindUnlock |= showSoulbindUnlock;
					any = true;
				}
			}
			return any;
		}

	}
}
