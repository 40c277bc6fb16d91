/*
 * The game utilities about characters: summons and animal companions, the creatures in range or
 * along a beam (from the active factions), enemies near a character (the living), and who perceives whom.
 */
using System.Collections.Generic;
using Game.GameData;
using UnityEngine;

namespace Game
{
	public partial class GameUtilities
	{
		#region Characters
		public static bool IsSummon(GameObject character) { return SummonedCharacter.IsSummon(character); }

		public static GameObject FindAnimalCompanion(GameObject owner)
		{
			// Returns null when the owner has no AnimalCompanionManager.
			AnimalCompanionManager manager = ComponentUtils.GetComponentUnlikely<AnimalCompanionManager>(owner);
			return manager != null ? manager.AnimalCompanion : null;
		}

		public static void KillAnimalCompanion(GameObject owner)
		{
			// The owner is passed to Kill. If no Health is found, the call does nothing.
			Health health = ComponentUtils.GetComponent<Health>(FindAnimalCompanion(owner));
			if (health != null) health.Kill(owner);
		}

		/// <summary>A party member other than the one the event is about (the fallen or attacked member), alive and awake, says
		/// the event's chatter; the chatter's conditionals read that member back from the event's chatter variable.</summary>
		public static void HaveRandomAlivePartyMemberSay(GameObject speaker, ChatterEventType eventType)
		{
			if (ChatterManager.Instance == null || PartyManager.Instance == null) return;
			// The chatter variable is set before a speaker is chosen, so it is set even when no
			// one remains to speak.
			ChatterManager.Instance.SetChatterVariable(eventType, speaker, InstanceID.GetObjectID(speaker));
			var alive = new List<GameObject>();
			// The speaker, the dead and the unconscious are left out. Random.Range with int bounds
			// excludes the upper bound, so with three candidates it picks index 0, 1 or 2.
			foreach (PartyMember member in PartyManager.Instance.GetActivePrimaryPartyMembers())
				if (member.gameObject != speaker && !member.IsDead && !member.IsUnconscious) alive.Add(member.gameObject);
			if (alive.Count > 0) ChatterManager.Instance.StartSoundSetChatter(eventType, alive[Random.Range(0, alive.Count)]);
		}

		public static bool IsPartyMemberBeingPerceivedBy(GameObject perceiver, GameObject partyMember)
		{
			Faction faction = ComponentUtils.GetComponent<Faction>(perceiver);
			// True only when the perceiver's Faction is hostile to the member and LineofSight from
			// the perceiver's position succeeds. A null partyMember gives false.
			return faction != null && partyMember != null && faction.IsHostile(partyMember) && LineofSight(perceiver.transform.position, partyMember);
		}

		public static float NearestPlayerSquaredDist(Vector3 position)
		{
			// Returns float.MaxValue when no player-faction creature is active. The result is
			// squared, so callers compare it against a squared range.
			float best = float.MaxValue;
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && faction.IsInPlayerFaction)
					best = Mathf.Min(best, (faction.transform.position - position).sqrMagnitude);
			return best;
		}

		public static GameObject NearestEnemy(GameObject character, AIController ai, float range)
		{
			Faction self = ComponentUtils.GetComponent<Faction>(character);
			if (self == null) return null;
			GameObject best = null;
			// The comparison uses the squared range and includes the boundary: with range 5, the
			// limit is 25, so a creature at offset (3, 0, 4) qualifies. Because <= is used, a
			// later creature at an equal distance replaces the earlier one. No Health check is
			// made here, unlike in GetEnemiesInRange.
			float bestDistance = range * range;
			foreach (Faction faction in Faction.ActiveFactionComponents)
			{
				if (faction == null || faction == self || !self.IsHostile(faction)) continue;
				float d = (faction.transform.position - character.transform.position).sqrMagnitude;
				if (d <= bestDistance) { bestDistance = d; best = faction.gameObject; }
			}
			return best;
		}

		public static void GetEnemiesInRange(GameObject character, AIController ai, float range, List<GameObject> enemies)
		{
			// The caller's list is cleared first. A creature without a Health component counts as
			// alive, and distances are measured in 3D against range squared.
			enemies.Clear();
			Faction self = ComponentUtils.GetComponent<Faction>(character);
			if (self == null) return;
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && faction != self && self.IsHostile(faction) && !(faction.GetComponent<Health>() && faction.GetComponent<Health>().IsDead) && (faction.transform.position - character.transform.position).sqrMagnitude <= range * range)
					enemies.Add(faction.gameObject);
		}

		public static void GetCreaturesInRange(List<GameObject> result, CreaturesInRangeParams param)
		{
			// Appends to the result without clearing it, so results from repeated calls add up.
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && param.Match(faction)) result.Add(faction.gameObject);
		}

		public static void GetCreaturesInRange(List<Faction> result, CreaturesInRangeParams param)
		{
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && param.Match(faction)) result.Add(faction);
		}

		public static int CountCreaturesInRange(CreaturesInRangeParams param)
		{
			int count = 0;
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && param.Match(faction)) ++count;
			return count;
		}

		public static bool HasCreatureInRange(CreaturesInRangeParams param)
		{
			foreach (Faction faction in Faction.ActiveFactionComponents)
				if (faction != null && param.Match(faction)) return true;
			return false;
		}

		/// <summary>Creatures whose circle the line from a to b crosses.</summary>
		public static List<GameObject> CreaturesAlongBeam(Vector3 a, Vector3 b)
		{
			var result = new List<GameObject>();
			foreach (Faction faction in Faction.ActiveFactionComponents)
			{
				if (faction == null) continue;
				Vector3 i1, i2;
				// A hit is any positive count from LineCircleIntersection, using each creature's
				// CachedRadius as the circle.
				if (LineCircleIntersection(faction.transform.position, faction.CachedRadius, a, b, out i1, out i2) > 0)
					result.Add(faction.gameObject);
			}
			return result;
		}

		/// <summary>True when attacker a and attacker b stand on opposite sides of the target (more than 90 degrees apart around it).</summary>
		public static bool AreAttackersOnOppositeSidesOfTarget(GameObject a, GameObject b, GameObject target)
		{
			Vector3 da = a.transform.position - target.transform.position, db = b.transform.position - target.transform.position;
			// Heights are zeroed so only ground positions count. A negative dot product means the
			// angle exceeds 90 degrees: offsets (1,0,0) and (-1,0,1) give -1, which is true, while
			// an exact right angle gives 0, which is false.
			da.y = 0f; db.y = 0f;
			return Vector3.Dot(da, db) < 0f;
		}

		public static float ObjectDistance2D(GameObject a, GameObject b)
		{
			Vector3 d = a.transform.position - b.transform.position;
			d.y = 0f;
			float radius = 0f;
			Faction fa = ComponentUtils.GetComponent<Faction>(a), fb = ComponentUtils.GetComponent<Faction>(b);
			if (fa != null) radius += fa.CachedRadius;
			if (fb != null) radius += fb.CachedRadius;
			// Returns the edge-to-edge distance. Centres 5 apart with radii 1 and 0.5 give 3.5,
			// and overlapping creatures give 0. An object without a Faction adds no radius.
			return Mathf.Max(0f, d.magnitude - radius);
		}
		#endregion
	}
}
