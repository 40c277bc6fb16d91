/*
 * Parameters for a plain move order, aimed either at a target object or at a position and radius
 * handled by the base class, with a gait that defaults to running. Through IMoveParams it also
 * exposes an optional forced path, a destination-circle flag and a script-callback flag.
 */
using System;

using Onyx;
using UnityEngine;

namespace Game.AI
{
	public class MoveParams : AIPositionRadiusParams, IMoveParams
	{
		public GameObject TargetObject;
		public GameData.MovementType MovementType;
		public bool ShowDestinationCircle;
		public bool ScriptCallback;
		public Vector3[] ForcedPath;

		public MoveParams()
		{
			TargetObject = null;
			MovementType = GameData.MovementType.Run;
			ShowDestinationCircle = false;
			ScriptCallback = false;
			ForcedPath = null;
		}

		/// <summary>
		/// Line of sight is never required for a move, and GetRequiresLOS reports this same value.
		/// </summary>
		public override bool RequiresLOS
		{
			get { return false; }
		}

		public override void Reset()
		{
			TargetObject = null;
			MovementType = GameData.MovementType.Run;
			ShowDestinationCircle = false;
			ScriptCallback = false;
			ForcedPath = null;
		}

		public override GameObject GetTargetObject()
		{
			return TargetObject;
		}

		public override void SetTargetObject(GameObject targetObject)
		{
			TargetObject = targetObject;
		}

		public GameData.MovementType GetMovementType()
		{
			return MovementType;
		}

		public bool GetRequiresLOS()
		{
			return RequiresLOS;
		}

		public bool GetShowDestinationCircle()
		{
			return ShowDestinationCircle;
		}

		public bool HasScriptCallback()
		{
			return ScriptCallback;
		}

		public override string GetDebugText()
		{
			// When a target object is set, the debug text names that object and the radius instead
			// of the base text and gait.
			if(TargetObject != null) {
				return "Position - " + TargetObject.name + "\nRadius - " + Radius;
			}
			else {
				return base.GetDebugText() + "\nMove Type: " + MovementType;
			}
		}

		public Vector3[] GetForcedPath()
		{
			return ForcedPath;
		}
	}
}
