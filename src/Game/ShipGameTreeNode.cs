/*
 * One node of a duel game tree: a labeled state with its acting participant, result, best and
 * pruned flags, linked to its parent by index. Each construction increments
 * ShipDuelManager.LastGameTreeEvaluationNodeCount, and equality and hashing depend only on the
 * state.
 */
using System;
using Game.GameData;
using Game.UI;
using Onyx;
using UnityEngine;
namespace Game
{
	public struct ShipGameTreeNode
	{
		public string Label;
		public ShipDuelParticipant Actor;
		public ShipDuelState State;
		public StateResultInfo Result;

		public bool IsBest;
		public int ParentNodeIndex;
		public bool Pruned;

		public ShipGameTreeNode( string label, ShipDuelParticipant actor, ShipDuelState state, StateResultInfo result, bool isBest, int parent, bool pruned )
		{
			Label = label;
			Actor = actor;
			State = state;
			Result = result;

			IsBest = isBest;
			ParentNodeIndex = parent;
			Pruned = pruned;

			ShipDuelManager.LastGameTreeEvaluationNodeCount++;
		}

		public override string ToString()
		{
			return Label + " (" + Actor.ToString() + ")";
		}

		public override int GetHashCode()
		{
			return State.GetHashCode();
		}

		public override bool Equals( object obj )
		{
			return obj is ShipGameTreeNode && State.Equals(((ShipGameTreeNode)obj).State);
		}
	}
}
