/*
 * Keeps one populated clone per active primary party member and assigns that member's
 * CharacterStats to the selectors on each clone. While enabled it rebuilds whenever party
 * membership or order changes. After each rebuild it fires OnPopulateComplete.
 * GetChildForPartyMember maps a party member back to its clone by reading those selectors.
 */
using System.Collections.Generic;
using UnityEngine;
using Onyx;
using Game.GameData;

namespace Game.UI
{
	/// <summary>
	/// Duplicates portraits for all members of the player's party.
	/// </summary>
	public class UIPartyPopulator : UIPopulator
	{
		/// <summary>
		/// Triggered when the party populator has populated its children.
		/// </summary>
		public readonly OnyxEvent<UIPartyPopulator> OnPopulateComplete = new OnyxEvent<UIPartyPopulator>();

		/// <summary>
		/// Persists between reloads: the parameterless ReloadPartyMembers reuses the last value,
		/// and the party change handlers reset it to false.
		/// </summary>
		private bool m_ignoreSidekicks;

		protected override void OnyxEnable()
		{
			base.OnyxEnable();

			// Subscribes on enable and reloads at once, so portraits match the party even if it
			// changed while this was disabled.
			PartyManager.OnActivePartyMembersChanged.Subscribe(OnPartyMembersChanged);
			PartyManager.OnPartyOrderChanged.Subscribe(OnPartyOrderChanged);

			// Force an initial reload.
			ReloadPartyMembers();
		}

		protected override void OnyxDisable()
		{
			base.OnyxDisable();
			PartyManager.OnActivePartyMembersChanged.UnsubscribeSafe(OnPartyMembersChanged);
			PartyManager.OnPartyOrderChanged.UnsubscribeSafe(OnPartyOrderChanged);
		}

		public GameObject GetChildForPartyMember(PartyMember partyMember)
		{
			return GetChildForPartyMember(partyMember.gameObject);
		}

		/// <summary>
		/// Searches each active child, including inactive descendants, for a CharacterStats
		/// selector whose selected GameObject is this member. Returns null if no child matches.
		/// </summary>
		public GameObject GetChildForPartyMember(GameObject partyMember)
		{
			foreach (GameObject child in ActiveChildren)
			{
				ISelectAnObjectMutable<CharacterStats> selector;
				selector = child.GetComponentInChildren<ISelectAnObjectMutable<CharacterStats>>(true);
				if (selector != null)
				{
					if (selector.SelectedObject != null && selector.SelectedObject.gameObject == partyMember)
					{
						return child;
					}
				}
			}

			return null;
		}

		private void OnPartyOrderChanged()
		{
			// Passing false brings back any sidekick portraits hidden by an earlier
			// ReloadPartyMembers(true).
			ReloadPartyMembers(false);
		}

		private void OnPartyMembersChanged(GameObject member, bool added)
		{
			// Reload the portraits.
			ReloadPartyMembers(false);
		}

		public void ReloadPartyMembers(bool ignoreSidekicks)
		{
			m_ignoreSidekicks = ignoreSidekicks;
			ReloadPartyMembers();
		}

		/// <summary>
		/// Creates a portrait instance for all living party members.
		/// </summary>
		public void ReloadPartyMembers()
		{
			// Counts clones used so far, so clones 0..size-1 follow the party order of the shown
			// members.
			int size = 0;

			// Without a PartyManager instance, size stays 0 and Populate receives 0.
			if (PartyManager.Instance)
			{
				List<PartyMember> members = PartyManager.Instance.GetActivePartyMembers();
				for (int i = 0; i < members.Count; i++)
				{
					if (members[i] != null && members[i].IsPrimaryPartyMember())
					{
						bool ignoreMember = false;

						// If we're ignoring sidekicks, unless we are one, hide their respective portraits.
						if (m_ignoreSidekicks)
						{
							// A sidekick who is also the player is still shown.
							ignoreMember = members[i].PartyMemberData != null && members[i].PartyMemberData.IsSidekick && !members[i].PartyMemberData.IsPlayer;
						}

						if (!ignoreMember)
						{
							// Example: members A (primary), B (not primary), C (primary) give A
							// clone 0 and C clone 1.
							GameObject clone = ActivateClone(size++);
							// Only selectors on the clone's root object are assigned here, while
							// GetChildForPartyMember searches descendants too.
							ISelectAnObjectMutable<CharacterStats>[] selectors = clone.GetComponents<ISelectAnObjectMutable<CharacterStats>>();
							foreach (var s in selectors)
							{
								s.SelectedObject = ComponentUtils.GetComponent<CharacterStats>(members[i]);
							}
						}
					}
				}
			}

			// Called once with the final count, after all shown clones have been activated and
			// assigned.
			Populate(size);
			OnPopulateComplete.Trigger(this);
		}
	}
}
