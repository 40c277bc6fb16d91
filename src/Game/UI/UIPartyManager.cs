/*
 * The party management window: the active party and the roster of members waiting elsewhere. The
 * player moves members between the two (PartyCharacter, BenchCharacter); the moves stay pending
 * until the window closes, when they are applied to the PartyManager. Cancelling (Result Cancel)
 * drops them. A scripted opening (an arrival at a place that needs a party change) can force the
 * window open even where it normally can't show.
 */
using System.Collections.Generic;
using System.Linq;
using Game.GameData;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class UIPartyManager : UISingletonHudWindow<UIPartyManager>
	{
		public UIPartyManager()
		{
			WindowType = Game.GameData.WindowType.PartyManagement;
		}

		public UIPartyManagementParty Party;
		public UIPartyManagementRoster Roster;

		public readonly List<PartyMemberData> PendingToParty = new List<PartyMemberData>();
		public readonly List<PartyMemberData> PendingToBench = new List<PartyMemberData>();

		private bool m_scripted;

		public PartyMemberData SelectedCharacter { get; private set; }

		/// How the window was closed: Affirmative applies the changes, Cancel drops them.
		public UIMessageBox.Result Result { get; set; }

		public override bool CanShow()
		{
			return m_scripted || (!GameState.InCombat && base.CanShow());
		}

		public void ShowWindowScripted(bool forceShow)
		{
			m_scripted = true;
			ShowWindow();
			m_scripted = false;
		}

		public void ToggleScripted()
		{
			if (WindowActive())
				HideWindow(false);
			else
				ShowWindowScripted(true);
		}

		public IEnumerable<PartyMemberData> GetActivePrimaryPartyMembers()
		{
			PartyManager manager = PartyManager.Instance;
			if (manager == null)
				return Enumerable.Empty<PartyMemberData>();
			return manager.GetActivePrimaryPartyMembers().Select(m => manager.GetPartyMemberData(m)).Where(d => d != null);
		}

		public IList<PartyMemberData> GetPartyMembersOfInactiveStatus()
		{
			PartyManager manager = PartyManager.Instance;
			if (manager == null)
				return new List<PartyMemberData>();
			return manager.GetAllPartyMembers().Where(d => PartyManager.IsInactiveStatus(d.MemberStatus)).ToList();
		}

		public void PartyCharacter(PartyMemberData member)
		{
			if (!PendingToBench.Remove(member) && !PendingToParty.Contains(member))
				PendingToParty.Add(member);
			DeselectCharacter(member);
			Reload();
		}

		public void BenchCharacter(PartyMemberData member)
		{
			if (!PendingToParty.Remove(member) && !PendingToBench.Contains(member))
				PendingToBench.Add(member);
			DeselectCharacter(member);
			Reload();
		}

		public void SelectCharacter(PartyMemberData member)
		{
			SelectedCharacter = member;
		}

		public void DeselectCharacter(PartyMemberData member)
		{
			if (SelectedCharacter == member)
				SelectedCharacter = null;
		}

		public void Reload()
		{
			if (Party) Party.Reload();
			if (Roster) Roster.Reload();
		}

		protected override void Show()
		{
			base.Show();
			PendingToParty.Clear();
			PendingToBench.Clear();
			SelectedCharacter = null;
			Result = UIMessageBox.Result.Affirmative;
			Reload();
		}

		protected override bool Hide(bool forced)
		{
			PartyManager manager = PartyManager.Instance;
			if (Result == UIMessageBox.Result.Affirmative && manager != null)
			{
				foreach (PartyMemberData member in PendingToBench)
					manager.SetPartyMemberStatus(manager.LoadPartyMemberData(member.PartyMemberReferenceGuid), PartyMemberStatus.InactiveAvailable);
				foreach (PartyMemberData member in PendingToParty)
					manager.SetPartyMemberStatus(manager.LoadPartyMemberData(member.PartyMemberReferenceGuid), PartyMemberStatus.Active);
			}
			PendingToParty.Clear();
			PendingToBench.Clear();
			return base.Hide(forced);
		}
	}
}
