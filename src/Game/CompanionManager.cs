/*
 * Static lookups over the companion list from CustomGameDataLookup, plus a mapping from a
 * relationship number to a relationship tier. The name and guid lookups scan that list in order on
 * every call and return the first match. The GetCompanionData overloads all end in the guid form.
 * Relationship tiers come from the thresholds and scale in CompanionManagerGameData.
 */
using System;
using System.Collections.Generic;
using Onyx;
using UnityEngine;
using Game.GameData;

namespace Game
{
	/// <summary>
	/// CompanionManager provides lookups for companion data.
	/// </summary>
    public static class CompanionManager
    {
		/// <summary>
		/// Gets the game data for companions.
		/// </summary>
		/// <value>
		/// The game data.
		/// </value>
		public static CompanionManagerGameData GameData
		{
			get
			{
				return CompanionManagerGameData.Instance;
			}
		}

		/// <summary>
		/// Gets the companion names.
		/// </summary>
		public static void GetCompanionNames(List<string> buffer)
		{
			// Adds to the caller's buffer without clearing it, so calling twice with the same list
			// puts every name in it twice.
			var companions = CustomGameDataLookup.GetAllCompanions();
			for (int ii = 0; ii < companions.Count; ++ii)
			{
				buffer.Add(companions[ii].ScriptName);
			}
		}

		/// <summary>
		/// Gets the companion guids
		/// </summary>
		public static void GetCompanionGuids(List<Guid> buffer)
		{
			var companions = CustomGameDataLookup.GetAllCompanions();
			for (int ii = 0; ii < companions.Count; ++ii)
			{
				buffer.Add(companions[ii].CompanionGuid);
			}
		}

		/// <summary>
		/// Converts a script name to companion data.  Returns CompanionGameData.Empty if one is not found.
		/// </summary>
		public static CompanionGameData Parse(string name)
		{
			// The comparison is exact and case-sensitive. When several companions share a script
			// name, the first in list order wins, and no match returns Empty rather than null.
			var empty = CompanionGameData.Empty;
			var companions = CustomGameDataLookup.GetAllCompanions();
			for (int ii = 0; ii < companions.Count; ++ii)
			{
				if (companions[ii].ScriptName == name)
					return companions[ii];
			}
			return empty;
		}

		/// <summary>
		/// Gets the name of a companion by their guid
		/// </summary>
		public static string GetCompanionName(Guid guid)
		{
			var companions = CustomGameDataLookup.GetAllCompanions();
			for (int ii = 0; ii < companions.Count; ++ii)
			{
				if (companions[ii].CompanionGuid == guid)
					return companions[ii].ScriptName;
			}
			// An unknown guid gives an empty string, not null.
			return string.Empty;
		}

		/// <summary>
		/// Retrieves companion data from the party member given.
		/// </summary>
		/// <param name='companion'>
		/// Companion to retrieve data for.
		/// </param>
		public static CompanionGameData GetCompanionData(PartyMemberData companion)
		{
			return GetCompanionData(companion.PartyMemberReferenceGuid);
		}

		/// <summary>
		/// Retrieves companion data for the companion object provided.
		/// </summary>
		/// <param name='companion'>
		/// Companion object to get data for.
		/// </param>
		public static CompanionGameData GetCompanionData(GameObject companion)
		{
			return GetCompanionData(InstanceID.GetObjectID(companion));
		}

		/// <summary>
		/// Retrieves companion data from the companion's GUID.
		/// </summary>
		/// <param name='guid'>
		/// Guid.
		/// </param>
		public static CompanionGameData GetCompanionData(Guid guid)
		{
			return CustomGameDataLookup.GetCompanionGameData(guid);
		}

		/// <summary>
		/// Gets a relationship code from a numeric value.
		/// </summary>
		public static RelationshipThreshold GetRelationshipFromValue(int value)
		{
			// Index 0 of RelationshipThresholds is never read here: indices 1 and 2 bound the
			// positive tiers, 3 and 4 the negative ones, each multiplied by RelationshipScale. The
			// comparisons are strict, so a value exactly on a boundary drops to the milder tier.
			// Example: with threshold 1 at 2, threshold 2 at 5 and a scale of 10, a value of 30 is
			// above 20 but not above 50, giving Positive; exactly 50 is also Positive.
			if (value > 0)
			{
				if (value > (GameData.RelationshipThresholds[2].Value * GameData.RelationshipScale))
					return RelationshipThreshold.VeryPositive;
				else if (value > (GameData.RelationshipThresholds[1].Value * GameData.RelationshipScale))
					return RelationshipThreshold.Positive;
			}
			else if (value < 0)
			{
				if (value < (GameData.RelationshipThresholds[4].Value * GameData.RelationshipScale))
					return RelationshipThreshold.VeryNegative;
				else if (value < (GameData.RelationshipThresholds[3].Value * GameData.RelationshipScale))
					return RelationshipThreshold.Negative;
			}

			// Zero, and any value not past the nearer threshold on its side, is Neutral.
			return RelationshipThreshold.Neutral;
		}
    }
}
