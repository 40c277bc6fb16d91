/*
 * Parameters for using an object: the Usable, the interaction point that serves as the move
 * position, and the usable radius. Flags record whether use is allowed and whether a prerequisite
 * action is required, decided and returned. NodeID and DecisionTreeID tie the use to a
 * decision-tree node, with -1 and Guid.Empty meaning none. AttemptsToGetInRange starts at zero and
 * Reset returns it to zero.
 */
using System;

using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class UseObjectParams : AIGameObjectRadiusParams
	{
		public Usable Usable;
		public Vector3 InteractionPoint;
		public float UsableRadius;
		public int NodeID;
		public System.Guid DecisionTreeID;
		public bool IsAllowedToUse;
		public bool RequiresPrerequisiteAction;
		public bool HasUserDecidedPrerequisiteAction;
		public bool ReturnedPrerequisiteActionDecision;
		public int AttemptsToGetInRange;

		public UseObjectParams()
		{
			Usable = null;
			InteractionPoint = Vector3.zero;
			UsableRadius = 0f;
			NodeID = -1;
			DecisionTreeID = System.Guid.Empty;
			IsAllowedToUse = false;
			RequiresPrerequisiteAction = false;
			HasUserDecidedPrerequisiteAction = false;
			ReturnedPrerequisiteActionDecision = false;
			AttemptsToGetInRange = 0;
		}

		public override void Reset()
		{
			base.Reset();

			Usable = null;
			InteractionPoint = Vector3.zero;
			UsableRadius = 0f;
			NodeID = -1;
			DecisionTreeID = System.Guid.Empty;
			IsAllowedToUse = false;
			RequiresPrerequisiteAction = false;
			HasUserDecidedPrerequisiteAction = false;
			ReturnedPrerequisiteActionDecision = false;
			AttemptsToGetInRange = 0;
		}

		public void SetUsable(Usable usable)
		{
			Usable = usable;
		}

		public override void SetPosition(Vector3 interactionPoint)
		{
			InteractionPoint = interactionPoint;
		}

		public override Vector3 GetPosition()
		{
			return InteractionPoint;
		}

		public void SetUsableRadius(float usableRadius)
		{
			UsableRadius = usableRadius;
		}

		/// <summary>
		/// Counts as combat only when a decision-tree node is assigned, that is, when NodeID is not
		/// -1.
		/// </summary>
		public override bool InCombat
		{
			get { return (NodeID != -1); }
		}

		public override string GetDebugText()
		{
			return "Usable - " + Usable.GetDebugNameAndType() + "\n" + base.GetDebugText();
		}
	}
}
