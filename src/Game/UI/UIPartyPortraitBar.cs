/*
 * The HUD's bar of party portraits: RefreshPortraits shows one portrait per active party member.
 */
using System.Collections.Generic;
using Onyx;

namespace Game.UI
{
	public class UIPartyPortraitBar : SingletonBehavior<UIPartyPortraitBar>
	{
		public List<UIPartyPortrait> Portraits = new List<UIPartyPortrait>();

		public void RefreshPortraits()
		{
			int count = PartyManager.Instance ? PartyManager.Instance.GetNumPartyMembers() : 0;
			for (int i = 0; i < Portraits.Count; ++i)
			{
				if (Portraits[i])
					Portraits[i].gameObject.SetActive(i < count);
			}
		}
	}
}
