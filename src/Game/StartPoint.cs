/*
 * A place in a level where the party arrives: at a named point, or at a point kept for a kind of
 * arrival (a random encounter). After a level loads the party is placed at the start point that
 * the player's chosen start names, else at the first one in the level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class StartPoint : MonoBehaviour
	{
		public enum PointLocation
		{
			ReferenceByName,
			RandomEncounter,
		}

		/// <summary>The start point the party was placed at in the current level.</summary>
		public static StartPoint s_ChosenStartPoint;

		static readonly List<StartPoint> s_startPoints = new List<StartPoint>();

		public PointLocation Location;
		public string PointName = string.Empty;

		void OnEnable() { s_startPoints.Add(this); }
		void OnDisable() { s_startPoints.Remove(this); }

		bool Matches(StartPointID id)
		{
			return id.Point == PointLocation.ReferenceByName ? !string.IsNullOrEmpty(id.Name) && id.Name == PointName : id.Point == Location;
		}

		public static void SpawnPartyAtMostAppropriateLocation()
		{
			StartPoint chosen = null;
			if (GameState.PlayerCharacter != null)
				chosen = s_startPoints.Find(p => p.Matches(GameState.PlayerCharacter.StartPoint));
			if (chosen == null && s_startPoints.Count > 0) chosen = s_startPoints[0];
			s_ChosenStartPoint = chosen;
			if (chosen == null || PartyManager.Instance == null) return;
			foreach (PartyMember member in PartyManager.Instance.GetActivePartyMembers())
				member.transform.position = PartyManager.Instance.CalculateFormationPositionFromRotation(member, chosen.transform.position, chosen.transform.rotation);
		}

		public static SceneTransition FindClosestSceneTransition(Vector3 position)
		{
			SceneTransition best = null;
			float bestDistance = float.MaxValue;
			foreach (SceneTransition transition in SceneTransition.ActiveTransitions)
			{
				float d = (transition.transform.position - position).sqrMagnitude;
				if (d < bestDistance) { bestDistance = d; best = transition; }
			}
			return best;
		}
	}
}
