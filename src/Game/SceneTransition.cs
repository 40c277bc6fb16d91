/*
 * An exit from the level: the party walks to its interaction points and then travels on. Arriving
 * party members are placed at its markers. Cancelling stops every travel that has begun.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
	public class SceneTransition : MonoBehaviour
	{
		public static readonly Guid TypeID = new Guid("2a8e5f1c-6d93-4b07-8c2e-9f4b1a7d3e60");

		public static readonly List<SceneTransition> ActiveTransitions = new List<SceneTransition>();

		/// <summary>Where party members stand to use the exit, and where arrivals are placed.</summary>
		public Transform[] PartyInteractionPoints = new Transform[0];

		bool m_travelling;

		void OnEnable() { ActiveTransitions.Add(this); }
		void OnDisable() { ActiveTransitions.Remove(this); }

		public static void CancelAllSceneTransitions()
		{
			foreach (SceneTransition transition in ActiveTransitions) transition.m_travelling = false;
		}

		/// <summary>Where the member is placed on arrival: its own marker in party order, else the exit itself.</summary>
		public Vector3 GetMarkerPosition(PartyMember member, bool snapToGround)
		{
			int index = PartyManager.Instance != null ? new List<PartyMember>(PartyManager.Instance.GetActivePartyMembers()).IndexOf(member) : -1;
			if (index >= 0 && index < PartyInteractionPoints.Length && PartyInteractionPoints[index] != null) return PartyInteractionPoints[index].position;
			return transform.position;
		}
	}
}
