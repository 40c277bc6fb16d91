/*
 * Rebuilds the reserve roster column from the UIPartyManager singleton as a mirror of the party
 * column. It adds inactive primary members not queued to join, followed by members queued to the
 * bench, each as an activated cloned icon.
 */
using System.Collections.Generic;
using Game.GameData;

namespace Game.UI
{
	public class UIPartyManagementRoster : UIPopulator
	{
		public UIPartyManagementIcon RootObject;

		public void Reload()
		{
			Populate(0);
			IList<PartyMemberData> partyMembersOfInactiveStatus = UISingletonHudWindow<UIPartyManager>.Instance.GetPartyMembersOfInactiveStatus();
			foreach (PartyMemberData item in partyMembersOfInactiveStatus)
			{
				// Only primary-type members appear; members already queued to join the party are
				// left to the party column.
				if (item != null && item.MemberType == PartyMemberType.Primary && !UISingletonHudWindow<UIPartyManager>.Instance.PendingToParty.Contains(item))
				{
					UIPartyManagementIcon uIPartyManagementIcon = ActivateClone<UIPartyManagementIcon>();
					uIPartyManagementIcon.gameObject.SetActive(true);
					uIPartyManagementIcon.SetPartyMember(item);
				}
			}
			for (int i = 0; i < UISingletonHudWindow<UIPartyManager>.Instance.PendingToBench.Count; i++)
			{
				PartyMemberData partyMemberData = UISingletonHudWindow<UIPartyManager>.Instance.PendingToBench[i];
				if (partyMemberData != null)
				{
					UIPartyManagementIcon uIPartyManagementIcon2 = ActivateClone<UIPartyManagementIcon>();
					uIPartyManagementIcon2.gameObject.SetActive(true);
					uIPartyManagementIcon2.SetPartyMember(partyMemberData);
				}
			}
		}
	}
}
