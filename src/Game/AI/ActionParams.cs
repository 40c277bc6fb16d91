using System;

using Onyx;

using UnityEngine;

namespace Game.AI
{
	/// <summary>
	/// Parameters used to determine what an AI should be doing with regards to Actions
	/// </summary>
	public class ActionParams : AIParams
	{
		/// <summary>
		/// The current action being performed
		/// </summary>
		public Action CurrentAction;

		public AttackBase CurrentAttack;

		/// <summary>
		/// Holds the flag for whether an attack was a miss or hit.
		/// </summary>
		public bool IsMiss;

		public ActionParams()
		{
		}

		public override void Reset()
		{
			base.Reset();

			// Params specific
			CurrentAction = null;
			CurrentAttack = null;
			IsMiss = false;
		}

		public void FreeActions()
		{
			if (CurrentAction != null)
				AIBehaviorManager.FreeAction(CurrentAction);

			CurrentAction = null;
		}

		public override Vector3 GetPosition()
		{
			if (CurrentAction != null)
				return CurrentAction.GetTargetPosition();

			return Vector3.zero;
		}

		public override void SetPosition(Vector3 position)
		{
			if (CurrentAction != null)
				CurrentAction.SetTargetPosition(position);
		}

		public override GameObject GetTargetObject()
		{
			// We know this is safe because we require that the action has a target on instantiation
			return CurrentAction.GetTarget();
		}

		public override float GetRadius()
		{
			if (CurrentAction != null)
				return CurrentAction.GetArrivalDistance();

			return base.GetRadius();
		}

		public override bool RequiresLOS
		{
			get
			{
				if(CurrentAction != null)
					return CurrentAction.RequiresLOS;

				return base.RequiresLOS;
			}
		}

		public override string GetDebugText()
		{
			return "Action - " + (CurrentAction != null ? CurrentAction.GetDebugText() : "None");
		}
	}
}
