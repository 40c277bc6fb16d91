/*
 * Keeps the records of every companion who has travelled with the party: FindCompanions gathers
 * the record trackers (PartyMemberStats) of all the party members, past and present, that are in
 * the world, so the records windows can show each one's figures and the party's totals.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public class RecordKeeper
	{
		public static readonly RecordKeeper Instance = new RecordKeeper();

		public readonly List<PartyMemberStats> Companions = new List<PartyMemberStats>();

		public void FindCompanions()
		{
			Companions.Clear();
			PartyManager party = SingletonBehavior<PartyManager>.Instance;
			if (party == null) return;
			var ids = new HashSet<Guid>(party.AllTimePartyMembers);
			foreach (PartyMemberData data in party.GetAllPartyMembers()) ids.Add(data.PartyMemberReferenceGuid);
			foreach (Guid id in ids)
			{
				GameObject member = InstanceID.GetObjectByID(id);
				PartyMemberStats stats = member != null ? member.GetComponent<PartyMemberStats>() : null;
				if (stats != null) Companions.Add(stats);
			}
		}
	}
}
