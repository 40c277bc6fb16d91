/*
 * Rebuilds the active party column from the UIPartyManager singleton. It adds current primary
 * members not queued for the bench, then members queued to join, each as a cloned icon. It
 * finishes by showing the icon count against the party maximum.
 */
namespace Game.UI
{
	public class UIPartyManagementParty : UIPopulator
	{
		public TMPro.TextMeshPro PartyCount;

		public void Reload()
		{
			Populate(0);
			foreach (PartyMemberData activePrimaryPartyMember in UISingletonHudWindow<UIPartyManager>.Instance.GetActivePrimaryPartyMembers())
			{
				if (activePrimaryPartyMember != null && !UISingletonHudWindow<UIPartyManager>.Instance.PendingToBench.Contains(activePrimaryPartyMember))
				{
					ActivateClone<UIPartyManagementIcon>().SetPartyMember(activePrimaryPartyMember);
				}
			}
			for (int i = 0; i < UISingletonHudWindow<UIPartyManager>.Instance.PendingToParty.Count; i++)
			{
				PartyMemberData partyMemberData = UISingletonHudWindow<UIPartyManager>.Instance.PendingToParty[i];
				if (partyMemberData != null)
				{
					ActivateClone<UIPartyManagementIcon>().SetPartyMember(partyMemberData);
				}
			}
			// For example, 4 members with one queued to the bench and one queued to join shows 4
			// icons.
			PartyCount.text = IntUtils.ToStringLocal(base.ActiveChildCount) + "/" + IntUtils.ToStringLocal(PartyManager.MaxEffectivePrimaryPartyMembers);
		}
	}
}
