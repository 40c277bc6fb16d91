/*
 * One portrait slot in the party screen, either in the reserve roster (isRoster) or in the active
 * party. SetPartyMember fills the portrait and enables or disables the button. Clicking asks the
 * UIPartyManager singleton to move the member to the other side and then reloads the whole screen.
 * Hovering selects or deselects the member through the same manager, and Select writes a status
 * line when it is given the member this icon shows.
 */
using Game.GameData;
using UnityEngine;

namespace Game.UI
{
	public class UIPartyManagementIcon : MonoBehaviour
	{
		public enum IconSize
		{
			Large,
			Small
		}

		public IconSize PartyIconSize = IconSize.Small;

		public UITexture Portrait;

		public Collider Collider;

		public TMPro.TextMeshPro StatusLabel;

		public bool isRoster;

		private PartyMemberData m_currentPartyMember;

		/// <summary>
		/// Tracks hover so that a disabled icon deselects its member instead of leaving it
		/// selected.
		/// </summary>
		private bool m_hovered;

		private void OnDisable()
		{
			if (m_hovered)
			{
				UISingletonHudWindow<UIPartyManager>.Instance.DeselectCharacter(m_currentPartyMember);
			}
		}

		private void OnClick()
		{
			if (m_currentPartyMember == null)
			{
				return;
			}
			if (isRoster)
			{
				// Members inactive on an adventure cannot join; a message box explains this
				// instead.
				if (m_currentPartyMember.MemberStatus == PartyMemberStatus.InactiveOnAdventure)
				{
					UIWindowManager.ShowMessageBox(UIMessageBox.ButtonStyle.Ok, GuiStringTable.GetText(873), GuiStringTable.Format(896, m_currentPartyMember.Name, string.Empty));
				}
				else if (UISingletonHudWindow<UIPartyManager>.Instance.Party.ActiveChildCount < 5)
				{
					// Joining is allowed only while the party list holds fewer than five icons;
					// otherwise the click just reloads.
					UISingletonHudWindow<UIPartyManager>.Instance.PartyCharacter(m_currentPartyMember);
				}
			}
			else if (!m_currentPartyMember.IsPlayer)
			{
				UISingletonHudWindow<UIPartyManager>.Instance.BenchCharacter(m_currentPartyMember);
			}
			UISingletonHudWindow<UIPartyManager>.Instance.Reload();
		}

		public void SetPartyMember(PartyMemberData member)
		{
			m_currentPartyMember = member;
			Portrait.alpha = ((member == null) ? 0f : 1f);
			if (member != null)
			{
				Portrait.mainTexture = ((PartyIconSize != IconSize.Large) ? member.SmallPortrait : member.LargePortrait);
			}
			UIMultiSpriteImageButton component = GetComponent<UIMultiSpriteImageButton>();
			if (member == null)
			{
				component.SetEnabled(false);
			}
			else if (!isRoster && m_currentPartyMember != null && m_currentPartyMember.IsPlayer)
			{
				// The player's own slot in the party is shown but cannot be clicked, so the player
				// cannot be benched.
				component.SetEnabled(false);
			}
			else if (isRoster && m_currentPartyMember.MemberStatus == PartyMemberStatus.InactiveOnAdventure)
			{
				component.SetEnabled(true);
			}
			else
			{
				component.SetEnabled(true);
			}
		}

		private void OnHover(bool over)
		{
			m_hovered = over;
			if (over)
			{
				UISingletonHudWindow<UIPartyManager>.Instance.SelectCharacter(m_currentPartyMember);
			}
			else
			{
				UISingletonHudWindow<UIPartyManager>.Instance.DeselectCharacter(m_currentPartyMember);
			}
		}

		public void Select(PartyMemberData partyMember)
		{
			if (m_currentPartyMember != partyMember || partyMember == null)
			{
				return;
			}
			if (isRoster)
			{
				if (partyMember.MemberStatus == PartyMemberStatus.InactiveOnAdventure)
				{
					StatusLabel.text = GuiStringTable.GetText(709, partyMember.Gender);
				}
				else
				{
					StatusLabel.text = GuiStringTable.GetText(403, partyMember.Gender);
				}
			}
			else
			{
				StatusLabel.text = GuiStringTable.GetText(400, partyMember.Gender);
			}
		}
	}
}
