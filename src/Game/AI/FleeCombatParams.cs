using System;

using Onyx;

using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// This class serves as a holder for data and AI functions that are needed for when Ai needs to flee combat.
	/// </summary>
	public class FleeCombatParams : AIPositionRadiusParams
	{
		public Action TeleportAction;
		public float MinDistance, MaxDistance;
		public bool SkipMovement;

		/// <summary>
		/// The constructor
		/// </summary>
		public FleeCombatParams()
		{
			TeleportAction = null;
			MinDistance = 0.0f;
			MaxDistance = 0.0f;
			SkipMovement = false;
		}

		/// <summary>
		/// Resets all variables
		/// </summary>
		public override void Reset()
		{
			TeleportAction = null;
			MinDistance = 0.0f;
			MaxDistance = 0.0f;
			SkipMovement = false;
			base.Reset();
		}

		/// <summary>
		/// Want to free the actions in the GetParams
		/// </summary>
		public void FreeActions()
		{
			if (TeleportAction != null)
				AIBehaviorManager.FreeAction(TeleportAction);

			TeleportAction = null;
		}
	}
}
