/*
 * The HUD's bar of party portraits: RefreshPortraits shows one portrait per active party member and
 * hands each its member.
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
			List<PartyMember> members = PartyManager.Instance ? PartyManager.Instance.GetActivePrimaryPartyMembers() : new List<PartyMember>();
			int count = members.Count;
			for (int i = 0; i < Portraits.Count; ++i)
			{
				if (Portraits[i])
				{
					Portraits[i].gameObject.SetActive(i < count);
					Portraits[i].PartyMember = i < count ? members[i] : null;
				}
			}
		}
	}
}
